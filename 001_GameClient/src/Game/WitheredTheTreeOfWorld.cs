/*
 * Drives a withered world tree on the merge board that workers chop several times before it is
 * removed. A click either claims pending rewards or offers a chop. Each chop but the last runs
 * through the base StartWork coroutine, while the last runs on a timestamp countdown that Update
 * polls and a time-left tip displays. WorkFinishCallBack is the shared end point: it rolls the
 * chop's rewards into goodsInfo.RewardsArr, sets IsCanGetReward and decrements LeftChopTimes, and
 * RefreshState then picks the HUD tip. Rewards spawn onto empty grids, possibly over several
 * clicks, and once no chops remain the tree despawns and spawns its clear rewards.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UI;
using UnityEngine;
using UObject = UnityEngine.Object;
namespace Game
{
	public class WitheredTheTreeOfWorld : BaseGoods
	{
		/// <summary>
		/// Count of rolled rewards not yet spawned; set from RewardsArr.Length after each chop and
		/// lowered as GetRewards places items.
		/// </summary>
		private int rewardNum;

		/// <summary>
		/// Seconds accumulated by Update so the finish time is checked once per second.
		/// </summary>
		private float timer;

		private int rewardID;

		/// <summary>
		/// Worker assigned to the current chop, handed back through WorkDone when the chop
		/// finishes, is sped up or is stopped.
		/// </summary>
		private Worker worker;

		protected GameObject FX_Working;

		/// <summary>
		/// Clear rewards for the tree, spawned when it is removed after its last chop and sampled
		/// at random for the reward tip.
		/// </summary>
		private List<int> rewardIDList = new List<int>();

		private event Action workDone;

		public override void Init(Item item)
		{
			base.Init(item);
			MergeForestItemData itemDataFromIdMap = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
			// Chop data is indexed by chop number, so times - 1 selects this tree's last chop,
			// whose clear list yields the removal rewards.
			rewardIDList = Client.Ins.Reward.GetRewards(Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.WitheredWorldTree, itemDataFromIdMap.times - 1).clear);
			// Lets the end of the final countdown in Update run the finish logic; removed again in
			// OnDisable.
			workDone += WorkFinishCallBack;
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
		}

		public override void OnClick()
		{
			base.OnClick();
			item.mHUDDisplay.DespawnArrowTips();
			// Both sides are timestamps, so the speed-up window appears only while more than 30
			// units remain; an idle or stopped tree has NextFinishTime 0 and never qualifies.
			// Execution continues after showing it.
			if (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp() > 30)
			{
				UI.SpeedBuildWindow.Show(this, goodsInfo.NextFinishTime, SpeedWindow);
			}
			if (goodsInfo.IsChopping)
			{
				return;
			}
			if (goodsInfo.IsCanGetReward)
			{
				GameManager.Ins.ClickItemPos = item.transform.position;
				GetRewards(goodsInfo.RewardsArr, ref rewardNum);
			}
			else
			{
				if (!(item.mHUDDisplay != null))
				{
					return;
				}
				int time = 0;
				float up = 0f;
				float down = 0f;
				CalProgressValue(ref time, ref up, ref down);
				item.mHUDDisplay.DespawnHPProgressTips();
				GameManager.Ins.ChopShowGoods = this;
				// The tip shows the final chop's duration, shortened while the monthly card is
				// open: for example 600 with MonthTicketPerTime 0.2 becomes 480.
				float clearTime = GetLastChopTimesItemData().clearTime;
				if (Client.Ins.Shop.GetMonthBCardIsOpen())
				{
					clearTime *= 1f - Client.Ins.MergeForest.MonthTicketPerTime;
				}
				// Picking a worker in the chop tip starts the chop through WorkerAction.
				item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.LeftCollectTimes, goodsInfo.LeftChopTimes, GetItemData().actPoint, (int)clearTime, up, down, base.transform, item.goods, delegate(Worker _worker)
				{
					WorkerAction(_worker);
				});
			}
		}

		private void WorkerAction(Worker _worker)
		{
			SetFXWorkingState(isActive: true);
			worker = _worker;
			goodsInfo.IsChopping = true;
			CutEffect();
			// Every chop but the last uses the base coroutine timing and finishes in
			// ChopTreeCallBack.
			if (goodsInfo.LeftChopTimes > 1)
			{
				coroutineChop = StartCoroutine(base.StartWork(ChopTreeCallBack));
				return;
			}
			float clearTime = GetLastChopTimesItemData().clearTime;
			if (Client.Ins.Shop.GetMonthBCardIsOpen())
			{
				clearTime *= 1f - Client.Ins.MergeForest.MonthTicketPerTime;
			}
			// The last chop instead uses an absolute finish time, which RefreshState can resume
			// after loading and which Update or the countdown tip completes.
			goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (int)clearTime;
			item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack, -1, endRepair: false, useServerTime: false);
		}

		private void ChopTreeCallBack()
		{
			WorkFinishCallBack();
			worker?.WorkDone(worker);
		}

		/// <summary>
		/// Called by the speed-up window: drops the countdown tip and finishes the chop at once.
		/// </summary>
		private void SpeedWindow()
		{
			item.mHUDDisplay.DespawnTimeLeftTips();
			WorkFinishCallBack();
			worker?.WorkDone(worker);
		}

		/// <summary>
		/// Starting is skipped when an effect already exists and stopping when none exists, so
		/// repeated calls change nothing.
		/// </summary>
		public void SetFXWorkingState(bool isActive)
		{
			if (isActive)
			{
				if (FX_Working == null)
				{
					FX_Working = EffectManager3D.Ins.PlayEffectDontDespawn("FX/Collection", base.transform.position, 0.5f, item.transform);
				}
			}
			else if (FX_Working != null)
			{
				EffectManager3D.Ins.DeSpawn(FX_Working);
				FX_Working = null;
			}
		}

		private void RefreshState(ClientEvent clientEvent, object[] arguments)
		{
			RefreshState();
		}

		/// <summary>
		/// Chooses the HUD tip from goodsInfo; runs on the load event and after every finished
		/// chop.
		/// </summary>
		private void RefreshState()
		{
			if (goodsInfo.IsCanGetReward)
			{
				// With no chops left, the tip shows a random clear reward.
				if (goodsInfo.LeftChopTimes <= 0)
				{
					item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardIDList[UnityEngine.Random.Range(0, rewardIDList.Count)], 0, BeforeClick);
				}
				else
				{
					// Otherwise it shows the next unclaimed reward at RewardIndex.
					item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, (rewardID == 0) ? goodsInfo.RewardsArr[goodsInfo.RewardIndex] : rewardID, 0, BeforeClick);
				}
				return;
			}
			if (goodsInfo.IsChopping)
			{
				// A final chop in progress is resumed with its effect, countdown tip and a newly
				// taken worker.
				if (goodsInfo.LeftChopTimes <= 1)
				{
					SetFXWorkingState(isActive: true);
					item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, ChopTreeCallBack, -1, endRepair: false, useServerTime: false);
					worker = Client.Ins.Worker.UseWorker(item.transform.position, isHideWorker: false, item._spriteRenderer.sortingOrder, item.transform);
				}
				else
				{
					// A non-final chop has no resumable timer here, so it is dropped and the tree
					// can be chopped again.
					goodsInfo.IsChopping = false;
				}
			}
			else if (!goodsInfo.IsChopping && goodsInfo.LeftChopTimes < goodsInfo.LeftCollectTimes)
			{
				ClickRewardsCallback();
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			workDone -= WorkFinishCallBack;
			MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
			SetFXWorkingState(isActive: false);
		}

		/// <summary>
		/// Gives the band for the next chop: with LeftCollectTimes 4 and LeftChopTimes 3, time is
		/// 2, each chop is 0.25, up is 0.5 and down 0.75; down is capped at 1.
		/// </summary>
		private void CalProgressValue(ref int time, ref float up, ref float down)
		{
			time = goodsInfo.LeftChopTimes - 1;
			float num = 1f / goodsInfo.LeftCollectTimes;
			up = Math.Max(0f, time * num);
			down = Mathf.Min(up + num, 1f);
		}

		private MergeForestChopData GetItemData()
		{
			// Index is the number of chops already done: with 4 total and 4 left it is 0, the
			// first chop's data.
			return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.WitheredWorldTree, goodsInfo.LeftCollectTimes - goodsInfo.LeftChopTimes);
		}

		private MergeForestChopData GetLastChopTimesItemData()
		{
			// Data for the final chop, whose clearTime sets the last countdown.
			return Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.WitheredWorldTree, goodsInfo.LeftCollectTimes - 1);
		}

		public override void ClickEffect()
		{
			base.ClickEffect();
		}

		private void GetRewards(int[] rewardsArr, ref int rewardNum)
		{
			Debug.Log(goodsInfo.LeftChopTimes + "    times==");
			// No chops left: claiming removes the tree, reports the kill to task listeners and
			// spawns every clear reward.
			if (goodsInfo.LeftChopTimes <= 0)
			{
				goodsInfo.IsLock = false;
				item.mHUDDisplay.DespawnRewardTips();
				item.ClearGridData();
				item.ClearSelfData();
				item.DespawnItem();
				List<int> doingTaskAnyParam = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.KillTree);
				for (int i = 0; i < doingTaskAnyParam.Count; i++)
				{
					TaskEvent.EventKillTree.Trigger(doingTaskAnyParam[i]);
				}
				TaskEvent.EventKillTree.Trigger(item.gameItemInfo.ID);
				TaskEvent.EventKillTree.Trigger((int)item.gameItemInfo.Type);
				for (int j = 0; j < rewardIDList.Count; j++)
				{
					int id = Client.Ins.MergeForest.TokenChangeType(rewardIDList[j]);
					MergeForestItemData itemDataFromIdMap = Client.Ins.MergeForest.GetItemDataFromIdMap(id);
					// Wood boxes go to targetGrid or, without one, the first grid; other rewards
					// go to a grid chosen for their type and level.
					if (itemDataFromIdMap.itemType == MergeForestItemType.WoodBox)
					{
						GameManager.Ins.CreateNewItem(itemDataFromIdMap.itemType, itemDataFromIdMap.level, (targetGrid == null) ? GameManager.Ins.AllGridItems[0] : targetGrid, item.gameObject.transform.position);
					}
					else
					{
						GameManager.Ins.CreateNewItem(itemDataFromIdMap.itemType, itemDataFromIdMap.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemDataFromIdMap.itemType, itemDataFromIdMap.level, targetGrid), item.gameObject.transform.position);
					}
				}
			}
			else
			{
				int count = GameManager.Ins.EmptyGrids.Count;
				// No empty grid: the tip turns red and nothing spawns, so the reward stays
				// claimable.
				if (count <= 0)
				{
					if (item.mHUDDisplay.rewardTips != null)
					{
						item.mHUDDisplay.rewardTips.SetTipColor(isRed: true);
					}
					CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
				}
				else if (count < rewardNum)
				{
					if (item.mHUDDisplay.rewardTips != null)
					{
						item.mHUDDisplay.rewardTips.SetTipColor(isRed: true);
					}
					CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
					for (int k = 0; k < count; k++)
					{
						int num = rewardsArr[goodsInfo.RewardIndex];
						num = Client.Ins.MergeForest.TokenChangeType(num);
						MergeForestItemData itemDataFromIdMap2 = Client.Ins.MergeForest.GetItemDataFromIdMap(num);
						TaskEvent.EventOnCreatPiece.Trigger(itemDataFromIdMap2.id);
						GameManager.Ins.CreateNewItem(itemDataFromIdMap2.itemType, itemDataFromIdMap2.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemDataFromIdMap2.itemType, itemDataFromIdMap2.level, targetGrid), item.gameObject.transform.position);
						// Spent slots are zeroed while the array keeps its length, which the
						// rewardNum recomputation in LoadData_New depends on.
						rewardsArr[goodsInfo.RewardIndex] = 0;
						goodsInfo.RewardIndex++;
						rewardNum--;
					}
				}
				else if (count >= rewardNum)
				{
					if (item.mHUDDisplay != null)
					{
						item.mHUDDisplay.DespawnRewardTips();
					}
					for (int l = goodsInfo.RewardIndex; l < rewardsArr.Length; l++)
					{
						int num2 = rewardsArr[l];
						num2 = Client.Ins.MergeForest.TokenChangeType(num2);
						MergeForestItemData itemDataFromIdMap3 = Client.Ins.MergeForest.GetItemDataFromIdMap(num2);
						TaskEvent.EventOnCreatPiece.Trigger(itemDataFromIdMap3.id);
						GameManager.Ins.CreateNewItem(itemDataFromIdMap3.itemType, itemDataFromIdMap3.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemDataFromIdMap3.itemType, itemDataFromIdMap3.level, targetGrid), item.gameObject.transform.position);
						rewardsArr[l] = 0;
					}
					rewardNum = 0;
				}
			}
			// When nothing is left pending, the index resets and the progress bar returns.
			goodsInfo.IsCanGetReward = rewardNum > 0;
			if (!goodsInfo.IsCanGetReward)
			{
				goodsInfo.RewardIndex = 0;
				ClickRewardsCallback();
			}
		}

		/// <summary>
		/// Order matters here. Experience and rewards use GetItemData, which must still point at
		/// the chop just finished, so LeftChopTimes is decremented only afterwards. On the last
		/// chop it runs again through workDone and the countdown tip; the guard makes those calls
		/// no-ops once LeftChopTimes is 0.
		/// </summary>
		private void WorkFinishCallBack()
		{
			CancelCutEffect();
			SetFXWorkingState(isActive: false);
			if (goodsInfo.LeftChopTimes <= 0)
			{
				return;
			}
			List<int> doingTaskAnyParam = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.HitTree);
			for (int i = 0; i < doingTaskAnyParam.Count; i++)
			{
				TaskEvent.EventHitTree.Trigger(doingTaskAnyParam[i]);
			}
			TaskEvent.EventHitTree.Trigger(item.gameItemInfo.ID);
			TaskEvent.EventHitTree.Trigger((int)item.gameItemInfo.Type);
			AddCutExperience(GetItemData(), base.gameObject.transform);
			goodsInfo.IsChopping = false;
			goodsInfo.RewardsArr = GetRewards();
			rewardNum = goodsInfo.RewardsArr.Length;
			goodsInfo.IsCanGetReward = true;
			goodsInfo.LeftChopTimes--;
			RefreshState();
		}

		/// <summary>
		/// For each reward group i, rolls a count between numMin[i] and numMax[i] inclusive (hence
		/// the + 1, as the int Random.Range excludes its upper bound), expands it with
		/// GetChopRewards and flattens all groups into one array. numMin and numMax must be at
		/// least as long as reward.
		/// </summary>
		private int[] GetRewards()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < GetItemData().reward.Count; i++)
			{
				List<int> chopRewards = Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(GetItemData().numMin[i], GetItemData().numMax[i] + 1), GetItemData().reward[i]);
				for (int j = 0; j < chopRewards.Count; j++)
				{
					list.Add(chopRewards[j]);
				}
			}
			int[] array = new int[list.Count];
			for (int k = 0; k < list.Count; k++)
			{
				array[k] = list[k];
			}
			return array;
		}

		private void ClickRewardsCallback()
		{
			int time = 0;
			float up = 0f;
			float down = 0f;
			CalProgressValue(ref time, ref up, ref down);
			if (item != null && item.mHUDDisplay != null && goodsInfo.LeftChopTimes > 0)
			{
				item.mHUDDisplay.InitHPProgressTips(item.transform, item._spriteRenderer.sortingOrder, up, down, goodsInfo.LeftCollectTimes);
			}
		}

		/// <summary>
		/// Cancels a chop without progress: LeftChopTimes and rewards stay as they are, the finish
		/// time is cleared and the worker handed back.
		/// </summary>
		public override void StopWorker()
		{
			CancelCutEffect();
			SetFXWorkingState(isActive: false);
			goodsInfo.IsChopping = false;
			goodsInfo.NextFinishTime = 0L;
			item.SetColor(goodsInfo.IsFogAreaLock);
			worker?.WorkDone(worker);
			item.mHUDDisplay.DespawnTimeLeftTips();
		}

		private void ReduceFinishTime(int time)
		{
			goodsInfo.NextFinishTime -= time;
		}

		/// <summary>
		/// Moves the finish to now; timer set to 1 lets the next Update pass its once-per-second
		/// gate, so a final chop completes on the following frame.
		/// </summary>
		public override long ReduceFinishTime()
		{
			timer = 1f;
			goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp();
			return goodsInfo.NextFinishTime;
		}

		public override long ReduceBuildTimeOfMonth()
		{
			return base.ReduceBuildTimeOfMonth();
		}

		public override void Update()
		{
			// Only the final chop is driven by the timestamp; earlier chops end through the
			// coroutine.
			if (goodsInfo.IsChopping && goodsInfo.LeftChopTimes <= 1)
			{
				timer += Time.deltaTime;
				if (timer >= 1f)
				{
					timer = 0f;
					if (DateTime.Now.ToTimeStamp() >= goodsInfo.NextFinishTime)
					{
						goodsInfo.IsChopping = false;
						goodsInfo.IsLock = false;
						WorkFinishCallBack();
						this.workDone?.Invoke();
					}
				}
			}
		}

		public override void LoadData_New()
		{
			base.LoadData_New();
			if (goodsInfo.RewardsArr != null)
			{
				// rewardNum is not saved. It is taken from the saved array's length minus RewardIndex.
				rewardNum = goodsInfo.RewardsArr.Length - goodsInfo.RewardIndex;
			}
		}
	}
}
