/*
 * A row for an item a friend sent to the player: it shows the avatar, name, VIP level and item
 * icon. Recieved chooses entry 0 or 1 of the sprite arrays, shows TxtGet or TxtGot, and sets the
 * row's grey state. Clicking an item not yet received calls ReceiveFriendSend. On success the
 * whole record list is redrawn through SweetHelpDialog, not just this cell.
 */
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{ 
    public class SweetHelpFriendSendCell : SimpleCellView
    {
        public Image Heard;
        public Image ItemIcon;
        public Text TxtName;
        public Text TxtVip;
        public GameObject VIP;
        public GameObject TxtGet;
        public GameObject TxtGot;

        public Image ItemImager;
        public Image ItemBg;
        public Sprite[] ItemImage;
        public Sprite[] ItemIconBg;

        private SweetFriendSendInfo _info;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _info = data as SweetFriendSendInfo;
            TxtName.text = _info.Name;
            _info.LoadAvatar(Heard);
            _info.Data.LoadIcon(ItemIcon);
            TxtVip.text = string.Format("VIP{0}", _info.VipLevel);
            VIP.SetActive(_info.VipLevel > 0);

            // Both sprite arrays need at least two entries: index 0 for not received and index 1
            // for received.
            if (!_info.Recieved)
            {
                ItemImager.sprite = ItemImage[0];
                ItemBg.sprite = ItemIconBg[0];
                TxtGet.SetActive(true);
                TxtGot.SetActive(false);
            }
            else
            {
                ItemImager.sprite = ItemImage[1];
                ItemBg.sprite = ItemIconBg[1];
                TxtGet.SetActive(false);
                TxtGot.SetActive(true);
            }

            // The grey flag is the inverse of Recieved, so an item not yet received gets the grey
            // treatment.
            SetGrey(!_info.Recieved);
        }
        private void SetGrey(bool bo)
        {
            UGUIGrey.SetObjectDisableGrey(gameObject, bo);
        }

        public void OnClickRecivedItem()
        {
            // This cell's own state is not changed here; the dialog refresh redraws the row with
            // the new Recieved value.
            if (_info != null && !_info.Recieved)
            {
                Client.Ins.SweetInvention.ReceiveFriendSend(_info, ret =>
                {
                    if (ret)
                    {
                        SweetHelpDialog.Ins.RefreshRecordUI();
                    }
                });
            }
        }
    }
}
