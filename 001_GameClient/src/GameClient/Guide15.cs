/*
 * Walks the player to the level upgrade flow. It starts with talk entry 0 of guide group 6. Next
 * it highlights the main dialog's level button, then opens or reuses the home upgrade dialog and
 * highlights its level button. A closing talk follows, and step 4 or any higher value ends the
 * guide. EndGuide releases the dialog queue, clears item-move state and re-enables camera
 * following.
 */
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide15 : BaseGuide
    {
	    public static string GuideName   => "15";
	    
	    public Guide15()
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
					guideData = Client.Ins.Guide.GetGuideDataByID(6, 0);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 1:
				{
					GameObject button = SingleUiBehaviour<MainDialog>.Ins.guide_Level;
			        // This highlight uses a 0.6 mask value, smaller than the 1.0 used for the
			        // upgrade dialog button in CheckLevelBtn.
			        BlackTipMask.Show(GetUGUIPos(button), 0.6f);

			        Singleton<TipsManager>.Ins.InitArrowUI(button.transform, 5, 0, false, -10, -200);
					break;
				}
				case 2:
				{
					// When the dialog is missing, it is shown first and the highlight runs from
					// its callback, so btnLevel is read only once the dialog exists.
					if (!SingleUiBehaviour<HomeUpgradeDialog>.Ins)
					{
						HomeUpgradeDialog.Show(() =>
						{
							CheckLevelBtn();
						});
					}
					else
					{
						CheckLevelBtn();
					}

					break;
				}
				case 3:
				{
					// The closing talk is entry 1 of group 6, after the opening entry 0.
					guideData = Client.Ins.Guide.GetGuideDataByID(6, 1);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 4:
				{
					EndGuide();
					break;
				}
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
        
        private void CheckLevelBtn()
        {
            GameObject button = SingleUiBehaviour<HomeUpgradeDialog>.Ins.btnLevel;
            BlackTipMask.Show(GetUGUIPos(button), 1f);
            Singleton<TipsManager>.Ins.InitArrowUI(button.transform, 5, 0, false, -10, -200);
        }
	}
}
