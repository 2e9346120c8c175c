/*
 * Pans the camera to the centre of terrain building 1, then runs talk entry 2 of guide group 7,
 * then bubble tip 7. The guide ends on step 2 or any higher value, with the same camera and
 * dialog-queue release as the other guides.
 */
using DG.Tweening;
using Game;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide14 : BaseGuide
    {
	    public static string GuideName   => "14";

	    public Guide14()
		{
            GuideKey = GuideName;
		}
        
        public override void CheckGuide()
		{
            IsActive = true;
			switch(Step) 
			{
				case 0:
				{
					Vector3 pos = Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(1).trans_CameraCenter.position;

					// Keeps the building's x and y but forces z to -10 for the camera. The talk is
					// loaded only in the move-complete callback, after the one-second pan.
					Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(pos.x, pos.y, -10), 1f,
						() =>
						{
							guideData = Client.Ins.Guide.GetGuideDataByID(7, 2);
							index     = 0;
							CheckTalkGuideStep();
						});
					break;
				}
				case 1:
		            BubbleTipDialog.Show(7);
		            break;
				case 2:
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
			IsEnd    = true;

			// 清理物品移动协程避免镜头移动未停止
			Singleton<GameManager>.Ins.ClearItemMoveStateInGuide();
			Singleton<SmoothFollow>.Ins.IsCanMove = true;
			Client.Ins.DialogQueue.TryDequeue();
		}
    }
}
