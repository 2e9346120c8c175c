/*
 * When its build work ends, the weak mine returns its worker, marks the build finished, removes
 * itself, and spawns a level-1 TreeMine at its position on targetGrid or the first grid, reversing
 * TreeMine's last chop.
 */
using DG.Tweening;
using GameClient;
using Utility = GameClient.Utility;
using UnityEngine;
using XPlugin.Update;
using XPlugin.Data.Json;
using UI;
using Auth;
using FX;

namespace Game
{
	public class WeakTreeMine : BaseWeakMine
	{
		protected override void WorkFinishCallBack()
		{
			_worker?.WorkDone(_worker);
			isBuildFinish = true;
			isBuilding = false;
			item.mHUDDisplay.DespawnBuildTips();
			item.ClearGridData();
			item.ClearSelfData();
			item.DespawnItem();
			GameManager.Ins.CreateNewItem(GameClient.MergeForestItemType.TreeMine, 1,
				targetGrid != null ? targetGrid : GameManager.Ins.AllGridItems[0], item.transform.position, false);
		}

	}
}
