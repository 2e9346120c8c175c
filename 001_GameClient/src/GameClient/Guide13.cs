/*
 * Runs a three-part tutorial: talk entry 0 of guide group 7, then bubble tip 6, then the end on
 * step 2 or any higher value. EndGuide clears item-move state, unlocks the follow camera and
 * releases the dialog queue.
 */
using DG.Tweening;
using Game;
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide13 : BaseGuide
    {
	    public static string GuideName   => "13";

	    public Guide13()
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
					guideData = Client.Ins.Guide.GetGuideDataByID(7, 0);
					index     = 0;
					CheckTalkGuideStep();
					break;
                }
				case 1:
		            BubbleTipDialog.Show(6);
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
			IsEnd    =  true;

			// 清理物品移动协程避免镜头移动未停止
			Singleton<GameManager>.Ins.ClearItemMoveStateInGuide();
			// Re-enabling follow movement undoes any camera lock set during the guide.
			Singleton<SmoothFollow>.Ins.IsCanMove = true;
			Client.Ins.DialogQueue.TryDequeue();
		}
    }
}
