/*
 * Controls a buildable board item that a worker turns into a finished building over time, then
 * offers as material for terrain buildings. A click on an unbuilt item opens build tips with two
 * choices: a regular worker, which sets NextFinishTime from the configured build time with
 * month-card and VIP reductions, or a fast work man, which goes through Build and
 * WorkForFastWorker. Update checks the finish time once per second and calls WorkFinishCallBack,
 * which grants rewards, fires task events and marks the item finished. The IsBuilding and
 * IsBuildFinish flags in goodsInfo drive most branches and are saved through SaveData and
 * BuildFrogGoodsInfo. Event handlers are registered once per enable through hasRegist and removed
 * in OnDisable.
 */
using System;
using System.Collections.Generic;

using Auth;

using DG.Tweening;

using FX;

using GameClient;

using UI;

using UnityEngine;

using XPlugin.Data.Json;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using TerrainBuildingInfo = GameClient.TerrainBuildingInfo;

namespace Game
{
    public class BuildFrog : BaseBuild, IBuildable
    {
        /// <summary>
        /// Seconds built up from frame deltas; Update tests the finish time only when this reaches
        /// one second.
        /// </summary>
        private float timer = 0f;

        private Worker _worker;

        /// <summary>
        /// Guards RegistEvent so the handlers go onto the shared events only once until OnDisable
        /// clears it.
        /// </summary>
        private bool hasRegist;

        protected GameObject FX_Working; //制作中 特效
        private Worker _fastWorker;

        public override void Init(Item item)
        {
            base.Init(item);
            // A configured buildTime of zero or less leaves isBuildable false, so the item behaves
            // as plain goods.
            if (Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID).buildTime > 0)
            {
                isBuildable = true;
            }

            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            RegistEvent();
            // Waits half a second before checking whether the grid is blocked and, if so, removing
            // the red-point tip.
            Utility.Ins.Delay(() =>
            {
                if (item.gameItemInfo.CurrentGridItem.IsBlock)
                {
                    item.mHUDDisplay.DespawnRedPointTips();
                }
            }, 0.5f);
        }

        public override void OnMapUnlock()
        {
            base.OnMapUnlock();
            RegistEvent();
        }

        public void RegistEvent()
        {
            if (!hasRegist)
            {
                hasRegist = true;
                // The dictionary is shared by every BuildFrog, so the first one to register
                // creates the event for this item type.
                if (!MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.ContainsKey(MergeForestItemType.BuildFrog))
                {
                    MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.Add(MergeForestItemType.BuildFrog, new ClientEvent());
                }

                MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildFrog].Register(RefreshPutIntoBuildingIcon);
                // Called once right away so the icon fits the current state without waiting for an
                // event.
                RefreshPutIntoBuildingIcon();
                MergeForestGameModule.EventOnShowFastWorkerBuild.Register(ManageFastWorkerBuildTips);
            }
        }

        public override void OnClick()
        {
            if (InputManager.Ins.IsTouchOnUI || goodsInfo.IsLock || isAreaLock)
            {
                return;
            }

            base.OnClick();
            GameManager.Ins.ChopShowGoods = this;
            // Time left until NextFinishTime, in the units of ToTimeStamp; it is negative when
            // nothing is scheduled or the time has passed.
            long timeTemp = goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();

            if (goodsInfo.IsBuilding && timeTemp > 30L)
            {
                // The speed-up window only opens when more than 30 units remain; every building
                // item returns below either way.
                SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime);
            }

            if (goodsInfo.IsBuilding)
            {
                return;
            }

            if (goodsInfo.IsBuildFinish)
            {
                // Finds a terrain building whose current upgrade needs this item's id and passes
                // back the matching material ID.
                var terrainBuilding = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCurrentUpgradeMaterialID(goodsInfo.id, out var materialID);
                if (terrainBuilding != null)
                {
                    if (terrainBuilding.HasPutMaterial(materialID))
                    {
                        UnityEngine.Debug.Log("已经放过这个材料了");
                        return;
                    }
                    // The tip is shown whether or not the material is needed right now, and the
                    // flag passed in tells it which.
                    item.mHUDDisplay.InitPutNPCTips(item.transform, item._spriteRenderer.sortingOrder, this, terrainBuilding.IsCurrentNeedMaterial(materialID), PutIntoBuildingType.Wood);
                }

                return;
            }

            if (isBuildable)
            {
                item.mHUDDisplay.DespawnRedPointTips();

                var data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                int buildTime = data.buildTime;

                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                {
                    // Month card: for example buildTime 100 and MonthTicketPerTime 0.2 gives
                    // floor(80) = 80.
                    buildTime = (int)Mathf.Floor(buildTime * (1 - Client.Ins.MergeForest.MonthTicketPerTime));
                }
                //VIP 用户缩短建造时常
                Client.Ins.VIP.CalcVIPBuildTime(ref buildTime);
                // The first callback uses a regular worker and starts work only if one could be
                // taken; the second uses the fast worker path with the time left.
                item.mHUDDisplay.InitBuildTips(item.transform, item._spriteRenderer.sortingOrder, buildTime, () =>
                {
                    _worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform);
                    if (_worker != null)
                    {
                        WorkerWork(data);
                    }
                }, () =>
                {
                    FastWorkerWork(data, timeTemp);
                });
            }
        }

        /// <summary>
        /// Idempotent: it spawns the effect only when none exists and despawns only one that does,
        /// so repeated calls do not stack effects.
        /// </summary>
        public void SetFXWorkingState(bool isActive)
        {
            if (isActive)
            {
                if (FX_Working == null)
                {
                    FX_Working = EffectManager3D.Ins.PlayEffectDontDespawn("FX/Collection", base.transform.position, 0.5f, item.transform, false);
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

        /// <summary>
        /// Only Item11 items take the fast work man path. The finish time is pulled earlier by
        /// man.GetAllTimes(), and a result already in the past is pushed to two units from now so
        /// Update still sees a short build.
        /// </summary>
        private void FastWorkerWork(MergeForestItemData data, long finishTime)
        {
            //判断是否是建造道具
            if (item is Item11 frog)
            {
                item.mHUDDisplay.DespawnBuildTips();

                long addTime = 0;
                // -1 means no work man can cover this build time; a tip is shown and nothing
                // changes.
                int uid = Client.Ins.Build.GetOneWorkerManUID(data.buildTime);
                if (uid == -1)
                {
                    CommonTip.Show(LocalizedUtil.T("CommonTip_FastWorkerNoTime"), false);
                    return;
                }

                FastWorkMan man = Client.Ins.Build.GetFastWorkMan(uid);
                if (goodsInfo.NextFinishTime < DateTime.Now.ToTimeStamp())
                {
                    // Not yet started: for example now 1000, buildTime 300 and GetAllTimes 100
                    // gives addTime 1200.
                    addTime = DateTime.Now.ToTimeStamp() + data.buildTime- man.GetAllTimes();

                    //一键加速减少50%时间
                    Client.Ins.Build.UseFastWorkMan(uid, frog.gameItemInfo.CurrentGridItem, data.buildTime, 2);
                }
                else
                {
                    // Already running: the current finish time is pulled earlier, and finishTime
                    // here is the time left that OnClick measured.
                    addTime = goodsInfo.NextFinishTime- man.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(uid, frog.gameItemInfo.CurrentGridItem, finishTime, 2);
                }

                if (addTime < DateTime.Now.ToTimeStamp())
                {
                    // For example GetAllTimes 400 against a remaining 300 would land before now,
                    // so the finish becomes now + 2.
                    addTime = DateTime.Now.ToTimeStamp() + 2L;
                }

                // IsBuilding() is read before Build changes NextFinishTime, so it reflects the
                // state before the speed-up.
                Build(addTime, DateTime.Now.ToTimeStamp() + data.buildTime, IsBuilding());
            }
        }
        /// <summary>
        /// Starts a regular worker build. The month-card and VIP reductions are applied to a float,
        /// then cut to an int when added to now. Setting IsBuilding makes Update begin polling for
        /// the finish.
        /// </summary>
        private void WorkerWork(MergeForestItemData data)
        {
            SetFXWorkingState(true);
            AddWorldTreeTaskUseWorker();
            goodsInfo.IsBuilding = true;

            float temp = data.buildTime;
            if (Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                temp *= ( 1 - Client.Ins.MergeForest.MonthTicketPerTime );
            }

            Client.Ins.VIP.CalcVIPBuildTime(ref temp);
            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)temp;

            item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, item.goods);
        }

        /// <summary>
        /// Cancels a build without finishing it: clears the flags and finish time, returns both
        /// kinds of worker and removes the countdown tips.
        /// </summary>
        public override void StopWorker()
        {
            SetFXWorkingState(false);
            goodsInfo.IsBuilding = false;
            goodsInfo.NextFinishTime = 0L;

            //这里需要返回建筑者
            item.SetColor(goodsInfo.IsFogAreaLock);
            _worker?.WorkDone(_worker);
            _fastWorker?.FastWorkDone();
            item.mHUDDisplay.DespawnTimeLeftTips();
            item.mHUDDisplay.DespawnSendGlassTips();
            _fastWorker = null;
        }

        /// <summary>
        /// Marks the item as building. If more than five units remain, only the countdown is shown
        /// and no fast worker is employed. Otherwise the regular worker's animation is cancelled
        /// and a fast worker object is employed, which WorkFinishCallBack or StopWorker later
        /// releases with FastWorkDone.
        /// </summary>
        private void WorkForFastWorker(bool IsBuilding)
        {
            goodsInfo.IsBuilding = true; // 立即开始工作
            item.mHUDDisplay.DespawnRedPointTips();
            if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 5)
            {
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, item.goods);
                _fastWorker = null;
                return;
            }

            if (_worker != null)
            {
                _worker.CancelAnim();
            }

            _fastWorker = Client.Ins.Worker.EmployFastWorker(item.transform.position, item.transform, item._spriteRenderer.sortingOrder);
        }


        /// <summary>
        /// 建造
        /// </summary>
        public void Build(long nextTime, long BuildTime, bool IsBuilding)
        {
            //先判断是不是可以建造的道具
            if (isBuildable && goodsInfo.IsBuildFinish)
            {
                // Only a buildable item that is already finished is skipped; non-buildable items
                // still get the new finish time.
                return;
            }

            goodsInfo.NextFinishTime = nextTime;
            WorkForFastWorker(IsBuilding);
        }

        public override long ReduceFinishTime()
        {
            goodsInfo.IsBuilding = true; // 立即开始工作

            // Setting timer to 1 together with a finish time of now makes the next Update call
            // WorkFinishCallBack without waiting another second.
            timer = 1f; // 确保下次Update立即更新时间

            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();

            return goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        /// <summary>
        /// 每次建造完成后回调
        /// </summary>
        private void WorkFinishCallBack()
        {
            SetFXWorkingState(false);
            // The order below matters: IsBuildFinish must be true before
            // RefreshPutIntoBuildingIcon, because that method shows the icon only for finished
            // items.
            EffectManager3D.Ins.PlayEffect("FX/Building", Vector3.zero, 1, item.transform, 4f, true);

            _fastWorker?.FastWorkDone();
            UnityEngine.Debug.Log("workFinish");

            //增加一次建造的经验和金币.
            AddBuildExperienceAndCoin(base.transform);
            _worker?.WorkDone(_worker);
            goodsInfo.IsBuildFinish = true;
            goodsInfo.IsBuilding = false;
            item.SetColor(goodsInfo.IsFogAreaLock);
            item.mHUDDisplay.DespawnTimeLeftTips();
            item.mHUDDisplay.DespawnSendGlassTips();

            TaskEvent.EventOnCreatPiece.Trigger(item.gameItemInfo.ID);
            TaskEvent.PieceUnlocked.Trigger(item.gameItemInfo.ID);
            // PieceUnlocked is fired twice, once with the item ID and once with the item type cast
            // to int.
            TaskEvent.PieceUnlocked.Trigger((int)item.gameItemInfo.Type);

            RefreshPutIntoBuildingIcon();

            GetWorldTreeRewardWeeder();

            TaskEvent.EventOnWorkComplete.Trigger();

            MergeGiftManager.Ins.CheckShowMergeGift(item);
        }

        /// <summary>
        /// Based on time only, not on the IsBuilding flag: it is true up to and including the
        /// finish timestamp.
        /// </summary>
        public bool IsBuilding()
        {
            return isBuildable && DateTime.Now.ToTimeStamp() <= goodsInfo.NextFinishTime;
        }

        public bool IsBuildFinished()
        {
            return goodsInfo.IsBuildFinish;
        }

        public bool IsBuildable()
        {
            return isBuildable;
        }

        /// <summary>
        /// Finished or non-buildable items get their materials reset. An unfinished buildable item
        /// gets fixed shader values through a MaterialPropertyBlock, which changes only this
        /// renderer and not the shared material.
        /// </summary>
        public override void SetColor(Item item)
        {
            if (isBuildable)
            {
                if (goodsInfo.IsBuildFinish)
                {
                    item.ResetMaterialsForShove();
                    item.mHUDDisplay.DespawnRedPointTips();
                    return;
                }

                if (item._spriteRenderer == null)
                {
                    return;
                }

                MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                item._spriteRenderer.GetPropertyBlock(mpb);
                mpb.SetFloat("_RInt", 0.2125f);
                mpb.SetFloat("_GInt", 0.3f);
                mpb.SetFloat("_BInt", 0.0721f);
                mpb.SetFloat("_AlphaInt", 0.8f);
                mpb.SetFloat("_Brightness", 1.7f);
                mpb.SetFloat("_Saturation", 1f);
                item._spriteRenderer.SetPropertyBlock(mpb);

                // The red-point tip appears when the item is locked or not marked as fog-area
                // locked.
                if (goodsInfo.IsLock || !goodsInfo.IsFogAreaLock)
                {
                    item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
                }
            }
            else
            {
                item.ResetMaterialsForShove();
            }
        }

        public override void HiddenTips()
        {
            if (isBuildable)
            {
                // The red point invites a build, so it returns only for items that are neither
                // building nor finished.
                if (!goodsInfo.IsBuilding && !goodsInfo.IsBuildFinish)
                {
                    item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
                }
            }
        }

        public override void Update()
        {
            if (!goodsInfo.IsBuilding)
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0f;
                if (DateTime.Now.ToTimeStamp() >= goodsInfo.NextFinishTime)
                {
                    // The flag is cleared before the callback so later frames cannot run the
                    // finish a second time.
                    goodsInfo.IsBuilding = false;
                    WorkFinishCallBack();
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
            SetFXWorkingState(false);
            if (hasRegist)
            {
                hasRegist = false;
                // Indexing here is safe while hasRegist is true, because RegistEvent created this
                // key before setting it.
                MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildFrog].Remove(RefreshPutIntoBuildingIcon);
                item.mHUDDisplay.DespawnPutIntoBuildingTips();
                MergeForestGameModule.EventOnShowFastWorkerBuild.Remove(ManageFastWorkerBuildTips);
            }
        }

        /// <summary>
        /// Runs when load-time tips refresh: a build restored as in progress gets a worker again,
        /// plus its countdown and hourglass tips.
        /// </summary>
        private void RefreshState(ClientEvent clientEvent, object[] args)
        {
            if (goodsInfo.IsBuilding)
            {
                item.mHUDDisplay.DespawnRedPointTips();
                _worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform);
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this);
                item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
            }
        }

        /// <summary>
        /// Default parameters let this run both as an event handler and as a direct call. The icon
        /// shows only for finished items whose id is in PutInWoodID; otherwise both put tips are
        /// removed.
        /// </summary>
        private void RefreshPutIntoBuildingIcon(ClientEvent clientEvent = null, object[] args = null)
        {
            if (goodsInfo.IsBuildFinish && Client.Ins.TerrainBuilding.PutInWoodID.Contains(goodsInfo.id))
            {
                item.mHUDDisplay.InitPutIntoBuildingTips(item.transform);
            }
            else
            {
                item.mHUDDisplay.DespawnPutIntoBuildingTips();
                item.mHUDDisplay.DespawnPutNPCTips();
            }
        }

        public override void SaveData(JObject eachItem)
        {
            eachItem["isBuilding"] = goodsInfo.IsBuilding;
            eachItem["isBuildFinish"] = goodsInfo.IsBuildFinish;
        }

        public override void LoadData(JObject eachItem)
        {
            // Reads the same keys that SaveData writes.
            goodsInfo.IsBuilding = eachItem["isBuilding"].OptBool();
            goodsInfo.IsBuildFinish = eachItem["isBuildFinish"].OptBool();
        }
       
        public override void LoadData_New()
        {
            base.LoadData_New();
        }
    }

    /// <summary>
    /// Goods info for BuildFrog that adds the building and finished flags to the base JSON and
    /// protobuf forms. In JSON they are stored as 1 or 0, and any nonzero value reads back as true.
    /// </summary>
    public class BuildFrogGoodsInfo : GoodsInfo
    {
        public BuildFrogGoodsInfo()
        {
        }


        public BuildFrogGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);

            IsBuilding = json["Building"].OptInt() != 0;
            IsBuildFinish = json["Finish"].OptInt() != 0;
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);

            json["Building"] = IsBuilding ? 1 : 0;
            json["Finish"] = IsBuildFinish ? 1 : 0;
        }

        public override void WriteProtobuf(PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);

            pbGood.Building = IsBuilding;
            pbGood.Finish = IsBuildFinish;
        }
    }
}
