/*
 * A stump of ResourceType.Cinderella that is chopped over several rounds by a worker picked from
 * the HUD chop tips. Rounds before the last run on the base StartWork coroutine. The last round is
 * timed by NextFinishTime, a HUD countdown and a once-per-second check in Update. Each finished
 * round fires hit-tree task events, rolls a reward array into goodsInfo, decrements LeftChopTimes
 * and refreshes the HUD. Clicks then hand out rewards as far as empty grids allow. Once no rounds
 * remain, a click unlocks the stump, spawns the clear rewards and fires kill-tree events.
 * StumpCinderellaGoodsInfo carries the state to JSON and protobuf, and RefreshState restores the
 * HUD on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using Random = UnityEngine.Random;

namespace Game
{
    public class StumpCinderella : BaseStump
    {
        /// <summary>
        /// Count of unclaimed entries in goodsInfo.RewardsArr. It is not saved and is rebuilt in
        /// LoadData_New.
        /// </summary>
        private int rewardNum;
        /// <summary>
        /// Seconds accumulated by Update between finish-time checks. ReduceFinishTime sets it to 1
        /// so the next frame checks at once.
        /// </summary>
        private float timer;
        private int rewardID;
        private Worker worker;
        /// <summary>
        /// Subscribed in Init and removed in OnDisable; Update invokes it after calling
        /// WorkFinishCallBack itself.
        /// </summary>
        private event Action workDone;

        protected GameObject FX_Working;

        /// <summary>
        /// Item IDs granted when the stump is finally cleared. One random entry is also used as the
        /// reward tip icon.
        /// </summary>
        List<int> rewardIDList = new List<int>();

        public override void Init(Item item)
        {
            base.Init(item);
            
            MergeForestItemData realItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
            // The clear rewards come from the chop entry at realItemData.times - 1.
            rewardIDList = Client.Ins.Reward.GetRewards(Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Cinderella, realItemData.times - 1).clear);
            // Each Init adds one more subscription, so Init has to be paired with OnDisable to
            // avoid double calls.
            workDone += WorkFinishCallBack;
            
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }
        
        public override void OnClick()
        {
            base.OnClick();
            item.mHUDDisplay.DespawnArrowTips();
            // Offers the speed-up window only when more than 30 units of ToTimeStamp remain. When
            // idle, NextFinishTime is 0, so the difference is negative and no window opens.
            if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() >30)
            {
                SpeedBuildWindow.Show(this,goodsInfo.NextFinishTime,SpeedWindow);
            }
            // A click during chopping does nothing more, and ready rewards are claimed before a
            // new chop can start.
            if (goodsInfo.IsChopping == true)
            {
                return;
            }
            if (goodsInfo.IsCanGetReward == true)
            {
                GameManager.Ins.ClickItemPos = item.transform.position;
                GetRewards(goodsInfo.RewardsArr,ref rewardNum);
            }
            else
            {
                if(item.mHUDDisplay != null)
                {
                    var left = 0;
                    var up = 0f;
                    var down = 0f;
                    // Example: LeftCollectTimes 4 and LeftChopTimes 3 give up 0.5 and down 0.75,
                    // the progress band for this round.
                    CalProgressValue(ref left, ref up, ref down); 
                    
                    item.mHUDDisplay.DespawnHPProgressTips();
                    GameManager.Ins.ChopShowGoods = this;
                    // The displayed time always uses the last round's clearTime. With the month
                    // card, it is reduced by the MonthTicketPerTime fraction, e.g. 600 s with 0.2
                    // becomes 480.
                    float time = GetLastChopTimesItemData().clearTime;
                    if (Client.Ins.Shop.GetMonthBCardIsOpen())
                    {
                        time *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;
                    }
                    // Physical cost comes from the current round's entry, indexed by rounds
                    // already done.
                    usePhysical = GetItemData().actPoint;
                    item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.LeftCollectTimes, goodsInfo.LeftChopTimes, usePhysical, (int)time, up,down, transform,item.goods, _worker =>
                    {
                        WorkerAction(_worker);
                    });
                }
            }
           
        }

        private void WorkerAction(Worker _worker)
        {
            SetFXWorkingState(isActive: true);
            CutEffect();
            worker = _worker;
            goodsInfo.IsChopping = true;
            // Rounds before the last run on the base coroutine. The last round is stored as an
            // absolute finish time so Update, the countdown tip and a reload can all finish it.
            if (goodsInfo.LeftChopTimes > 1)
            {
                coroutineChop = StartCoroutine(StartWork(ChopTreeCallBack));
            }
            else
            {
                float time = GetLastChopTimesItemData().clearTime;
                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                {
                    time *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;
                }

                goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)time;
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack);
            }
            // World tree progress is added once per started round, not per finished one.
            AddWorldTreeTaskProgress(); 
        }

        private void ChopTreeCallBack()
        {
            // The round is finished before the worker is released.
            WorkFinishCallBack();
            worker?.WorkDone(worker);
        }

        private void SpeedWindow()
        {
            // The countdown tip is removed first because the round ends early here.
            item.mHUDDisplay.DespawnTimeLeftTips();
            WorkFinishCallBack(); 
            worker?.WorkDone(worker);
        }
        
        /// <summary>
        /// At most one working FX instance exists. Setting it to null after despawn lets the next
        /// activation spawn a fresh one.
        /// </summary>
        public void SetFXWorkingState(bool isActive)
        {
            if (isActive)
            {
                if (FX_Working == null)
                {
                   FX_Working = EffectManager3D.Ins.PlayEffectDontDespawn("FX/Collection",
                        transform.position, 0.5f, this.item.transform, false);
                }
            }
            else
            {
                if (FX_Working != null)
                {
                    EffectManager3D.Ins.DeSpawn(FX_Working);
                    FX_Working = null;
                }
               
            }
        }

        private void RefreshState(ClientEvent clientEvent, object[] arguments)
        {
            RefreshState();
        }
        
        /// <summary>
        /// Rebuilds the HUD from saved flags after a load. A pending reward shows its tip: a random
        /// clear reward once no rounds remain, otherwise the next unclaimed entry. A last round
        /// that is still chopping gets its FX, a worker and the countdown back. An earlier round
        /// loses its coroutine on reload, so it is reset to not chopping.
        /// </summary>
        private void RefreshState()
        {
            if (goodsInfo.IsCanGetReward == true)
            {
                if (goodsInfo.LeftChopTimes <= 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so the index stays
                    // inside rewardIDList when the list is non-empty.
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardIDList[UnityEngine.Random.Range(0, rewardIDList.Count)], 0, BeforeClick);
                }
                else
                {
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardID == 0 ? goodsInfo.RewardsArr[goodsInfo.RewardIndex]: rewardID, 0, BeforeClick);
                }
            }
            else
            {
                if (goodsInfo.IsChopping == true)
                {
                    if (goodsInfo.LeftChopTimes <= 1)
                    {
                        SetFXWorkingState(isActive: true);
                        worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform);
                        item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack);
                    }
                    else
                    {
                        goodsInfo.IsChopping = false;
                    }
                }
                else
                {
                    if (goodsInfo.IsChopping == false)
                    {
                        // The HP progress tip is shown only once at least one round has been
                        // chopped.
                        if (goodsInfo.LeftChopTimes < goodsInfo.LeftCollectTimes)
                        {
                            ClickRewardsCallback();
                        }
                    }
                }
            }
        }

        public override bool IsObstacle()
        {
            // The stump blocks its grid while the lock flag is set. The flag is cleared when the
            // last round ends in Update or when the stump is cleared.
            return goodsInfo.IsLock;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Matches the subscriptions made in Init so a disabled stump receives no more
            // callbacks.
            workDone -= WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
            SetFXWorkingState(isActive: false);
        }

        /// <summary>
        /// Splits the bar into LeftCollectTimes parts and returns the band for the round about to
        /// be chopped. Up is clamped at 0 and down at 1, e.g. LeftChopTimes 1 gives up 0.
        /// </summary>
        private void CalProgressValue(ref int time,ref float up, ref float down)
        {
            time = goodsInfo.LeftChopTimes - 1;
            var part = 1f / goodsInfo.LeftCollectTimes;
            up = Math.Max(0, time * part);
            down = Mathf.Min(up + part,1);
        }

        private MergeForestChopData GetItemData()
        {
            // The index is the number of rounds already done, e.g. LeftCollectTimes 4 and
            // LeftChopTimes 3 give entry 1.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Cinderella,goodsInfo.LeftCollectTimes - goodsInfo.LeftChopTimes);
        }
        
        private MergeForestChopData GetLastChopTimesItemData()
        {
            // The entry for the final round, used for the timed chop duration.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Cinderella,goodsInfo.LeftCollectTimes - 1);
        }

        // 定义一个ClickEffect方法，用于执行点击效果
        public override void ClickEffect()
        {
            base.ClickEffect();
        }
        
        private void GetRewards(int[] rewardsArr,ref int rewardNum)
        {
            // With no rounds left, the click clears the stump instead of claiming round rewards.
            if (goodsInfo.LeftChopTimes <= 0)
            {
                goodsInfo.IsLock = false;
                item.grassSprite.gameObject.SetActive(false); 
                item.mHUDDisplay.DespawnRewardTips();
                // The area is read before the grid and item data are cleared, for the lock refresh
                // at the end.
                var block = item.gameItemInfo.CurrentGridItem.gridInfo.Area;
                item.ClearGridData();
                item.ClearSelfData();
                item.DespawnItem();

                // 任务处理
                var doingTasksAnyParams = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
                for (int i = 0; i < doingTasksAnyParams.Count; i++)
                {
                    TaskEvent.EventKillTree.Trigger(doingTasksAnyParams[i]);
                }
                TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
                TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);
                
                
                // Clear rewards pass through TokenChangeType. WoodBox items go to targetGrid, or
                // the first board grid if there is none; other items go to the grid picked by
                // GetGridInSameTypeAndLevel.
                for (int i = 0; i < rewardIDList.Count; i++)
                {
                    var tempID = Client.Ins.MergeForest.TokenChangeType(rewardIDList[i]);
                    MergeForestItemData mergeTemp = Client.Ins.MergeForest.GetItemDataFromIdMap(tempID);

                    if (mergeTemp.itemType == MergeForestItemType.WoodBox)
                    {
                        GameManager.Ins.CreateNewItem(mergeTemp.itemType, mergeTemp.level,
                            targetGrid == null ? GameManager.Ins.AllGridItems[0] : targetGrid, item.gameObject.transform.position,isReward: true);
                    }
                    else
                    {
                        GameManager.Ins.CreateNewItem(mergeTemp.itemType, mergeTemp.level,
                            GameManager.Ins.GetGridInSameTypeAndLevel(mergeTemp.itemType,
                                mergeTemp.level, targetGrid), item.gameObject.transform.position,isReward: true);
                    }
                }
                
                Client.Ins.MergeForest.RefreshBlockGridLockState((int)block);
            }
            else
            {
                var emptyGridNum = GameManager.Ins.EmptyGrids.Count;
                // With no empty grid, the tip turns to its warning colour and nothing is claimed.
                if (emptyGridNum <= 0)
                {
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                }
                else if (emptyGridNum < rewardNum)
                {
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                    for (int i = 0 ; i<emptyGridNum; i++)
                    {
                        var tempID = rewardsArr[goodsInfo.RewardIndex];
                        tempID = Client.Ins.MergeForest.TokenChangeType(tempID);
                        MergeForestItemData mergeTemp = Client.Ins.MergeForest.GetItemDataFromIdMap(tempID);
                        TaskEvent.EventOnCreatPiece.Trigger(mergeTemp.id);
                        GameManager.Ins.CreateNewItem(mergeTemp.itemType, mergeTemp.level,
                            GameManager.Ins.GetGridInSameTypeAndLevel(mergeTemp.itemType,
                                mergeTemp.level, targetGrid), item.gameObject.transform.position,isReward: true);
                        rewardsArr[goodsInfo.RewardIndex] = 0;
                        goodsInfo.RewardIndex++;
                        rewardNum--;
                    }
                }
                else if(emptyGridNum >= rewardNum)
                {
                    if(item.mHUDDisplay != null)
                        item.mHUDDisplay.DespawnRewardTips();
                    // Enough space: every entry from RewardIndex to the end is spawned and zeroed,
                    // and rewardNum becomes 0.
                    for (int i = goodsInfo.RewardIndex; i < rewardsArr.Length; i++)
                    {
                        var tempID = rewardsArr[i];
                        tempID = Client.Ins.MergeForest.TokenChangeType(tempID);
                        MergeForestItemData mergeTemp = Client.Ins.MergeForest.GetItemDataFromIdMap(tempID);
                        TaskEvent.EventOnCreatPiece.Trigger(mergeTemp.id);
                        GameManager.Ins.CreateNewItem(mergeTemp.itemType, mergeTemp.level,
                            GameManager.Ins.GetGridInSameTypeAndLevel(mergeTemp.itemType,
                                mergeTemp.level, targetGrid), item.gameObject.transform.position,isReward: true);
                        rewardsArr[i] = 0;
                    }
                    rewardNum = 0;
                }
            }
            // The claim flag follows the remaining count. When it reaches zero the index resets
            // and the HP progress tip for the next round is shown.
            goodsInfo.IsCanGetReward = rewardNum > 0;
            
            if (goodsInfo.IsCanGetReward == false)
            {
                goodsInfo.RewardIndex = 0;
                ClickRewardsCallback();
            }
        }

        private void WorkFinishCallBack()
        {
            // The cutting and working effects are always stopped, even when no round is left to
            // finish.
            CancelCutEffect();
            SetFXWorkingState(isActive: false);
            // Update invokes this and then workDone, which calls it again. The second run stops
            // here because the first already brought LeftChopTimes to 0.
            if (goodsInfo.LeftChopTimes <= 0)
            {
                return;
            }
            // 任务处理
            var doingTasksAnyParams = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.HitTree);
            for (int i = 0; i < doingTasksAnyParams.Count; i++)
            {
                TaskEvent.EventHitTree.Trigger(doingTasksAnyParams[i]);
            }
            TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);
            
            TaskEvent.EventHitTree.Trigger((int)item.gameItemInfo.Type);
            
            // Experience and the reward roll use GetItemData before LeftChopTimes is decremented,
            // so both come from the round that just ended.
            AddCutExperience(GetItemData(),this.gameObject.transform);
            goodsInfo.IsChopping = false;
            goodsInfo.RewardsArr = GetRewards();
            rewardNum = goodsInfo.RewardsArr.Length;
            goodsInfo.IsCanGetReward = true;
            goodsInfo.LeftChopTimes--;
            // Shows the reward tip, since IsCanGetReward is now set.
            RefreshState();
        }
        
        private int[] GetRewards()
        {
            //奖励处理 
            List<int> tempList = new List<int>();
            for (int i = 0; i < GetItemData().reward.Count; i++)
            {
                // Int Random.Range excludes the maximum, so the +1 makes the count inclusive, e.g.
                // numMin 1 and numMax 3 give 1, 2 or 3.
                var data = UnityEngine.Random.Range(GetItemData().numMin[i], GetItemData().numMax[i] + 1);
                var reward = Client.Ins.Reward.GetChopRewards(data, GetItemData().reward[i]);
                for (int j = 0; j < reward.Count; j++)
                {
                    tempList.Add(reward[j]);
                }
            }

            // The rolled IDs from every reward group are flattened into one array that defines
            // rewardNum.
            var rewards = new int[tempList.Count];
            for (int i = 0; i < tempList.Count; i++)
            {
                rewards[i] = tempList[i];
            }

            return rewards;
        }

        private void ClickRewardsCallback()
        {
            var left = 0;
            var up = 0f;
            var down = 0f;
            CalProgressValue(ref left, ref up, ref down); 
            // The HP tip appears only while rounds remain and the item has a HUD display.
            if (item != null)
            {
                if (item.mHUDDisplay != null)
                {
                    if (goodsInfo.LeftChopTimes > 0)
                    {
                        item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up,down,goodsInfo.LeftCollectTimes);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the round without counting it: effects stop, the finish time is cleared, the
        /// worker is released and the countdown tip is removed.
        /// </summary>
        public override void StopWorker()
        {
            CancelCutEffect();
            SetFXWorkingState(isActive: false);
            goodsInfo.IsChopping = false;
            goodsInfo.NextFinishTime = 0;
            item.SetColor(goodsInfo.IsFogAreaLock);
            worker?.WorkDone(worker);
            item.mHUDDisplay.DespawnTimeLeftTips();
        }

        private void ReduceFinishTime(int time)
        {
            goodsInfo.NextFinishTime -= time;
        }

        /// <summary>
        /// Finishes the timed round on the next Update. The finish time becomes now and timer 1
        /// passes the one-second gate at once.
        /// </summary>
        public override long ReduceFinishTime() {
            timer = 1f;
            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            return goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        public override void Update()
        {
            // Only the last round, which is time-based, is finished from here; earlier rounds end
            // through the coroutine callback.
            if (!goodsInfo.IsChopping)
            {
                return;
            }

            if(goodsInfo.LeftChopTimes > 1)
            {
                return;
            }
            
            timer += Time.deltaTime;
            if (timer < 1)
            {
                return;
            }
            timer = 0;
            // The finish time is compared once per second of accumulated frame time.
            if (DateTime.Now.ToTimeStamp() < goodsInfo.NextFinishTime)
            {
                return;
            }
            goodsInfo.IsChopping = false;
            goodsInfo.IsLock = false;
            WorkFinishCallBack();
            workDone?.Invoke();
        }

        public override void SaveData(JObject eachItem)
        {
            
        }
        
        public override void LoadData(JObject eachItem)
        {
            
        }

        /// <summary>
        /// rewardNum is not saved. It is rebuilt from the length of the saved reward array less RewardIndex.
        /// </summary>
        public override void LoadData_New()
        {
            base.LoadData_New();
            // A null reward array leaves rewardNum unchanged.
            if(goodsInfo.RewardsArr != null)
                rewardNum = goodsInfo.RewardsArr.Length - goodsInfo.RewardIndex;
        }
    }
    
    public class StumpCinderellaGoodsInfo : GoodsInfo
    {
        
        public StumpCinderellaGoodsInfo()
        {
            
        }

        public StumpCinderellaGoodsInfo(int id) : base(id)
        {
            
        }

        /// <summary>
        /// Missing flag keys read as 0 and therefore false, which matches WriteJson omitting false
        /// flags and a zero index.
        /// </summary>
        public override void InitData(JObject json)
        {
            base.InitData(json);
            IsChopping = json["Chopping"].OptInt(0) != 0;
            IsCanGetReward = json["GetReward"].OptInt(0) != 0;
            IsCheckedWait = json["Wait"].OptInt(0) != 0;
            RewardIndex = json["rIndex"].OptInt(0);
            var jsonArr = json["rewards"].OptArray();
            RewardsArr = new int[jsonArr.Count];
            for (int i = 0; i < jsonArr.Count; i++)
            {
                RewardsArr[i] = jsonArr[i].AsInt();
            }
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            if(IsChopping)
                json["Chopping"] = 1;
            if(IsCanGetReward)
                json["GetReward"] = 1;
            if(IsCheckedWait)
                json["Wait"] = 1;
            if(RewardIndex != 0)
                json["rIndex"] = RewardIndex;
            // The reward array is always written, including entries zeroed after being claimed.
            JArray jsonArr = new JArray(RewardsArr);
            json["rewards"] = jsonArr;
        }

        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            pbGood.Chopping = IsChopping;
            pbGood.GetReward = IsCanGetReward;
            pbGood.Wait = IsCheckedWait;
            pbGood.RIndex =  RewardIndex;
            // Rewards are appended to the message's repeated field only when the array exists; the
            // other fields are always set.
            if(null != RewardsArr)
                foreach (var rewardsArrValue in RewardsArr)
                {
                    pbGood.Rewards.Add(rewardsArrValue);
                }
        }
    }
}
