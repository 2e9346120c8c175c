/*
 * BuildCinderella is a board object that becomes buildable when its item data has a build time
 * above zero. Tapping it offers a build with a normal worker or a fast worker; Update then
 * compares the wall clock with NextFinishTime once per second and runs WorkFinishCallBack when the
 * time is up. After the build is finished, a tap offers a material hand-in for the linked terrain
 * building. Event handlers are registered once, guarded by hasRegist, and removed in OnDisable.
 * BuildCinderellaGoodsInfo stores the building and finished flags in JSON and protobuf.
 */
using GameClient;
using System;
using FX;
using UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections.Generic;
using XPlugin.Data.Json;

namespace Game
{
	/// <summary>
	/// 垃圾堆，废墟，废弃大楼
	/// </summary>
	public class BuildCinderella : BaseBuild, IBuildable
	{
		//工作进度计时 秒
		float timer = 0;

		//施工工人
		Worker _worker;

		//是否已注册事件
		bool hasRegist = false;

		//工作特效
		protected GameObject FX_Working;

		//施工快速工人
		Worker _fastWorker;

		public override void Init(Item item)
		{
			base.Init(item);
			if (Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID).buildTime > 0)
			{
				isBuildable = true;
			}

			// Lets saved in-progress builds restore their worker and countdown once loading
			// finishes; removed again in OnDisable.
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
		}
    
		public override void AfterItemLoadData()
		{
			base.AfterItemLoadData();

			//注册事件
			RegistEvent();

			// Waits half a second before checking the grid cell, then hides the red point on
			// blocked cells.
			Singleton<Utility>.Ins.Delay(() =>
			{
				//添砖加瓦消除红点
				if (item.gameItemInfo.CurrentGridItem.IsBlock)
				{
					item.mHUDDisplay.DespawnRedPointTips();
				}
			}, 0.5f);
		}
    
		public override void OnMapUnlock()
		{
			base.OnMapUnlock();

			// Unlocking the map registers the same handlers as loading; hasRegist keeps a second
			// call from registering them twice.
			RegistEvent();
		}

		public void RegistEvent()
		{
			if (!hasRegist)
			{
				hasRegist = true;

				// The event for this item type is created on first use and shared by every
				// BuildCinderella instance.
				if (!MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.ContainsKey(MergeForestItemType.BuildCinderella))
					MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.Add(MergeForestItemType.BuildCinderella, new ClientEvent());

				MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildCinderella].Register(RefreshPutIntoBuildingIcon);
				RefreshPutIntoBuildingIcon();
        
				MergeForestGameModule.EventOnShowFastWorkerBuild.Register(ManageFastWorkerBuildTips);
			}
		}

		/// <summary>
		/// 点击
		/// </summary>
		public override void OnClick()
		{
			//点在UI上或未解锁，不允许点击
			if (Singleton<InputManager>.Ins.IsTouchOnUI || goodsInfo.IsLock || isAreaLock)
				return;

			base.OnClick();

			Singleton<GameManager>.Ins.ChopShowGoods = this;

			// Remaining build time compared in timestamp units. With NextFinishTime 45 ahead of
			// now, the speed-up window opens; with 20 left it does not.
			long timeTemp = goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();
			//剩余时间超过30秒时可以点击加速
			if (goodsInfo.IsBuilding && timeTemp > 30)
			{
				SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime);
			}

			if (goodsInfo.IsBuilding)
			{
				return;
			}

			if (goodsInfo.IsBuildFinish)
			{
				//砖瓦补充提示
				int id;
				// Finds the terrain building that wants this goods id as its current upgrade
				// material; id receives the material id.
				TerrainBuildingInfo terrainBuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCurrentUpgradeMaterialID(goodsInfo.id, out id);
				if (terrainBuildingInfo != null)
				{
					if (terrainBuildingInfo.HasPutMaterial(id))
					{
						Debug.Log("已经放过这个材料了");
						return;
					}
          
					// The flag passed in tells the tip whether this material is the one currently
					// needed.
					item.mHUDDisplay.InitPutNPCTips(item.transform, item._spriteRenderer.sortingOrder, this, terrainBuildingInfo.IsCurrentNeedMaterial(id), PutIntoBuildingType.Wood);
				}
				return;
			}

			//出现修建按钮
			if (isBuildable)
			{
				item.mHUDDisplay.DespawnRedPointTips();

				MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
				int needTime = data.buildTime;
				if (Client.Ins.Shop.GetMonthBCardIsOpen())
				{
					// With buildTime 600 and MonthTicketPerTime 0.2 the shown time is floor(600 ×
					// 0.8) = 480, before the VIP adjustment.
					needTime = (int)Mathf.Floor(needTime * (1 - Client.Ins.MergeForest.MonthTicketPerTime));
				}

				Client.Ins.VIP.CalcVIPBuildTime(ref needTime);
				item.mHUDDisplay.InitBuildTips(item.transform, item._spriteRenderer.sortingOrder, needTime, () =>
				{
					//使用工人进行修建
					this._worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform, true);
					if (this._worker != null)
					{
						WorkerWork(data);
					}
				}, () =>
				{
					// timeTemp is the remaining time captured when the tap happened, not when the
					// fast-worker button is pressed.
					FastWorkerWork(data, timeTemp);
				});
			}
		}

		public void SetFXWorkingState(bool isActive)
		{
			if (isActive)
			{
				// Idempotent: the effect is spawned only once and is cleared and nulled when
				// turned off.
				if (FX_Working == null)
				{
					FX_Working = Singleton<EffectManager3D>.Ins.PlayEffectDontDespawn("FX/Collection", this.transform.position, 0.5f, this.item.transform, false);
				}
			}
			else if (FX_Working != null)
			{
				Singleton<EffectManager3D>.Ins.DeSpawn(FX_Working);
				FX_Working = null;
			}
		}
    
		//使用快速工人开工
		private void FastWorkerWork(MergeForestItemData data, long finishTime)
		{
			// Fast workers are used only when the item is an Item11; for other items nothing
			// happens.
			Item11 item11 = item as Item11;
			if (item11 != null)
			{
				item.mHUDDisplay.DespawnBuildTips();
				long FinishTime = 0;
				// Returns -1 when no fast worker can cover buildTime, which shows a tip and stops.
				int UID = Client.Ins.Build.GetOneWorkerManUID(data.buildTime);
				if (UID == -1)
				{
					CommonTip.Show(LocalizedUtil.T("CommonTip_FastWorkerNoTime"));
					return;
				}
				FastWorkMan fastWorkMan = Client.Ins.Build.GetFastWorkMan(UID);
				if (goodsInfo.NextFinishTime < DateTime.Now.ToTimeStamp())
				{
					// Not yet building: finish at now + buildTime minus the worker's time. For
					// example 1000 + 600 − 200 = 1400. Month card and VIP reductions are not
					// applied on this path.
					FinishTime = DateTime.Now.ToTimeStamp() + data.buildTime - fastWorkMan.GetAllTimes();
					Client.Ins.Build.UseFastWorkMan(UID, item11.gameItemInfo.CurrentGridItem, data.buildTime, 2f);
				}
				else
				{
					FinishTime = goodsInfo.NextFinishTime - fastWorkMan.GetAllTimes();
					Client.Ins.Build.UseFastWorkMan(UID, item11.gameItemInfo.CurrentGridItem, finishTime, 2f);
				}

				// A finish time already in the past is pushed to two units after now, so the
				// completion check in Update still runs.
				if (FinishTime < DateTime.Now.ToTimeStamp())
				{
					FinishTime = DateTime.Now.ToTimeStamp() + 2;
				}
        
				Build(FinishTime, DateTime.Now.ToTimeStamp() + data.buildTime, IsBuilding());
			}

		}

		//使用工人工作-自动
		private void WorkerWork(MergeForestItemData data)
		{
			SetFXWorkingState(true);
			AddWorldTreeTaskUseWorker();

			// Setting IsBuilding lets Update start checking completion.
			goodsInfo.IsBuilding = true;
			float buildTime = data.buildTime;
			//月卡与VIP缩短建造时间
			if (Client.Ins.Shop.GetMonthBCardIsOpen())
			{
				buildTime *= (1 - Client.Ins.MergeForest.MonthTicketPerTime);
			}

			Client.Ins.VIP.CalcVIPBuildTime(ref buildTime);
			// The reduced time is truncated to an integer when added; 480.6 becomes 480.
			goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)buildTime;
			item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
			item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, item.goods);
		}

		//StopWorker回调
		public override void StopWorker()
		{
			SetFXWorkingState(false);
			goodsInfo.IsBuilding = false;
			// Resetting NextFinishTime to 0 makes IsBuilding() return false for a buildable item.
			goodsInfo.NextFinishTime = 0;
			item.SetColor(goodsInfo.IsFogAreaLock);
			_worker?.WorkDone(_worker);
			_fastWorker?.FastWorkDone();
			item.mHUDDisplay.DespawnTimeLeftTips();
			item.mHUDDisplay.DespawnSendGlassTips();
			_fastWorker = null;
		}

		//给快速工人干活用的
		private void WorkForFastWorker(bool IsBuilding)
		{
			goodsInfo.IsBuilding = true;
			item.mHUDDisplay.DespawnRedPointTips();
			// More than 5 units left shows a countdown. Otherwise the normal worker's animation is
			// cancelled and a fast worker is shown. For example, 3 left would employ a fast
			// worker.
			if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 5)
			{
				item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
					item.goods);
				_fastWorker = null;
			}
			else
			{
				if (_worker != null)
				{
					_worker.CancelAnim();
				}
				_fastWorker = Client.Ins.Worker.EmployFastWorker(item.transform.position, item.transform, item._spriteRenderer.sortingOrder);
			}
		}

#region Build 声明
    
		//IBuildable Build
		public void Build(long nextTime, long BuildTime, bool IsBuilding)
		{
			// Calls for an already finished build are ignored.
			if (isBuildable && goodsInfo.IsBuildFinish)
				return;

			goodsInfo.NextFinishTime = nextTime;
			WorkForFastWorker(IsBuilding);
		}

		//立即完成
		public override long ReduceFinishTime()
		{
			goodsInfo.IsBuilding = true;
			// Setting timer to 1 means the next Update passes the one-second check at once and
			// finds the finish time reached.
			timer = 1;
			goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
			return goodsInfo.NextFinishTime;
		}

		public override long ReduceBuildTimeOfMonth()
		{
			return base.ReduceBuildTimeOfMonth();
		}

		//工作完成回调
		private void WorkFinishCallBack()
		{
			// Finishing order: stop the working effect, play the build effect, release the
			// workers, grant experience and coin, mark the build finished, then fire task events
			// for both the item id and its type.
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
			// Called after IsBuildFinish is set, so the hand-in icon can now appear.
			RefreshPutIntoBuildingIcon();
			GetWorldTreeRewardWeeder();
			TaskEvent.EventOnWorkComplete.Trigger();
			Singleton<MergeGiftManager>.Ins.CheckShowMergeGift(item);
		}
    
		//是否正在制作
		public bool IsBuilding()
		{
			if (!isBuildable) return false;
			// The exact finish instant still counts as building here, while Update already treats
			// it as done.
			if ((DateTime.Now.ToTimeStamp() > goodsInfo.NextFinishTime))
			{
				return false;
			}
			return true;
		}
    
		//是否建完
		public bool IsBuildFinished()
		{
			return goodsInfo.IsBuildFinish;
		}
    
		//是否能建造
		public bool IsBuildable()
		{
			return isBuildable;
		}
#endregion
    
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
					if (item._spriteRenderer == null)
						return;

					// Writes the shader values through a MaterialPropertyBlock, so only this
					// renderer's look changes and the shared material is left alone.
					MaterialPropertyBlock mpb = new MaterialPropertyBlock();
					item._spriteRenderer.GetPropertyBlock(mpb);
					mpb.SetFloat("_RInt", 0.2125f);
					mpb.SetFloat("_GInt", 0.300f);
					mpb.SetFloat("_BInt", 0.0721f);
					mpb.SetFloat("_AlphaInt", .8f);
					mpb.SetFloat("_Brightness", 1.7f);
					mpb.SetFloat("_Saturation", 1f);
					item._spriteRenderer.SetPropertyBlock(mpb);
					// The red point shows when the goods is locked or not fog-locked.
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
			// The red point comes back only for a buildable goods that is idle and not finished.
			if (isBuildable && !goodsInfo.IsBuilding && !(goodsInfo.IsBuildFinish))
			{
				item.mHUDDisplay.InitRedPointTips(item.transform, item._spriteRenderer.sortingOrder);
			}
		}

		public override void Update()
		{
			if (!goodsInfo.IsBuilding)
				return;

			timer += Time.deltaTime;
			if (timer >= 1.0f)
			{
				timer = 0;

				// Completion uses the wall clock, so time that passes while the object is not
				// updating still counts at the next check.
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
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
			//取消特效
			SetFXWorkingState(false);
			if (hasRegist)
			{
				hasRegist = false;
				// Indexing without ContainsKey works because hasRegist is only true after
				// RegistEvent has added the entry.
				MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon[MergeForestItemType.BuildCinderella].Remove(RefreshPutIntoBuildingIcon);
				//清除UI
				item.mHUDDisplay.DespawnPutIntoBuildingTips();
				MergeForestGameModule.EventOnShowFastWorkerBuild.Remove(ManageFastWorkerBuildTips);
			}
		}

		//加载后恢复施工中的显示
		private void RefreshState(ClientEvent clientEvent, object[] args)
		{
			// Runs on the load event. A saved in-progress build gets a worker again and its
			// countdown and tips are shown again.
			if (goodsInfo.IsBuilding)
			{
				item.mHUDDisplay.DespawnRedPointTips();
				this._worker = Client.Ins.Worker.UseWorker(item.transform.position, false, item._spriteRenderer.sortingOrder, item.transform, true);
				item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this);
				item.mHUDDisplay.InitSendGlassTips(item.transform, item._spriteRenderer.sortingOrder);
			}
		}
    
		/// <summary>
		/// The default arguments let it be called directly as well as used as an event handler.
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
			// The keys here differ from the "Building" and "Finish" keys BuildCinderellaGoodsInfo
			// uses.
			eachItem["isBuilding"] = goodsInfo.IsBuilding;
			eachItem["isBuildFinish"] = goodsInfo.IsBuildFinish;
		}

		public override void LoadData(JObject eachItem)
		{
			// Missing keys load as not building and not finished.
			goodsInfo.IsBuilding = eachItem["isBuilding"].OptBool(false);
			goodsInfo.IsBuildFinish = eachItem["isBuildFinish"].OptBool(false);
		}
    
		public override void LoadData_New()
		{
			base.LoadData_New();
		}
	}
	public class BuildCinderellaGoodsInfo : GoodsInfo
	{
		public BuildCinderellaGoodsInfo() { }

		public BuildCinderellaGoodsInfo(int id) : base(id)
		{
		}

		public override void InitData(JObject json)
		{
			base.InitData(json);
			// Stored as integers; any nonzero value reads as true.
			IsBuilding = json["Building"].OptInt(0) != 0; 
			IsBuildFinish = json["Finish"].OptInt(0) != 0;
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
			pbGood.Building = IsBuilding;
			pbGood.Finish = IsBuildFinish;
		}
	}
}
