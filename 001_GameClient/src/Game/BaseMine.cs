/*
 * Runs a choppable mine on the board: a click shows chop tips, the chosen worker chops, and each
 * finished chop rolls a batch of reward ids. Further clicks place those rewards on empty grids
 * until the batch is used up. Chops other than the last finish after a two-second delay. The last
 * chop starts a countdown to NextFinishTime, which is checked once per second in Update or through
 * the HUD time tip callback. The batch state (isChopping, isCanGetReward, rewardsArr, rewardIndex,
 * rewardNum) is shared by these paths and is saved and loaded as JSON. When the last chop's
 * rewards are all placed, the item is removed and a level 1 WeakTreeMine is spawned in its place.
 */
using UnityEngine;
using GameClient;
using System;
using DG.Tweening;
using System.Linq;
using UI;
using XPlugin.Data.Json;
using Auth;
using System.Collections.Generic;
using NaughtyAttributes;
namespace Game
{
    /// <summary>
    /// Chop data lookups here all use ResourceType.Tree, keyed by the number of chops done so far,
    /// which is LeftCollectTimes minus LeftChopTimes.
    /// </summary>
    public class BaseMine : BaseGoods
    {
        protected const int ID = 80001;
        /// <summary>
        /// Set in ChopActipn when a worker is assigned, and cleared when a chop finishes or
        /// StopWork runs; while it is true, OnClick ignores clicks.
        /// </summary>
        public bool isChopping;
        /// <summary>
        /// True while rewardsArr still holds unplaced rewards; OnClick then collects instead of
        /// opening chop tips.
        /// </summary>
        protected bool isCanGetReward;
        /// <summary>
        /// Next slot of rewardsArr to place during partial collection; reset to 0 once the batch is
        /// fully placed.
        /// </summary>
        protected int rewardIndex;
        protected int[] rewardsArr;
        /// <summary>
        /// Count of rewards in rewardsArr not yet placed on the board.
        /// </summary>
        protected int rewardNum;
        /// <summary>
        /// Accumulates frame time so that Update compares timestamps only about once per second.
        /// </summary>
        protected float timer;
        /// <summary>
        /// Star level, 1 by default; it picks the experience per chop and, when it is not 1, caps
        /// the chop counts at 5.
        /// </summary>
        protected int stars = 1;
        /// <summary>
        /// Incremented when the last chop's rewards are collected; it is saved and loaded with the
        /// rest of the state.
        /// </summary>
        protected int totalChopTimes;
        /// <summary>
        /// Worker on this mine; released with WorkDone when a chop finishes, when StopWork runs, or
        /// after the last chop.
        /// </summary>
        protected Worker worker;

        /// <summary>
        /// Raised by Update when the timed last chop ends; Init subscribes WorkFinishCallBack to it
        /// and OnDisable unsubscribes it.
        /// </summary>
        protected event Action workDone;
        public override void Init(Item item)
        {
            base.Init(item);
            // Both hooks added here are undone in OnDisable.
            this.workDone += this.WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(this.RefreshState);
        }
        //加载之后初始化这些
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            // Runs two seconds after loading; CheckStar runs before the cap so that a subclass
            // override can set stars first.
            Utility.Ins.Delay(() =>
            {
                this.CheckStar();
                this.ChangeChopTimesByStars();
            }, 2f);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.workDone -= this.WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(this.RefreshState);
        }

        /// <summary>
        /// Rebuilds the HUD from saved flags after load. A pending batch shows the reward tip for
        /// the current slot. A running last chop restarts the cutting animation, gets a worker
        /// again and restarts the countdown tip. A running earlier chop is finished at once.
        /// Otherwise, if at least one chop has been done, ClickRewardsCallback runs.
        /// </summary>
        private void RefreshState(ClientEvent clientEvent, object[] args)
        {
            if (this.isCanGetReward)
            {
                this.item.mHUDDisplay.InitRewardTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this.rewardsArr[this.rewardIndex],
                         0, this.BeforeClick);
            }
            else if (this.isChopping)
            {
                if (this.goodsInfo.LeftChopTimes <= 1)
                {
                    // InvokeRepeating takes the method name as a string, so renaming
                    // OnCuttingAnimation breaks this call and the CancelInvoke in StopWork; the
                    // 0.6 s period matches one full animation cycle.
                    InvokeRepeating("OnCuttingAnimation", 0f, 0.6f);
                    this.worker = Client.Ins.Worker.UseWorker(this.item.transform.position, true, this.item._spriteRenderer.sortingOrder, this.item.transform, false);
                    this.item.mHUDDisplay.InitTimeLeftTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this.goodsInfo.NextFinishTime, this, () =>
                    {
                        this.WorkFinishCallBack();
                        this.worker?.WorkDone(this.worker);
                    });
                }
                else
                {
                    // Only a two-second delay runs for a non-final chop, so after a reload that
                    // chop is completed immediately.
                    this.WorkFinishCallBack();
                }
            }
            else if (!this.isChopping && this.goodsInfo.LeftChopTimes < this.goodsInfo.LeftCollectTimes)
            {
                this.ClickRewardsCallback();
            }
        }
        //点击
        public override void OnClick()
        {
            // Clicks are ignored while the area is locked or a chop is running.
            if (this.isAreaLock || this.isChopping)
                return;
            base.OnClick();
            if (this.isCanGetReward)
            {
                // A pending batch takes precedence, so the click places rewards instead of
                // starting a new chop.
                this.GetRewards(this.rewardsArr, ref this.rewardNum);
                return;
            }
            if (this.item.mHUDDisplay != null)
            {
                // With no chops left there is nothing more to start.
                if (this.goodsInfo.LeftChopTimes <= 0)
                    return;
                //进度条
                int time = 0;
                float up = 0;
                float down = 0;
                this.CalProgressValue(ref time, ref up, ref down);
                // Uses the data for the next chop, indexed by chops done: for example,
                // LeftCollectTimes 5 and LeftChopTimes 3 look up index 2. The tip's clear time
                // comes from index LeftCollectTimes - 1, which is the final chop.
                MergeForestChopData chopData = Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - this.goodsInfo.LeftChopTimes);
                // If the mine currently showing chop tips is a TreeMine, its tips are hidden
                // before this mine becomes ChopShowGoods.
                if (Singleton<GameManager>.Ins.ChopShowGoods != null)
                {
                    TreeMine treeMine = Singleton<GameManager>.Ins.ChopShowGoods as TreeMine;
                    if (treeMine != null)
                    {
                        treeMine.HiddenTips();
                    }
                }
                //3. 切换当前data
                Singleton<GameManager>.Ins.ChopShowGoods = this;
                //3. 更新data数据
                this.item.mHUDDisplay.InitChopTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this.goodsInfo.LeftCollectTimes,this.
                    goodsInfo.LeftChopTimes, chopData.actPoint,
                    Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - 1).clearTime, up, down, base.transform, this.item.goods, (worker) =>
                    {
                        // Runs when the chop tip hands back the worker chosen by the player.
                        ChopActipn(worker);
                    });
            }
        }

        /// <summary>
        /// Starts a chop with the given worker. Any chop but the last completes after two seconds
        /// and then releases the worker. The last chop instead sets NextFinishTime to now plus the
        /// final chop's clearTime and shows a countdown tip whose callback finishes the chop.
        /// </summary>
        private void ChopActipn(Worker _worker)
        {
            isChopping = true;
            worker = _worker;
            if (goodsInfo.LeftChopTimes > 1)
            {
                Utility.Ins.Delay(() => {
                    this.WorkFinishCallBack();
                    this.worker?.WorkDone(this.worker);
                }, 2);
                return;
            }
            Debug.Log("### 显示时间 最后一次砍伐");
            var chopData = Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - 1);
            // For example, a timestamp of 1000 with clearTime 300 gives NextFinishTime 1300;
            // Update and the countdown tip compare the current timestamp against this value.
            this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + chopData.clearTime;
            item.mHUDDisplay.InitTimeLeftTips(this.item.transform, this.item._spriteRenderer.sortingOrder,
                this.goodsInfo.NextFinishTime, this, () =>
                {
                    this.WorkFinishCallBack();
                    this.worker?.WorkDone(this.worker);
                });
        }

        //砍伐完成回调
        protected virtual void WorkFinishCallBack()
        {
            // Returns at once when no chops remain, so LeftChopTimes is never decremented below
            // zero here.
            if (this.goodsInfo.LeftChopTimes <= 0)
                return;
            this.isChopping = false;
            var chopData = GameClient.Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree,  this.goodsInfo.LeftCollectTimes - this.goodsInfo.LeftChopTimes);
            // The batch is rolled before LeftChopTimes is decremented, so GetRewards reads the
            // chop data of the chop that just finished.
            this.rewardsArr = this.GetRewards();
            this.rewardNum = this.rewardsArr.Length;
            this.isCanGetReward = true;
            // Each completed chop uses up one chop, and GetExpForEachChop then awards the
            // experience for it.
            this.goodsInfo.LeftChopTimes--;
            //建造经验
            this.GetExpForEachChop();
            // Shows the reward tip for the slot at rewardIndex, which is 0 after a fully collected
            // batch.
            this.item.mHUDDisplay.InitRewardTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this.rewardsArr[this.rewardIndex],
                     0, this.BeforeClick);
        }

        private int[] GetRewards()
        {
            List<int> rewardIds = new List<int>();
            // For each reward entry of the current chop data, the lists numMin, numMax and reward
            // are read at the same index i.
            for (int i = 0; i < this.GetItemData().reward.Count; i++)
            {
                // Random.Range with int bounds excludes the upper bound, hence the +1: numMin 1
                // and numMax 3 roll 1, 2 or 3 rewards from reward[i].
                List<int> reward = GameClient.Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(this.GetItemData().numMin[i], this.GetItemData().numMax[i] + 1), this.GetItemData().reward[i]);
                for (int j = 0; j < reward.Count; j++)
                {
                    rewardIds.Add(reward[j]);
                }
            }
            int[] rewardsArr = new int[rewardIds.Count];
            for (int i = 0; i < rewardIds.Count; i++)
            {
                rewardsArr[i] = rewardIds[i];
            }
            return rewardsArr;
        }

        public MergeForestChopData GetItemData()
        {
            // Returns the data for the next chop, so the result shifts each time LeftChopTimes
            // changes.
            return GameClient.Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, this.goodsInfo.LeftCollectTimes - this.goodsInfo.LeftChopTimes);
        }

        //获取材料
        protected void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            // Places rewards on empty grids. With no empty grid, it only shows a tip. With fewer
            // empty grids than rewards, it places one reward per empty grid starting at
            // rewardIndex and zeroes each placed slot. Otherwise it places every slot from
            // rewardIndex on and clears the reward tip. For example, 5 rewards and 2 empty grids
            // place slots 0 and 1, leaving rewardNum 3 and rewardIndex 2.
            int emptyCount = Singleton<GameManager>.Ins.EmptyGrids.Count;
            if (emptyCount <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"),false);
            }
            else if (emptyCount < rewardNum)
            {
                for (int i = 0; i < emptyCount; i++)
                {
                    int id = rewardsArr[this.rewardIndex];
                    // Ids go through TokenChangeType before the item data lookup.
                    id = GameClient.Client.Ins.MergeForest.TokenChangeType(id);
                    var itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(id);
                    // The item spawns from the mine's position into a grid chosen by
                    // GetGridInSameTypeAndLevel, based on its type, its level and targetGrid.
                    Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                        Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, this.targetGrid), this.item.gameObject.transform.position,false,0, false);
                    // Placed slots are zeroed so that the saved array shows which rewards are
                    // already out.
                    rewardsArr[this.rewardIndex] = 0;
                    this.rewardIndex++;
                    rewardNum = rewardNum - 1;
                }
            }
            else if (emptyCount >= rewardNum)
            {
                if (this.item.mHUDDisplay != null)
                {
                    this.item.mHUDDisplay.DespawnRewardTips();
                }
                // Starts at rewardIndex, so slots placed by an earlier partial collection are
                // skipped.
                for (int i = this.rewardIndex; i < rewardsArr.Length; i++)
                {
                    int id = rewardsArr[i];
                    id = GameClient.Client.Ins.MergeForest.TokenChangeType(id);
                    var itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(id);
                    Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                   Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, this.targetGrid), this.item.gameObject.transform.position, false, 0,false);
                    rewardsArr[i] = 0;
                }
                rewardNum = 0;
            }
            // Once every reward is placed, the index resets and the mine checks whether this was
            // the last chop.
            this.isCanGetReward = rewardNum > 0;
            if (!this.isCanGetReward)
            {
                this.rewardIndex = 0;
                this.ClickRewardsCallback();
                this.CheckIsLastChop();
            }
        }

        /// <summary>
        /// When no chops remain, it unlocks the goods, unlocks the grid if the item is an Item11,
        /// and releases the worker. It then clears the grid and self data, despawns the item, and
        /// spawns a level 1 WeakTreeMine.
        /// </summary>
        protected virtual void CheckIsLastChop()
        {
            if (this.goodsInfo.LeftChopTimes <= 0)
            {
                this.goodsInfo.IsLock = false;
                var tree = this.item as Item11;
                if(tree != null)
                {
                    tree.gameItemInfo.CurrentGridItem.UnlockGrid();
                }
                this.worker?.WorkDone(this.worker);
                this.item.ClearGridData();
                this.item.ClearSelfData();
                this.item.DespawnItem();
                this.totalChopTimes++;
                // The new item goes to targetGrid, or to the first entry of AllGridItems when
                // targetGrid is null.
                Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.WeakTreeMine, 1,
                    this.targetGrid != null ? this.targetGrid : Singleton<GameManager>.Ins.AllGridItems[0], this.item.gameObject.transform.position, false, 0,false);
            }
        }

        private void ClickRewardsCallback()
        {
            // When at least one chop remains, it computes the progress bar values; the results
            // stay local to this method.
            if (this.goodsInfo.LeftChopTimes < 1)
            {
                return;
            }
            int time = 0;
            float up = 0;
            float down = 0;
            this.CalProgressValue(ref time, ref up, ref down);
        }

        //减少CD时间
        private void ReduceFinishTime(int time)
        {
            // Subtracts time from NextFinishTime, which shortens the last chop's countdown by that
            // amount.
            this.goodsInfo.NextFinishTime -= time;
        }

        // 世界树调用，立即结束倒计时
        public virtual long ReduceFinishTime()
        {
            // Sets NextFinishTime to now, so the next once-per-second check in Update sees the
            // countdown as finished; it returns the new timestamp.
            this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            return this.goodsInfo.NextFinishTime;
        }

        /// <summary>
        /// 树苗树桩
        /// </summary>
        public void StopWork()
        {
            // Stops a chop without giving rewards: it clears isChopping and NextFinishTime,
            // releases the worker, stops the repeating animation and scales the item back to
            // normal.
            this.isChopping = false;
            this.goodsInfo.NextFinishTime = 0;
            this.worker?.WorkDone(this.worker);
            CancelInvoke("OnCuttingAnimation");
            OnCuttingDone();
        }
        //测试 改变砍伐次数
        private void ChangeChopTimesByStars()
        {
            // For any star level other than 1, caps both LeftChopTimes and LeftCollectTimes at 5;
            // for example, 8 and 10 become 5 and 5.
            if (this.stars != 1)
            {
                if (this.goodsInfo.LeftChopTimes > 5)
                {
                    this.goodsInfo.LeftChopTimes = 5;
                }
                if (this.goodsInfo.LeftCollectTimes > 5)
                {
                    this.goodsInfo.LeftCollectTimes = 5;
                }
            }
        }
        //进度条
        protected void CalProgressValue(ref int time, ref float up, ref float down)
        {
            // Splits the bar into LeftCollectTimes equal parts. Up is the share of chops left
            // after this one, and down adds one part, capped at 1. For example, LeftCollectTimes 5
            // and LeftChopTimes 3 give time 2, part 0.2, up 0.4 and down 0.6. LeftCollectTimes
            // must be above zero for the values to be finite.
            time = Mathf.Max(0, this.goodsInfo.LeftChopTimes - 1);
            float part = 1f / this.goodsInfo.LeftCollectTimes;
            up = Math.Max(0, time * part);
            down = Mathf.Min(up + part, 1);
        }
        //测试
        virtual public void CheckStar()
        {
        }
        //修改砍树次数
        public int ChangeChopLife()
        {
            // Maps stars to a chop count: 1 gives 5, 2 gives 10, and any other value gives 15.
            if (stars == 1)
                return 5;
            else if (stars == 2)
                return 10;
            else 
                return 15;
        }

        //根据砍树次数得到树的数目
        private void GetRewardData()
        {
            int total = this.goodsInfo.LeftCollectTimes;
            int indicator = this.goodsInfo.LeftChopTimes;
        }
        public override bool IsObstacle()
        {
            // Mines never count as obstacles.
            return false;
        }

        public void GetExpForEachChop()
        {
            // Awards 15, 25 or 35 experience for 1, 2 or 3 stars and saves local data; any other
            // star value awards nothing and skips the save.
            switch (stars)
            {
                case 1:
                    Client.Ins.Experience.AddExpFly(15, base.transform != null, base.transform);
                    break;
                case 2:
                    Client.Ins.Experience.AddExpFly(25, base.transform != null, base.transform);
                    break;
                case 3:
                    Client.Ins.Experience.AddExpFly(35, base.transform != null, base.transform);
                    break;
                default:
                    return;
            }
            Client.Ins.SaveLocalGameData();
        }

        public int ChopExperience()
        {
            // Returns 15 for one star, 20 for two stars and 25 for any other value.
            switch (stars)
            {
                case 1:
                    return 15;
                case 2:
                    return 20;
                default:
                    return 25;
            }
        }

        public override void HiddenTips()
        {
            // Despawns the chop and build tips; OnClick calls this on the previous ChopShowGoods
            // when it is a TreeMine.
            if (this.item.mHUDDisplay != null)
            {
                this.item.mHUDDisplay.DespawnChopTips();
                this.item.mHUDDisplay.DespawnBuildTips();
            }
        }

        //开始动画
        public virtual void OnCuttingAnimation()
        {
                // One squash-and-stretch cycle made of three 0.2 s scale tweens chained by
                // OnComplete, 0.6 s in total.
                item.transform.DOScale(new Vector3(1.1f, .85f, .9f), .2f).OnComplete(() =>
                {
                    item.transform.DOScale(new Vector3(.85f, 1.1f, .85f), .2f).OnComplete(() =>
                    {
                        item.transform.DOScale(new Vector3(1f, 1f, 1f), .2f);
                    });

                });
        }
        //完成动画
        public virtual void OnCuttingDone()
        {
            // Tweens the scale back to 1 over 0.2 s; StopWork calls this after cancelling the
            // repeating animation.
            item.transform.DOScale(new Vector3(1f, 1f, 1f), .2f);
            
        }


        public override void Update()
        {
            // Polls only while chopping with no chops left. Once a second, it compares now with
            // NextFinishTime. When that time is reached, it clears chopping, unlocks the goods and
            // the drop grid from SpawnGridForDrop, runs WorkFinishCallBack and raises workDone.
            if (!this.isChopping || this.goodsInfo.LeftChopTimes > 0)
            {
                return;
            }
            this.timer += Time.deltaTime;
            if (this.timer >= 1f)
            {
                this.timer = 0f;
                if (DateTime.Now.ToTimeStamp() >= this.goodsInfo.NextFinishTime)
                {
                    this.isChopping = false;
                    this.goodsInfo.IsLock = false;
                    this.item.SpawnGridForDrop().UnlockGrid();
                    this.WorkFinishCallBack();
                    if (this.workDone != null)
                    {
                        this.workDone.Invoke();
                    }
                }
            }
        }

        public override void SaveData(JObject eachItem)
        {
            // Writes the batch state; rewardIndex is written only when it is non-zero, and
            // LoadData defaults a missing value to 0.
            eachItem["isChopping"] = this.isChopping;
            eachItem["isCanGetReward"] = this.isCanGetReward;
            eachItem["stars"] = this.stars;
            eachItem["totalChopTimes"] = this.totalChopTimes;
            if (this.rewardIndex != 0)
            {
                eachItem["rewardIndex"] = this.rewardIndex;
            }

            // The rewards are saved with their placed slots already zeroed.
            JArray arr = new JArray(this.rewardsArr);
            eachItem["rewards"] = arr;


        }

        /// <summary>
        /// 从保存的数据中加载
        /// </summary>
        /// <param name="eachItem"></param>
        public override void LoadData(JObject eachItem)
        {
            // Missing keys fall back to defaults: the flags to false, stars to 1 and the counters
            // to 0.
            this.isChopping = eachItem["isChopping"].OptBool(false);
            this.isCanGetReward = eachItem["isCanGetReward"].OptBool(false);
            this.rewardIndex = eachItem["rewardIndex"].OptInt(0);
            this.stars = eachItem["stars"].OptInt(1);
            this.totalChopTimes = eachItem["totalChopTimes"].OptInt(0);
            JArray rewardsArr = eachItem["rewards"].OptArray();
            // Rebuilds rewardsArr element by element from the saved array.
            this.rewardsArr = new int[rewardsArr.Count];
            for (int i = 0; i < rewardsArr.Count; i++)
            {
                this.rewardsArr[i] = rewardsArr[i].AsInt();
            }

            // rewardNum is restored as the slots not yet placed by partial collection. For
            // example, 5 rewards with 2 placed load as rewardNum 3 and rewardIndex 2.
            this.rewardNum = this.rewardsArr.Length - this.rewardIndex;
        }
    }
}
