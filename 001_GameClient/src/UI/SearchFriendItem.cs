/*
 * Shows one row of player search results: name, VIP, level, avatar, frame and online status. The
 * add button is hidden on the player's own row and greyed when an application was already sent or
 * the player is already a friend. Pressing add sends one application. Opening the row first asks
 * the guild module whether the player can be invited, then shows the user info dialog.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class SearchFriendItem : SimpleCellView
    {
        public Text Text_Name;
        public Text Text_Level;
        public Image Avatar;
        public Image AvatarFrame;
        public Text FriendOffLineTime;
        public GameObject Btn_Add;
        public Image Img_Add;
        public Material Gary;
        public GameObject VIP;
        public Text TxtVip;
        
        private FriendData _data;
        
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            if (!(data is FriendData fd))
                return;
            _data = fd;
            RefreshUI();
        }

        private void RefreshUI()
        {
            Text_Name.text = _data.Name;
            TxtVip.text = $"VIP{_data.VIPLevel}";
            VIP.SetActive(_data.VIPLevel > 0);
            Text_Level.text = $"LV.{_data.HomeLevel}";
            Client.Ins.Player.LoadAvatar(Avatar, _data.Avatar);
            // Frame values below 900000 fall back to the frame of default avatar entry 1; larger
            // values are used as they are.
            Client.Ins.Player.LoadAvatar(AvatarFrame, (JToken)(_data.AvatarFrame<900000?Client.Ins.Player.AvatarDefaultList[1].Data.Heard:_data.AvatarFrame));
            if (Client.Ins.Player.Me.ID == _data.ID)
            {
                Btn_Add.SetActive(false);
            }
            else
            {
                Btn_Add.SetActive(true);
            }
            var isfriend = Client.Ins.Friend.IsMyFriend(_data.ID);
            // Greys the add icon when an application was already sent or the player is already a
            // friend; otherwise the material is cleared.
            Img_Add.material = _data.Apply||isfriend? Gary : null;
            FriendOffLineTime.text = _data.Status
                ? $"<color=\"#46B219\">{LocalizedUtil.T("UI_FRIENDITEM_SETVIEWINFO")}</color>"
                : $"<color=\"#989898\">{SUtility.Stamp_OfflineTime(_data.OfflineTime)}</color>";
        }

        /// <summary>
        /// 点击加好友
        /// </summary>
        public void OnClickAdd()
        {
            // Apply is set only after a successful send, so repeated presses send nothing more,
            // while a failed send leaves the button usable.
            if (_data.Apply)
                return;
            Client.Ins.Friend.SendApply(_data.ID, ret =>
            {
                if (ret)
                {
                    _data.Apply = true;
                    Img_Add.material = Gary;
                    Debug.LogError("添加好友");
                    TaskEvent.EventAddFriends.Trigger(-2);
                }
            });
        }

        public void OnClickSelf()
        {
            // The info dialog opens only after the invite check replies, with the result stored in
            // CanBeInvited for the dialog to read.
            Client.Ins.Guild.GetUserCanInvite(_data.ID,
                can =>
                {
                    _data.CanBeInvited = can;
                    UserInfoDialog.Show(_data);
                });
        }

        /// <summary>
        /// Destroys this row's own GameObject.
        /// </summary>
        public void OnDestory()
        {
            Destroy(gameObject);
        }
    }
}
