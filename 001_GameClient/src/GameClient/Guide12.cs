/*
 * Runs a three-part tutorial: talk entry 1 of guide group 7, then bubble tip 5, then the end. Step
 * 2 or any higher value calls EndGuide. That clears item-move state, lets the follow camera move
 * again and releases the dialog queue.
 */
using UI;
using UnityEngine;
using XUI;
namespace GameClient
{
    public class Guide12 : BaseGuide
    {
	    public static string GuideName   => "12";

	    public Guide12()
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
					guideData = Client.Ins.Guide.GetGuideDataByID(7, 1);
					index     = 0;
					CheckTalkGuideStep();
					break;
                }
				case 1:
					{
						// Shows only the bubble tip. The guide stays on this step until something
						// outside advances it.
						BubbleTipDialog.Show(5);
			            break;
					}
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
            IsEnd = true;
			// Clears item movement before re-enabling the camera, so neither stays locked by the
			// guide.
			Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
			Singleton<Game.SmoothFollow>.Ins.IsCanMove = true; 
            Client.Ins.DialogQueue.TryDequeue();
		}
	}
}
