/*
 * Shows the item only while its end timestamp is still in the future, and the countdown banner's
 * finish callback hides it again.
 */
using System;
using UnityEngine;

namespace UI
{
    public class ActivityCountDownItem : MonoBehaviour
    {
        public CommonCountDownBanner countDown;

        public void SetEndTime(long time)
        {
            gameObject.SetActive(time > DateTimeExt.ToTimeStamp(DateTime.Now));
            countDown.SetEndTime(time, () =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
