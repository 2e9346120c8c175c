/*
 * Chops a tree mine with workers. A click either finishes a long last chop early, places pending
 * rewards, or opens chop tips whose worker callback starts cutting. Chops before the last finish
 * after a 2-second delay, and the last after a 2400-second timer. Each finish rolls rewards,
 * grants experience and saves local data. When no chops remain, CheckIsLastChop replaces it with a
 * level-1 WeakTreeMine, which turns back into a TreeMine when its own work finishes.
 */
using DG.Tweening;
using GameClient;
using System.Collections.Generic;
using Utility = GameClient.Utility;
using UnityEngine;
using XPlugin.Update;
using XPlugin.Data.Json;
using UI;
using System;
using Auth;
using FX;

namespace Game
{
	public class TreeMine : BaseMine
	{
		public override void OnClick()
		{
			if (isAreaLock)
				return;
			var last = goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp();
			// A click while more than 30 seconds remain skips the rest of the wait and finishes
			// the chop at once.
			if (isChopping && last > 30)
			{
				ReduceFinishTime();
				WorkFinishCallBack();
				timer = 1;
			}
			if (isChopping)
				return;
			if (isCanGetReward)
			{
				GetRewards(rewardsArr, ref rewardNum);
			}
			else
			{
				if (item.mHUDDisplay != null)
				{
					if (goodsInfo.LeftChopTimes < 1)
						return;
					var time = 0;
					var up = 0f;
					var down = 0f;
					CalProgressValue(ref time, ref up, ref down);

					// Closes the tips of any other TreeMine that had them open before this one
					// takes over.
					if (GameManager.Ins.ChopShowGoods != null)
					{
						TreeMine obj = GameManager.Ins.ChopShowGoods as TreeMine;
						if (obj != null)
						{
							obj.HiddenTips();
						}
					}

					GameManager.Ins.ChopShowGoods = this;

					// The worker callback repeats the cutting animation every 0.6 seconds until
					// WorkFinishCallBack cancels it.
					item.mHUDDisplay.InitChopTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.LeftCollectTimes,
						goodsInfo.LeftChopTimes, ChangeChopLife(), 2, up, down, transform, item.goods, worker =>
						{
							isChopping = true;
							this.worker = worker;
							InvokeRepeating("OnCuttingAnimation", 0f, 0.6f);
							if (goodsInfo.LeftChopTimes > 1)
							{
								Singleton<Utility>.Ins.Delay(() =>
								{
									WorkFinishCallBack();
								}, 2f);
							}
							else
							{
								goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + 2400;
								item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this, () =>
				               {
					               WorkFinishCallBack();
				               });
							}
						});
				}
			}
		}


		/// <summary>
		/// Stars come from total chops: under 3 gives 1, 3 to 7 gives 2, and above 7 gives 3; for
		/// example, 5 chops gives 2.
		/// </summary>
		public override void CheckStar()
		{
			if (totalChopTimes < 3)
			{
				stars = 1;
				return;
			}
			if (totalChopTimes >= 3 && totalChopTimes <= 7)
			{
				stars = 2;
				return;
			}
			if (totalChopTimes > 7)
			{
				stars = 3;
				return;
			}

		}
		

		/// <summary>
		/// Local data is saved only after rewards are rolled, LeftChopTimes is decremented and
		/// experience is granted.
		/// </summary>
		protected override void WorkFinishCallBack()
		{
			if (goodsInfo.LeftChopTimes <= 0)
				return;
			CancelInvoke(nameof(OnCuttingAnimation));
			OnCuttingDone();
			worker?.WorkDone(worker);
			isChopping = false;
			MergeForestChopData dia = Client.Ins.MergeForest.GetChopDataByTypeAndTimes(ResourceType.Tree, 1);
			rewardsArr = GetRewards();
			rewardNum = rewardsArr.Length;
			isCanGetReward = true;
			goodsInfo.LeftChopTimes--;
			//经验
			GetExpForEachChop();
			item.mHUDDisplay.InitRewardTips(item.transform, item._spriteRenderer.sortingOrder, rewardsArr[rewardIndex], 0, BeforeClick);
			Client.Ins.Experience.AddExpFly(ChopExperience());

			Client.Ins.SaveLocalGameData(false);
			ExperienceModule.ExpChangeEvent?.Trigger();
		}

		/// <summary>
		/// Uses numMax + 1 because integer Random.Range excludes its top; for example, a slot with
		/// 2 to 4 rolls Range(2, 5).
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

		/// <summary>
		/// Turns the spent mine into a level-1 WeakTreeMine on targetGrid, or on the first grid
		/// when none is set, and counts the chop toward stars.
		/// </summary>
		protected override void CheckIsLastChop()
		{
			if (goodsInfo.LeftChopTimes <= 0)
			{
				goodsInfo.IsLock = false;
				Item11 item11 = item as Item11;
				if (item11 != null)
				{
					item11.gameItemInfo.CurrentGridItem.UnlockGrid();
				}

				item.ClearGridData();
				item.ClearSelfData();
				item.DespawnItem();
				totalChopTimes++;
				GameManager.Ins.CreateNewItem(GameClient.MergeForestItemType.WeakTreeMine, 1,
					targetGrid!=null?targetGrid:GameManager.Ins.AllGridItems[0],
					item.gameObject.transform.position, false);
			}
		}
		


	}
}
