/*
 * Guides the player through the first mineral point: an opening talk, then a highlight of the
 * mineral itself, then a highlight of its build tip. While the mineral is in the Repair state, its
 * time-left tip is highlighted next. After that come bubble tip 8, a closing talk, and the end.
 * Camera-moving steps pan first and only show the mask and arrow in the move-complete callback,
 * locking camera movement until EndGuide unlocks it.
 */
using DG.Tweening;
using Game;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide16 : BaseGuide
    {
	    public static string GuideName   => "16";

	    public Guide16()
		{
            GuideKey = GuideName;
		}
        
        public override void CheckGuide()
		{
            IsActive = true;
            // Read before the switch, so mineral point 0 must exist on every call, including the
            // ending steps.
            Vector3 pos = Singleton<MineralDepManager>.Ins.GetPointMineral(0).position;

            switch (Step) 
			{
				case 0:
				{
					guideData = Client.Ins.Guide.GetGuideDataByID(8, 0);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 1:
				{
					// Clicks on the mineral are blocked during the pan and allowed again only
					// after the mask and arrow are in place.
					Client.Ins.MineralDep.dontClickInGuiding = true;
					// The camera target sits 0.3 to the right of the mineral, with z forced to
					// -10.
					Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(pos.x + 0.3f, pos.y, -10), 1f,
						() =>
						{
							Singleton<SmoothFollow>.Ins.IsCanMove = false;
							BlackTipMask.Show(pos, 0.8f);
							Transform trans = SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
							Singleton<TipsManager>.Ins.InitArrowUI(trans, 2, 0, false, 0, -200);
							Client.Ins.MineralDep.dontClickInGuiding = false;
						});

					break;
				}
				case 2:
				{
					BuildTips tips = Singleton<MineralDepManager>.Ins.GetPointMineral(0).GetComponent<MineralDepItem>()
						.mHUDDisplay.buildTips;
					Vector3 tipsPos = tips.transform.position;

					Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(tipsPos.x + 0.3f, tipsPos.y, -10), 0.3f,
						() =>
						{
							Singleton<SmoothFollow>.Ins.IsCanMove = false;

							// Converts a point 1.5 above the tip into canvas-local coordinates.
							// Take a 1920x1080 screen: a screen point of (1200, 700) becomes (240,
							// 160) around the centre, and with a canvas scale of 2 it becomes
							// (120, 80).
							Vector3 tipPos = Singleton<SmoothFollow>.Ins.mainCamera.WorldToScreenPoint(new Vector3(tipsPos.x, tipsPos.y + 1.5f, tipsPos.z));
							tipPos = new Vector3(tipPos.x - Screen.width / 2f, tipPos.y - Screen.height / 2f, tipPos.z);
							tipPos /= SUtility.GetCanvasScale();
							
							BlackTipMask.Show(tipPos, 0.9f);
							Transform trans = SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
							Singleton<TipsManager>.Ins.InitArrowUI(trans, 2, 0, false, 0, -200);
						});
					break;
				}
				case 3:
				{
					// The time-left highlight applies only to a mineral in Repair. Any other state
					// advances and re-dispatches at once, landing on the bubble tip step.
					if (Client.Ins.MineralDep.MineralDepInfo[0].MineralDepState == MineralDepState.Repair)
					{
						TimeLeftTips timeTip = Singleton<MineralDepManager>.Ins.GetPointMineral(0).GetComponent<MineralDepItem>()
							.mHUDDisplay.timeLeftTips;
						Vector3 timeLeftPos = timeTip.transform.position;
						
						Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(timeLeftPos.x + 0.3f, timeLeftPos.y, -10), 0.3f,
							() =>
							{
								Singleton<SmoothFollow>.Ins.IsCanMove = false;

								BlackTipMask.Show(GetWorldToScreenPos(timeTip.gameObject), 0.8f);
								Transform trans = SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
								Singleton<TipsManager>.Ins.InitArrowUI(trans, 2, 0, false, 0, -200);
							});
					}
					else
					{
						// This recursion happens inside the same CheckGuide call, before the break
						// below.
						UpStep();
						CheckGuide();
					}
					break;
				}
				case 4:
		            BubbleTipDialog.Show(8);
		            break;
				case 5:
				{
					guideData = Client.Ins.Guide.GetGuideDataByID(8, 1);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 6:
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
