/*
 * One slot in the gift request list. An empty slot shows the add image. A filled slot shows the
 * gift icon, greyed once the gift is sent. Only a filled slot that is not yet sent shows the
 * remove image, and only that slot can be removed through SweetHelpDialog.
 */
using System;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetApplyItemUI : MonoBehaviour
    {
        public Image Icon;
        public GameObject RemoveImg;
        public GameObject AddImg;
        private SweetGiftInfo _info;
        private int _index;

        public int Index;

        public void InitData(int index, SweetGiftInfo info)
        {
            _index = index;
            _info = info;
            if (info != null)
            {
                info.Data.LoadIconGet(Icon);
                UGUIGrey.SetGreyMaterail(Icon, info.Send);
            }
            Icon.gameObject.SetActive(info != null);
            AddImg.SetActive(info == null);
            RemoveImg.SetActive(info != null && !info.Send);
        }

        public void OnClickRemove()
        {
            // Sent gifts cannot be removed. Both the stored slot index and the info go to the
            // dialog so it can drop that exact entry.
            if (_info != null && !_info.Send)
            {
                SweetHelpDialog.Ins.RemoveGiftAtIndex(_index, _info);
            }
        }
    }
}
