/*
 * One selectable avatar, frame or background cell in the profile picker. Init looks up the
 * player's info for the item and draws its icon, greyed when locked, with in-use and new markers.
 * OnClick shows a localized hint for locked items and ignores the item already in use. Otherwise
 * it uses the item and tells the dialog singleton to update the preview and red dots.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class UserOwnerItem : MonoBehaviour
    {
        public Image ImgBg;//头像icon
        public Image ImgUse;//Img使用头像
        public Image ImgNew;//Img新获得头像
        public Image ImgSuo;//Img未解锁头像

        public ItemAvatarInfo _info;

        public void Init(ItemAvatarData data)
        {
            _info = Client.Ins.Player.GetAvatarInfo(data);
            Client.Ins.Player.LoadAvatar(ImgBg, data.Heard, null);
            ImgBg.gameObject.SetActive(true);
            UGUIGrey.SetGreyMaterail(ImgBg, !_info.IsUnlock);
            ImgUse.gameObject.SetActive(_info.IsUnlock && _info.IsUse);
            ImgNew.gameObject.SetActive(_info.IsUnlock && _info.IsNew);

            ImgSuo?.gameObject.SetActive(!_info.IsUnlock);
        }

        /// <summary>
        /// Use runs before the dialog refresh. That refresh resets every other item in the same
        /// list and then calls ChangeAvatar with the chosen id.
        /// </summary>
        public void OnClick()
        {
            if (!_info.IsUnlock || _info.IsUse)
            {
                if (!_info.IsUnlock )
                {
                    // The hint key is built from the id; for example, id 123 looks up
                    // AvatarTip_123.
                    CommonTip.Show(LocalizedUtil.T($"AvatarTip_{_info.Data.Heard}"));
                }
                return;
            }
            //去红点
            _info.Red();
            //更新玩家头像信息
            _info.Use();
            //刷新选择框
            RefreshDialogUI();
            //刷新头像icon
            RefreshUI();
            //刷新红点
            XUI.SingleUiBehaviour<UserOwnerInfoDialog>.Ins.RefreshRed();
        }
        public void RefreshUI()
        {
            ImgUse.gameObject.SetActive(_info.IsUnlock && _info.IsUse);
            ImgNew.gameObject.SetActive(_info.IsUnlock && _info.IsNew);
        }

        void RefreshDialogUI()
        {
             // Type 0 fills the avatar slot of Refresh, 1 the frame slot and 2 the background
             // slot; any other value is only logged.
             switch(Client.Ins.Player.GetAvatarType(_info.Data.Heard))
            {
                case 0:
                    XUI.SingleUiBehaviour<UserOwnerInfoDialog>.Ins.Refresh(_info.Data.Heard, null, null,_info.Data);
                    break;
                case 1:
                    XUI.SingleUiBehaviour<UserOwnerInfoDialog>.Ins.Refresh(null, _info.Data.Heard, null,_info.Data);
                    break;
                case 2:
                    XUI.SingleUiBehaviour<UserOwnerInfoDialog>.Ins.Refresh( null, null, _info.Data.Heard, _info.Data);
                    break;
                default:
                    Debug.LogError("没找到这个头像");
                    break;
            }
        }
    }
}
