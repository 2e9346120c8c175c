/*
 * A stump that workers chop in several rounds, dropping reward items onto the board after each
 * round and removing itself after the last. A click opens a speed-up window, collects pending
 * rewards, or shows chop tips whose worker callback starts a round. Rounds with more than one chop
 * left run through a coroutine. The final round is timed by NextFinishTime, shown as a countdown
 * and polled in Update. WorkFinishCallBack ends a round, rolls the next rewards and decrements
 * LeftChopTimes. RefreshState rebuilds the HUD from goodsInfo when the load event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Timers;
using FX;
using GameClient;
using UI;
using XPlugin.Data.Json;

namespace Game
{
    /// <summary>
    /// 木桩-青蛙
    /// </summary>
    public class StumpFrog : BaseStump
    {
        /// <summary>
        /// Rewards for clearing the stump, taken in Init from the clear rewards of chop entry
        /// data.times - 1; all of them are spawned once no chops remain.
        /// </summary>
        private List<int> rewardIDList = new List<int>();
        //总奖励矿石数量
        private int rewardNum;
        /// <summary>
        /// Seconds of frame time summed in Update; the deadline check runs once it reaches 1, and
        /// ReduceFinishTime sets it to 1 so the next frame checks at once.
        /// </summary>
        private float timer;
        /// <summary>
        /// When nonzero, RefreshState shows this ID in the reward tip instead of
        /// RewardsArr[RewardIndex].
        /// </summary>
        private int rewardID;
        /// <summary>
        /// Worker doing the current round, set by the chop tip or taken again on load; WorkDone is
        /// called on it when a round ends or is stopped.
        /// </summary>
        private Worker worker;
        /// <summary>
        /// Non-null while the working effect is spawned; SetFXWorkingState checks it so the effect
        /// is spawned at most once and despawned once.
        /// </summary>
        protected GameObject FX_Working;
        /// <summary>
        /// Bound to WorkFinishCallBack in Init and invoked by Update right after it calls
        /// WorkFinishCallBack itself, so that path runs it twice; the second call returns early
        /// once LeftChopTimes has reached 0.
        /// </summary>
        private event Action workDone;

        /// <summary>
        /// Registers RefreshState on the load event and binds workDone; OnDisable removes both, so
        /// the two must stay paired.
        /// </summary>
        public override void Init(Item item)
        {
            base.Init(item);
            var data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
            // Example: with data.times of 3, the clear rewards of chop entry 2 become the final
            // drop list.
            this.rewardIDList =
                Client.Ins.Reward.GetRewards(Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.PoolFlog,data.times - 1).clear);
            this.workDone += this.WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(this.RefreshState);
        }

        public override void OnClick()
        {
            base.OnClick();
            item.mHUDDisplay.DespawnArrowTips();
            // The speed-up window opens only when more than 30 remain before NextFinishTime; the
            // click still goes on to the checks below, which return while chopping.
            if (this.goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 30)
                UI.SpeedBuildWindow.Show(this, this.goodsInfo.NextFinishTime, this.SpeedWindow);
            if (this.goodsInfo.IsChopping) return;

            // Pending rewards come before a new chop; ClickItemPos stores the stump's position
            // before rewards are spawned.
            if (this.goodsInfo.IsCanGetReward)
            {
                Singleton<GameManager>.Ins.ClickItemPos = item.transform.position;

                GetRewards(this.goodsInfo.RewardsArr, ref this.rewardNum);
                return;
            }

            if (item.mHUDDisplay != null)
            {
                var time = 0;
                float up = 0, down = 0;
                this.CalProgressValue(ref time, ref up, ref down);
                item.mHUDDisplay.DespawnHPProgressTips();

                Singleton<GameManager>.Ins.ChopShowGoods = this;
                var lastData = this.GetLastChopTimesItemData();
                // The wait is the last chop entry's clearTime, cut by MonthTicketPerTime while the
                // month card is open; e.g. 600 with a rate of 0.2 gives 480.
                float downTime = lastData.clearTime;
                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                {
                    downTime *= (1 - Client.Ins.MergeForest.MonthTicketPerTime);
                }
                // usePhysical is the actPoint of the current round's chop entry.
                usePhysical = this.GetItemData().actPoint;
                item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder,
                    this.goodsInfo.LeftCollectTimes, this.goodsInfo.LeftChopTimes,usePhysical, (int) downTime, up, down,
                    this.transform, item.goods, tmpWorker =>
                    {
                        this.WorkerAction(tmpWorker);
                    });
            }
        }

        /// <summary>
        /// Starts a round with the given worker. With more than one chop left, a coroutine runs it
        /// and ends in ChopTreeCallBack. Otherwise a deadline goes into NextFinishTime and a
        /// countdown tip calls ChopTreeCallBack, while Update also polls that deadline.
        /// </summary>
        private void WorkerAction(Worker _worker)
        {
            this.SetFXWorkingState(true);
            this.CutEffect();
            this.worker = _worker;
            // Set before the round starts so clicks during it return early and RefreshState treats
            // the stump as working.
            this.goodsInfo.IsChopping = true;
            if (this.goodsInfo.LeftChopTimes > 1)
                this.coroutineChop = this.StartCoroutine(this.StartWork(this.ChopTreeCallBack));
            else
            {
                var lastData = this.GetLastChopTimesItemData();
                float downTime = lastData.clearTime;
                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                {
                    downTime *= (1 - Client.Ins.MergeForest.MonthTicketPerTime);
                }
                // Same discounted clearTime as in OnClick; the deadline is kept on goodsInfo,
                // where Update and RefreshState read it.
                this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int) downTime;
                item.mHUDDisplay.InitTimeLeftTips(this.transform, item._spriteRenderer.sortingOrder,
                    this.goodsInfo.NextFinishTime, this, this.ChopTreeCallBack, -1, endRepair: false, useServerTime: false);
            }

            this.AddWorldTreeTaskProgress();
        }

        
        /// <summary>
        /// Ends the round and frees the worker; passed as the completion callback to both the
        /// coroutine and the countdown tip.
        /// </summary>
        private void ChopTreeCallBack()
        {
            this.WorkFinishCallBack();
            if (this.worker != null) this.worker.WorkDone(this.worker);
        }

        /// <summary>
        /// Speed-up callback: removes the countdown tip, then finishes the round at once, as
        /// ChopTreeCallBack does.
        /// </summary>
        private void SpeedWindow()
        {
            item.mHUDDisplay.DespawnTimeLeftTips();
            this.WorkFinishCallBack();
            if (this.worker != null) this.worker.WorkDone(this.worker);
        }

        public void SetFXWorkingState(bool isActive)
        {
            if (isActive)
            {
                if (this.FX_Working == null)
                    this.FX_Working = Singleton<EffectManager3D>.Ins.PlayEffectDontDespawn("FX/Collection",
                        this.transform.position, 0.5f, item.transform);
            }
            else
            {
                if (this.FX_Working != null)
                {
                    Singleton<EffectManager3D>.Ins.DeSpawn(this.FX_Working);
                    this.FX_Working = null;
                }
            }
        }

        /// <summary>
        /// Event adapter so RefreshState can be registered on EventRefreshChopTipsOnLoad; the event
        /// arguments are ignored.
        /// </summary>
        private void RefreshState(ClientEvent clientEvent, object[] arguments)
        {
            RefreshState();
        }

        /// <summary>
        /// Rebuilds the HUD from goodsInfo in priority order: pending rewards, then an ongoing
        /// chop, then the progress bar once at least one round is done.
        /// </summary>
        private void RefreshState()
        {
            if (this.goodsInfo.IsCanGetReward)
            {
                // With no chops left the tip shows a random entry of rewardIDList; the int
                // Random.Range excludes its max, so any index from 0 to Count - 1 can be picked.
                if (this.goodsInfo.LeftChopTimes <= 0)
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder,
                        this.rewardIDList[UnityEngine.Random.Range(0, this.rewardIDList.Count)], 0, this.BeforeClick);
                else
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder,
                        this.rewardID == 0
                            ? this.goodsInfo.RewardsArr[this.goodsInfo.RewardIndex]
                            : this.rewardID, 0,
                        this.BeforeClick);
                return;
            }

            if (this.goodsInfo.IsChopping)
            {
                // Only a final-round chop resumes after load, with a newly used worker and
                // countdown; a coroutine round in progress is reset to not chopping, and its
                // worker is not restored.
                if (this.goodsInfo.LeftChopTimes <= 1)
                {
                    this.SetFXWorkingState(true);
                    this.worker = Client.Ins.Worker.UseWorker(item.transform.position, false,
                        item._spriteRenderer.sortingOrder, item.transform);
                    item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                        this.goodsInfo.NextFinishTime, this, this.ChopTreeCallBack, -1, endRepair: false, useServerTime: false);
                }
                else
                {
                    this.goodsInfo.IsChopping = false;
                }

                return;
            }


            // LeftChopTimes below LeftCollectTimes means at least one round is done, so the
            // progress bar is shown.
            if (!this.goodsInfo.IsChopping && this.goodsInfo.LeftChopTimes < this.goodsInfo.LeftCollectTimes)
            {
                this.ClickRewardsCallback();
            }
        }

        /// <summary>
        /// The stump blocks while locked; GetRewards unlocks it on clearing, and Update unlocks it
        /// when the timed round ends.
        /// </summary>
        public override bool IsObstacle()
        {
            return this.goodsInfo.IsLock;
        }

        /// <summary>
        /// Undoes the event bindings from Init and removes the working effect.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            this.workDone -= this.WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(this.RefreshState);
            this.SetFXWorkingState(false);
        }


        /// <summary>
        /// 计算进度条数值
        /// </summary>
        /// <param name="time"></param>
        /// <param name="up"></param>
        /// <param name="down"></param>
        private void CalProgressValue(ref int time, ref float up, ref float down)
        {
            // Example: LeftCollectTimes 4 and LeftChopTimes 3 give time 2, one 0.25, up 0.5 and
            // down 0.75.
            time = this.goodsInfo.LeftChopTimes - 1;
            var one = 1f / this.goodsInfo.LeftCollectTimes;
            up = Math.Max(0, (time * one));
            down = Mathf.Min(up + one, 1);
        }

        private MergeForestChopData GetItemData()
        {
            // Chop entry for the current round, indexed by rounds already done; e.g. 4 collect
            // times with 3 left selects entry 1.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.PoolFlog,
                this.goodsInfo.LeftCollectTimes - this.goodsInfo.LeftChopTimes);
        }

        private MergeForestChopData GetLastChopTimesItemData()
        {
            // Entry of the final round, whose clearTime sets the wait for the timed round.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.PoolFlog,
                this.goodsInfo.LeftCollectTimes - 1);
        }

        public override void ClickEffect()
        {
            base.ClickEffect();
        }

        /// <summary>
        /// 取得奖励
        /// </summary>
        /// <param name="rewardsArr"></param>
        /// <param name="rewardNum"></param>
        private void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            //执行次数0 全部加载到操作盘上
            if (this.goodsInfo.LeftChopTimes <= 0)
            {
                // Clearing branch: the stump is unlocked and removed. Its area is saved before the
                // clears and used at the end to refresh that block's grid lock state.
                this.goodsInfo.IsLock = false;
                item.grassSprite.gameObject.SetActive(false);
                item.mHUDDisplay.DespawnRewardTips();
                var area = item.gameItemInfo.CurrentGridItem.gridInfo.Area;
                item.ClearGridData();
                item.ClearSelfData();
                item.DespawnItem();
                // KillTree fires for each param of tasks being done, then for this item's ID and
                // its type.
                var transList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
                for (var i = 0; i < transList.Count; i++) TaskEvent.EventKillTree.Trigger(transList[i]);
                TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
                TaskEvent.EventKillTree.Trigger((int) item.gameItemInfo.Type);


                for (var i = 0; i < this.rewardIDList.Count; i++)
                {
                    var changeID = Client.Ins.MergeForest.TokenChangeType(this.rewardIDList[i]);
                    var data = Client.Ins.MergeForest.GetItemDataFromIdMap(changeID);
                    // WoodBox rewards go to the target grid, or grid 0 when there is none; other
                    // rewards go to the grid chosen by GetGridInSameTypeAndLevel.
                    if (data.itemType == MergeForestItemType.WoodBox)
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                            targetGrid==null? Singleton<GameManager>.Ins.AllGridItems[0]: targetGrid,
                            item.gameObject.transform.position);
                    }
                    else
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                            Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(data.itemType, data.level, targetGrid),
                            item.gameObject.transform.position);
                    }
                }

                Client.Ins.MergeForest.RefreshBlockGridLockState((int) area);
            }
            else
            {
                // Drops are limited by empty grids. With none empty, a tip is shown and nothing
                // drops. With fewer than rewardNum, one reward drops per empty grid starting at
                // RewardIndex and the rest are kept. With enough, every reward from RewardIndex on
                // drops.
                var emptyGridCount = Singleton<GameManager>.Ins.EmptyGrids.Count;
                if (emptyGridCount <= 0)
                {
                    if (item.mHUDDisplay.rewardTips != null)
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    CommonTip.Show("GAME_BASEMINE_GETREWARDS".T(), false);
                }
                else if (emptyGridCount < rewardNum)
                {
                    if (item.mHUDDisplay.rewardTips != null)
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    CommonTip.Show("GAME_BASEMINE_GETREWARDS".T(), false);
                    // Example: 2 empty grids and 5 pending rewards at index 0 drop entries 0 and
                    // 1, zero them, and leave RewardIndex 2 and rewardNum 3.
                    for (var i = 0; i < emptyGridCount; i++)
                    {
                        var rewardID = rewardsArr[this.goodsInfo.RewardIndex];
                        rewardID = Client.Ins.MergeForest.TokenChangeType((rewardID));
                        var data = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardID);
                        TaskEvent.EventOnCreatPiece.Trigger(data.id);
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                            Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(data.itemType, data.level,
                                targetGrid),
                            item.gameObject.transform.position);
                        //每掉落一个让 rewardsArr 该地图奖励减少一个
                        rewardsArr[this.goodsInfo.RewardIndex] = 0;
                        this.goodsInfo.RewardIndex++;
                        rewardNum--;
                    }
                }
                else if (emptyGridCount >= rewardNum)
                {
                    if (item.mHUDDisplay != null) item.mHUDDisplay.DespawnRewardTips();
                    // Starts at RewardIndex so entries dropped by an earlier partial collection
                    // are skipped.
                    for (var i = this.goodsInfo.RewardIndex; i < rewardsArr.Length; i++)
                    {
                        var rewardID = rewardsArr[i];
                        rewardID = Client.Ins.MergeForest.TokenChangeType((rewardID));
                        var data = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardID);
                        TaskEvent.EventOnCreatPiece.Trigger(data.id);
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                            Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(data.itemType, data.level,
                                targetGrid),
                            item.gameObject.transform.position);
                        rewardsArr[i] = 0;
                    }

                    rewardNum = 0;
                }
            }

            // When rewardNum reaches 0, collecting ends: RewardIndex is reset and the progress bar
            // returns.
            this.goodsInfo.IsCanGetReward = rewardNum > 0;
            //掉落奖励结束
            if (!this.goodsInfo.IsCanGetReward)
            {
                this.goodsInfo.RewardIndex = 0;
                this.ClickRewardsCallback();
            }
        }

        /// <summary>
        /// 砍完一棵树
        /// </summary>
        private void WorkFinishCallBack()
        {
            // Effects stop before the early return, so a call with no chops left, such as the
            // second call from Update, still cleans them up.
            this.CancelCutEffect();
            this.SetFXWorkingState(false);
            if (this.goodsInfo.LeftChopTimes <= 0) return;
            var transList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.HitTree);
            for (var i = 0; i < transList.Count; i++) TaskEvent.EventHitTree.Trigger(transList[i]);
            TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);
            TaskEvent.EventHitTree.Trigger((int) item.gameItemInfo.Type);
            // Experience and the rolled rewards use the entry of the round just finished, because
            // LeftChopTimes is decremented only after them.
            this.AddCutExperience(this.GetItemData(), base.gameObject.transform);
            this.goodsInfo.IsChopping = false;

            //取得本次砍伐奖励
            this.goodsInfo.RewardsArr = this.GetRewards();

            // rewardNum starts as the full count; partial collections lower it together with
            // advancing RewardIndex.
            this.rewardNum = this.goodsInfo.RewardsArr.Length;
            this.goodsInfo.IsCanGetReward = true;
            // RefreshState then sees IsCanGetReward and shows the reward tip.
            this.goodsInfo.LeftChopTimes--;
            this.RefreshState();
        }

        /// <summary>
        ///     按配置随机生成本次奖励
        /// </summary>
        private int[] GetRewards()
        {
            List<int> rewards = new List<int>();

            // For each reward slot i, an amount in numMin[i]..numMax[i] inclusive is rolled, since
            // the int Random.Range excludes its max; e.g. 1 and 3 give 1, 2 or 3.
            for (int i = 0; i < GetItemData().reward.Count; i++)
            {
                var items = Client.Ins.Reward.GetChopRewards(
                    UnityEngine.Random.Range(GetItemData().numMin[i],GetItemData().numMax[i]+1),
                    GetItemData().reward[i]);

                for (int j = 0; j < items.Count; j++)
                {
                    rewards.Add(items[j]);
                }
            }

            // Copies the list into the array stored as RewardsArr.
            var temp = new int[rewards.Count];
            for (int i = 0; i < rewards.Count; i++)
            {
                temp[i] = rewards[i];
            }

            return temp;
        }

        /// <summary>
        /// 点击进度条
        /// </summary>
        private void ClickRewardsCallback()
        {
            // The progress bar appears only while the item and its HUD exist and chops remain.
            var time = 0;
            float up = 0, down = 0;
            this.CalProgressValue(ref time, ref up, ref down);
            if (item != null && item.mHUDDisplay != null && this.goodsInfo.LeftChopTimes > 0)
                item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up, down, goodsInfo.LeftCollectTimes);
        }

        /// <summary>
        /// Cancels a round without rewards: clears the chopping state and deadline, resets the item
        /// color from the fog lock, frees the worker and removes the countdown.
        /// </summary>
        public override void StopWorker()
        {
            this.CancelCutEffect();
            this.SetFXWorkingState(false);
            this.goodsInfo.IsChopping = false;
            this.goodsInfo.NextFinishTime = 0;
            item.SetColor(goodsInfo.IsFogAreaLock);
            if (this.worker != null) this.worker.WorkDone(this.worker);

            item.mHUDDisplay.DespawnTimeLeftTips();
        }

        private void ReduceFinishTime(int time)
        {
            this.goodsInfo.NextFinishTime -= time;
        }

        /// <summary>
        /// Sets the deadline to now and timer to 1, so the next Update ends the timed round;
        /// returns the new deadline.
        /// </summary>
        public override long ReduceFinishTime()
        {
            timer = 1;
            this. goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            return this.goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        /// <summary>
        /// Polls only a timed final round, once per second of summed frame time; past the deadline
        /// it unlocks, finishes the round and invokes workDone.
        /// </summary>
        public override void Update()
        {
            if (!this.goodsInfo.IsChopping || this.goodsInfo.LeftChopTimes > 1) return;
            this.timer += Time.deltaTime;
            if (this.timer >= 1)
            {
                this.timer = 0;
                if (DateTime.Now.ToTimeStamp() >= this.goodsInfo.NextFinishTime)
                {
                    this.goodsInfo.IsChopping = false;
                    this.goodsInfo.IsLock = false;
                    this.WorkFinishCallBack();
                    this.workDone?.Invoke();
                }
            }
        }

        /// <summary>
        /// 保存数据，目前已弃用
        /// </summary>
        public override void SaveData(JObject eachItem)
        {
        }

        public override void LoadData(JObject eachItem)
        {
        }

        public override void LoadData_New()
        {
            base.LoadData_New();
            // rewardNum is not saved. It is rebuilt from the saved array length and RewardIndex.
            if (this.goodsInfo.RewardsArr != null)
            {
                // Example: 5 saved rewards with RewardIndex 2 give rewardNum 3.
                rewardNum = this.goodsInfo.RewardsArr.Length - this.goodsInfo.RewardIndex;
            }
        }
    }
}
