/*
 * Relays the box animation's open-finished and scale-finished events to whichever reward dialogs
 * are assigned, skipping unassigned ones.
 */
using UnityEngine;

namespace UI
{
	public class HomeCakeBoxAnim : MonoBehaviour
	{
		public HomeCakeRewardDialog cakeRewardDialog;
		public HomeLikeRewardDialog likeRewardDialog;

		public void OnAnimOpenFinish()
		{
			cakeRewardDialog?.OnAnimOpenFinish();
			likeRewardDialog?.OnAnimOpenFinish();
		}

		public void OnAnimScaleFinish()
		{
			cakeRewardDialog?.OnAnimScaleFinish();
			likeRewardDialog?.OnAnimScaleFinish();
		}
	}
}
