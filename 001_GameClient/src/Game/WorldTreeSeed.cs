/*
 * Turns a world tree seed on the board into a coin of the same level when a world tree is merged
 * or settled. Both Init and OnEnable call RegistEvent, and hasRegist keeps the two handlers from
 * being registered twice. OnDisable removes them and clears the flag so that a later enable
 * registers them again.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;
namespace Game
{
	public class WorldTreeSeed : BaseGoods
	{
		private bool hasRegist;

		public override void Init(Item item)
		{
			base.Init(item);
			RegistEvent();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			RegistEvent();
		}

		protected override void OnDisable()
		{
			if (hasRegist)
			{
				hasRegist = false;
				MergeForestGameModule.EventOnMergeWorldTree?.Remove(ChangeToCoin);
				MergeForestGameModule.EventOnWorldTreeSettle?.Remove(ChangeToCoin);
			}
		}

		public void RegistEvent()
		{
			if (!hasRegist)
			{
				hasRegist = true;
				MergeForestGameModule.EventOnMergeWorldTree?.Register(ChangeToCoin);
				MergeForestGameModule.EventOnWorldTreeSettle?.Register(ChangeToCoin);
			}
		}

		private void ChangeToCoin(ClientEvent clientEvent, object[] args)
		{
			ChangeToCoin();
		}

		public void ChangeToCoin()
		{
			// Grid and level are read before the item is cleared and despawned; a seed on no grid
			// is left as it is.
			GridItem currentGridItem = item.gameItemInfo.CurrentGridItem;
			if (currentGridItem == null)
			{
				return;
			}
			int level = item.gameItemInfo.Level;
			item.ClearGridData();
			item.ClearSelfData();
			item.DespawnItem();
			GameManager.Ins.CreateNewItem(MergeForestItemType.Coin, level, currentGridItem, currentGridItem.transform.position, false);
		}

		private void ChangeToNutrients(ClientEvent clientEvent, object[] args)
		{
			ChangeToNutrients();
		}

		/// <summary>
		/// Same replacement as ChangeToCoin, but with a nutrients item of the seed's level.
		/// </summary>
		public void ChangeToNutrients()
		{
			GridItem currentGridItem = item.gameItemInfo.CurrentGridItem;
			if (currentGridItem == null)
			{
				return;
			}
			int level = item.gameItemInfo.Level;
			Debug.LogError(GetInstanceID() + " Transfer Nutrients " + (currentGridItem != null) + " " + level);
			item.ClearGridData();
			item.ClearSelfData();
			item.DespawnItem();
			GameManager.Ins.CreateNewItem(MergeForestItemType.Nutrients, level, currentGridItem, currentGridItem.transform.position, false);
		}
	}
}
