/*
 * Drives a tree stump on the merge board through repeated chops, each of which yields a batch of
 * reward pieces that must be collected before the next chop. A click either collects pending
 * rewards into free grids or opens the chop tips, whose worker callback starts a chop; every chop
 * but the last runs as a coroutine, while the last is timed against NextFinishTime and polled by
 * Update. WorkFinishCallBack ends each chop, rolls its rewards and decrements LeftChopTimes, and
 * RefreshState redraws the HUD from goodsInfo flags, also on load. Once LeftChopTimes reaches
 * zero, the next collect clears the stump and spawns the rewards rolled at Init.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using GameClient;
using DG.Tweening;
using Coffee.UIExtensions;
using UI;
namespace Game
{
    public class GuideTreeStump : BaseGoods
    {
        /// <summary>
        /// Unclaimed rewards left in goodsInfo.RewardsArr; lowered as pieces are placed and
        /// compared with the empty grid count to decide whether all of them fit.
        /// </summary>
        private int rewardNum;
        /// <summary>
        /// Seconds gathered by Update between its one-second checks of the final chop's finish
        /// time.
        /// </summary>
        private float timer = 0f;
        /// <summary>
        /// Shown in the reward tip instead of the next RewardsArr entry when nonzero.
        /// </summary>
        private int rewardID;
        /// <summary>
        /// Worker doing the current chop; told of the chop's end in ChopTreeCallBack and
        /// SpeedWindow.
        /// </summary>
        private Worker worker;

        /// <summary>
        /// Rewards rolled once at Init, spawned when the cleared stump is collected, and sampled
        /// for the reward tip once no chops are left.
        /// </summary>
        private List<int> rewardIDList = new List<int>();
        /// <summary>
        /// Fired by Update when the final chop's time runs out; Init subscribes WorkFinishCallBack,
        /// so that call repeats the one Update just made and returns early on its guard.
        /// </summary>
        private event Action workDone;
        public override void Init(Item item)
        { 
            base.Init(item);
            Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
            // Rolls a reward batch for the chop stage current at Init; it is kept for clearing the
            // stump.
            var _rewardIDList = GetRewards();
            for (int i = 0; i < _rewardIDList.Length; i++)
            {
                rewardIDList.Add(_rewardIDList[i]);
            }
            workDone += WorkFinishCallBack;
            // The refresh handler is registered half a second later, so refresh events raised
            // before then do not reach this stump.
            Singleton<Utility>.Ins.Delay(() => {
                MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
            }, 0.5f);
        }

        public override void OnClick()
        {
            base.OnClick();
            item.mHUDDisplay.DespawnArrowTips();
            var needTime = goodsInfo.NextFinishTime;
            if (Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                // Month card cuts the remaining time by MonthTicketPerTime, floored to whole seconds.
                needTime -= (int)Mathf.Ceil((needTime - DateTimeExt.ToTimeStamp(DateTime.Now)) * Client.Ins.MergeForest.MonthTicketPerTime);
            }
            // The speed-up window opens only when more than 30 seconds remain until needTime; the
            // click then still goes on to the checks below.
            if ((SUtility.Stamp_StampToTime(needTime) - DateTime.Now).TotalSeconds > 30)
            {
                SpeedBuildWindow.Show(this, needTime, SpeedWindow);
            }
            // A chop in progress blocks both collecting and starting another chop.
            if (goodsInfo.IsChopping) return;
            if (goodsInfo.IsCanGetReward)
            {
                Singleton<GameManager>.Ins.ClickItemPos = item.transform.position;
                // Pending rewards take priority over starting a chop; rewardNum is updated by
                // reference as pieces are placed.
                GetRewards(goodsInfo.RewardsArr, ref rewardNum);
            }
            else
            {
                if (item.mHUDDisplay != null)
                {
                    int time = 0;
                    float up = 0;
                    float down = 0;
                    // Progress band for the chop tips; see CalProgressValue.
                    CalProgressValue(ref time, ref up, ref down);
                    item.mHUDDisplay.DespawnHPProgressTips();
                    Singleton<GameManager>.Ins.ChopShowGoods = this;
                    // The tips hand over the chosen worker through this callback, which starts the
                    // chop.
                    item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.LeftCollectTimes, goodsInfo.LeftChopTimes, GetItemData().actPoint, 2, up, down, transform, item.goods, (Worker _worker) =>
                    {
                        WorkerAction(_worker);
                    });
                }
            }
        }

        /// <summary>  
        /// 执行工人方法
        /// </summary> 
        private void WorkerAction(Worker _worker)
        {
            // Stores the worker for the finish callbacks and marks the stump busy. While more than
            // one chop is left, the chop runs through the StartWork coroutine; the last chop
            // instead sets an absolute finish time of now plus its clearTime and shows a
            // countdown, which Update also polls and which RefreshState can restore after a
            // reload.
            worker = _worker;
            goodsInfo.IsChopping = true;
            if (goodsInfo.LeftChopTimes > 1)
            {
                coroutineChop = StartCoroutine(StartWork(ChopTreeCallBack));
            }
            else
            {
                goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(DateTime.Now) + GetLastChopTimesItemData().clearTime;
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack, -1, false, false);
            }
        }

        /// <summary>
        /// 砍树完成
        /// </summary>
        private void ChopTreeCallBack()
        {
            // Ends the chop first, then frees the worker.
            WorkFinishCallBack();
            worker?.WorkDone(worker);
        }

        /// <summary>
        /// Finishes the chop at once from the speed-up window, dropping the countdown tips first.
        /// </summary>
        private void SpeedWindow()
        {
            item.mHUDDisplay.DespawnTimeLeftTips();
            WorkFinishCallBack();
            worker?.WorkDone(worker);
        }

   
        private void RefreshState(ClientEvent clientEvent, object[] arguments)
        {
           RefreshState();
        }

        /// <summary>
        /// Rebuilds the HUD from goodsInfo alone, so it serves both after a chop and after a
        /// reload. Pending rewards show a reward tip; a saved final chop gets a fresh worker and
        /// its countdown back; a saved earlier chop cannot resume its coroutine, so it is just
        /// cleared; otherwise, once at least one chop is done, the HP progress bar is shown.
        /// </summary>
        private void RefreshState()
        {
            if (goodsInfo.IsCanGetReward)
            {
                if (goodsInfo.LeftChopTimes <= 0)
                {
                    // With no chops left, the tip shows a random one of the Init rewards that
                    // clearing will spawn.
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardIDList[UnityEngine.Random.Range(0, rewardIDList.Count)], 0, BeforeClick);
                }
                else
                {
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardID == 0 ? goodsInfo.RewardsArr[goodsInfo.RewardIndex] : rewardID, 0, BeforeClick);
                }
            }
            else if (goodsInfo.IsChopping)
            {
                if (goodsInfo.LeftChopTimes <= 1)
                {
                    worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform, false);
                    item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack, -1, false, false);
                }
                else
                {
                    goodsInfo.IsChopping = false;
                }
            }
            else
            {
                if (!goodsInfo.IsChopping && goodsInfo.LeftChopTimes < goodsInfo.LeftCollectTimes)
                {
                    ClickRewardsCallback();
                }
            }
        }

        public override bool IsObstacle()
        {
            return goodsInfo.IsLock;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            workDone -= WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
        }

        /// <summary>
        /// Computes the progress band for the next chop as fractions of LeftCollectTimes. For
        /// LeftCollectTimes 4 and LeftChopTimes 3: time 2, step 0.25, up 0.5, down 0.75; for the
        /// last chop up is 0 and down 0.25.
        /// </summary>
        private void CalProgressValue(ref int time,ref float up,ref float down)
        {
            time = goodsInfo.LeftChopTimes - 1;
            var cur = 1f / goodsInfo.LeftCollectTimes;
            up = (Math.Max(0f, time * cur));
            down = (Mathf.Min(up + cur, 1f));
        }

        /// <summary>
        /// Chop data indexed by chops already done: with 4 collect times and 3 left, this is stage
        /// 1.
        /// </summary>
        private MergeForestChopData GetItemData()
        {
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, goodsInfo.LeftCollectTimes - goodsInfo.LeftChopTimes);
        }

        /// <summary>
        /// Data for the final chop, stage LeftCollectTimes - 1, whose clearTime sets the timed
        /// countdown.
        /// </summary>
        private MergeForestChopData GetLastChopTimesItemData()
        {
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, goodsInfo.LeftCollectTimes - 1);
        }
        public override void ClickEffect()
        {
            base.ClickEffect();
        }

        /// <summary>
        /// Collects rewards. With no chops left it clears the stump; otherwise it places pending
        /// pieces from RewardIndex onward, one per empty grid.
        /// </summary>
        private void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            //树桩已经砍完了
            if (goodsInfo.LeftChopTimes <= 0)
            {
                goodsInfo.IsLock = false;
                item.mHUDDisplay.DespawnRewardTips();
                item.mHUDDisplay.DestoryHPProgressTips();
                item.grassSprite.gameObject.SetActive(false);
                // Area is taken before the item leaves its grid, for the block lock refresh at the
                // end.
                var area = item.gameItemInfo.CurrentGridItem.gridInfo.Area;
                item.ClearGridData();
                item.ClearSelfData();
                item.DespawnItem();
                // KillTree events go out for each doing task's parameter, then for this item's ID
                // and its type.
                var taskList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
                for (int i = 0; i < taskList.Count; i++)
                {
                    TaskEvent.EventKillTree.Trigger(taskList[i]);
                }
                TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
                TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);
                for (int i = 0; i < rewardIDList.Count; i++)
                {
                    var rewardId = Client.Ins.MergeForest.TokenChangeType(rewardIDList[i]);
                    var rewardItem = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardId);
                    TaskEvent.EventOnCreatPiece.Trigger(rewardItem.id);
                    // Wood boxes go to targetGrid, or to the first grid when none is set; other
                    // pieces go to a grid matched by type and level.
                    if (rewardItem.itemType == MergeForestItemType.WoodBox)
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(rewardItem.itemType, rewardItem.level, targetGrid == null ? Singleton<GameManager>.Ins.AllGridItems[0] : targetGrid, item.gameObject.transform.position, true, 0, false);
                    }
                    else
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(rewardItem.itemType,
                            rewardItem.level,
                            Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(rewardItem.itemType, rewardItem.level, targetGrid),
                            item.gameObject.transform.position,
                            true);
                    }
                }
                Client.Ins.MergeForest.RefreshBlockGridLockState((int)area);
            }
            else
            {
                var emptyCount = Singleton<GameManager>.Ins.EmptyGrids.Count;
                //一个都放不了
                if (emptyCount <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                }
                //不够放了
                else if (emptyCount < rewardNum)
                {
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                    // Partial collect: with rewardNum 5 and 2 empty grids, the entries at
                    // RewardIndex 0 and 1 are placed and zeroed, RewardIndex becomes 2 and
                    // rewardNum 3, so the reward stays claimable.
                    for (int i = 0; i < emptyCount; i++)
                    {
                        var rewardItem = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardsArr[goodsInfo.RewardIndex]);
                        TaskEvent.EventOnCreatPiece.Trigger(rewardItem.id);
                        Singleton<GameManager>.Ins.CreateNewItem(rewardItem.itemType,
                                   rewardItem.level,
                                   Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(rewardItem.itemType, rewardItem.level, targetGrid),
                                   item.gameObject.transform.position, true);
                        rewardsArr[goodsInfo.RewardIndex] = 0;
                        goodsInfo.RewardIndex = goodsInfo.RewardIndex + 1;
                        rewardNum -= 1;
                    }
                }
                //还可以再全部放进去
                else if (emptyCount >= rewardNum)
                {
                    if (item.mHUDDisplay != null)
                    {
                        item.mHUDDisplay.DespawnRewardTips();
                    }
                    // Everything from RewardIndex to the end fits, so all of it is placed and
                    // rewardNum drops to 0.
                    for (int i = goodsInfo.RewardIndex; i < rewardsArr.Length; i++)
                    {
                        Debug.Log(rewardsArr[i].ToString() + "   id=== ");
                        var rewardItem = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardsArr[i]);
                        TaskEvent.EventOnCreatPiece.Trigger(rewardItem.id);
                        Singleton<GameManager>.Ins.CreateNewItem(rewardItem.itemType, rewardItem.level, Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(rewardItem.itemType, rewardItem.level, targetGrid), item.gameObject.transform.position, true);
                        rewardsArr[i] = 0;
                    }
                    rewardNum = 0;
                }
            }

            // Claimability follows what is left in rewardNum; when nothing is left, the index
            // resets and the progress bar returns.
            goodsInfo.IsCanGetReward = rewardNum > 0;
            if (!goodsInfo.IsCanGetReward)
            {
                goodsInfo.RewardIndex = 0;
                ClickRewardsCallback();
            }
        }

        /// <summary>
        /// Ends one chop. The guard makes repeat calls after the last chop return at once.
        /// Experience and rewards come from the stage before LeftChopTimes is decremented, so
        /// GetRewards rolls this chop's batch, rewardNum takes its full length and RefreshState
        /// then shows the reward tip.
        /// </summary>
        private void WorkFinishCallBack()
        {
            if (goodsInfo.LeftChopTimes <= 0)
            {
                return;
            }
            // HitTree events go to each doing task's parameter, then to the item's ID and type.
            var stumpList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.HitTree);
            for (int i = 0; i < stumpList.Count; i++)
            {
                TaskEvent.EventHitTree.Trigger(stumpList[i]);
            }
            TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);
            TaskEvent.EventHitTree.Trigger((int)item.gameItemInfo.Type);
            
                AddCutExperience(GetItemData(), gameObject.transform);
                goodsInfo.IsChopping = false;
                goodsInfo.RewardsArr = GetRewards();
                rewardNum = goodsInfo.RewardsArr.Length;
            goodsInfo.IsCanGetReward = true;
            goodsInfo.LeftChopTimes--;
            RefreshState();
        }

        /// <summary>
        /// Rolls a reward batch for the current stage: for each reward entry i, a count drawn from
        /// numMin[i] to numMax[i] inclusive (the +1 offsets the exclusive upper bound of the int
        /// Random.Range) goes to GetChopRewards, and every returned id passes through
        /// TokenChangeType.
        /// </summary>
        private int[] GetRewards()
        {
            List<int> temp = new List<int>();
            for (int i = 0; i < GetItemData().reward.Count; i++)
            {
                List<int> rewards = Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(GetItemData().numMin[i], GetItemData().numMax[i] + 1), GetItemData().reward[i]);
                for (int j = 0; j < rewards.Count; j++)
                {
                    int changeId = Client.Ins.MergeForest.TokenChangeType(rewards[j]);
                    temp.Add(changeId);
                }
            }
            int[] rewardsArr = new int[temp.Count];
            for (int i = 0; i < temp.Count; i++)
            {
                rewardsArr[i] = temp[i];
            }
            return rewardsArr;
        }

        /// <summary>
        /// Shows the HP progress bar with the same band as the chop tips.
        /// </summary>
        private void ClickRewardsCallback()
        {
            int time = 0;
            float up = 0;
            float down = 0;
            CalProgressValue(ref time, ref up, ref down);
            item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up, down, goodsInfo.LeftCollectTimes);
        }

        private void stopWork()
        {
            goodsInfo.IsChopping = false;
            goodsInfo.NextFinishTime = 0;
        }

        private void ReduceFinishTime(int time)
        {
            goodsInfo.NextFinishTime -= time;
        }

        /// <summary>
        /// Sets the finish time to now and primes timer to 1, so the next Update makes its check at
        /// once rather than up to a second later.
        /// </summary>
        public override long ReduceFinishTime()
        {
            timer = 1;
            return goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(DateTime.Now);
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        public override void Update()
        {
            // Only a final, timed chop is polled here; earlier chops finish through their
            // coroutine.
            if (!goodsInfo.IsChopping || goodsInfo.LeftChopTimes > 1) return;
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0f;
                if (DateTimeExt.ToTimeStamp(DateTime.Now) >= goodsInfo.NextFinishTime)
                {
                    // Finishing clears the lock too, so IsObstacle then reports false.
                    goodsInfo.IsChopping = false;
                    goodsInfo.IsLock = false;
                    WorkFinishCallBack();
                    workDone?.Invoke();
                }
            }
        }

        public override void SaveData(XPlugin.Data.Json.JObject eachItem)
        {

        }

        public override void LoadData(XPlugin.Data.Json.JObject eachItem)
        {
            
        }
        public override void LoadData_New()
        {
            base.LoadData_New();
            // Only when a batch was saved; for example, length 5 with RewardIndex 2 gives
            // rewardNum 3.
            if (goodsInfo.RewardsArr != null)
            {
                // rewardNum is not saved, so it is rebuilt from the saved array length and index.
                rewardNum = goodsInfo.RewardsArr.Length - goodsInfo.RewardIndex;
            }
        }
    }
}
