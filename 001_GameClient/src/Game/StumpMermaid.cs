/*
 * Drives a mermaid stump that workers chop several times before it clears. A click either places
 * pending rewards or opens chop tips whose worker callback starts a chop. Earlier chops run on a
 * base coroutine, while the last one runs on a wall-clock deadline polled in Update. Each finished
 * chop rolls rewards into goodsInfo, which the player places onto empty grids over one or more
 * clicks. After the last chop, claiming removes the stump, fires kill-tree task events and spawns
 * the final-clear rewards. StumpMermaidGoodsInfo carries this state through JSON and protobuf, and
 * RefreshState rebuilds the HUD from it after load.
 */
using System;
using System.Collections.Generic;
using Auth;
using FX;
using GameClient;
using Google.Protobuf.Collections;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using Utility = GameClient.Utility;

namespace Game
{
	public class StumpMermaid : BaseStump
	{
		/// <summary>
		/// Holds the final-clear reward IDs, filled once in Init from the reward group named by the
		/// chop row at index times - 1. RefreshState shows a random one as the tip, and GetRewards
		/// spawns all of them when the stump is cleared.
		/// </summary>
		List<int> rewardIDList = new List<int>();

		public override void Init(Item item)
		{
			base.Init(item);
			MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
			rewardIDList = Client.Ins.Reward.GetRewards(Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Mermaid, itemData.times - 1).clear);
			// workDone relays to WorkFinishCallBack. OnDisable removes this handler and the
			// load-event handler.
			workDone += WorkFinishCallBack;
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
		}

		private event Action workDone;
		/// <summary>
		/// Counts the rewards of the current chop still waiting to be placed. LoadData_New rebuilds
		/// it as RewardsArr.Length - RewardIndex.
		/// </summary>
		int rewardNum;
		/// <summary>
		/// Seconds gathered by Update between deadline checks. ReduceFinishTime sets it to 1 so the
		/// next frame checks at once.
		/// </summary>
		float timer;

		int rewardID;

		/// <summary>
		/// The worker lent to the running chop; each finish path hands it back with WorkDone.
		/// </summary>
		Worker worker;

		public override void OnClick()
		{
			base.OnClick();
			item.mHUDDisplay.DespawnArrowTips();
			// With more than 30 seconds left on the timer, the speed-up window is offered, and
			// finishing it runs SpeedWindow.
			if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 30)
			{
				UI.SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime, SpeedWindow);
			}
			if (goodsInfo.IsChopping)
				return;
			if (goodsInfo.IsCanGetReward)
			{
				GameManager.Ins.ClickItemPos = item.transform.position;
				GetRewards(goodsInfo.RewardsArr, ref rewardNum);
			}
			else if (item.mHUDDisplay != null)
			{
				var time = 0;
				var up = 0f;
				var down = 0f;
				CalProgressValue(ref time, ref up, ref down);
				item.mHUDDisplay.DespawnHPProgressTips();
				GameManager.Ins.ChopShowGoods = this;

				// The shown duration is the last chop's clearTime, cut by the monthly card share.
				// For example, clearTime 600 with MonthTicketPerTime 0.2 gives 600 × 0.8 = 480
				// seconds.
				float lastHitTime = GetLastChopTimesItemData().clearTime;
				if (Client.Ins.Shop.GetMonthBCardIsOpen())
				{
					lastHitTime *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;
				}
				// The cost comes from the row for the chop about to be done, not from the last
				// chop's row.
				usePhysical = GetItemData().actPoint;
				item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.LeftCollectTimes, goodsInfo.LeftChopTimes, usePhysical, (int)lastHitTime, up, down, transform, item.goods,_worker =>
				{
					WorkerAction(_worker);
				});
			}
		}
		
		void WorkerAction(Worker _worker)
		{
			SetFXWorkingState(true);
			CutEffect();
			worker = _worker;
			goodsInfo.IsChopping = true;
			// Chops before the last go through the base StartWork coroutine. Only the last one
			// stores a wall-clock NextFinishTime, which Update and the timer tip watch and
			// RefreshState can restore after load.
			if (goodsInfo.LeftChopTimes > 1)
			{
				coroutineChop = StartCoroutine(StartWork(ChopTreeCallBack));
			}
			else
			{
				float lastHitTime = GetLastChopTimesItemData().clearTime;
				if (Client.Ins.Shop.GetMonthBCardIsOpen())
				{
					lastHitTime *= 1 - Client.Ins.MergeForest.MonthTicketPerTime;
				}
				goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)lastHitTime;
				item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack);
			}
			AddWorldTreeTaskProgress();
		}

		void ChopTreeCallBack()
		{
			WorkFinishCallBack();
			worker?.WorkDone(worker);
		}

		void SpeedWindow()
		{
			item.mHUDDisplay.DespawnTimeLeftTips();
			WorkFinishCallBack();
			worker?.WorkDone(worker);
		}

		protected GameObject FX_Working;
		/// <summary>
		/// Keeps at most one collection effect per stump. Passing true spawns it only when none
		/// exists; passing false despawns it and clears the reference, so repeated calls with the
		/// same value change nothing.
		/// </summary>
		public void SetFXWorkingState(bool isActive)
		{
			if (isActive)
			{
				if (FX_Working == null)
					FX_Working = Singleton<EffectManager3D>.Ins.PlayEffectDontDespawn("FX/Collection", transform.position, 0.5f,item.transform);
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
		/// Adapter with the event-handler signature, registered in Init and removed in OnDisable.
		/// </summary>
		void RefreshState(ClientEvent clientEvent, object[] arguments)
		{
			RefreshState();
		}

		/// <summary>
		/// Rebuilds the HUD from goodsInfo, checking states in this order: a pending reward, then a
		/// chop in progress, then an idle stump that has been partly chopped.
		/// </summary>
		void RefreshState()
		{
			if (goodsInfo.IsCanGetReward)
			{
				// With no chops left, the tip previews a random final-clear reward; otherwise it
				// shows rewardID or, when that is 0, the next unclaimed entry of RewardsArr.
				if (goodsInfo.LeftChopTimes <= 0)
				{
					int rand = UnityEngine.Random.Range(0, rewardIDList.Count);
					item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardIDList[rand], 0,
						BeforeClick);
				}
				else
				{
					item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardID==0?goodsInfo.RewardsArr[goodsInfo.RewardIndex]:rewardID, 0,
						BeforeClick);
				}
			}
			else if (goodsInfo.IsChopping)
			{
				// Only the timed last chop is resumed, with a fresh worker and timer tip. An
				// earlier chop that was interrupted just has its chopping flag dropped.
				if (goodsInfo.LeftChopTimes <= 1)
				{
					SetFXWorkingState(true);
					worker = GameClient.Client.Ins.Worker.UseWorker(item.transform.position,false, item._spriteRenderer.sortingOrder, item.transform);
					item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder,
						goodsInfo.NextFinishTime, this, ChopTreeCallBack);
				}
				else
				{
					goodsInfo.IsChopping = false;
				}
			}

			else if (!goodsInfo.IsChopping && goodsInfo.LeftChopTimes < goodsInfo.LeftCollectTimes)
			{
				ClickRewardsCallback();
			}
		}

		public override bool IsObstacle()
		{
			return goodsInfo.IsLock;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			workDone -= WorkFinishCallBack;
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
			SetFXWorkingState(false);
		}

		/// <summary>
		/// Maps the chops left onto the HP bar as a band within 0..1. With LeftCollectTimes 4 and
		/// LeftChopTimes 3: time = 2, avg = 0.25, up = 0.5, down = 0.75. With no chops left, up
		/// clamps to 0 and down is 0.25.
		/// </summary>
		void CalProgressValue(ref int time, ref float up, ref float down)
		{
			time = goodsInfo.LeftChopTimes - 1;
			var avg = 1f / goodsInfo.LeftCollectTimes;
			up = Math.Max(0, time * avg);
			down = Mathf.Min(up + avg, 1);
		}

		/// <summary>
		/// Returns the row for the next chop, indexed by chops already done; for example, 4 collect
		/// times with 3 chops left reads index 1.
		/// </summary>
		MergeForestChopData GetItemData()
		{
			return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Mermaid,
				goodsInfo.LeftCollectTimes - goodsInfo.LeftChopTimes);
		}
		/// <summary>
		/// Returns the row for the final chop, at index LeftCollectTimes - 1; its clearTime times
		/// the last chop.
		/// </summary>
		MergeForestChopData GetLastChopTimesItemData()
		{
			return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Mermaid,
				goodsInfo.LeftCollectTimes-1);
		}
		
		public override void ClickEffect()
		{
			base.ClickEffect();
		}

		/// <summary>
		/// Places rewards on the board. Once chops are used up, it clears the stump instead: it
		/// removes the item, reports KillTree for each active task parameter, the item ID and the
		/// item type, spawns every final-clear reward, and then refreshes the locks of the stump's
		/// grid area.
		/// </summary>
		void GetRewards(int[] rewardsArr, ref int rewardNum)
		{
			if (goodsInfo.LeftChopTimes <= 0)
			{
				goodsInfo.IsLock = false;
				item.grassSprite.gameObject.SetActive(false);
				item.mHUDDisplay.DespawnRewardTips();
				// The area is captured before the item's grid data is cleared, because
				// RefreshBlockGridLockState needs it at the end.
				GridArea area = item.gameItemInfo.CurrentGridItem.gridInfo.Area;
				item.ClearGridData();
				item.ClearSelfData();
				item.DespawnItem();
				var ids = GameClient.Client.Ins.Tasks.GetDoingTaskAnyParam(GameClient.TaskType.KillTree);
				for (int i = 0; i < ids.Count; i++)
				{
					TaskEvent.EventKillTree.Trigger(ids[i]);
				}
				TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
				TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);
				for (int index = 0; index < rewardIDList.Count; index++)
				{
					int id = rewardIDList[index];
					int tempID = Client.Ins.MergeForest.TokenChangeType(id);
					MergeForestItemData checkID = Client.Ins.MergeForest.GetItemDataFromIdMap(tempID);
					// Wood boxes go to targetGrid, or to the first grid when none is set; other
					// items go to a grid chosen by type and level.
					if (checkID.itemType == MergeForestItemType.WoodBox)
					{
						GameManager.Ins.CreateNewItem(checkID.itemType,
							checkID.level, targetGrid==null?GameManager.Ins.AllGridItems[0]:targetGrid,
							item.gameObject.transform.position, true);
					} 
					else 
					{
						GameManager.Ins.CreateNewItem(checkID.itemType,
							checkID.level,
							GameManager.Ins.GetGridInSameTypeAndLevel(checkID.itemType,checkID.level,targetGrid),
							item.gameObject.transform.position, true);
					}
				}

				Client.Ins.MergeForest.RefreshBlockGridLockState((int)area);
			}
			else
			{
				// Otherwise, placement depends on free cells. With none, the
				// GAME_BASEMINE_GETREWARDS tip shows and the reward tip is tinted. With fewer than
				// pending, as many rewards as fit are placed; with enough, all the rest are
				// placed.
				var cr = GameManager.Ins.EmptyGrids.Count;
				if (cr <= 0)
				{
					if (item.mHUDDisplay.rewardTips != null)
					{
						item.mHUDDisplay.rewardTips.SetTipColor(true);
					}
					CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
				}
				else if (cr < rewardNum)
				{
					if (item.mHUDDisplay.rewardTips != null)
					{
						item.mHUDDisplay.rewardTips.SetTipColor(true);
					}
					CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
					// Partial placement example: with 5 pending and 2 empty grids, the entries at
					// RewardIndex 0 and 1 are spawned and zeroed, leaving RewardIndex 2 and
					// rewardNum 3 for a later click.
					for (int i = 0; i < cr; i++)
					{
						int id = rewardsArr[goodsInfo.RewardIndex];
						id = Client.Ins.MergeForest.TokenChangeType(id);
						MergeForestItemData checkID = Client.Ins.MergeForest.GetItemDataFromIdMap(id);
						TaskEvent.EventOnCreatPiece.Trigger(checkID.id);
						GameManager.Ins.CreateNewItem(checkID.itemType,
							checkID.level,
							GameManager.Ins.GetGridInSameTypeAndLevel(checkID.itemType,checkID.level,targetGrid),
							item.gameObject.transform.position, true);
						rewardsArr[goodsInfo.RewardIndex] = 0;
						goodsInfo.RewardIndex++;
						rewardNum--;
					}
				}
				else if (cr >= rewardNum)
				{
					if (item.mHUDDisplay != null)
					{
						item.mHUDDisplay.DespawnRewardTips();
					}
					for (int index = goodsInfo.RewardIndex; index < rewardsArr.Length; index++)
					{
						int id = rewardsArr[index];
						id = Client.Ins.MergeForest.TokenChangeType(id);
						MergeForestItemData checkID = Client.Ins.MergeForest.GetItemDataFromIdMap(id);
						TaskEvent.EventOnCreatPiece.Trigger(checkID.id);
						GameManager.Ins.CreateNewItem(checkID.itemType,
							checkID.level,
							GameManager.Ins.GetGridInSameTypeAndLevel(checkID.itemType,checkID.level,targetGrid),
							item.gameObject.transform.position, true);
						rewardsArr[index] = 0;
					}

					rewardNum = 0;
				}
			}

			// When nothing is pending, the index rewinds and the HP bar returns for the next chop.
			goodsInfo.IsCanGetReward = rewardNum > 0;
			if (!goodsInfo.IsCanGetReward)
			{
				goodsInfo.RewardIndex = 0;
				ClickRewardsCallback();
			}
			
		}

		/// <summary>
		/// Ends one chop. Experience and the new rewards are read through GetItemData before
		/// LeftChopTimes is decremented, so they come from the row of the chop just finished.
		/// RefreshState then shows the first reward tip.
		/// </summary>
		void WorkFinishCallBack()
		{
			CancelCutEffect();
			SetFXWorkingState(false);
			// A stump with no chops left only stops its effects here.
			if (goodsInfo.LeftChopTimes <= 0)
				return;
			var ids = GameClient.Client.Ins.Tasks.GetDoingTaskAnyParam(GameClient.TaskType.HitTree);
			for (int i = 0; i < ids.Count; i++)
			{
				TaskEvent.EventHitTree.Trigger(ids[i]);
			}
			TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);
			TaskEvent.EventHitTree.Trigger((int)item.gameItemInfo.Type);
			AddCutExperience(GetItemData(), gameObject.transform);
			goodsInfo.IsChopping = false;
			goodsInfo.RewardsArr = GetRewards();
			rewardNum = goodsInfo.RewardsArr.Length;
			goodsInfo.IsCanGetReward = true;
			goodsInfo.LeftChopTimes--;
			RefreshState();
		}

		/// <summary>
		/// Rolls each reward slot's count inclusively: integer Random.Range excludes its top, so
		/// numMin 1 and numMax 3 become Range(1, 4), giving 1 to 3. Each roll is expanded by
		/// GetChopRewards, and all results are flattened into one array.
		/// </summary>
		int[] GetRewards()
		{
			List<int> rewards = new List<int>();
			for (int i = 0; i < GetItemData().reward.Count; i++)
			{
				List<int> data = Client.Ins.Reward.GetChopRewards(
					UnityEngine.Random.Range(GetItemData().numMin[i], GetItemData().numMax[i] + 1),
					GetItemData().reward[i]);
				for (int j = 0; j < data.Count; j++)
				{
					rewards.Add(data[j]);
				}
			}

			int[] result = new int[rewards.Count];
			for (int i = 0; i < rewards.Count; i++)
			{
				result[i] = rewards[i];
			}

			return result;
		}

		void ClickRewardsCallback()
		{

			var time = 0;
			var up = 0f;
			var down = 0f;
			CalProgressValue(ref time, ref up, ref down);
			if (item != null && item.mHUDDisplay != null && goodsInfo.LeftChopTimes > 0)
			{
				item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up, down,
					goodsInfo.LeftCollectTimes);
			}
		}

		/// <summary>
		/// Aborts a chop: stops the effects, clears the chopping flag and deadline, recolours the
		/// item by its fog-lock state, returns the worker and hides the timer.
		/// </summary>
		public override void StopWorker()
		{
			CancelCutEffect();
			SetFXWorkingState(false);
			goodsInfo.IsChopping = false;
			goodsInfo.NextFinishTime = 0;
			item.SetColor(goodsInfo.IsFogAreaLock);
			worker?.WorkDone(worker);
			item.mHUDDisplay.DespawnTimeLeftTips();
		}

		void ReduceFinishTime(int time)
		{
			goodsInfo.NextFinishTime -= time;
		}

		/// <summary>
		/// Ends the wait at once: the deadline becomes now, and timer = 1 makes the next Update
		/// check it instead of waiting up to a second.
		/// </summary>
		public override long ReduceFinishTime()
		{
			timer = 1;
			goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
			return goodsInfo.NextFinishTime;
		}

		public override long ReduceBuildTimeOfMonth()
		{
			return base.ReduceBuildTimeOfMonth();
		}
		/// <summary>
		/// Polls only the timed last chop, at most once per second. Once the deadline passes, it
		/// unlocks the stump and finishes the chop.
		/// </summary>
		public override void Update()
		{
			if (goodsInfo.IsChopping && goodsInfo.LeftChopTimes <= 1)
			{
				timer += Time.deltaTime;
				if (timer >= 1)
				{
					timer = 0;
					if (DateTime.Now.ToTimeStamp() >= goodsInfo.NextFinishTime)
					{
						goodsInfo.IsChopping = false;
						goodsInfo.IsLock = false;
						WorkFinishCallBack();
						workDone?.Invoke();
					}
				}
			}
		}
		/// <summary>
		/// Empty override, so the base JObject save and load are not called for this stump.
		/// </summary>
		public override void SaveData(JObject eachItem)
		{
		}

		public override void LoadData(JObject eachItem)
		{
		}

		/// <summary>
		/// Recounts pending rewards from loaded state; for example, 5 rewards with RewardIndex 2
		/// leaves rewardNum 3.
		/// </summary>
		public override void LoadData_New()
		{
			base.LoadData_New();
			if (goodsInfo.RewardsArr != null)
			{
				rewardNum = goodsInfo.RewardsArr.Length - goodsInfo.RewardIndex;
			}
		}

	}

	/// <summary>
	/// Holds a mermaid stump's chop state and its JSON and protobuf forms.
	/// </summary>
	public class StumpMermaidGoodsInfo : GoodsInfo
	{
		public StumpMermaidGoodsInfo() { }
		public StumpMermaidGoodsInfo(int id) : base(id) { }
		
		public override void InitData(JObject json)
		{
			base.InitData(json);
			// Each flag is set when its stored int is non-zero. WriteJson omits false flags and a
			// zero index, so absent keys stand for false and 0.
			IsChopping = json["Chopping"].OptInt() != 0;
			IsCanGetReward = json["GetReward"].OptInt() != 0;
			IsCheckedWait = json["Wait"].OptInt() != 0;
			RewardIndex = json["rIndex"].OptInt();
			JArray jArray = json["rewards"].OptArray();
			RewardsArr = new int[jArray.Count];
			for (int i = 0; i < jArray.Count; i++)
			{
				RewardsArr[i] = jArray[i].AsInt();
			}
		}

		public override void WriteJson(JObject json)
		{
			base.WriteJson(json);
			if (IsChopping)
			{
				json["Chopping"] = 1;
			}
			if (IsCanGetReward)
			{
				json["GetReward"] = 1;
			}
			if (IsCheckedWait)
			{
				json["Wait"] = 1;
			}
			if (RewardIndex != 0)
			{
				json["rIndex"] = RewardIndex;
			}
			// Rewards are always written, zeroed slots included, so RewardIndex still lines up
			// after load.
			JArray rewards = new JArray(RewardsArr);
			json["rewards"] = rewards;
		}

		public override void WriteProtobuf(PbGood pbGood)
		{
			base.WriteProtobuf(pbGood);
			// Protobuf receives every field, including false flags and a zero index; rewards are
			// appended only when the array exists.
			pbGood.Chopping = IsChopping;
			pbGood.GetReward = IsCanGetReward;
			pbGood.Wait = IsCheckedWait;
			pbGood.RIndex = RewardIndex;
			if (RewardsArr != null)
			{
				foreach (int reward in RewardsArr)
				{
					pbGood.Rewards.Add(reward);
				}
			}
			
		}
	}
}
