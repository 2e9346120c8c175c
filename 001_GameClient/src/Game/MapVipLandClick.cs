/*
 * Shows or hides the cloud tag object of each VIP island when HideVipUnderCloudTagEvent fires, and
 * opens VipAreaLockDialog when a VIP island is tapped.
 */
using System.Collections.Generic;
using GameClient;
using UnityEngine;

namespace Game
{
    public class MapVipLandClick : MonoBehaviour
    {
        public GameObject[] vipAreas;

        void OnEnable()
        {
            MapLockCondModule.HideVipUnderCloudTagEvent?.Register(HideVipUnderCloudTagEvent);
        }

        void OnDisable()
        {
            MapLockCondModule.HideVipUnderCloudTagEvent?.Remove(HideVipUnderCloudTagEvent);
        }

        private void HideVipUnderCloudTagEvent(ClientEvent clientEvent, object[] args)
        {
            // The event carries the VIP area first and the visibility flag second.
            var vipArea = (GridArea)args[0];
            var state = (bool)args[1];
            // Only areas from 990 up pass the check. Area990 maps to vipAreas[0].
            var num = (int)vipArea - 990;
            if (num < 0) return;
            vipAreas[num].SetActive(state);
        }

        public void OnTapVipArea(int area) //990-994
        {
            // The area goes to the dialog as an int, which the dialog casts back to GridArea.
            VipAreaLockDialog.Show(area);
            //埋点 岛屿点击
            StatEvent.Island_Vip_Click?.Trigger("island_click_Id", area);
        }
    }
}
