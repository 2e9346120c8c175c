/*
 * Ends at once whenever CheckGuide runs. Ending releases the dialog queue, clears item-move state
 * and unlocks the follow camera.
 */
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide19 : BaseGuide
    {
	    public static string GuideName   => "19";

	    public Guide19()
		{
            GuideKey = GuideName;
		}
        
        public override void CheckGuide()
		{
            // IsActive is never set to true here, and EndGuide sets it false and IsEnd true.
            EndGuide();
		}

		/// <summary>
		/// 结束引导管理
		/// </summary>
		public override void EndGuide()
		{
			base.EndGuide();
			IsActive = false;
			IsEnd    =  true;
			Client.Ins.DialogQueue.TryDequeue();

			// 清理物品移动协程避免镜头移动未停止
			Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
			Singleton<Game.SmoothFollow>.Ins.IsCanMove = true; 
		}
	}
}
