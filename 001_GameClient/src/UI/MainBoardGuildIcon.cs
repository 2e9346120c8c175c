/*
 * Shows or hides the guild red point whenever Client.Ins.Guild.notifyMark raises OnChange. Awake
 * subscribes to the event; CancelMark unsubscribes only if the mark is set and the client is still
 * initialized.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class MainBoardGuildIcon : MonoBehaviour
	{
		public Image redPoint;

		private NotifyMark mark;

		public void Awake()
		{
			InitMark();
		}

		private void IsRedPointShow(bool isShow)
		{
			if (redPoint != null)
			{
				redPoint.gameObject.SetActive(isShow);
			}
		}

		public void InitMark()
		{
			mark = Client.Ins.Guild.notifyMark;
			mark.OnChange += IsRedPointShow;
		}

		public void CancelMark()
		{
			if (mark != null && Client.IsInited)
			{
				mark.OnChange -= IsRedPointShow;
			}
		}
	}
}
