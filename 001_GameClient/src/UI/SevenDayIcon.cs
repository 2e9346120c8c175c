/*
 * Points the countdown at the activity end time each time the icon is enabled, so it picks up
 * changes to that time.
 */
using UnityEngine;

namespace UI
{
   public class SevenDayIcon : MonoBehaviour
   {
        public ActivityCountDownItem countDownItem;

        private void OnEnable()
        {
            countDownItem.SetEndTime(GameClient.Client.Ins.Activity.EndTime);
        }
   }
}
