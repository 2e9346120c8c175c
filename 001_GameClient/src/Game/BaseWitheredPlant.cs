/*
 * Runs the chop-and-collect cycle for withered plants that sit fixed on the board. A click with no
 * pending reward opens chop tips. When a worker is assigned, goodsInfo records chopping and a
 * deadline on the local clock, and the countdown's callback calls WorkFinishCallBack, which rolls
 * a reward array, marks it collectable and uses one chop. The next click places rewards on empty
 * grids, only some of them when grids run short; when all fit, the plant despawns and kill-tree
 * task events fire. Persistent state lives in goodsInfo, and RefreshState redraws the reward tip
 * or the countdown after a load event.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using Random = UnityEngine.Random;
using UI;
using XPlugin.Data.Json;

namespace Game
{
    /// <summary>
    /// 枯萎的物品基类，枯萎的物品就是可以放置在世界地图上，不可拖拽的带等级物品的基类
    /// </summary>
    public class BaseWitheredPlant : BaseGoods
    {
        /// <summary>
        /// Count of rewards still to place. It is not saved; WorkFinishCallBack sets it from the
        /// rolled array and LoadData_New rebuilds it.
        /// </summary>
        protected int rewardNum;
        /// <summary>
        /// Accumulator for the once-a-second check in Update.
        /// </summary>
        protected float timer = 0;

        /// <summary>
        /// Handle of the working effect, kept so the effect is spawned only once and despawned
        /// through the same handle.
        /// </summary>
        protected GameObject FX_Working;

        /// <summary>
        /// Invoked by Update after a timed finish; Init subscribes WorkFinishCallBack and OnDisable
        /// unsubscribes it.
        /// </summary>
        protected event Action workDone;
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init(Item item)
        {
            base.Init(item);
            workDone += WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }

        public void SetFXWorkingState(bool isActive)
        {
            // A second activation keeps the existing effect, and deactivation despawns the effect
            // and clears the handle.
            if (isActive)
            {
                if (FX_Working == null)
                {
                    FX_Working = Singleton<EffectManager3D>.Ins.PlayEffectDontDespawn("FX/Collection",transform.position, 0.5f, item.transform, false);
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
        /// <summary>
        /// Rebuilds the HUD from saved goodsInfo. A pending reward shows the reward tip. A chop in
        /// progress takes a worker and restarts the effect and the countdown.
        /// </summary>
        protected void RefreshState()
        {
            if (goodsInfo.IsCanGetReward)
            {
                item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder,
                    goodsInfo.RewardsArr[goodsInfo.RewardIndex],0,
                    BeforeClick);
            }
            else
            {
                if (goodsInfo.IsChopping)
                {
                    // No worker is held after a load, so one is taken for the restored chop; the
                    // completion callback below releases it.
                    var worker = GameClient.Client.Ins.Worker.UseWorker(item.transform.position, false,
                        item._spriteRenderer.sortingOrder, item.transform, false);
                    SetFXWorkingState(true);
                    item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                        this, () =>
                        {
                            // Finishing order: roll rewards and show the reward tip, release the
                            // worker, then remove the countdown.
                            WorkFinishCallBack();
                            worker?.WorkDone(worker);
                            item.mHUDDisplay.DespawnTimeLeftTips();
                        });
                }
            }
        }
        
        /// <summary>
        /// 刷新状态
        /// </summary>
        protected void RefreshState(ClientEvent clientEvent, object[] args)
        {
            RefreshState();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            workDone -= WorkFinishCallBack;
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
            SetFXWorkingState(false);
        }

        public override void OnClick()
        {
            // A plant that is being chopped ignores clicks until its countdown completes.
            if (isAreaLock ||goodsInfo.IsChopping)
            {
                return;
            }

            base.OnClick();

            if (goodsInfo.IsCanGetReward)
            {
                //领取物品
                GetRewards(goodsInfo.RewardsArr, ref rewardNum);
            }
            else
            {
                if (item.mHUDDisplay != null)
                {
                    //显示UI
                    Singleton<GameManager>.Ins.ChopShowGoods = this;
                    // Chop data is looked up for times 0, whatever the number of chops left.
                    var chopData = Client.Ins.MergeForest.GetChopDataByTypeAndTimes((ResourceType)item.gameItemInfo.Type, 0);
                    item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, 0, 1, 5, 15,
                        1, chopData.clearTime, item.transform, this, worker =>
                        {
                            AddWorldTreeTaskProgress();
                            SetFXWorkingState(true);
                            goodsInfo.IsChopping = true;
                            // The deadline is a local-clock timestamp; ReduceFinishTime and Update
                            // compare against the same clock.
                            goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(DateTime.Now) + chopData.clearTime;
                            
                            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                                this, () =>
                                {
                                    WorkFinishCallBack();
                                    worker?.WorkDone(worker);
                                });
                        });
                }
            }
        }
        /// <summary>
        /// 增加世界树任务进度
        /// </summary>
        private void AddWorldTreeTaskProgress()
        {
            Debug.Log("触发世界树砍伐任务");
            // Two world-tree task entries each advance by one for every chop started.
            Client.Ins.WorldTree.TriggerCurrentTask(2, 1);
            Client.Ins.WorldTree.TriggerCurrentTask(7, 1);
        }

        /// <summary>
        /// 完成砍伐
        /// </summary>
        protected void WorkFinishCallBack()
        {
            SetFXWorkingState(false);
            // With no chops left, only the effect is stopped; the chopping and reward state stay
            // as they are.
            if (goodsInfo.LeftChopTimes <= 0) return;
            //完成砍伐后继续砍伐下一份剩余点击次数的数据
            goodsInfo.IsChopping = false;
            //根据剩余砍伐树次数重新刷新掉落奖励数量
            goodsInfo.RewardsArr = GetClearRewards();
            // rewardNum follows the freshly rolled array, none of which has been collected yet.
            rewardNum = goodsInfo.RewardsArr.Length;
            
            
            goodsInfo.IsCanGetReward = true;
            // One chop is used per completion. RefreshState then shows the reward tip, because
            // IsCanGetReward is now true.
            goodsInfo.LeftChopTimes--;
            RefreshState();
        }

        private MergeForestChopData GetItemData()
        {
            return Client.Ins.MergeForest.GetChopDataByTypeAndTimes((ResourceType)item.gameItemInfo.Type, 0);
        }

        public int[] GetClearRewards()
        {
            var rewardsList = new List<int>(20);
            // Each reward entry i rolls a count with Random.Range(numMin[i], numMax[i]), whose
            // integer form excludes the maximum, so 1 and 3 give 1 or 2. The rewards from all
            // entries are flattened into one array.
            for (int i = 0; i < GetItemData().reward.Count; i++)
            {
                var rewardForest = Client.Ins.Reward.GetChopRewards(Random.Range(GetItemData().numMin[i], GetItemData().numMax[i]), GetItemData().reward[i]);
                for (int j = 0; j < rewardForest.Count; j++)
                {
                    rewardsList.Add(rewardForest[j]);
                }
            }

            var reward = new int[rewardsList.Count];
            for (int i = 0; i < rewardsList.Count; i++)
            {
                reward[i] = rewardsList[i];
            }

            return reward;
        }
        
        /// <summary>
        /// 生成领取物品
        /// </summary>
        private void GetRewards(int[] rewardsArr,ref int rewardNum)
        {
            //空格子数量
            var emptyGrid = Singleton<GameManager>.Ins.EmptyGrids;
            var emptyGridCount = emptyGrid.Count;
            //如果空格子数量小于0剩余枯萎物品点击奖励
            if (emptyGridCount <= 0)
            {
                // No empty grid: the tip is tinted and a message is shown, nothing is placed, and
                // the reward stays collectable.
                if (item.mHUDDisplay.rewardTips != null)
                {
                    item.mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"));
            }
            else
            {
                //本物品所在的格子
                var nowGrid=item.gameItemInfo.CurrentGridItem;
                //如果空格子数量<奖励数量
                if (emptyGridCount < rewardNum)
                {
                    //设置Tips轻重提示色
                    if (item.mHUDDisplay.rewardTips != null)
                    {
                        item.mHUDDisplay.rewardTips.SetTipColor(true);
                    }
                    CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"));
                    // Partial placement fills every empty grid from RewardIndex onward and zeroes
                    // each used slot. Starting at index 0, 5 rewards and 2 grids place slots 0 and
                    // 1, leaving rewardNum 3 and RewardIndex 2.
                    for (int i = 0; i < emptyGridCount; i++)
                    {
                        var temp = rewardsArr[goodsInfo.RewardIndex];
                        var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(temp);
                        Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType,itemData.level,Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, nowGrid),
                            item.gameObject.transform.position,true);
                        rewardsArr[goodsInfo.RewardIndex] = 0;
                        goodsInfo.RewardIndex += 1;
                        rewardNum--;
                    }
                }
                //格子数量足够，直接生成奖励
                else if (emptyGridCount >= rewardNum)
                {
                    // Enough grids: the plant despawns first, then every remaining reward spawns
                    // at the plant's position, using nowGrid captured before the despawn.
                    Client.Ins.Experience.AddExpFly(ExpType.clickTrees, transform != null, transform); 
                    item.mHUDDisplay.DespawnRewardTips();
                    item.ClearGridData();
                    item.ClearSelfData();
                    item.DespawnItem();
                    for (int j = 0; j < rewardNum; j++)
                    {
                        var temp = rewardsArr[goodsInfo.RewardIndex];
                        var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(temp);
                        Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType,itemData.level,Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, nowGrid),
                            item.gameObject.transform.position, true);
                        rewardsArr[goodsInfo.RewardIndex] = 0;
                        goodsInfo.RewardIndex += 1;
                    }
                    // All rewards are placed, so the count resets and local data is saved.
                    rewardNum = 0;
                    Client.Ins.SaveLocalGameData();
                    //成就-消除树
                    var list = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
                    // Kill-tree events fire for each parameter of the running KillTree tasks, then
                    // for this item's ID and its type.
                    for (int i = 0; i < list.Count; i++)
                    {
                        TaskEvent.EventKillTree.Trigger(list[i]);
                    }
                    TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
                    TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);
                }
            }
            //剩余奖励的数量
            goodsInfo.IsCanGetReward = rewardNum > 0;
            // RewardIndex resets only when everything has been collected, so a partial collection
            // resumes where it stopped.
            if (!goodsInfo.IsCanGetReward) goodsInfo.RewardIndex = 0;
        }
        private void ReduceFinishTime(int time)
        {
            // Moves the deadline earlier by the given amount.
            goodsInfo.NextFinishTime -= time;
        }
        public override long ReduceFinishTime()
        {
            // The deadline becomes now and timer 1, so the next qualifying Update tick completes
            // at once.
            timer = 1f;
            goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(DateTime.Now);
            return goodsInfo.NextFinishTime;
        }
        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }
        /// <summary>
        /// 每帧计时
        /// </summary>
        public override void Update()
        {
            // Update acts only while chopping with no chops left; the countdown callback completes
            // the other chops.
            if (!goodsInfo.IsChopping || goodsInfo.LeftChopTimes > 0) return;
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0;
                if (DateTimeExt.ToTimeStamp(DateTime.Now) >= goodsInfo.NextFinishTime)
                {
                    goodsInfo.IsChopping = false;

                    // A new grid is spawned for drops and unlocked first. With no chops left,
                    // WorkFinishCallBack then only stops the effect.
                    item.SpawnGridForDrop().UnlockGrid(); //增加一个新的格子
                    WorkFinishCallBack();
                    workDone?.Invoke();
                }
            }
        }
        
        /// <summary>
        /// 保存数据
        /// </summary>
        public override void SaveData(JObject eachItem)
        {
        }

        /// <summary>
        /// 载入数据
        /// </summary>
        public override void LoadData(JObject eachItem)
        {
        }

        public override void LoadData_New()
        {   
            base.LoadData_New();
            // Example: 5 rolled rewards with RewardIndex 2 leave rewardNum 3; Max keeps the count
            // from going below 0.
            if (goodsInfo != null && goodsInfo.RewardsArr != null)
            {
                // rewardNum is not saved. It is rebuilt from the loaded array length less the
                // rewards already collected.
                rewardNum = Mathf.Max(0, goodsInfo.RewardsArr.Length - goodsInfo.RewardIndex);
            }
        }
        public bool Produce()
        {
            // Fixed false answers for producing, removing and collecting goods.
            return false;
        }
        public bool RemoveGoods()
        {
            return false;
        }
        public bool CollectGoods()
        {
            return false;
        }
    }
}
