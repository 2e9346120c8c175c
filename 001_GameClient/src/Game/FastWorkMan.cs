/*
 * Drives a helper character that shortens building work. It holds a budget of seconds in its goods
 * info. About 1.5 seconds after loading it registers itself with Client.Ins.Build, but only if its
 * grid is unlocked, free of fog and unblocked. StartWork hides the worker and waits intervaltime
 * seconds on a coroutine. It then subtracts the target's remaining time from the budget. After
 * that the worker either walks back to its old grid, or, once the budget is used up, spawns the
 * item with data id 160101 and despawns itself. The floating effect and the remaining-hours HUD
 * tips are switched on and off along that path. FastWorkManGoodsInfo carries the budget, the
 * uncovered remainder and the building flag to JSON and protobuf.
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

namespace Game
{
    public class FastWorkMan : BaseGoods
    {
        /// <summary>
        /// Handle to the floating effect. A null value means no effect is shown, and
        /// SetFXFastWorkerState checks it so the effect is never spawned twice.
        /// </summary>
        public GameObject FX_FastWorker;
        /// <summary>
        /// Set by StartWork and cleared in the move callback. While it is true, OnClick does not
        /// open the fast-worker tips.
        /// </summary>
        public bool FastBuilding = false;

        /// <summary>
        /// True only when the item is an Item11 whose current grid is the same object as its
        /// oldGridItem.
        /// </summary>
        public bool isInGrid
        {
            get
            {
                if ((this.item is Item11) && (this.item as Item11).gameItemInfo.CurrentGridItem ==
                    (this.item as Item11).oldGridItem)
                {
                    return true;
                }

                return false;
            }
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();

            // A loaded value of -1 is replaced by a budget of 3600 seconds.
            if (goodsInfo.AllTimes == -1)
            {
                goodsInfo.AllTimes = 3600;
            }

            // Shows or hides the hour tips according to the budget. Budgets of 3600 or more are
            // left alone here.
            RefreshBuildHUD();

            // DespawnTips removes itself after it first runs, so this registration fires once.
            MergeForestGameModule.EventHideTips?.Register(DeSpawnTips);

            var itemhuman = item as ItemHuman;
            if (itemhuman != null)
            {
                // The previous spine is only deactivated before the fast-worker spine is
                // instantiated and takes over Spine and HumanSpineRenderer.
                if (itemhuman.Spine != null)
                {
                    itemhuman.Spine.transform.gameObject.SetActive(false);
                }

                itemhuman.Spine = Instantiate(itemhuman.FastWorkerSpine, item.gameObject.transform);
                itemhuman.HumanSpineRenderer = itemhuman.Spine.transform.GetChild(0).GetComponent<MeshRenderer>();
                itemhuman.Spine.transform.localPosition = new Vector3(-0.2f, -0.1f, 0f);
                Utility.Ins.Delay((() => { itemhuman.ChangeSortingLayer(false); }), 0.5f);
            }

            SetFXFastWorkerState(true);

            // Together with the 0.5 s delay inside AddFastWorkerToDict, the grid is checked about
            // 1.5 s after loading.
            Utility.Ins.Delay(() =>
            {
                AddFastWorkerToDict();
            },1f);
          
        }

        public override void OnMapUnlock()
        {
            base.OnMapUnlock();
            // Restores the effect after unlocking. The call does nothing if the effect already
            // exists.
            SetFXFastWorkerState(true);
        }

        public void AddFastWorkerToDict()
        {
            Utility.Ins.Delay(() =>
            {
                var gridInfo = item.gameItemInfo.CurrentGridItem.gridInfo;
                // Workers on locked, fogged or blocked grids are not added to the build module's
                // map.
                if (!gridInfo.IsLock && !gridInfo.IsFogLock && !item.gameItemInfo.CurrentGridItem.IsBlock)
                {
                    Client.Ins.Build.AddFastWorkMan(item.gameItemInfo.UID, this);
                }
            }, 0.5f);
        }

        public override void OnClick()
        {
            base.OnClick();
            (item._spriteRenderer).gameObject.SetActive(false);
            // The budget converted to hours for the tip. For example, 5400 s gives 1.5.
            var allHour = goodsInfo.AllTimes / 3600.0f;
            if (!FastBuilding)
            {
                item.mHUDDisplay.InitFastWorkerTips(transform, item._spriteRenderer.sortingOrder,
                                                goodsInfo.AllTimes, allHour);
            }
        }

        /// <summary>
        /// Called when a building claims this worker. The work is scheduled first, then
        /// FastBuilding blocks new tip popups, and the hour and worker tips are hidden until the
        /// move callback shows them again.
        /// </summary>
        public void StartWork(GridItem gridItem, long time, float intervaltime, int uid)
        {
            MoveToTargetBuild(gridItem, time, intervaltime, uid);
            FastBuilding = true;
            BuryFastHpTips();
            item.mHUDDisplay.DespawnFastWorkerTips();
        }

        /// <summary>
        /// Spends up to time seconds from AllTimes and returns the part it could not cover. With
        /// AllTimes 3600 and time 5000, the budget becomes 0 and 1400 is returned. With time 1000,
        /// the budget becomes 2600 and 0 is returned. A time of 0 or less changes nothing.
        /// </summary>
        private long ReduceTime(long time)

        {
            if (time <= 0)
            {
                return 0;
            }

            if (time > goodsInfo.AllTimes)
            {
                long leftTime = time - goodsInfo.AllTimes;
                goodsInfo.AllTimes = 0;
                return leftTime;
            }
            else
            {
                goodsInfo.AllTimes = (goodsInfo.AllTimes - time);
            }

            return 0;
        }

        public long GetTargetLeftTime()
        {
            return goodsInfo.TargetLeftTime;
        }

        public long GetAllTimes()
        {
            return goodsInfo.AllTimes;
        }

        /// <summary>
        /// Runs callBack after intervaltime seconds through the coroutine overload of StartWork.
        /// </summary>
        private void MoveAnimation(GridItem gridItem, GridItem gridItem2, Action callBack, float intervaltime)
        {
            StartCoroutine(StartWork(callBack, intervaltime));
        }

        private IEnumerator StartWork(Action action, float time)
        {
            yield return new WaitForSeconds(time);
            action?.Invoke();
        }

        private void MoveToTargetBuild(GridItem gridItem, long time,float intervaltime, int uid)
        {
            // The worker's effect, sprite, spine and selection are hidden. Its home grid is marked
            // as fast-building, and the target's build tips are removed before the delay starts.
            SetFXFastWorkerState(false);
            if (item is ItemHuman item11)
            {
                item11.oldGridItem.IsFastBuilding = true;
                item11._spriteRenderer.gameObject.SetActive(false);
                item11.HumanSpineRenderer.gameObject.SetActive(false);
                item11.SetSelectedImg(false);
                gridItem.gridInfo.CurrentItem.goods.item.mHUDDisplay.DespawnBuildTips();
                gridItem.gridInfo.CurrentItem.goods.item.mHUDDisplay.DespawnFastWorkerBuildTips();

                MoveAnimation(item11.oldGridItem, gridItem, () =>
                {
                    goodsInfo.IsBuilding = true;
                    // The uncovered remainder goes into TargetLeftTime, and AllTimes drops by
                    // whatever was covered.
                    goodsInfo.TargetLeftTime = ReduceTime(time);

                    item11._spriteRenderer.gameObject.SetActive(false);
                    item11.HumanSpineRenderer.gameObject.SetActive(true);
                    long allTimes = GetAllTimes();

                    // Clears the target's fast-worker build marker and shows this worker's hour
                    // tips again.
                    gridItem.gridInfo.CurrentItem.goods.item.SetFastWorkerBuild(false);
                    FastBuilding = false;
                    ShowFastHpTips();

                    // With the budget exhausted, the worker is removed from the build map. The
                    // item with data id 160101 is created at the worker's position, using a grid
                    // chosen from targetGrid. The home grid's data and flag are cleared, and the
                    // worker is despawned. Otherwise it walks back home.
                    if (allTimes <= 0)
                    {
                        RefreshBuildHUD();
                        Client.Ins.Build.RemoveFormMaps(uid);
                        MergeForestItemData data =
                            Client.Ins.MergeForest.GetItemDataFromIdMap(160101);
                        Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                                                       Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(
                                                           data.itemType, data.level, targetGrid),
                                                       item.gameObject.transform.position, false, 0.0f, false);
                        ClearData();
                        item11.oldGridItem.IsFastBuilding = false;
                        item11.ClearSelfData();
                        item11.DespawnItem();
                        item11.OnRemoveHumanInPutTerrain();
                    }
                    else
                    {
                        BackToOldPos(item11.oldGridItem);
                    }
                   
                }, intervaltime);
            }
        }

        /// <summary>
        /// If the home grid is now held by another item, the worker clears that grid's
        /// fast-building flag and moves into an empty grid through OccupiedEmptyGridItem. Otherwise
        /// it returns home with no delay and restores its HUD, sorting and effect.
        /// </summary>
        private void BackToOldPos(GridItem gridItem)
        {
            if (this.item is ItemHuman item11)
            {
                if (!gridItem.gridInfo.IsEmpty && gridItem.gridInfo.CurrentItem != item11)
                {
                    //清除旧的表格信息
                    if (gridItem.IsFastBuilding)
                    {
                        gridItem.IsFastBuilding = false;
                    }
                 
                    item11.OccupiedEmptyGridItem(gridItem.gridInfo.Index, item);
                }
                else
                {
                    item11._spriteRenderer.gameObject.SetActive(false);
                    item11.HumanSpineRenderer.gameObject.SetActive(true);
                    MoveAnimation(item11.oldGridItem, gridItem, () =>
                    {
                        goodsInfo.IsBuilding = false;
                        item.BackToOldPos();
                        RefreshBuildHUD();
                        item.ChangeSortingLayer(false);
                        SetFXFastWorkerState(true);
                        item11.gameItemInfo.CurrentGridItem.IsFastBuilding = false;

                        //引导完成回调
                        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 7)
                        {
                            Client.Ins.Guide.Guide8.UpStep();
                            Client.Ins.Guide.Guide8.CheckGuide();
                        }
                    }, 0f);
                }
            }
        }

        public void RefreshBuildHUD()
        {
            // Only a partial budget changes the tips. A value above 0 and below 3600 shows them,
            // and 0 or less hides them.
            if (goodsInfo.AllTimes < 3600)
            {
                if (goodsInfo.AllTimes > 0)
                {
                    ShowFastHpTips();
                }
                else
                {
                    BuryFastHpTips();
                }
            }
        }

        private void ShowFastHpTips()
        {
            var allHour = goodsInfo.AllTimes / 3600.0f;
            item.mHUDDisplay.InitFastHPTips(transform, item._spriteRenderer.sortingOrder, allHour);
        }

        private void BuryFastHpTips()
        {
            item.mHUDDisplay.DespawnFastHPTips();
        }

        public void SetFXFastWorkerState(bool isActive)
        {
            if (isActive)
            {
                if (FX_FastWorker == null)
                {
                    // The effect is placed 0.35 units above the spine and parented to the item.
                    // This reads (item as ItemHuman).Spine.
                    FX_FastWorker = EffectManager3D.Ins.PlayEffectDontDespawn(
                        "FX/FastWorker", (item as ItemHuman).Spine.transform.position + new Vector3(0f, 0.35f, 0f),
                        1f, item.transform);
                }
            }
            else
            {
                if (FX_FastWorker != null)
                {
                    // The effect is destroyed rather than despawned, then nulled so the next
                    // activation spawns a fresh one.
                    Destroy(FX_FastWorker);
                    FX_FastWorker = null;
                }
            }
        }

        private void DeSpawnTips(ClientEvent clientEvent, object[] args)
        {
            RefreshBuildHUD();
            item.mHUDDisplay.DespawnFastWorkerTips();
            // Removing the handler here makes it run once per registration.
            MergeForestGameModule.EventHideTips?.Remove(DeSpawnTips);

        }

        private void ClearData()
        {
            // Clears the home grid's data only when the item is an Item11 that has a home grid.
            if ((this.item is Item11) && (this.item as Item11).oldGridItem != null)
            {
                (item as Item11).oldGridItem.ClearData();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SetFXFastWorkerState(false);
        }

        #region LocalSaveData

        /// <summary>
        /// Writes nothing here. The budget fields are written by FastWorkManGoodsInfo.WriteJson and
        /// WriteProtobuf.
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
        }

        #endregion
    }

    public class FastWorkManDebris : BaseGoods
    {
        public FastWorkManDebris()
        {
        }
    }

    public class FastWorkManGoodsInfo : GoodsInfo
    {
        public FastWorkManGoodsInfo()
        {
        }

        public FastWorkManGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);
            // Building is stored as 1 or 0. The remainTime key maps to TargetLeftTime.
            IsBuilding = json["Building"].OptInt() != 0;
            AllTimes = json["allTimes"].OptLong();
            TargetLeftTime = json["remainTime"].OptLong();
           
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            // Uses the same keys that InitData reads, so saved data loads back symmetrically.
            json["Building"] = IsBuilding ? 1 : 0;
            json["allTimes"] = AllTimes;
            json["remainTime"] = TargetLeftTime;
            
        }


        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            // Protobuf carries Building as a bool rather than the 0/1 integer used in JSON.
            pbGood.Building = IsBuilding;
            pbGood.AllTimes = AllTimes;
            pbGood.RemainTime = TargetLeftTime;
        }
    }
}
