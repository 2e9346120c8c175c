/*
 * Plays talk entry 5 of guide group 1, then ends on step 1 or any higher value. EndGuide clears
 * item-move state and releases the dialog queue. It leaves the follow camera's IsCanMove
 * unchanged.
 */
using Game;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide2 : BaseGuide
    {
	    public static string GuideName   => "2";

	    public Guide2()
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
					// Only one talk entry is used, so the whole guide is this talk followed by the
					// end.
					guideData = Client.Ins.Guide.GetGuideDataByID(1, 5);
                    index     = 0;
                    CheckTalkGuideStep();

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
			Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
            Client.Ins.DialogQueue.TryDequeue();
        }
	}
}
