/*
 * Runs a talk from guide group 9 (entry 0), then bubble tip 9, then a second group 9 talk (entry
 * 1), and ends on step 3 or any higher value. The mineral position is read on every call, so
 * mineral point 0 must exist even for the ending steps. EndGuide releases the dialog queue, clears
 * item-move state and re-enables the follow camera.
 */
using Game;
using UI;
using XUI;

namespace GameClient
{
    public class Guide17 : BaseGuide
    {
	    public static string GuideName   => "17";

	    public Guide17()
		{
            GuideKey = GuideName;
		}
        
        public override void CheckGuide()
		{
            IsActive = true;
            var pos  = Singleton<MineralDepManager>.Ins.GetPointMineral(0).position;
            
            switch (Step)
			{
				case 0:
				{
					guideData = Client.Ins.Guide.GetGuideDataByID(9, 0);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 1:
		            // Shows only the tip. Progress past this step comes from outside this class.
		            BubbleTipDialog.Show(9);
		            break;
				case 2:
				{
					// Entry 1 of group 9 follows the entry 0 talk from step 0.
					guideData = Client.Ins.Guide.GetGuideDataByID(9, 1);
                    index     = 0;
                    CheckTalkGuideStep();

					break;
				}
				case 3:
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
