/*
 * Runs a tutorial on the home screen that starts with a talk, then highlights the level image
 * button, then highlights the level button inside the upgrade dialog, then ends with a second
 * talk. Steps 0 to 3 each need the HomeMainBoard instance. Without it the guide goes back to the
 * home scene instead of showing anything. Step is not advanced in that case, so the next
 * CheckGuide call retries the same step. Step 4 or any higher value ends the guide and releases
 * the dialog queue.
 */
using Game;
using UI;
using UnityEngine;
using XUI;
namespace GameClient
{
    public class Guide11 : BaseGuide
    {
	    public static string GuideName   => "11";
	    
	    public Guide11()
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
	                // A falsy Unity object check, which is true when the board is absent or
	                // destroyed.
	                if (!SingleUiBehaviour<HomeMainBoard>.Ins)
	                {
		                GoingHome();
		                break;
	                }
	                Step1();
					break;
                }
				case 1:
				{
					if (!SingleUiBehaviour<HomeMainBoard>.Ins)
	                {
		                GoingHome();
		                break;
	                }
					Step2();
					break;
				}
				case 2:
				{
					if (!SingleUiBehaviour<HomeMainBoard>.Ins)
	                {
		                GoingHome();
		                break;
	                }
					Step3();
					break;
				}
				case 3:
                {
	                if (!SingleUiBehaviour<HomeMainBoard>.Ins)
	                {
		                GoingHome();
		                break;
	                }
	                Step4();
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
        }

		private void GoingHome()
		{
			// Backs out of the menu stack before starting the home scene load with a loading
			// dialog. The load callback ignores its result.
			UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
			SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, isSuccess => { }, 1, true);
		}

		private void Step1()
		{
			guideData = Client.Ins.Guide.GetGuideDataByID(6, 0);
			index     = 0;
            
            CheckTalkGuideStep();
		}

		private void Step2()
		{
			// The dark mask is centred on the button's UI position, and the arrow is offset to
			// -200 on its last argument.
			GameObject imageLevel = SingleUiBehaviour<HomeMainBoard>.Ins.btnImageLV;
			BlackTipMask.Show(GetUGUIPos(imageLevel), 1f);
			var top = -200;
			Singleton<TipsManager>.Ins.InitArrowUI(imageLevel.transform, 5, 0, false, 1, top);

		}

        private void Step3()
        {
            // When the upgrade dialog is not open yet, it is shown and the highlight runs from its
            // callback, so btnLevel exists before it is read.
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
        }

        private void CheckLevelBtn()
        {
            GameObject obj = SingleUiBehaviour<HomeUpgradeDialog>.Ins.btnLevel;
            BlackTipMask.Show(GetUGUIPos(obj), 1f);
            Singleton<TipsManager>.Ins.InitArrowUI(obj.transform, 5, 0, false, -10, -200);
        }

		private void Step4()
		{
			// Uses talk entry 1 of group 6, the entry after the one loaded by Step1.
			guideData = Client.Ins.Guide.GetGuideDataByID(6, 1);
			index     = 0;
            CheckTalkGuideStep();
		}
	}
}
