/*
 * Runs a one-step guide: step 0 plays talk sequence 131, and any later step ends it. Ending clears
 * guide state, re-enables camera movement on SmoothFollow and CameraManager, dequeues the next
 * dialog and saves local data.
 */
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace GameClient
{
	public class Guide27 : BaseGuide
	{
		public static string GuideName => "27";
		public Guide27() => GuideKey = GuideName;
		
		public override void CheckGuide()
		{
			IsActive = true;

			var step = Step;
			if (step == 0)
			{
				guideData = Client.Ins.Guide.GetGuideDataByID(-1, 131);
				index = 0;
				CheckTalkGuideStep();
			}
			else
			{
				EndGuide();
			}
		}

		public override void EndGuide()
		{
			base.EndGuide();

			IsActive = false;
			IsEnd = true;
			Singleton<GameManager>.Ins.ClearItemMoveStateInGuide(true);
			Singleton<SmoothFollow>.Ins.IsCanMove = true;
			Singleton<CameraManager>.Ins.canMove = true;
			Client.Ins.DialogQueue.TryDequeue();
			Client.Ins.SaveLocalGameData(false);
		}
	}
}
