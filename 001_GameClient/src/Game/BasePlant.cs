/*
 * Runs a producing plant on the board. A timer counts down to NextFinishTime; after that the plant
 * becomes collectable, rolls a batch of reward ids from its box data and shows a reward tip.
 * Clicking collects the batch onto empty grids, partly if space runs short. A full collection uses
 * up one collect, restarts the timer with the VIP-adjusted grow time and grants experience. While
 * it grows, a click shows a pick tip with the time left, shortened during the dance activity. When
 * no collects remain at max level, the item is removed and SpawnForLastCollect can replace it.
 */
using System;
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using System.Linq;
using Auth;
using UI;
using XPlugin.Data.Json;

namespace Game
{
    public class BasePlant : BaseGoods, ICropAble
    {
        /// <summary>
        /// Set by the first RefreshGoodsState; until then, OnClick does nothing past the base call.
        /// </summary>
        private bool isInitFinish;
        /// <summary>
        /// Starts at 1, so the first Update checks the finish time at once; ReduceFinishTime resets
        /// it to 1 for the same effect.
        /// </summary>
        protected float timer = 1f; //暂时用的 

        /// <summary>
        /// Count of rewards in goodsInfo.RewardsArr not yet placed; zero or less makes
        /// RefreshGoodsState roll a new batch.
        /// </summary>
        protected int rewardNum;//初始化的默认值

        /// <summary>
        /// Non-null only while the effect is shown, so SetFXProduceState does not spawn a second
        /// one.
        /// </summary>
        protected GameObject FX_Produce;//生产特效

        protected override void OnEnable() {
            base.OnEnable();
            // The handler is removed in OnDisable, which also destroys the production effect.
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(this.RefreshGoodsState);
        }

        protected override void OnDisable() {
            base.OnDisable();
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshGoodsState);
            SetFXProduceState(false);
        }

        //加载之后初始化这些
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
        }

        /// <summary>
        /// 显示特效
        /// </summary>
        /// <param name="isActive"></param>
        public void SetFXProduceState(bool isActive) {
            // Spawns the FullLevel effect under the item only if none exists, and destroys and
            // clears it when turned off; repeating a call with the same value changes nothing.
            if (isActive) {
                if (FX_Produce == null)
                {
                    FX_Produce = Singleton<FX.EffectManager3D>.Ins.PlayEffectDontDespawn("FX/FullLevel", Vector3.zero, 1f, item.transform, true);
                }
            }
            else {
                if (FX_Produce != null)
                {
                    Destroy(FX_Produce);
                    FX_Produce = null;

                }
            }
        }

        //点击
        public override void OnClick()
        {
            // After init, a collectable plant collects its batch, a plant with collects left shows
            // its production progress, and one with no collects left calls RemoveGoods.
            base.OnClick();
            if (!this.isInitFinish)
            {
                return;
            }
            Singleton<GameManager>.Ins.PickShowGoods = this;
            if (this.goodsInfo.IsCanCollect)
            {
                this.ChangeImage();
                this.CollectGoods();
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Collect);
                // During the first guide step, collecting removes the arrow tip and advances the
                // guide.
                if (GameClient.Client.Ins.Guide.IsGuiding && GameClient.Client.Ins.Guide.NowGuidingBigStep == 0)
                {
                    this.item.mHUDDisplay.DespawnArrowTips();
                    GameClient.Client.Ins.Guide.Guide1.UpStep(1);
                    GameClient.Client.Ins.Guide.Guide1.CheckGuide();
                }
                return;
            }
            if (this.goodsInfo.LeftCollectTimes > 0)
            {
                this.Produce();
                return;
            }
            this.RemoveGoods();

        }
        
        //状态更新
        private void RefreshGoodsState(ClientEvent clientEvent, object[] args)
        {
            // The overload it calls repeats this check.
            if (this.goodsInfo.IsFogAreaLock)
            {
                return;
            }
            this.RefreshGoodsState();
        }

        //恢复生产功能
        public void RenoveryCollectState()
        {
            // Public entry that re-runs RefreshGoodsState.
            this.RefreshGoodsState();
        }

        protected void RefreshGoodsState()
        {
            if (this.goodsInfo.IsFogAreaLock)
            {
                return;
            }
            // Init is marked done before the blocked-grid check, so a plant on a blocked grid
            // still accepts clicks; in that case only its reward tip is removed.
            this.isInitFinish = true;
            if (this.item.gameItemInfo.CurrentGridItem.IsBlock)
            {
                this.item.mHUDDisplay.DespawnRewardTips();
                return;
            }
            if (this.goodsInfo.IsCanCollect && !this.item.gameItemInfo.CurrentGridItem.IsBlock)
            {
                this.ChangeImage();
                this.ChangeProductImg();
                var boxData = GameClient.Client.Ins.Box.GetBoxData(this.item.gameItemInfo.ID);
                // The count is rolled between NumMin and NumMax inclusive on each refresh, but it
                // is used only when a new batch is rolled.
                int num = UnityEngine.Random.Range(boxData.NumMin, boxData.NumMax + 1);
                // A rewardNum of zero or less means no batch is in progress, for example after a
                // load with RewardIndex 0, so a fresh batch is rolled.
                if(rewardNum <= 0)
                {
                    this.goodsInfo.RewardsArr = GameClient.Client.Ins.Reward.GetChopRewards(num, boxData.RewardID).ToArray();
                    this.rewardNum = this.goodsInfo.RewardsArr.Length;
                }
                
                // Any zero slot not yet collected rerolls the whole array with the same count num,
                // and rewardNum and RewardIndex restart for the new batch.
                for (int i = this.goodsInfo.RewardIndex; i < this.goodsInfo.RewardsArr.Length; i++)
                {
                    if (this.goodsInfo.RewardsArr[i] == 0)
                    {
                        this.goodsInfo.RewardsArr = GameClient.Client.Ins.Reward.GetChopRewards(num, boxData.RewardID).ToArray();
                        this.rewardNum = this.goodsInfo.RewardsArr.Length;
                        this.goodsInfo.RewardIndex = 0;
                        break;
                    }
                }
                // Shows the reward tip and turns the production effect off while rewards wait.
                this.item.mHUDDisplay.InitRewardTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this.goodsInfo.RewardsArr[0],
                0, this.BeforeClick);
                this.SetFXProduceState(false);
            }
            else
            {
                // Still growing with collects left: refresh the sprites and show the production
                // effect.
                if(this.goodsInfo.LeftCollectTimes > 0)
                {
                    this.ChangeImage();
                    this.ChangeProductImg();
                    //FX
                    SetFXProduceState(true);
                }
                else if(this.item.gameItemInfo.Level == this.item.maxLevel) 
                {

                    // The grid is read before the item's grid data is cleared and is then passed
                    // to SpawnForLastCollect.
                    GridItem gridItem = this.item.gameItemInfo.CurrentGridItem;
                    this.item.ClearGridData();
                    this.item.ClearSelfData();
                    this.item.DespawnItem();
                    this.SpawnForLastCollect(gridItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Empty here; a subclass can place a replacement on the given grid.
        /// </summary>
        protected virtual void SpawnForLastCollect(GridItem grid) { }

        protected void WorkFinishCallBack()
        {
            // Called by Update once the grow timer ends.
            this.RefreshGoodsState();
        }
        //进度条
        protected void CalProgressValue(ref int time, ref float up, ref float down)
        {
            // Splits the bar by the item's configured times. Up is (LeftCollectTimes - 1) / times,
            // and down is LeftCollectTimes / times, capped at 1. For example, times 4 and
            // LeftCollectTimes 3 give time 2, up 0.5 and down 0.75.
            float type = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(this.item.gameItemInfo.ID).times;
            time = this.goodsInfo.LeftCollectTimes - 1;
            float part = time / type;
            up = Math.Max(0, part);
            down = Mathf.Min(1, this.goodsInfo.LeftCollectTimes / type);
        }
        //采集生产物品
        public bool Produce()
        {
            // Rolls RewardsArr and rewardNum again from the box data, then shows the pick tip with
            // the time left until NextFinishTime; it always returns false.
            int index3 = 0;
            float up = 0;
            float down = 0;
            this.CalProgressValue(ref index3, ref up, ref down);
            var data = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(this.item.gameItemInfo.ID);
            GameClient.BoxData boxData = GameClient.Client.Ins.Box.GetBoxData(this.item.gameItemInfo.ID);
            this.goodsInfo.RewardsArr = GameClient.Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(boxData.NumMin, boxData.NumMax + 1), boxData.RewardID).ToArray();
            this.rewardNum = this.goodsInfo.RewardsArr.Length;
            long remainTime = 0;
            // During the dance activity, growing time before a cutoff one second short of two days
            // after DanceOpenTime is shortened by RichSingPerTime. Any time after the cutoff
            // counts in full. For example, RichSingPerTime 0.5 with 100 left before the cutoff and
            // 40 after it gives floor(100 × 0.5) + 40 = 90.
            if (GameClient.Client.Ins.Activity.StartDance)
            {
                var danceEndTime = GameClient.Client.Ins.Activity.DanceOpenTime.ToDateTime();
                danceEndTime = danceEndTime.AddDays(2);
                long sTime = danceEndTime.AddSeconds(-1).ToTimeStamp();
                if (this.goodsInfo.NextFinishTime <= sTime)
                {
                    remainTime = this.goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();
                    remainTime = (long)Mathf.Floor(remainTime * (1 - GameClient.Client.Ins.MergeForest.RichSingPerTime));
                }
                else
                {
                    var diffSecond = this.goodsInfo.NextFinishTime - sTime;
                    
                    remainTime = sTime - DateTime.Now.ToTimeStamp();
                    remainTime = (long)Mathf.Floor(remainTime * (1 - GameClient.Client.Ins.MergeForest.RichSingPerTime));
                    remainTime += diffSecond;
                }
            }
            else
            {
                // Outside the activity, the tip shows the plain time left until NextFinishTime.
                remainTime = this.goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();
            }
            this.item.mHUDDisplay.InitPickTips(this.item.transform, this.item._spriteRenderer.sortingOrder,this.item.goods, remainTime, this.goodsInfo.LeftCollectTimes, data.times);
            return false;
        }

        public override long ReduceFinishTime()
        {
            // Resetting the timer to 1 makes the next Update check the finish time at once instead
            // of up to a second later.
            this.timer = 1f;
            this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            return this.goodsInfo.NextFinishTime;
        }
        public void SpeedUp(long time) {
            // Subtracts time from NextFinishTime, which brings collection closer by that amount.
            this.goodsInfo.NextFinishTime -= time;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }
        //初始状态下点击
        public bool RemoveGoods()
        {
            // Does nothing here and returns false.
            return false;
        }
        //获取材料
        protected void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            // Uses the same placement scheme as the mine, but the index lives in
            // goodsInfo.RewardIndex, ids are looked up without token mapping, and items spawn with
            // true as the fifth argument. When space runs short, it also tints the reward tip and
            // shows the full-grid message. For example, rewardNum 4 at RewardIndex 0 with 2 empty
            // grids places slots 0 and 1, leaving rewardNum 2 and RewardIndex 2.
            int emptyCount = Singleton<GameManager>.Ins.EmptyGrids.Count;
            if (emptyCount <= 0)
            {
                if (this.item.mHUDDisplay.rewardTips != null)
                {
                    this.item.mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
            }
            else if (emptyCount < rewardNum)
            {
                if (this.item.mHUDDisplay.rewardTips != null)
                {
                    this.item.mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                for (int i = 0; i < emptyCount; i++)
                {
                    int id = rewardsArr[this.goodsInfo.RewardIndex];
                    var itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(id);
                    Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                        Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, this.targetGrid), this.item.gameObject.transform.position, true);
                    rewardsArr[this.goodsInfo.RewardIndex] = 0;
                    this.goodsInfo.RewardIndex++;
                    rewardNum = rewardNum - 1;
                 }
            }
            else if (emptyCount >= rewardNum)
            {
                ExperienceModule.ExpChangeEvent?.Trigger();
                // Loops rewardNum times from RewardIndex, so exactly the remaining slots are
                // placed.
                for (int i = 0; i < rewardNum; i++)
                {
                    int id = rewardsArr[this.goodsInfo.RewardIndex];
                    var itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(id);
                    Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                        Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, this.targetGrid), this.item.gameObject.transform.position, true);
                    rewardsArr[this.goodsInfo.RewardIndex] = 0;
                    this.goodsInfo.RewardIndex++;
                }
                rewardNum = 0;
            }
        }
        //领取物品
        public bool CollectGoods()
        {
            // A complete collection resets RewardIndex, spends one collect, and sets
            // NextFinishTime to now plus the VIP-adjusted growTime. It then refreshes, removes the
            // reward tip and grants itemData.Exp; the method returns true only in that case.
            this.GetRewards(this.goodsInfo.RewardsArr, ref this.rewardNum);
            this.goodsInfo.IsCanCollect = rewardNum > 0;
            if (!this.goodsInfo.IsCanCollect)
            {
                this.goodsInfo.RewardIndex = 0;
                this.goodsInfo.LeftCollectTimes--;
                MergeForestItemData itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(this.item.gameItemInfo.ID);
                int subTime = Client.Ins.VIP.CalcVIPGrowTime(itemData.growTime);
                this.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + subTime;

                // IsCanCollect is now false, so the refresh shows the growth sprites and effect,
                // or removes the plant if that was its last collect at max level.
                this.RefreshGoodsState();
                this.item.mHUDDisplay.DespawnRewardTips();
                //获得建造经验
                
                AddCollectExperience(itemData, base.transform);

                return true;
            }
            return false;
        }
        //获得建造经验
        private void AddCollectExperience(MergeForestItemData data, Transform transform)
        {
            // Only a positive Exp is awarded, and only then is local data saved.
            if(data.Exp > 0)
            {
                Client.Ins.Experience.AddExpFly(data.Exp, transform != null, transform);
                Client.Ins.SaveLocalGameData();
            }
        }

        /// <summary>
        /// Empty hook that a subclass can use to change the product sprite during refresh.
        /// </summary>
        virtual public void ChangeProductImg()
        {

        }
        /// <summary>
        /// Empty hook; it also runs on each collect click.
        /// </summary>
        virtual public void ChangeImage()
        {

        }
        public override void SaveData(JObject eachItem)
        {
        }
        public override void LoadData(JObject eachItem)
        {
        }
        /// <summary>
        /// The plant's reward fields live in goodsInfo, so only rewardNum needs rebuilding here.
        /// </summary>
        public override void LoadData_New() {
            base.LoadData_New();
            // rewardNum is the count left after the saved RewardIndex, so a plant saved with index 0 rolls
            // a new batch on refresh.
            this.rewardNum = this.goodsInfo.RewardIndex > 0 ? this.goodsInfo.RewardsArr.Length - this.goodsInfo.RewardIndex : 0;
        }

        public override void Update()
        {
            // Polls only while growing with collects left. Once a second, it checks
            // NextFinishTime; when it is reached, the plant is marked collectable and refreshed,
            // which rolls the reward batch.
            if (this.goodsInfo.IsCanCollect || this.goodsInfo.LeftCollectTimes <= 0)
            {
                return;
            }
            this.timer += Time.deltaTime;
            if (this.timer >= 1f)
            {
                this.timer = 0f;
                if (DateTime.Now.ToTimeStamp() >= this.goodsInfo.NextFinishTime)
                {
                    this.goodsInfo.IsCanCollect = true;

                    this.WorkFinishCallBack();
                }
            }
        }
    }
}
