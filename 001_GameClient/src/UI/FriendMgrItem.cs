/*
 * Shows one row of the friend-management list. It binds a FriendData to avatar, frame, name,
 * level, VIP badge and an online or offline label, and its buttons open either the
 * delete-confirmation dialog or the user info dialog for that friend.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class FriendMgrItem : SimpleCellView
    {
        public Image Avatar;
        public Image AvatarFrame;
        public Text Text_Name;
        public Text Text_Level;
        public Text FriendOffLineTime;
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
            Client.Ins.Player.LoadAvatar(Avatar, _data.Avatar);
            // Frame values below 900000 fall back to the frame of default avatar entry 1; larger
            // values are used as they are.
            Client.Ins.Player.LoadAvatar(AvatarFrame, (JToken)(_data.AvatarFrame<900000?Client.Ins.Player.AvatarDefaultList[1].Data.Heard:_data.AvatarFrame));
            
            Text_Name.text = _data.Name;
            Text_Level.text = $"LV.{_data.HomeLevel}";
            // Online friends get the localized label in green; offline friends get their formatted
            // offline time in grey.
            FriendOffLineTime.text = _data.Status
                ? $"<color=\"#46B219\">{LocalizedUtil.T("UI_FRIENDITEM_SETVIEWINFO")}</color>"
                : $"<color=\"#989898\">{SUtility.Stamp_OfflineTime(_data.OfflineTime)}</color>";

            TxtVip.text = $"VIP{_data.VIPLevel}";
            // The VIP badge shows only for levels above 0, though the text is set either way.
            VIP.SetActive(_data.VIPLevel > 0);
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        public void OnClickDeleteFriend()
        {
            ConfirmDeleteFriendDialog.Show(_data);
        }

        /// <summary>
        /// 查看用户信息
        /// </summary>
        public void OnClickSelf()
        {
            UserInfoDialog.Show(_data);
        }
    }
}
