/*
 * Ends immediately whenever CheckGuide runs, after reading the player's stamina and terrain
 * building 1. EndGuide1 is a fuller exit. It runs EndGuide, sets the finished flags and refreshes
 * the pass card state on the main dialog. It can also queue the guide for index 9 when the book
 * has a level-1 wood or stone item. EndGuide also re-enables the CameraManager's movement as well
 * as the follow camera. Step1 maps a world point to canvas coordinates and places the mask and
 * arrow there.
 */
using DG.Tweening;
using Game;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide18 : BaseGuide
    {
	    public static string GuideName   => "18";

	    public Guide18()
		{
            GuideKey = GuideName;
		}
        
        public override void CheckGuide()
		{
            IsActive = true;
            var stamina = Client.Ins.Player.GetStamina();
            TerrainBuilding homeLandBuildingInfo = Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(1);

            // EndGuide in this class does not change IsActive or IsEnd, so the guide stays marked
            // active after this call.
            EndGuide();
        }

        public void  EndGuide1(bool isShowGuide10 = false)
        {
	        // EndGuide already dequeues once, and the call below dequeues again.
	        EndGuide();
            
	        IsActive = false;
	        IsEnd    = true;

	        SingleUiBehaviour<MainDialog>.Ins.RenovatePassCardState(Client.Ins.MergeForest.IsFirstOpenPassCard);
	        Client.Ins.DialogQueue.TryDequeue();

	        // 清理物品移动协程避免镜头移动未停止
	        Singleton<GameManager>.Ins.ClearItemMoveStateInGuide();
	        Singleton<SmoothFollow>.Ins.IsCanMove   = true;

	        // The follow-up guide is queued only if at least one of the two map lookups finds an
	        // item. It runs later through the dialog queue as a Guide-type entry, not right away.
	        if (isShowGuide10)
	        {
		        BaseGoods firstWood = Client.Ins.Book.GetFromMap(MergeForestItemType.MaterialWood, 1, false, false);
		        BaseGoods firstStone = Client.Ins.Book.GetFromMap(MergeForestItemType.MaterialStone, 1, false, false);
		        if (firstWood != null || firstStone != null)
		        {
			        Client.Ins.DialogQueue?.Enqueue(() =>
			        {
				        Client.Ins.Guide.JudgeIsGuiding(9);
			        }, DialogType.Guide, "圆木石砖引导");
		        }
	        }
        }

        /// <summary>
        /// 结束引导管理
        /// </summary>
        public override void EndGuide()
		{
            base.EndGuide();

			// 清理物品移动协程避免镜头移动未停止
			Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
            Client.Ins.DialogQueue.TryDequeue();
			Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
			// This guide also unlocks CameraManager movement, which the other guides' EndGuide
			// methods do not touch.
			Singleton<CameraManager>.Ins.canMove = true;
		}

		private void Step1(Vector3 pos)
		{
			// Offsets the point 0.46 upward, centres it on the screen and divides by the canvas
			// scale. The mask gets z set to 0.
			Vector3 worldToScreenPos = Singleton<SmoothFollow>.Ins.mainCamera.WorldToScreenPoint(new Vector3(pos.x, pos.y + 0.46f, pos.z));

			worldToScreenPos = new Vector3(worldToScreenPos.x - Screen.width / 2f, worldToScreenPos.y - Screen.height / 2f, worldToScreenPos.z);
			worldToScreenPos /= SUtility.GetCanvasScale();

			BlackTipMask.Show(new Vector3(worldToScreenPos.x, worldToScreenPos.y, 0), 0.8f);
			Transform trans = SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
			Singleton<TipsManager>.Ins.InitArrowUI(trans, 2, 0, false, -10, -170);
		}
	}
}
