/*
 * Refreshes the main dialog's orders each time this object is enabled.
 */
using GameClient;
using UnityEngine;

namespace UI
{
	public class MainBoardOrderBtn : MonoBehaviour
	{
		public MainDialog mainDialog;
		private void OnEnable()
		{
			mainDialog.RefreshOrder();
		}
	}
}
