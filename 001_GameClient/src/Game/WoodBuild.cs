/*
 * Runs the build cycle of a wood building whose item data has a positive build time. Clicking an
 * unbuilt one offers a normal worker or a fast worker. Either path sets IsBuilding and
 * NextFinishTime in goodsInfo. Update then checks about once a second until that timestamp passes,
 * and WorkFinishCallBack marks the building finished, grants rewards and fires task events. A
 * finished building instead offers to be put into a terrain building as wood material. Its icon is
 * refreshed through a wood-type event that RegistEvent subscribes once and OnDisable removes.
 * WoodBuildGoodsInfo stores the building and finished flags.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using TMPro;
using UI;
using UnityEngine;
using XPlugin.Data.Json;


namespace Game
{
    public class WoodBuild : BaseBuild, IBuildable
    {
        /// <summary>
        /// Seconds accumulated since the last finish check in Update. ReduceFinishTime sets it to 1
        /// so the next frame checks at once.
        /// </summary>
        private float timer;
        /// <summary>
        /// Normal worker returned by UseWorker. WorkDone releases it when work stops or finishes.
        /// </summary>
        private Worker _worker;
        /// <summary>
        /// Fast-worker figure shown only for the last few seconds of a fast build. Only
        /// WorkForFastWorker assigns it.
        /// </summary>
        private Worker _fastWorker;
        /// <summary>
        /// Lets RegistEvent add its handlers once, although both AfterItemLoadData and OnMapUnlock
        /// call it. OnDisable resets it.
        /// </summary>
        private bool hasRegist;

        protected GameObject FX_Working;

        public override void Init(Item item)
        {
            base.Init(item);
            // This class only ever sets isBuildable to true, and only when the configured
            // buildTime is above 0.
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
            // Half a second after loading, buildings on blocked grids drop their red point.
            Utility.Ins.Delay((() =>
            {
                if (item.gameItemInfo.CurrentGridItem.IsBlock)
                {
                    item.mHUDDisplay.DespawnRedPointTips();
                }
            }), 0.5f);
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

                // Creates the wood event slot on first use so the indexer below always finds it.
                if (!MergeForestGameModule
                        .EventOnRefreshWoodPutInToBuildingIcon.ContainsKey(MergeForestItemType.Wood))
                {
                    MergeForestGameModule
                            .EventOnRefreshWoodPutInToBuildingIcon.Add(MergeForestItemType.Wood, new ClientEvent());
                }

                MergeForestGameModule
                        .EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.Wood]
                        .Register(RefreshPutIntoBuildingIcon);

                // Runs once directly so the icon matches the current state without waiting for an
                // event.
                RefreshPutIntoBuildingIcon();
                
                MergeForestGameModule.EventOnShowFastWorkerBuild.Register(ManageFastWorkerBuildTips);
            }
        }

        public override void OnClick()
        {
            // Clicks over UI, on locked goods or in locked areas are ignored before any base
            // handling.
            if (InputManager.Ins.IsTouchOnUI || goodsInfo.IsLock || isAreaLock) return;
            base.OnClick();
            GameManager.Ins.ChopShowGoods = this;
            // Seconds left until NextFinishTime. The value is zero or negative when the finish
            // time has already passed.
            var timeTemp = goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();
            // The speed-up window opens only when more than 30 seconds remain. Any running build
            // then returns below.
            if (goodsInfo.IsBuilding && timeTemp > 30)
            {
                SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime);
            }

            if (goodsInfo.IsBuilding) return;
            if (goodsInfo.IsBuildFinish)
            {
                // Finds the terrain building whose current upgrade material is this goods id. If
                // that material slot is already filled, the click does nothing more.
                var temp = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCurrentUpgradeMaterialID(
                    goodsInfo.id, out int index);

                if (temp != null)
                {
                    if (temp.HasPutMaterial(index))
                    {
                        Debug.Log("已经放过这个材料了");
                        return;
                    }

                    item.mHUDDisplay.InitPutNPCTips(item.transform, item._spriteRenderer.sortingOrder, this,
                                                    temp.IsCurrentNeedMaterial(index), PutIntoBuildingType.Wood);
                }
            }
            else
            {
                if (isBuildable)
                {
                    item.mHUDDisplay.DespawnRedPointTips();
                    GameClient.MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    int buildTime = data.buildTime;
                    if (Client.Ins.Shop.GetMonthBCardIsOpen())
                    {
                        // The duration shown in the tip. For example, a buildTime of 100 with
                        // MonthTicketPerTime 0.2 gives floor(80) = 80, and the VIP adjustment then
                        // applies. WorkerWork repeats this calculation for the real timer.
                        buildTime = (int)Mathf.Floor(buildTime *
                                                     (1.0f - Client.Ins.MergeForest.MonthTicketPerTime));
                    }
                    Client.Ins.VIP.CalcVIPBuildTime(ref buildTime);

                    // The first callback starts the timer only if a normal worker is available.
                    // The second hands the build to a fast worker, passing timeTemp captured at
                    // click time.
                    item.mHUDDisplay.InitBuildTips(item.transform, item._spriteRenderer.sortingOrder, buildTime, (() =>
                    {
                        _worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform);

                        if (this._worker != null)
                        {
                            WorkerWork(data);
                        }
                    }), (() =>
                    {
                        FastWorkerWork(data, timeTemp);

                    }));
                }
            }

        }

        /// <summary>
        /// Spawns the collection effect once and returns it through the effect manager when turned
        /// off.
        /// </summary>
        public void SetFXWorkingState(bool isActive)
        {
            if (isActive)
            {
                if (FX_Working == null)
                {
                    FX_Working = EffectManager3D.Ins.PlayEffectDontDespawn(
                        "FX/Collection", this.transform.position, 0.5f, item.transform);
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
        /// Takes a fast worker chosen for the base buildTime. A uid of -1 shows a no-time tip and
        /// stops. The finish time is computed from the worker's budget, read before UseFastWorkMan
        /// is called. With no pending finish it is now + buildTime − budget; otherwise it is
        /// NextFinishTime − budget. For example, with now 1000, buildTime 600 and budget 3600, the
        /// result is −2000. That is before now, so it becomes 1002.
        /// </summary>
        private void FastWorkerWork(MergeForestItemData data, long finishTime)
        {
            Debug.Log("time=== ");
            var item1 = (item as Item11);
            
            if (item1 != null)
            {
                item.mHUDDisplay.DespawnBuildTips();
                long fastTime = 0;
                var uid = Client.Ins.Build.GetOneWorkerManUID(data.buildTime);

                if (uid == -1)
                {
                    CommonTip.Show(LocalizedUtil.T("CommonTip_FastWorkerNoTime"));
                    return;
                }

                var fastMan = Client.Ins.Build.GetFastWorkMan(uid);
               

                if (goodsInfo.NextFinishTime < DateTime.Now.ToTimeStamp())
                {
                    fastTime = DateTime.Now.ToTimeStamp() + data.buildTime - fastMan.GetAllTimes();
                    // With no pending finish, the full configured buildTime is charged. Otherwise
                    // the click-time remainder is charged.
                    Client.Ins.Build.UseFastWorkMan(uid, item1.gameItemInfo.CurrentGridItem, data.buildTime);
                }
                else
                {
                    fastTime = goodsInfo.NextFinishTime - fastMan.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(uid, item1.gameItemInfo.CurrentGridItem, finishTime);
                }
                
                if (fastTime < DateTime.Now.ToTimeStamp())
                {
                    fastTime = DateTime.Now.ToTimeStamp() + 2;
                }

                // Build stores fastTime as NextFinishTime unless the building is already finished.
                Build(fastTime,DateTime.Now.ToTimeStamp() + data.buildTime, IsBuilding());
            }
        }

        /// <summary>
        /// Starts a normal-worker build. The month-card factor is a float multiply and the int cast
        /// truncates it, so 90 with factor 0.75 gives 67.5 and then 67. The VIP adjustment follows,
        /// NextFinishTime becomes now plus that duration, and the hourglass and countdown tips
        /// appear.
        /// </summary>
        private void WorkerWork(MergeForestItemData data)
        {
            SetFXWorkingState(true);
            AddWorldTreeTaskUseWorker();
            goodsInfo.IsBuilding = true;

            float buildTimes = data.buildTime;

            if (Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                buildTimes *= (1.0f - Client.Ins.MergeForest.MonthTicketPerTime);
            }
            Client.Ins.VIP.CalcVIPBuildTime(ref buildTimes);

            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)buildTimes;

            item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);

            item.mHUDDisplay.InitTimeLeftTips(item.transform,
                                              item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                                              item.goods, null, -1, false, false);
        }

        /// <summary>
        /// Cancels a build. IsBuilding is cleared, NextFinishTime is set to 0, both workers are
        /// released and the countdown tips are removed.
        /// </summary>
        public override void StopWorker()
        {
            SetFXWorkingState(false);
            goodsInfo.IsBuilding = false;
            goodsInfo.NextFinishTime = 0;
            item.SetColor(goodsInfo.IsFogAreaLock);
            _worker?.WorkDone(_worker);
            _fastWorker?.FastWorkDone();
            item.mHUDDisplay.DespawnTimeLeftTips();
            item.mHUDDisplay.DespawnSendGlassTips();
            _fastWorker = null;
        }

        private void WorkForFastWorker(bool IsBuilding)
        {
            goodsInfo.IsBuilding = true;
            item.mHUDDisplay.DespawnRedPointTips();
            // With more than 5 seconds left only the countdown is shown. With 5 or fewer, the
            // normal worker's animation is cancelled and a fast-worker figure is employed until
            // finish.
            if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 5)
            {
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                                                  item.goods, null, -1, false, false);
                _fastWorker = null;
            }
            else
            {
                _worker?.CancelAnim();
                _fastWorker = Client.Ins.Worker.EmployFastWorker(item.transform.position, item.transform, item._spriteRenderer.sortingOrder);
            }
        }


        /// <summary>
        /// Does nothing for a buildable building that is already finished. Otherwise it overwrites
        /// NextFinishTime even while a build is running.
        /// </summary>
        public void Build(long nextTime, long BuildTime, bool IsBuilding)
        {
            if (isBuildable)
            {
                if (goodsInfo.IsBuildFinish) return;
            }

            goodsInfo.NextFinishTime = nextTime;
            WorkForFastWorker(IsBuilding);
        }

        /// <summary>
        /// Finishes the build at once. Setting NextFinishTime to now and timer to 1 makes the next
        /// Update call WorkFinishCallBack. Returns the new finish timestamp.
        /// </summary>
        public override long ReduceFinishTime()
        {
            goodsInfo.IsBuilding = true;
            timer = 1.0f;
            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
            Debug.Log("看广告长时间不关闭BUG打点，WoodBuild.ReducFinishTime，NextFinishTime：" + goodsInfo.NextFinishTime);
            return goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }

        /// <summary>
        /// Releases the fast worker before granting experience and coin, and the normal worker
        /// after. IsBuildFinish is set before RefreshPutIntoBuildingIcon, so the put-in icon can
        /// appear in the same call. PieceUnlocked fires once with the id and once with the type.
        /// </summary>
        private void WorkFinishCallBack()
        {
            SetFXWorkingState(false);
            EffectManager3D.Ins.PlayEffect("FX/Building", Vector3.zero, 
                1, item.transform, 4, true);
            _fastWorker?.FastWorkDone();


            AddBuildExperienceAndCoin(this.transform);

            _worker?.WorkDone(_worker);
            goodsInfo.IsBuildFinish = true;
            goodsInfo.IsBuilding = false;
            item.SetColor(goodsInfo.IsFogAreaLock);
            item.mHUDDisplay.DespawnTimeLeftTips();
            item.mHUDDisplay.DespawnSendGlassTips();
            TaskEvent.EventOnCreatPiece.Trigger(item.gameItemInfo.ID);
            TaskEvent.PieceUnlocked.Trigger(item.gameItemInfo.ID);
            TaskEvent.PieceUnlocked.Trigger((int)item.gameItemInfo.Type);
            RefreshPutIntoBuildingIcon();
            GetWorldTreeRewardWeeder();
            TaskEvent.EventOnWorkComplete.Trigger();
            MergeGiftManager.Ins.CheckShowMergeGift(item);
        }
      
        /// <summary>
        /// Based on the clock alone, not on goodsInfo.IsBuilding, and true only for buildable
        /// buildings. It stays true up to and including the finish second, and is false when
        /// NextFinishTime is 0.
        /// </summary>
        public bool IsBuilding()
        {
            return isBuildable &&
                   !(DateTime.Now.ToTimeStamp() > goodsInfo.NextFinishTime);
        }

        public bool IsBuildFinished()
        {
            return goodsInfo.IsBuildFinish;
        }

        public bool IsBuildable()
        {
            return isBuildable;
        }

        public override void SetColor(Item item)
        {
            if (isBuildable)
            {
                if (goodsInfo.IsBuildFinish)
                {
                    item.ResetMaterialsForShove();
                    item.mHUDDisplay.DespawnRedPointTips();
                }
                else
                {
                    // Returns early without a sprite renderer, so neither the tint nor the red
                    // point is applied.
                    if (item._spriteRenderer == null)
                    {
                        return;
                    }

                    // The tint goes through a MaterialPropertyBlock, so the shared material stays
                    // unchanged for other renderers.
                    MaterialPropertyBlock block = new MaterialPropertyBlock();
                    item._spriteRenderer.GetPropertyBlock(block);
                    block.SetFloat("_RInt", 0.2125f);
                    block.SetFloat("_GInt", 0.3f);
                    block.SetFloat("_BInt", 0.0721f);
                    block.SetFloat("_AlphaInt", 0.8f);
                    block.SetFloat("_Brightness", 1.7f);
                    block.SetFloat("_Saturation", 1.0f);
                    item._spriteRenderer.SetPropertyBlock(block);

                    // The red point appears when the goods are locked or the area is not
                    // fog-locked.
                    if (goodsInfo.IsLock || !goodsInfo.IsFogAreaLock)
                    {
                        item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
                    }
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
                // The red point comes back only for an idle, unfinished buildable building.
                if (!goodsInfo.IsBuilding && !goodsInfo.IsBuildFinish)
                    item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
            }
        }

        public override void Update()
        {
            // Accumulates frame time and compares the wall-clock timestamp once per second.
            // IsBuilding is cleared before the callback so finishing runs only once.
            if (!goodsInfo.IsBuilding) return;
            timer += Time.deltaTime;
            if (timer >= 1.0f)
            {
                timer = 0;
                if (DateTime.Now.ToTimeStamp() >= goodsInfo.NextFinishTime)
                {
                    goodsInfo.IsBuilding = false;
                    WorkFinishCallBack();
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removes the load handler unconditionally, and the RegistEvent handlers only if they
            // were added. Resetting hasRegist lets a later RegistEvent add them again.
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
            
            SetFXWorkingState(false);
            
            if (hasRegist)
            {
                hasRegist = false;

                MergeForestGameModule
                   .EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.Wood]
                   .Remove(RefreshPutIntoBuildingIcon);

                item.mHUDDisplay.DespawnPutIntoBuildingTips();
                MergeForestGameModule.EventOnShowFastWorkerBuild.Remove(ManageFastWorkerBuildTips);
            }
        }

        /// <summary>
        /// On the load refresh event, a build already in progress takes a normal worker again and
        /// shows the countdown and hourglass tips.
        /// </summary>
        private void RefreshState(ClientEvent clientEvent, object[] args)
        {
            if (goodsInfo.IsBuilding)
            {
                item.mHUDDisplay.DespawnRedPointTips();
                _worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder,
                                                      item.transform);
                item.mHUDDisplay.InitTimeLeftTips(item.transform,
                                              item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                                              this, null, -1, false, false);
                item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
            }
        }

        /// <summary>
        /// Null default arguments let this serve both as an event handler and as a direct call. The
        /// icon shows only when the building is finished and its id is in PutInWoodID; otherwise
        /// both put-in tips are removed.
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
            // Local save writes only these two flags.
            eachItem["isBuilding"] = goodsInfo.IsBuilding;
            eachItem["isBuildFinish"] = goodsInfo.IsBuildFinish;
        }

        public override void LoadData(JObject eachItem)
        {
            goodsInfo.IsBuilding = eachItem["isBuilding"].OptBool();
            goodsInfo.IsBuildFinish = eachItem["isBuildFinish"].OptBool();
        }

        public override void LoadData_New()
        {
            base.LoadData_New();
        }
    }

    public class WoodBuildGoodsInfo : GoodsInfo
    {
        public WoodBuildGoodsInfo()
        {
        }

        public WoodBuildGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);
            // Both flags are stored as 1 or 0 integers in JSON, under Building and Finish.
            IsBuilding = json["Building"].OptInt() != 0;
            IsBuildFinish = json["Finish"].OptInt() != 0;
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            json["Building"] = IsBuilding ? 1 : 0;
            json["Finish"] = IsBuildFinish ? 1 : 0;
        }

        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            // Protobuf carries the same two flags as bools.
            pbGood.Building = IsBuilding;
            pbGood.Finish = IsBuildFinish;
        }
    }
}
