/*
 * Drives a buildable map object through three states: unbuilt, building and finished. Init marks
 * it buildable when its item data has a positive buildTime. OnClick then shows a build prompt
 * whose two callbacks start either a normal worker (WorkerWork) or a fast worker (FastWorkerWork,
 * then Build and WorkForFastWorker). Both paths set goodsInfo.IsBuilding and NextFinishTime, which
 * Update polls about once a second until the clock passes NextFinishTime and WorkFinishCallBack
 * marks the object finished. Once it is finished, clicks offer material placement instead, and the
 * goodsInfo flags persist through BuildMermaidGoodsInfo.
 */
using GameClient;
using UI;
using UnityEngine;
using FX;
using XPlugin;
using XPlugin.Data.Json;
namespace Game
{
    //美人鱼建筑物
    public class BuildMermaid : BaseBuild, IBuildable
    {

        /// <summary>
        /// Accumulates Time.deltaTime in Update so the finish check runs about once per second;
        /// ReduceFinishTime sets it to 1 to force a check on the next frame.
        /// </summary>
        private float timer;
        /// <summary>
        /// Worker taken from Client.Ins.Worker.UseWorker for a normal build; released with WorkDone
        /// when the build finishes or is stopped.
        /// </summary>
        private Worker _worker;
        /// <summary>
        /// Fast-worker animation, assigned only when a fast build has five seconds or less left;
        /// StopWorker clears it.
        /// </summary>
        private Worker _fastWorker;
        /// <summary>
        /// Keeps RegistEvent from adding handlers twice, since both AfterItemLoadData and
        /// OnMapUnlock call it; OnDisable resets it.
        /// </summary>
        private bool hasRegist;
        /// <summary>
        /// Looping working effect owned by SetFXWorkingState; null means none is playing.
        /// </summary>
        protected GameObject FX_Working;
        public override void Init(Item item)
        {
            base.Init(item);
            // Only items whose configured buildTime is positive enter the build flow; the rest
            // keep isBuildable false, so OnClick offers no build prompt and SetColor just resets
            // their materials.
            if (Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID).buildTime > 0)
            {
                isBuildable = true;
            }

            // The ?. means no handler is registered when the event object is null; OnDisable
            // removes it the same way.
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }

        //第三步
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();

            RegistEvent();

            // The block check runs 0.5 s later rather than immediately.
            Singleton<Utility>.Ins.Delay(() =>
            {
                if (item.gameItemInfo.CurrentGridItem.IsBlock) //物品下方是石头的话，隐藏Tips
                {
                    item.mHUDDisplay.DespawnRedPointTips();//直接消失算了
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
                // The first instance creates the per-type event entry; later instances reuse it.
                if (!MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.ContainsKey(MergeForestItemType.BuildMermaid))
                    MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.Add(MergeForestItemType.BuildMermaid, new());

                MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildMermaid].Register(RefreshPutIntoBuildingIcon);
                // Runs the refresh once right away so a finished building restored from save shows
                // its icon without waiting for the event.
                RefreshPutIntoBuildingIcon();
                MergeForestGameModule.EventOnShowFastWorkerBuild.Register(ManageFastWorkerBuildTips);
            }

        }


        //第四步
        public override void OnClick()
        {

            // Clicks that land on UI or on objects hidden by a lock stop here, before the base
            // click handling runs.
            if (Singleton<InputManager>.Ins.IsTouchOnUI)
            {
                return;
            }
            if (goodsInfo.IsLock || isAreaLock)//被云遮住了
            {
                return;
            }

            base.OnClick();

            // Records this object as the goods the game manager is currently showing.
            Singleton<GameManager>.Ins.ChopShowGoods = this;

            #region 如果有建筑物正在建造
            // Seconds left before NextFinishTime; the fast-worker callback below captures it and
            // passes it on as finishTime.
            long timeTemp = goodsInfo.NextFinishTime - DateTimeExt.ToTimeStamp(System.DateTime.Now);
            // With more than 30 seconds left a speed-up window opens; in every building case the
            // click then ends at the return below.
            if (goodsInfo.IsBuilding && timeTemp > 30)
            {
                UI.SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime);
            }
            #endregion

            if (goodsInfo.IsBuilding)
            {
                return;
            }
            if (goodsInfo.IsBuildFinish)
            {
                // Finds the terrain building whose current upgrade uses this goods' id and returns
                // the material id through materialID; null means no such building.
                var data = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCurrentUpgradeMaterialID(base.goodsInfo.id, out var materialID);
                if (data != null)
                {
                    if (data.HasPutMaterial(materialID))
                    {
                        Debug.Log("已经放过这个材料了");
                        return;
                    }

                    // Offers placing this goods into the building as wood, flagging whether it is
                    // the material the building currently needs.
                    item.mHUDDisplay.InitPutNPCTips(item.transform, item._spriteRenderer.sortingOrder,
                        this, data.IsCurrentNeedMaterial(materialID), PutIntoBuildingType.Wood);
                }

            }
            //没有资源点的时
            else if (isBuildable)
            {
                item.mHUDDisplay.DespawnRedPointTips();
                var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(this.item.gameItemInfo.ID);
                int buildTime = itemData.buildTime;
                // Example: buildTime 100 with MonthTicketPerTime 0.2 gives Floor(100 * 0.8) = 80,
                // before the VIP adjustment.
                if (Client.Ins.Shop.GetMonthBCardIsOpen())
                {
                    buildTime =(int) Mathf.Floor(buildTime*(1f- Client.Ins.MergeForest.MonthTicketPerTime));//使用的是浮点数计算，结果浮点数有误差导致int得到的时间不对
                }
                Client.Ins.VIP.CalcVIPBuildTime(ref buildTime);
                // The first callback starts a normal build only if a worker is available; the
                // second starts a fast-worker build.
                item.mHUDDisplay.InitBuildTips(item.transform, item._spriteRenderer.sortingOrder, buildTime, () =>
                {
                    _worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform);
                    if (_worker != null)
                    {
                        WorkerWork(itemData);
                    }
                }, () =>
                {
                    FastWorkerWork(itemData, timeTemp);
                });
            }

        }

        /// <summary>
        /// Creates the looping collection effect only when none exists and despawns it only when
        /// one does, so repeated calls in the same direction have no further effect.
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

        //设置建造状态
        private void FastWorkerWork(MergeForestItemData data, long finishTime)
        {
            // Acts only when the item is an Item11; for any other item the callback does nothing.
            if (item is Item11 item11)
            {
                item.mHUDDisplay.DespawnBuildTips();
                long lastFinishTime = 0;
                //根据所需要加速的时间来获取工人
                int uid = Client.Ins.Build.GetOneWorkerManUID(data.buildTime);
                if (uid == -1)//没找到符合的工人
                {
                    CommonTip.Show(LocalizedUtil.T("CommonTip_FastWorkerNoTime"));
                    return;
                }

                var fasttWorkerMan = Client.Ins.Build.GetFastWorkMan(uid);

                // If NextFinishTime is already past, the finish time starts from now plus the full
                // build time; otherwise it starts from the existing NextFinishTime. Both subtract
                // the worker's total time. Example: now 1000, buildTime 600, GetAllTimes 300 gives
                // 1300.
                if (goodsInfo.NextFinishTime < DateTimeExt.ToTimeStamp(System.DateTime.Now))
                {
                    lastFinishTime = DateTimeExt.ToTimeStamp(System.DateTime.Now)
                     + data.buildTime
                     - fasttWorkerMan.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(uid, item11.gameItemInfo.CurrentGridItem, data.buildTime);
                }
                else
                {
                    lastFinishTime = goodsInfo.NextFinishTime
                    - fasttWorkerMan.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(uid, item11.gameItemInfo.CurrentGridItem, finishTime);
                }

                // A result in the past is clamped to two seconds from now, so Update finishes the
                // build shortly afterwards.
                if (lastFinishTime < DateTimeExt.ToTimeStamp(System.DateTime.Now))
                {
                    lastFinishTime = DateTimeExt.ToTimeStamp(System.DateTime.Now) +
                        2;
                }

                // Build only assigns the first argument to NextFinishTime; the second is now plus
                // buildTime.
                Build(lastFinishTime, DateTimeExt.ToTimeStamp(System.DateTime.Now) + data.buildTime, IsBuilding());
            }
        }

        //工人直接建造的逻辑
        private void WorkerWork(MergeForestItemData data)
        {
            // Applies the same month-card and VIP reductions that OnClick displayed, computed as a
            // float and truncated when added to the current timestamp.
            SetFXWorkingState(true);
            AddWorldTreeTaskUseWorker();
            goodsInfo.IsBuilding = true;
            float buildTime = data.buildTime;
            if (Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                buildTime *= (1f - Client.Ins.MergeForest.MonthTicketPerTime);
            }
            Client.Ins.VIP.CalcVIPBuildTime(ref buildTime);
            goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(System.DateTime.Now) +(int)buildTime;

            // Shows the sand-glass and countdown tips; Update detects completion from
            // NextFinishTime.
            item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                goodsInfo.NextFinishTime, item.goods);
        }

        /// <summary>
        /// Cancels a build in progress: clears the build state, releases both kinds of worker and
        /// removes the progress tips without marking the building finished.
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
            // With more than five seconds left a countdown tip is shown. Otherwise any normal
            // worker animation is cancelled and a fast worker is employed for the remaining
            // moments.
            if (goodsInfo.NextFinishTime - DateTimeExt.ToTimeStamp(System.DateTime.Now) > 5)
            {
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                goodsInfo.NextFinishTime, item.goods);
                _fastWorker = null;
            }
            else
            {
                if (_worker != null)
                {
                    _worker.CancelAnim();
                }

                _fastWorker = Client.Ins.Worker.EmployFastWorker(item.transform.position,
                    item.transform, item._spriteRenderer.sortingOrder);
            }
        }
        public void Build(long nextTime, long BuildTime, bool IsBuilding)
        {
            // A buildable object that has already finished ignores any further build request.
            if (isBuildable && goodsInfo.IsBuildFinish)
            {
                return;
            }


            goodsInfo.NextFinishTime = nextTime;
            WorkForFastWorker(IsBuilding);
        }

        /// <summary>
        /// Finishes the build on the next Update: NextFinishTime becomes now, and timer is preset
        /// to 1 so the per-second check runs at once.
        /// </summary>
        public override long ReduceFinishTime()
        {
            goodsInfo.IsBuilding = true;
            timer = 1f;
            goodsInfo.NextFinishTime = DateTimeExt.ToTimeStamp(System.DateTime.Now);
            return goodsInfo.NextFinishTime;
        }

        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }


        /// <summary>
        /// Called by Update when the clock reaches NextFinishTime. It releases the workers, grants
        /// experience and coins, marks the goods finished, fires the task events for both the item
        /// ID and its type, and refreshes the put-into-building icon.
        /// </summary>
        private void WorkFinishCallBack()
        {
            SetFXWorkingState(false);
            Singleton<EffectManager3D>.Ins.PlayEffect("FX/Building", Vector3.zero, 1, item.transform, 4, true);
            _fastWorker?.FastWorkDone();
            Debug.Log("workFinish");
            AddBuildExperienceAndCoin(transform);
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
            Singleton<MergeGiftManager>.Ins.CheckShowMergeGift(item);
        }

        /// <summary>
        /// True only for buildable objects whose NextFinishTime has not passed; a NextFinishTime of
        /// 0 yields false.
        /// </summary>
        public bool IsBuilding()
        {
            return isBuildable ? (DateTimeExt.ToTimeStamp(System.DateTime.Now) <= goodsInfo.NextFinishTime) : false;
        }
        public bool IsBuildFinished()
        {
            return goodsInfo.IsBuildFinish;
        }
        public bool IsBuildable()
        {
            return isBuildable;
        }

        //设置背景色
        /// <summary>
        /// 里边要设置各种不同的物品颜色要显示
        /// </summary>
        /// <param name="item"></param>
        public override void SetColor(Item item)
        {

            // A finished building gets its normal materials back and loses the red-point tip; an
            // unfinished one is drawn with the property values set below.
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
                MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
                item._spriteRenderer.GetPropertyBlock(materialPropertyBlock);
                // 删色系数
                materialPropertyBlock.SetFloat("_RInt", 0.2125f);
                materialPropertyBlock.SetFloat("_GInt", 0.3000f);
                materialPropertyBlock.SetFloat("_BInt", 0.0721f);
                materialPropertyBlock.SetFloat("_AlphaInt", 0.8f);
                materialPropertyBlock.SetFloat("_Brightness", 1.7f);
                materialPropertyBlock.SetFloat("_Saturation", 1);
                item._spriteRenderer.SetPropertyBlock(materialPropertyBlock);
                // The red-point tip is shown when the goods is locked or is not in a fogged area.
                if (goodsInfo.IsLock || goodsInfo.IsFogAreaLock == false)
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
            // Brings back the red-point tip only for buildable objects that are neither building
            // nor finished.
            if (isBuildable && !goodsInfo.IsBuilding && !goodsInfo.IsBuildFinish)
            {
                item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
            }
        }

        public override void Update()
        {
            if (!goodsInfo.IsBuilding)//不在建造中就返回
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer >= 1)
            {
                timer = 0;
                // Completion is judged by wall-clock seconds, not by accumulated frame time, so
                // time that passes while frames are not running still counts.
                if (DateTimeExt.ToTimeStamp(System.DateTime.Now) >= goodsInfo.NextFinishTime)
                {
                    // Cleared before the callback, so the next Update returns early.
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
            // Removes only what RegistEvent added and resets the flag, so a later RegistEvent call
            // can register again.
            if (hasRegist)
            {
                hasRegist = false;
                MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildMermaid].Remove(RefreshPutIntoBuildingIcon);
                item.mHUDDisplay.DespawnPutIntoBuildingTips();
                MergeForestGameModule.EventOnShowFastWorkerBuild.Remove(ManageFastWorkerBuildTips);
            }
        }

        //刷新状态
        private void RefreshState(ClientEvent clientEvent, object[] args)
        {
            // When this event fires on load, an in-progress build gets a worker and its countdown
            // and sand-glass tips back.
            if (goodsInfo.IsBuilding)
            {
                item.mHUDDisplay.DespawnRedPointTips();
                _worker = Client.Ins.Worker.UseWorker(item.transform.position,
                false, item._spriteRenderer.sortingOrder, item.transform);
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
                 goodsInfo.NextFinishTime, this);
                item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
            }
        }


        private void RefreshPutIntoBuildingIcon(ClientEvent clientEvent = null, object[] args = null)
        {
            // The put-into-building icon appears only when the building is finished and its id is
            // listed in PutInWoodID; otherwise both placement tips are removed.
            if (goodsInfo.IsBuildFinish
                && Client.Ins.TerrainBuilding.PutInWoodID.Contains(base.goodsInfo.id))
            {
                item.mHUDDisplay.InitPutIntoBuildingTips(item.transform);
            }
            else
            {
                item.mHUDDisplay.DespawnPutIntoBuildingTips();
                item.mHUDDisplay.DespawnPutNPCTips();
            }
        }

        /// <summary>
        /// Writes the two flags as JSON booleans, which LoadData reads back from the same keys with
        /// OptBool.
        /// </summary>
        public override void SaveData(JObject eachItem)
        {
            //先保留着
            eachItem["isBuilding"] = goodsInfo.IsBuilding;
            eachItem["isBuildFinish"] = goodsInfo.IsBuildFinish;
        }

        //加载数据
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
    /// <summary>
    /// Stores the building flags as 0/1 integers under Building and Finish in JSON, and as booleans
    /// in the protobuf good.
    /// </summary>
    public class BuildMermaidGoodsInfo : GoodsInfo
    {
        public BuildMermaidGoodsInfo() { }
        public BuildMermaidGoodsInfo(int id) : base(id) { }
        public override void InitData(XPlugin.Data.Json.JObject json)
        {
            base.InitData(json);
            // Any nonzero value reads as true.
            IsBuilding = json["Building"].OptInt() != 0;
            IsBuildFinish = json["Finish"].OptInt() != 0;
        }
        public override void WriteJson(XPlugin.Data.Json.JObject json)
        {
            base.WriteJson(json);
            json["Building"] = IsBuilding ? 1 : 0;
            json["Finish"] = IsBuildFinish ? 1 : 0;
        }
        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            pbGood.Building = IsBuilding;
            pbGood.Finish = IsBuildFinish;

        }
    }
}
