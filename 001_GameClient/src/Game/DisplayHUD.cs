/*
 * Shows and hides the small tip widgets attached to one game object, and keeps at most one
 * component of each tip kind in its fields. On first use, each Init method creates its tip with
 * TipsManager.CreateTips from a prefab path under the given parent. Later calls only refresh the
 * cached component, so the parent argument matters only on creation. Most Init methods also apply
 * a sort order and add the tip to NeedSortingTips, which RefreshAllTipSortingOrder walks to
 * re-sort every registered tip at once. The matching Despawn methods hide the tip and usually drop
 * it from that set. Fields are never reset to null here.
 */
using System.Collections.Generic;
using GameClient;
using UI;
using UnityEngine;
using Util;

namespace Game
{
    public class DisplayHUD : MonoBehaviour
    {
        /// <summary>
        /// Each field caches the single instance of one tip kind. These are Unity components, so a
        /// null check is also true once the underlying object has been destroyed. In that case the
        /// matching Init creates a fresh tip from the prefab.
        /// </summary>
        private ChopTips chopTips;
        public BuildTips buildTips;
        public TimeLeftTips timeLeftTips;
        private SendGlassTips sendGlassTips;
        public RewardTips rewardTips;
        private PutNPCTips putNPCTips;
        private PutIntoBuildingTips putIntoBuildingTips;
        private HPProgressTips hpProgressTips;
        private RedPointTips redPointTips;
        private FastWorkerTips fastWorkerTips;
        private FastHPTips fastHpTips;
        private ArrowTips arrowTips;
        private PickTips pickTips;
        public CollectTips collectTips;
        private CollectCurrencyTips collectCurrencyTips;
        private FastWorkerBuildTips FastWorkerBuildTips;
        private OneClickCollectTips OneClickCollectTips;
        private OneClickCollectNormalTips OneClickCollectNormalTips;
        private WorldTreeTips WorldTreeTips;
        private DisConnetTip disconnetTip;

        /// <summary>
        /// 使用过的Tips 集合
        /// </summary>
        public HashSet<SingletonTips> NeedSortingTips = new HashSet<SingletonTips>();

        //用来存储所有生成的道具上的箭头，方便统一销毁
        private List<ArrowTips> allItemArrowTips = new List<ArrowTips>();

        /// <summary>
        /// 刷新所有Tips的排序
        /// </summary>
        /// <param name="ItemSortOrder"></param>
        public void RefreshAllTipSortingOrder(int ItemSortOrder)
        {
            // Any exception while walking the set aborts the loop, for example touching a tip
            // whose Unity object was destroyed. The catch then empties the whole set, so only tips
            // added again by a later Init take part in future re-sorts.
            try
            {
                foreach (var needSortingTip in NeedSortingTips)
                {
                    // Every registered tip receives the same order value passed in.
                    needSortingTip.RefreshSortOrder(ItemSortOrder);
                }
            }
            catch
            {
                NeedSortingTips.Clear();
                Debug.LogError("检测到野指针");
            }
        }

        #region 刨冰 砍掉那锤

        /// <summary>
        /// 初始化 切割 tips
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="ItemSortOrder"></param>
        /// <param name="times"></param>
        /// <param name="chop"></param>
        /// <param name="energy"></param>
        /// <param name="chopTime"></param>
        public void InitChopTips(Transform parent, int ItemSortOrder, int times, int chop, int energy,
            int chopTime, float up, float down, Transform target, BaseGoods _goods, System.Action<Worker> action = null)
        {
            if (chopTips == null)
            {
                chopTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/ChopTips", parent).GetComponent<ChopTips>();
                // times is passed reduced by one, so a call with times 3 hands RefreshInfo the
                // value 2.
                chopTips.RefreshInfo(times - 1, chop, energy, chopTime, up, down, target, _goods, action);
            }
            else
            {
                chopTips.RefreshInfo(times - 1, chop, energy, chopTime, up, down, target, _goods, action);
            }

            // Sorting and registration run on both the create and the refresh path. Adding an
            // instance that is already in the HashSet changes nothing, so repeated Init calls
            // leave a single entry.
            chopTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(chopTips);
        }

        /// <summary>
        /// 释放 切割 tips
        /// </summary>
        public void DespawnChopTips()
        {
            // Does nothing if no chop tip was ever created. The field keeps its reference after
            // Despawn, so a later InitChopTips refreshes this same component instead of creating a
            // new one.
            if (chopTips != null)
            {
                chopTips.Despawn();
                NeedSortingTips.Remove(chopTips);
            }
        }

        #endregion

        #region 生成等待制作tips

        /// <summary>
        /// Follows the same create-or-refresh flow as the chop tip. time and both callbacks go to
        /// BuildTips.RefreshInfo unchanged, and the tip is re-sorted and registered on every call.
        /// </summary>
        public void InitBuildTips(Transform parent, int ItemSortOrder, long time,
            System.Action ac, System.Action ac1)
        {
            if (buildTips == null)
            {
                buildTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/BuildTips", parent).GetComponent<BuildTips>();
                buildTips.RefreshInfo(time, ac, ac1);
            }
            else
            {
                buildTips.RefreshInfo(time, ac, ac1);
            }

            buildTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(buildTips);
        }

        public void DespawnBuildTips()
        {
            if (buildTips != null)
            {
                buildTips.Despawn();
                NeedSortingTips.Remove(buildTips);
            }
        }

        #endregion

        #region 剩余时间 timeLeftTips

        /// <summary>
        /// 初始化剩余时间
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="ItemSortOrders"></param>
        /// <param name="nextFinishTime"></param>
        /// <param name="goods"></param>
        /// <param name="action"></param>
        public void InitTimeLeftTips(Transform parent, int ItemSortOrders, long nextFinishTime, BaseGoods goods,
            System.Action action = null, int mineralID = -1, bool endRepair = false, bool useServerTime = false)
        {
            // On reuse the tip stays under the parent it was created with. Only the finish time,
            // goods, callback and flags passed here are replaced.
            if (timeLeftTips == null)
            {
                timeLeftTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/TimeLeftTips", parent).GetComponent<TimeLeftTips>();
                timeLeftTips.RefreshInfo(nextFinishTime, goods, action, mineralID, endRepair, useServerTime);
            }
            else
            {
                timeLeftTips.RefreshInfo(nextFinishTime, goods, action, mineralID, endRepair, useServerTime);
            }

            timeLeftTips.RefreshSortOrder(ItemSortOrders);
            NeedSortingTips.Add(timeLeftTips);
        }

        /// <summary>
        /// Switches the tip's button with SetBtnRuler(1) only while residueTime is above 30. A
        /// value of 31 triggers it; 30 does not.
        /// </summary>
        public void ShowDiamondBtn()
        {
            if (timeLeftTips != null && timeLeftTips.residueTime > 30)
            {
                timeLeftTips.SetBtnRuler(1);
            }

            // The tip leaves NeedSortingTips whether or not the button changed, so later global
            // re-sorts skip it until InitTimeLeftTips adds it again. HashSet.Remove accepts a null
            // field and just returns false.
            NeedSortingTips.Remove(timeLeftTips);
        }

        public void DespawnTimeLeftTips()
        {
            // Unlike the chop tip's despawn, this does not touch NeedSortingTips. The tip stays
            // registered unless ShowDiamondBtn has already removed it.
            if (timeLeftTips != null)
            {
                timeLeftTips.Despawn();
            }
        }

        #endregion

        #region 送玻璃 sendGlassTips

        public void InitSendGlassTips(Transform parent, int ItemSortOrders)
        {
        }

        public void DespawnSendGlassTips()
        {
        }

        #endregion

        #region 观看奖励 Bubble

        /// <summary>
        /// Forwards rewardID, index and the bubble-click callback to RewardTips.RefreshInfo. It
        /// then applies ItemSortOrders and registers the tip like the other sorted tips.
        /// </summary>
        public void InitRewardTips(Transform parent, int ItemSortOrders, int rewardID, int index,
            System.Action OnClickBubble)
        {
            if (rewardTips == null)
            {
                rewardTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/RewardTips", parent).GetComponent<RewardTips>();
                rewardTips.RefreshInfo(rewardID, index, OnClickBubble);
            }
            else
            {
                rewardTips.RefreshInfo(rewardID, index, OnClickBubble);
            }

            rewardTips.RefreshSortOrder(ItemSortOrders);
            NeedSortingTips.Add(rewardTips);
        }

        public void DespawnRewardTips()
        {
            if (rewardTips != null)
            {
                rewardTips.Despawn();
                NeedSortingTips.Remove(rewardTips);
            }
        }

        #endregion

        #region 齿轮放置操作按钮 PutNPCTips

        /// <summary>
        /// curGoods, canPut and putIntoBuildingType reach PutNPCTips unchanged. The tip is
        /// re-sorted and registered on every call, and DespawnPutNPCTips removes it again.
        /// </summary>
        public void InitPutNPCTips(Transform parent, int ItemSortOrder, BaseGoods curGoods, bool canPut,
            PutIntoBuildingType putIntoBuildingType)
        {
            if (putNPCTips == null)
            {
                putNPCTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/PutNPCTips", parent).GetComponent<PutNPCTips>();
                putNPCTips.RefreshInfo(curGoods, canPut, putIntoBuildingType);
            }
            else
            {
                putNPCTips.RefreshInfo(curGoods, canPut, putIntoBuildingType);
            }

            putNPCTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(putNPCTips);
        }

        public void DespawnPutNPCTips()
        {
            if (putNPCTips != null)
            {
                putNPCTips.Despawn();
                NeedSortingTips.Remove(putNPCTips);
            }
        }
        #endregion

        #region 放入建筑

        /// <summary>
        /// RefreshInfo takes no data for this tip. This class gives it no sort order and does not
        /// add it to NeedSortingTips, so RefreshAllTipSortingOrder does not reach it.
        /// </summary>
        public void InitPutIntoBuildingTips(Transform parent)
        {
            if (putIntoBuildingTips == null)
            {
                putIntoBuildingTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/PutIntoBuildingTips", parent)
                    .GetComponent<PutIntoBuildingTips>();
                putIntoBuildingTips.RefreshInfo();
            }
            else
            {
                putIntoBuildingTips.RefreshInfo();
            }
        }

        public void DespawnPutIntoBuildingTips()
        {
            if (putIntoBuildingTips != null)
            {
                putIntoBuildingTips.Despawn();
            }
        }

        #endregion

        #region 血条 刨冰 砍墙 挖矿 

        public void InitHPProgressTips(Transform parent, int ItemSortOrder, float upValue, float downValue,
            int collectTimes)
        {
            if (hpProgressTips == null)
            {
                hpProgressTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/HPProgressTips", parent).GetComponent<HPProgressTips>();

                // collectTimes is reduced by one before reaching the tip, so a collectTimes of 1
                // arrives as 0.
                hpProgressTips.RefreshInfo(upValue, downValue, collectTimes - 1);
            }
            else
            {
                hpProgressTips.RefreshInfo(upValue, downValue, collectTimes - 1);
            }

            hpProgressTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(hpProgressTips);
        }

        public void DespawnHPProgressTips()
        {
            if (hpProgressTips != null)
            {
                hpProgressTips.Despawn();
                NeedSortingTips.Remove(hpProgressTips);
            }
        }

        /// <summary>
        /// Calls the tip's OnDestroy method directly instead of Despawn. The field and any
        /// NeedSortingTips entry are left as they are.
        /// </summary>
        public void DestoryHPProgressTips()
        {
            if (hpProgressTips != null)
            {
                hpProgressTips.OnDestroy();
            }
        }

        #endregion

        #region 红点 

        public void InitRedPointTips(Transform parent, int order)
        {
            if (redPointTips == null)
            {
                redPointTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/RedPointTips", parent).GetComponent<RedPointTips>();

                // The order goes to RefreshInfo rather than RefreshSortOrder. The tip is still
                // registered, so a later RefreshAllTipSortingOrder applies the shared order to it
                // through RefreshSortOrder.
                redPointTips.RefreshInfo(order);
            }
            else
            {
                redPointTips.RefreshInfo(order);
            }

            NeedSortingTips.Add(redPointTips);
        }

        public void DespawnRedPointTips()
        {
            if (redPointTips != null)
            {
                redPointTips.Despawn();
                NeedSortingTips.Remove(redPointTips);
            }
        }

        #endregion

        #region 制作加速 GetGlassTips

        /// <summary>
        /// time and value are forwarded unchanged. The tip is re-sorted and registered on every
        /// call, and DespawnFastWorkerTips removes it from the set.
        /// </summary>
        public void InitFastWorkerTips(Transform parent, int ItemSortOrder, float time, float value)
        {
            if (fastWorkerTips == null)
            {
                fastWorkerTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/FastWorkerTips", parent)
                    .GetComponent<FastWorkerTips>();
                fastWorkerTips.RefreshInfo(time, value);
            }
            else
            {
                fastWorkerTips.RefreshInfo(time, value);
            }

            fastWorkerTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(fastWorkerTips);
        }

        public void DespawnFastWorkerTips()
        {
            if (fastWorkerTips != null)
            {
                fastWorkerTips.Despawn();
                NeedSortingTips.Remove(fastWorkerTips);
            }
        }

        #endregion

        #region 击碎加速 GetGlassTips

        /// <summary>
        /// Only value is refreshed. Sorting and registration follow the same pattern as the other
        /// sorted tips.
        /// </summary>
        public void InitFastHPTips(Transform parent, int ItemSortOrder, float value)
        {
            if (fastHpTips == null)
            {
                fastHpTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/FastHPTips", parent).GetComponent<FastHPTips>();
                fastHpTips.RefreshInfo(value);
            }
            else
            {
                fastHpTips.RefreshInfo(value);
            }

            fastHpTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(fastHpTips);
        }

        public void DespawnFastHPTips()
        {
            if (fastHpTips != null)
            {
                fastHpTips.Despawn();
                NeedSortingTips.Remove(fastHpTips);
            }
        }

        #endregion

        #region 箭头 ArrowTips

        /// <summary>
        /// 生成箭头指示tips
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="item">所带参数item对象</param>
        /// <param name="direction">箭头方向0-上，1-下，2-左，3-右</param>
        /// <param name="delayTime">等待显示时间</param>
        /// <param name="posX">tips在X方向偏移</param>
        /// <param name="posY">tips在Y方向偏移</param>
        public void InitArrowTips(Transform parent, Item item, int direction = 2, int delayTime = 2,
            float posX = 0, float posY = 0, CallBack callBack = null)
        {
            // The posX/posY offset is added to the prefab's local position only when the arrow is
            // first created. Later calls refresh item, direction, delay and callback but leave the
            // position as it was.
            if (arrowTips == null)
            {
                arrowTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/ArrowTips", parent).GetComponent<ArrowTips>();

                arrowTips.transform.SetLocalPositionX(arrowTips.transform.localPosition.x + posX);
                arrowTips.transform.SetLocalPositionY(arrowTips.transform.localPosition.y + posY);
                arrowTips.RefreshInfo(item, direction, delayTime, callBack);

                // Only newly created arrows enter allItemArrowTips, so each instance is listed
                // once. Arrows get no sort order and are not added to NeedSortingTips here.
                allItemArrowTips.Add(arrowTips);
            }
            else
            {
                arrowTips.RefreshInfo(item, direction,delayTime, callBack);
            }
        }

        public void DespawnArrowTips()
        {
            if (arrowTips != null)
            {
                arrowTips.Despawn();
            }
        }

        /// <summary>
        /// 销毁道具箭头
        /// </summary>
        /// <param name="mod">0:默认状态 1:刀具专门使用</param>
        public void DespawnItemArrow(int mod = 0)
        {
            // Only mod 0 acts, despawning every arrow in the list; any other mod value returns
            // without doing anything. The list is not cleared, so despawned arrows stay listed and
            // are despawned again on the next call.
            if (mod == 0)
            {
                foreach (var temp in allItemArrowTips)
                {
                    temp.Despawn();
                }
            }
        }

        #endregion

        #region 采集倒计时

        public void InitPickTips(Transform parent, int ItemSortOrder, BaseGoods _goods,
            float time, int leftCollectTime, int totalCollectTime)
        {
            // 在开局引导时，如果时video，则不开启点击Item后产生的采集倒计时，
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 &&
                Client.Ins.Guide.NowGuidingSmallStep(0) >= 20)
            {
                // The skip applies while a guide is running, the big step is 0 and small step 0
                // has reached 20 or more. An existing pick tip is then neither refreshed nor
                // hidden.
                return;
            }

            if (pickTips == null)
            {
                pickTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/PickTips", parent).GetComponent<PickTips>();

                pickTips.RefreshInfo(_goods, time, leftCollectTime, totalCollectTime);
            }
            else
            {
                pickTips.RefreshInfo(_goods, time, leftCollectTime, totalCollectTime);
            }

            pickTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(pickTips);
        }

        public void DespawnPickTips()
        {
            if (pickTips != null)
            {
                pickTips.Despawn();
                NeedSortingTips.Remove(pickTips);
            }
        }

        #endregion

        #region 收集粉墨

        public void InitCollectTips(Item item, Transform parent, int Amount, int sortOrder, System.Action callBack, System.Action setAlpha = null)
        {
            // Only the four token item types listed continue. Any other type returns before the
            // collect tip is created or refreshed, and an existing tip is left as it is.
            switch (item.gameItemInfo.Type)
            {
                case MergeForestItemType.CinderellaToken:
                case MergeForestItemType.FrogPrinceToken:
                case MergeForestItemType.MermaidToken:
                case MergeForestItemType.PinocchioToken:
                    break;
                default:
                    return;
            }

            if (collectTips == null)
            {
                collectTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/CollectTips", parent).GetComponent<CollectTips>();
                collectTips.RefreshInfo(Amount, callBack, setAlpha);
            }
            else
            {
                collectTips.RefreshInfo(Amount, callBack, setAlpha);
            }

            collectTips.RefreshSortOrder(sortOrder);
            NeedSortingTips.Add(collectTips);
        }

        public void DespawnCollectTips()
        {
            if (collectTips != null)
            {
                collectTips.Despawn();
                NeedSortingTips.Remove(collectTips);
            }
        }

        public void InitialCollectCurrencyTips(Transform parent, int ItemSortOrder, ItemType itemType, int Amount,
            int sortOrder, System.Action action)
        {
            if (collectCurrencyTips == null)
            {
                collectCurrencyTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/CollectCurrencyTips", parent)
                    .GetComponent<CollectCurrencyTips>();
                collectCurrencyTips.RefreshInfo(itemType, Amount, action);
                // The hide-event handler is registered only when the tip is first created, so
                // repeated calls do not stack handlers. If EventHideTips is null at that moment,
                // the ?. skips registration, and later calls take the refresh path and do not try
                // again.
                MergeForestGameModule.EventHideTips?.Register(EventBuryTip);
            }
            else
            {
                collectCurrencyTips.RefreshInfo(itemType, Amount, action);
            }

            collectCurrencyTips.RefreshSortOrder(ItemSortOrder);
            NeedSortingTips.Add(collectCurrencyTips);
        }

        /// <summary>
        /// Handles the hide event by ignoring its arguments, despawning the currency tip and taking
        /// it out of the sorting set.
        /// </summary>
        private void EventBuryTip(ClientEvent client, object[] args)
        {
            DespawnCollectCurrencyTips();
        }

        public void DespawnCollectCurrencyTips()
        {
            if (collectCurrencyTips != null)
            {
                collectCurrencyTips.Despawn();
                NeedSortingTips.Remove(collectCurrencyTips);
            }
        }

        #endregion

        #region 快速制作

        /// <summary>
        /// This tip takes its order through its own RenovateViewInfo and is hidden with BuryView.
        /// It is not added to NeedSortingTips, so global re-sorts skip it.
        /// </summary>
        public void InitFastWorkerBuildTips(Transform parent, int sortOrder)
        {
            if (FastWorkerBuildTips == null)
            {
                FastWorkerBuildTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/FastWorkerBuildTips", parent)
                    .GetComponent<FastWorkerBuildTips>();
                FastWorkerBuildTips.RenovateViewInfo(sortOrder);
            }
            else
            {
                FastWorkerBuildTips.RenovateViewInfo(sortOrder);
            }
        }

        public void DespawnFastWorkerBuildTips()
        {
            if (FastWorkerBuildTips != null)
            {
                FastWorkerBuildTips.BuryView();
            }
        }

        #endregion

        #region 一键收集

        /// <summary>
        /// 初始化一键收集(高阶)
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="Amount"></param>
        public void InitOneClickCllectTips(Transform parent,int Amount)
        {
            // Only the amount is refreshed. No sort order is applied here, and the tip is not
            // registered for re-sorting.
            if( OneClickCollectTips == null )
            {
                OneClickCollectTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/OneClickCollectTips", parent).GetComponent<OneClickCollectTips>();
                OneClickCollectTips.RefreshInfo(Amount);
            }
            else
            {
                OneClickCollectTips.RefreshInfo(Amount);
            }
        }

        public void DespawnOneClickCollectTips()
        {
            if (OneClickCollectTips != null)
            {
                OneClickCollectTips.Despawn();
            }
        }

        #endregion

        #region 一键收集(初/中阶)

        /// <summary>
        /// 初始化一键收集(初/中阶)
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="Amount"></param>
        public void InitOneClickCllectNormalTips(Transform parent, int Amount)
        {
            // Same flow as the advanced one-click tip, but with its own prefab path and cached
            // field, so the two instances are tracked separately.
            if( OneClickCollectNormalTips == null )
            {
                OneClickCollectNormalTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/OneClickCollectNormalTips", parent).GetComponent<OneClickCollectNormalTips>();
                OneClickCollectNormalTips.RefreshInfo(Amount);
            }
            else
            {
                OneClickCollectNormalTips.RefreshInfo(Amount);
            }
        }

        public void DespawnOneClickCollectNormalTips()
        {
            if (OneClickCollectNormalTips != null)
            {
                OneClickCollectNormalTips.Despawn();
            }
        }

        #endregion

        #region 世界树生成提示

        /// <summary>
        /// level and maxLevel are forwarded to the tip. Sorting and registration follow the common
        /// pattern.
        /// </summary>
        public void InitialWorldTreeTips(Transform parent, int sortOrder, int level, int maxLevel)
        {
            if (WorldTreeTips == null)
            {
                WorldTreeTips = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/WorldTreeTips", parent)
                    .GetComponent<WorldTreeTips>();
                WorldTreeTips.RefreshInfo(level, maxLevel);
            }
            else
            {
                WorldTreeTips.RefreshInfo(level,maxLevel);
            }

            WorldTreeTips.RefreshSortOrder(sortOrder);
            NeedSortingTips.Add(WorldTreeTips);
        }

        public void DespawmWorldTreeTips()
        {
            // Hides the tree tip but leaves it in NeedSortingTips, so RefreshAllTipSortingOrder
            // keeps re-sorting it while it is hidden.
            if (WorldTreeTips != null)
            {
                WorldTreeTips.Despawn();
            }
        }

        #endregion

        #region 断线重连提示

        public void LoadDisconnetTip(Transform parent, int sortOrder)
        {
            // As with the fast-build tip, the order is passed to RenovateViewInfo and the tip is
            // kept out of NeedSortingTips.
            if (disconnetTip == null)
            {
                disconnetTip = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/DisConnetTip", parent)
                    .GetComponent<DisConnetTip>();
                disconnetTip.RenovateViewInfo(sortOrder);
            }
            else
            {
                disconnetTip.RenovateViewInfo(sortOrder);
            }
        }

        public void HideDisconnetTip()
        {
            // The ?. turns this into a no-op before the first LoadDisconnetTip call.
            disconnetTip?.Despawn();
        }
        #endregion
    }
}
