/*
 * Starts a countdown that ends a fixed number of seconds after the stop-buy charge start time.
 */
using UnityEngine;

namespace UI
{
    public class StopBuyIcon : MonoBehaviour
    {
        [RenameAttr("限购礼包倒计时")]
        public ActivityCountDownItem stopBuyCountDown;

        private void Start()
        {
            // Start runs once per component, so later changes to stopBuyChargeStartTime do not
            // reach this countdown.
            stopBuyCountDown.SetEndTime(GameClient.Client.Ins.Shop.stopBuyChargeStartTime + 259200);
        }
    }
}
