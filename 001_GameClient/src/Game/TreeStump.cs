/*
 * Drives a choppable tree stump on the merge board. Clicking it shows chop tips, a worker chops it
 * over several rounds, each round rolls reward pieces that the player then collects, and the last
 * round clears the tile and spawns the clear rewards. All chop progress is kept in goodsInfo
 * (LeftCollectTimes, LeftChopTimes, IsChopping, IsCanGetReward, RewardsArr, RewardIndex,
 * NextFinishTime), which the handlers read and update so the state can be rebuilt after a reload.
 * A chop started with more than one chop left runs in the base coroutine, while the last one is
 * timed against NextFinishTime and can be sped up. A round goes OnClick, WorkerAction,
 * WorkFinishCallBack and RefreshState, then OnClick again calls GetRewards; handlers registered in
 * Init are removed in OnDisable.
 */
namespace Game
{
    using System;
    using System.Collections.Generic;
    using FX;
    using GameClient;
    using UI;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class TreeStump : BaseStump
    {
        /// <summary>
        /// 工具间木墩
        /// </summary>
        private const int ToolRoomStumpIndex = 530;

        /// <summary>
        /// 野区木墩
        /// </summary>
        private const int WildAreaStumpIndex = 479;

        /// <summary>
        /// Count of rolled pieces from the current round still waiting to be collected; GetRewards
        /// lowers it as pieces are placed, and it decides IsCanGetReward. It is rebuilt in
        /// LoadData_New.
        /// </summary>
        private int rewardNum;

        /// <summary>
        /// Seconds accumulated by Update so the finish time is checked about once per second;
        /// ReduceFinishTime sets it to 1 to force a check on the next frame.
        /// </summary>
        private float timer = 0;

        /// <summary>
        /// When non-zero, RefreshState shows this id on the reward tip instead of
        /// RewardsArr[RewardIndex].
        /// </summary>
        private int rewardID;

        /// <summary>
        /// Subscribed to WorkFinishCallBack in Init and unsubscribed in OnDisable.
        /// </summary>
        private event Action workDone;

        /// <summary>
        /// 工人
        /// </summary>
        private Worker _worker;

        /// <summary>
        /// Reward ids for fully clearing the stump. RefreshState shows a random one as the final
        /// tip, and the final GetRewards spawns all of them.
        /// </summary>
        List<int> rewardIDList = new List<int>();

        /// <summary>
        /// 砍树特效
        /// </summary>
        protected GameObject FX_Working;

        #region init
        public override void Init(Item item)
        {
            base.Init(item);

            MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);

            // Takes the clear reward of the chop entry at index times - 1, the last chop; for
            // example, an item with times 3 uses entry 2.
            rewardIDList = Client.Ins.Reward.GetRewards(Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, itemData.times - 1).clear);

            this.workDone += this.WorkFinishCallBack;
            // Lets a load-time refresh rebuild the tip, countdown and worker from the saved
            // goodsInfo.
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }
        #endregion

        #region event handler
        /// <summary>
        /// Routes a click by state: a pending timer opens the speed-up window, an active chop stops
        /// here, uncollected rewards are collected, and otherwise the chop tips offer the next
        /// round.
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();

            item.mHUDDisplay.DespawnArrowTips();

            // The gap uses the same units that WorkerAction adds from clearTime. This check runs
            // before the IsChopping return, so the window can open while the final chop is still
            // running.
            if (this.goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 30)
            {
                SpeedBuildWindow.Show(this, this.goodsInfo.NextFinishTime, this.SpeedWindow);
            }

            if (this.goodsInfo.IsChopping)
            {
                return;
            }

            if (this.goodsInfo.IsCanGetReward)
            {
                Singleton<GameManager>.Ins.ClickItemPos = item.transform.position;
                this.GetRewards(this.goodsInfo.RewardsArr, ref this.rewardNum);
            }
            else
            {
                if (item.mHUDDisplay != null)
                {
                    int time = 0;
                    float up = 0;
                    float down = 0;
                    // Gives the HP bar band for the current chop; see CalProgressValue.
                    this.CalProgressValue(ref time, ref up, ref down);
                    item.mHUDDisplay.DespawnHPProgressTips();
                    Singleton<GameManager>.Ins.ChopShowGoods = this;
                    MergeForestChopData currLv = GetLastChopTimesItemData();

                    // The duration always comes from the last chop's data, because only that chop
                    // is timed. With the month card it shrinks by MonthTicketPerTime; for example,
                    // 100 with a factor of 0.2 becomes 80.
                    float cleartime = currLv.clearTime;
                    if (Client.Ins.Shop.GetMonthBCardIsOpen())
                        cleartime *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;
                    // The cost shown is that of the chop about to start, indexed by the number of
                    // chops already done.
                    this.usePhysical = this.GetItemData().actPoint;

                    item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder,
                        this.goodsInfo.LeftCollectTimes, this.goodsInfo.LeftChopTimes, this.usePhysical, (int)cleartime, up, down, this.transform, item.goods, (Worker _worker) =>
                        {
                            // The tip passes back the worker that accepted the job.
                            this.WorkerAction(_worker);
                        });
                }
            }
        }

        /// <summary>
        /// Starts one chop round. The effect and IsChopping are set first, so a click during the
        /// work returns early in OnClick.
        /// </summary>
        private void WorkerAction(Worker _worker)
        {
            this.SetFXWorkingState(true);
            this._worker = _worker;
            this.goodsInfo.IsChopping = true;
            base.CutEffect();
            // With more than one chop left, the round runs in the base coroutine. With one left,
            // it becomes the timed final chop whose end is stored in NextFinishTime, so
            // RefreshState can resume it after a reload.
            if (this.goodsInfo.LeftChopTimes > 1)
            {
                this.coroutineChop = this.StartCoroutine(this.StartWork(this.ChopTreeCallBack));
            }
            else
            {
                MergeForestChopData currLv = GetLastChopTimesItemData();

                float cleartime = currLv.clearTime;

                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                    cleartime *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;

                // The cast truncates, so 80.7 becomes 80.
                this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)cleartime;
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                    this.goodsInfo.NextFinishTime, this, this.ChopTreeCallBack);

            }

            // Counted when a round starts, not when it ends.
            AddWorldTreeTaskProgress();
        }

        private void ChopTreeCallBack()
        {
            WorkFinishCallBack();
            // Returns the worker only after the round-finish logic has run.
            _worker?.WorkDone(_worker);
        }

        /// <summary>
        /// 加速界面，是用于最后一次砍的时候，回调函数和砍树的回调不一样
        /// </summary>
        private void SpeedWindow()
        {
            // Same finish as ChopTreeCallBack, plus removal of the countdown tip that
            // InitTimeLeftTips created.
            item.mHUDDisplay.DespawnTimeLeftTips();
            WorkFinishCallBack();
            _worker?.WorkDone(_worker);
        }

        /// <summary>
        /// Keeps at most one collection effect. Turning it on while one exists does nothing;
        /// turning it off despawns the effect and nulls the reference so a later call can spawn it
        /// again.
        /// </summary>
        public void SetFXWorkingState(bool isActive)
        {
            if (isActive)
            {
                if (FX_Working == null)
                {
                    FX_Working = Singleton<EffectManager3D>.Ins.PlayEffectDontDespawn("FX/Collection", transform.position, 0.5f, item.transform, false);
                }
            }
            else
            {
                if (FX_Working != null)
                {
                    Singleton<EffectManager3D>.Ins.DeSpawn(FX_Working);
                    FX_Working = null;
                }
            }
        }
        #endregion

        #region player function
        private void RefreshState(ClientEvent clientEvent, object[] arguments)
        {
            // Adapter with the event handler signature; the arguments are ignored.
            this.RefreshState();
        }

        /// <summary>
        /// Rebuilds the HUD from goodsInfo. It is called from the load event and after each
        /// finished round.
        /// </summary>
        private void RefreshState()
        {
            if (this.goodsInfo.IsCanGetReward)
            {
                if (this.goodsInfo.LeftChopTimes <= 0)
                {
                    // A random clear reward is only shown as the tip icon; collecting spawns the
                    // whole list.
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardIDList[UnityEngine.Random.Range(0, rewardIDList.Count)], 0, this.BeforeClick);
                }
                else
                {
                    // Shows the next uncollected piece, RewardsArr[RewardIndex], unless rewardID
                    // is set.
                    item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardID == 0 ? this.goodsInfo.RewardsArr[this.goodsInfo.RewardIndex] : rewardID, 0, this.BeforeClick);
                }
            }
            else if (this.goodsInfo.IsChopping)
            {
                // 刷新到中间的时候出现
                if (this.goodsInfo.LeftChopTimes <= 1)
                {
                    // A saved chop with at most one chop left is the timed final chop, so the
                    // effect, the countdown and a worker are restored.
                    this.SetFXWorkingState(true);
                    item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                        this.goodsInfo.NextFinishTime, this, this.ChopTreeCallBack);
                    this._worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, this.item.transform);
                }
                else
                {
                    // A multi-chop round ran in a coroutine that cannot be resumed, so only its
                    // flag is cleared.
                    this.goodsInfo.IsChopping = false;
                }
            }
            else
            {
                // Shows the HP bar only after at least one chop has been done.
                if (!this.goodsInfo.IsChopping && this.goodsInfo.LeftChopTimes < this.goodsInfo.LeftCollectTimes)
                {
                    this.ClickRewardsCallback();
                }
            }
        }

        public override bool IsObstacle()
        {
            // The tile blocks only while the stump is locked; the final collection and the Update
            // timer clear IsLock.
            return this.goodsInfo.IsLock;
        }

        protected override void OnDisable()
        {
            // Undoes the registrations made in Init and drops the effect.
            base.OnDisable();
            this.workDone -= this.WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);

            SetFXWorkingState(false);
        }
        #endregion

        #region logic function
        private void CalProgressValue(ref int time, ref float up, ref float down)
        {
            // 1  2  3
            time = this.goodsInfo.LeftChopTimes - 1;
            // Splits the bar into LeftCollectTimes equal bands and returns the current band: up is
            // (LeftChopTimes - 1) bands and down is one band higher, capped at 1. For example, 3
            // collects with 2 chops left gives up 0.333 and down 0.667; with 0 left, time is -1
            // and up is clamped to 0.
            float value = 1f / this.goodsInfo.LeftCollectTimes;
            up = Math.Max(0, time * value);
            down = Mathf.Min(up + value, 1);
        }


        //点击时获取对应的数据
        private MergeForestChopData GetItemData()
        {
            // The index equals the number of chops already done: 3 collects with 3 left gives
            // entry 0, and after one chop, entry 1.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - this.goodsInfo.LeftChopTimes);
        }

        //点击开始砍时 获取对上一级的数据，用来设置计时
        private MergeForestChopData GetLastChopTimesItemData()
        {
            // Always the last entry, which holds the timed final chop's clearTime.
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - 1);
        }

        public override void ClickEffect()
        {
            base.ClickEffect();
        }

        /// <summary>
        /// 获取奖励
        /// </summary>
        /// <param name="rewardsArr"></param>
        private void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            //砍到最后一次
            if (this.goodsInfo.LeftChopTimes <= 0)
            {
                //需要优先处理石砖块特殊引导
                int itemId = item.gameItemInfo.nowIndex;
                // At these two stump positions a guide step is queued, unless Guide10 has ended or
                // IsStayGuide reports true.
                if (itemId == ToolRoomStumpIndex ||
                    itemId == WildAreaStumpIndex)
                {
                    if (!Client.Ins.Guide.Guide10.IsGuideEnd() && !Client.Ins.Guide.Guide10.IsStayGuide())
                    {
                        Client.Ins.DialogQueue?.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding(9); }, DialogType.Guide, "圆木石砖引导", false);
                    }
                }

                this.goodsInfo.IsLock = false;
                item.grassSprite.gameObject.SetActive(false);

                item.mHUDDisplay.DespawnRewardTips();

                // The area is read before ClearGridData and ClearSelfData run; after spawning, it
                // is used to refresh block lock states.
                GridArea area = item.gameItemInfo.CurrentGridItem.gridInfo.Area;

                item.ClearGridData();
                item.ClearSelfData();

                item.DespawnItem();

                //世界树任务，树砍完后出现次数
                List<int> ls = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
                // Every KillTree task in progress gets its parameter, then the item id and item
                // type are triggered as well.
                for (int i = 0; i < ls.Count; i++)
                {
                    TaskEvent.EventKillTree.Trigger(ls[i]);
                }
                TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
                TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);

                for (int i = 0; i < rewardIDList.Count; i++)
                {
                    // 转成服务器配表中的id
                    int newId = Client.Ins.MergeForest.TokenChangeType(rewardIDList[i]);
                    MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(newId);
                    // Wood boxes go to targetGrid, or to the first board grid when none is set;
                    // other pieces go to the grid that GetGridInSameTypeAndLevel returns.
                    if (data.itemType == MergeForestItemType.WoodBox)
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level, targetGrid == null ? Singleton<GameManager>.Ins.AllGridItems[0] : targetGrid, item.gameObject.transform.position, true);
                    }
                    else
                    {
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level, Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(data.itemType, data.level, targetGrid), item.gameObject.transform.position, true);
                    }
                }

                Client.Ins.MergeForest.RefreshBlockGridLockState((int)area);
            }
            else
            {
                int emtpyGridNum = Singleton<GameManager>.Ins.EmptyGrids.Count;
                // With no empty grid nothing is granted; the tip colour is switched and a message
                // is shown.
                if (emtpyGridNum <= 0)
                {
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        this.item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                }
                else if (emtpyGridNum < rewardNum)
                {
                    // Grants as many pieces as there are empty grids, starting at RewardIndex,
                    // zeroing each slot and advancing RewardIndex so a later click resumes there.
                    // For example, 3 pending with 2 empty grids spawns 2, moves RewardIndex from 0
                    // to 2 and leaves rewardNum at 1.
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        this.item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }

                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                    for (int i = 0; i < emtpyGridNum; i++)
                    {
                        int rewardID = rewardsArr[this.goodsInfo.RewardIndex];
                        // 转成服务器配表中的id
                        rewardID = Client.Ins.MergeForest.TokenChangeType(rewardID);
                        MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardID);

                        //触发创建道具
                        TaskEvent.EventOnCreatPiece.Trigger(itemData.id);

                        Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level, Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid), item.gameObject.transform.position, true);

                        rewardsArr[this.goodsInfo.RewardIndex] = 0;
                        this.goodsInfo.RewardIndex++;
                        rewardNum--;
                    }
                }
                else if (emtpyGridNum >= rewardNum)
                {
                    // With enough room, everything from RewardIndex to the end is spawned and
                    // rewardNum becomes 0.
                    if (item.mHUDDisplay != null)
                    {
                        item.mHUDDisplay.DespawnRewardTips();
                    }

                    for (int i = this.goodsInfo.RewardIndex; i < rewardsArr.Length; i++)
                    {
                        int rewardID = rewardsArr[i];
                        // 转成服务器配表中的id
                        rewardID = Client.Ins.MergeForest.TokenChangeType(rewardID);
                        MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(rewardID);

                        //触发创建道具
                        TaskEvent.EventOnCreatPiece.Trigger(itemData.id);

                        Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level, Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid), item.gameObject.transform.position, true);
                        rewardsArr[i] = 0;
                    }

                    rewardNum = 0;
                }
            }

            // Once nothing is pending, RewardIndex resets for the next round's array and the HP
            // bar returns.
            this.goodsInfo.IsCanGetReward = rewardNum > 0;
            if (!this.goodsInfo.IsCanGetReward)
            {
                this.goodsInfo.RewardIndex = 0;
                this.ClickRewardsCallback();
            }
        }

        private void WorkFinishCallBack()
        {
            base.CancelCutEffect();
            SetFXWorkingState(false);

            Debug.Log(this.goodsInfo.LeftChopTimes.ToString() + "TimeLeftTips===");
            //砍到最后一次，砍断出现奖励
            if (this.goodsInfo.LeftChopTimes <= 0)
            {
                // With no chops left, the item is removed from the board.
                item.DespawnItem();

                item.ClearGridData();
                item.ClearSelfData();
            }
            else
            {
                //砍一次
                List<int> ls = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.HitTree);
                for (int i = 0; i < ls.Count; i++)
                {
                    TaskEvent.EventHitTree.Trigger(ls[i]);
                }
                TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);

                // Experience and the reward roll use GetItemData before LeftChopTimes is
                // decremented, so both come from the chop that just finished.
                this.AddCutExperience(this.GetItemData(), this.gameObject.transform);

                this.goodsInfo.IsChopping = false;

                this.goodsInfo.RewardsArr = this.GetRewards();
                this.rewardNum = this.goodsInfo.RewardsArr.Length;
                this.goodsInfo.IsCanGetReward = true;
                this.goodsInfo.LeftChopTimes -= 1;

                // Shows the first rolled piece as the reward tip.
                this.RefreshState();
            }
        }

        private int[] GetRewards()
        {
            // For each reward entry i, rolls a count from numMin[i] to numMax[i] inclusive (the +1
            // is needed because the int Random.Range excludes its max) and appends the ids
            // GetChopRewards returns. For example, min 1 and max 2 calls Range(1, 3), which yields
            // 1 or 2.
            List<int> resultLs = new List<int>();
            for (int i = 0; i < this.GetItemData().reward.Count; i++)
            {
                List<int> cahopReward =
                    Client.Ins.Reward.GetChopRewards(
                        Random.Range(this.GetItemData().numMin[i], this.GetItemData().numMax[i] + 1),
                        this.GetItemData().reward[i]);
                for (int j = 0; j < cahopReward.Count; j++)
                {
                    resultLs.Add(cahopReward[j]);
                }
            }

            int[] resultArr = new int[resultLs.Count];
            for (int i = 0; i < resultLs.Count; i++)
            {
                resultArr[i] = resultLs[i];
            }

            return resultArr;
        }

        private void ClickRewardsCallback()
        {
            int time = 0;
            float up = 0;
            float down = 0;
            this.CalProgressValue(ref time, ref up, ref down);

            // Draws nothing for a cleared stump or an item without a HUD.
            if (item != null && item.mHUDDisplay != null)
            {
                if (this.goodsInfo.LeftChopTimes > 0)
                {
                    item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up, down,
                        this.goodsInfo.LeftCollectTimes);
                }
            }
        }

        public override void StopWorker()
        {
            // Aborts the current round and clears NextFinishTime, then restores the item colour
            // for its fog lock, returns the worker and removes the countdown; LeftChopTimes and
            // rewards are left as they are.
            base.CancelCutEffect();
            SetFXWorkingState(false);
            this.goodsInfo.IsChopping = false;
            this.goodsInfo.NextFinishTime = 0;

            item.SetColor(this.goodsInfo.IsFogAreaLock);
            _worker?.WorkDone(_worker);
            item.mHUDDisplay.DespawnTimeLeftTips();
        }

        private void ReduceFinishTime(int time)
        {
            // Moves the finish earlier by the given amount.
            this.goodsInfo.NextFinishTime -= time;
        }

        public override long ReduceFinishTime()
        {
            // Finishes the final chop now and sets timer to 1 so the next Update checks at once;
            // returns the new finish time.
            this.timer = 1;
            this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            return this.goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        public override void Update()
        {
            // Active only during the timed final chop: about once per second, once the finish time
            // has passed, it clears IsChopping and IsLock. Finishing the round itself is left to
            // the ChopTreeCallBack given to InitTimeLeftTips.
            if (this.goodsInfo.IsChopping && this.goodsInfo.LeftChopTimes <= 1)
            {
                this.timer += Time.deltaTime;
                if (this.timer >= 1)
                {
                    this.timer = 0;
                    if (DateTime.Now.ToTimeStamp() >= this.goodsInfo.NextFinishTime)
                    {
                        this.goodsInfo.IsChopping = false;
                        this.goodsInfo.IsLock = false;
                    }
                }
            }
        }

        /// <summary>
        /// Left empty; the stump's state is kept in goodsInfo.
        /// </summary>
        public override void SaveData(XPlugin.Data.Json.JObject eachItem)
        {

        }

        public override void LoadData(XPlugin.Data.Json.JObject eachItem)
        {

        }

        public override void LoadData_New()
        {
            base.LoadData_New();


            // For example, 5 rolled pieces with RewardIndex 2 restores rewardNum to 3.
            if (this.goodsInfo.RewardsArr != null)
            {
                // rewardNum is not saved, so it is rebuilt from the saved array and RewardIndex.
                this.rewardNum = this.goodsInfo.RewardsArr.Length - this.goodsInfo.RewardIndex;
            }
        }
        #endregion
    }

}
