/*
 * Pans the camera to the first VIP area that is not yet unlocked and unlocks it if needed, then
 * ends. GetWhereVipArea picks the target, and step 0 moves the camera to the centre of that area's
 * grid. In the move-complete callback it unlocks the area, or turns off the main dialog click mask
 * if the area was already unlocked, then advances to step 1, which ends the guide.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using Game;
using UI;
using UnityEngine;
using XUI;
using Debug = UnityEngine.Debug;

namespace GameClient
{
    public class Guide20 : BaseGuide
    {
	    public static string GuideName   => "20";
	    
	    public Guide20()
		{
            GuideKey = GuideName;
		}

        /// <summary>
        /// Returns (index in AllVipGridArea, area value). Unlocked areas with a value of 990 or
        /// more are collected, and the first VIP area not among them is returned. With VIP areas
        /// [990, 991, 992] and 990 unlocked, the result is (1, 991). If all are unlocked, it falls
        /// back to (0, 990).
        /// </summary>
        Vector2 GetWhereVipArea()
        {
	        var who = new List<GridArea>();
	        foreach (var area in Client.Ins.MergeForest.allUnlockArea)
	        {
		        if ((int)area >= 990)
		        {
			        who.Add(area);
		        }
	        }

	        for (int i = 0; i < MapVipLandManager.Ins.AllVipGridArea.Count; i++)
	        {
		        if (!who.Contains(MapVipLandManager.Ins.AllVipGridArea[i]))
		        {
			        return new Vector2(i, (int)MapVipLandManager.Ins.AllVipGridArea[i]);
		        }
	        }
	        return new Vector2(0f, 990);
        }
        
        public override void CheckGuide()
		{
            IsActive = true;

			Vector2 vipData = GetWhereVipArea();
            switch(Step) 
			{
				case 0:
		        {
					// Ends early when vipAreaGrids has no entry at the chosen index, for example
					// index 2 with only 2 grids.
					if (MapVipLandManager.Ins.vipAreaGrids.Count < (int)vipData.x + 1)
			        {
				        EndGuide();
				        break;
			        }
			        
		        	Vector3 pos = GameManager.Ins.AllGridItems[MapVipLandManager.Ins.vipAreaGrids[(int)vipData.x]].centerPos;
			        
		        	Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(pos.x, pos.y, -10), 1f, () =>
		        	{
			        	// Fog refresh, adding the area to the unlocked set and the VIP land event
			        	// run only for a newly unlocked area. This keeps allUnlockArea free of
			        	// duplicates.
			        	if (!Client.Ins.MergeForest.allUnlockArea.Contains((GridArea)(int)vipData.y))
			        	{
				        	MergeForestGameModule.EventOnRefreshFogArea?.Trigger((GridArea)(int)vipData.y);
				        	Client.Ins.MergeForest.allUnlockArea.Add((GridArea)(int)vipData.y);
				        	MapLockCondModule.InitVIPMapLandEvent?.Trigger();
			        	}
			        	else
			        	{
				        	SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(false);
			        	}

			        	// Advancing from inside the callback sends CheckGuide to step 1, which
			        	// ends the guide right after the pan.
			        	UpStep();
			        	CheckGuide();
		        	});

		        	break;
		        }
				case 1:
					EndGuide();
                    break;
				default:
                    EndGuide();
                    break;
			}
		}

        /// <summary>
        /// 结束引导管理
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            Client.Ins.DialogQueue.TryDequeue();
            Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }
	}
}
