/*
 * A row for one friend's wanted items: it shows the avatar, the name shortened to fit, a VIP label
 * only above level 0, and one SweetFriendWantUI per slot. Clicking a slot sends that item to the
 * friend. On success it marks the item as sent, redraws the slots and triggers RefreshRecordItems
 * so bag lists update.
 */
using GameClient;
using NaughtyAttributes;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetHelpFriendItemUI : SimpleCellView
    {
        public Image Heard;
        public Text TxtName;
        public Text TxtVip;
        public GameObject VIP;
        [ReorderableList] public SweetFriendWantUI[] WantItems;
        private SweetFriendWantInfo _info;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _info = data as SweetFriendWantInfo;
            _info.LoadAvatar(Heard);
            TxtVip.text = string.Format("VIP{0}", _info.VipLevel);
            VIP.SetActive(_info.VipLevel > 0);
            TxtName.SetTextEllipsis(_info.Name);
            OnRefreshWantUi();
        }


        private void OnRefreshWantUi()
        {
            // Slots past Items.Count get null and show empty; for example, 2 items in 3 slots
            // leave the third slot blank.
            for (int i = 0; i < WantItems.Length; i++)
            {
                var gift = _info.Items.Count > i ? _info.Items[i] : null;
                WantItems[i].InitUI(gift);
            }
        }

        public void OnClickItem(int idx)
        {
            // idx must be inside Items, and an item already sent is not sent again.
            if (_info.Items.Count > idx && !_info.Items[idx].Send)
            {
                Client.Ins.SweetInvention.SendItemToFriend(_info.ID, idx, _info.Items[idx].ID, (ret) =>
                {
                    if (ret)
                    {
                        _info.Items[idx].SendToFriend();
                        OnRefreshWantUi();
                        InventionModule.RefreshRecordItems?.Trigger();
                    }
                });
            }
        }
    }
}
