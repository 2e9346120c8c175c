/*
 * Shows a profile card for a player with avatar, frame, background, flag, levels, VIP and guild,
 * plus actions to add a friend, visit their home, and invite or kick them from the guild. OnUIShow
 * stores the user info and the guild-button flag, and InitUI fills every widget. The guild buttons
 * are decided asynchronously. Only when the local player is guild master does the dialog ask
 * GetUserCanInvite, and that reply chooses between kick and invite. Invite and kick results update
 * the cached info and raise guild module events.
 */
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using System.Collections.Generic;
using GameClient;
using GameClient.Guild;

namespace UI
{
    public class UserInfoDialog : XUI.UIBehaviour
    {
        public Image ImgAvatar;
        public Image IMgFlag;
        public Image ImgHeardFrame;
        public Image ImgHeardBG;
        public Text LvTxt;
        public Text NameTxt;
        public Text IDTxt;
        public Text TxtVip;
        public GameObject VIP;
        public GameObject BtnAdd;
        public GameObject LvLine;
        public GameObject BtnAddON;
        public GameObject BtnAddGrey;
        public GameObject[] ObjInfoBGs;

        [Header("主岛等级")]
        public Text TxtLandLevel;

        [Header("公会")]
        public Text TxtAcc;
        public GuildIcon guildIcon;
        public GameObject GuildNode;
        public Button GuildInviteBtn;
        public Button GuildKickBtn;
        
        [Header("按钮显影")]
        public GameObject ObjFriend;
        public GameObject ObjHome;
        public GameObject ObjGuildInviteYellow;
        public GameObject ObjGuildInviteGrey;

        BaseUserInfo _info;
        /// <summary>
        /// This compares ids with the local player on every read, so _info must already be set.
        /// </summary>
        bool isMe => _info.ID == GameClient.Client.Ins.Player.Me.ID;
        bool showGuildBtn;
        
        public static void Show(BaseUserInfo info, bool _showGuildBtn = true)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay("UI/UserInfoDialog", info, _showGuildBtn);
        }

        public override void OnUIShow(params object[] args)
        {
            _info = args[0] as BaseUserInfo;
            showGuildBtn = (bool) args[1];
            InitUI();
        }

        void InitUI()
        {
            IDTxt.text = _info.ID.ToString();
            NameTxt.text = _info.Name;
            LvTxt.text = string.Format("LV.{0}", _info.Level);
            
            // A level of zero or below shows this marker instead of a known level; OnClickBtnLv
            // then shows the unknown-level tip.
            LvLine.SetActive(_info.Level <= 0);
            // The add button is hidden for existing friends and for the local player.
            BtnAdd.SetActive(!GameClient.Client.Ins.Friend.IsMyFriend(_info.ID) && !isMe);
            GameClient.Client.Ins.Player.LoadAvatar(ImgAvatar, _info.Avatar, null);
            // Frame and background ids below 900000 are replaced by the defaults from
            // AvatarDefaultList entries 1 and 2. For example, an AvatarFrame of 0 loads the
            // entry-1 default.
            GameClient.Client.Ins.Player.LoadAvatar(ImgHeardFrame, _info.AvatarFrame < 900000 ? Client.Ins.Player.AvatarDefaultList[1].Data.Heard : _info.AvatarFrame, null);
            GameClient.Client.Ins.Player.LoadAvatar(ImgHeardBG, _info.AvatarBG < 900000 ? Client.Ins.Player.AvatarDefaultList[2].Data.Heard : _info.AvatarBG, null);
            ImgHeardFrame.SetNativeSize();
            _info.LoadFlag(IMgFlag);

            foreach (var item in ObjInfoBGs)
            {
                item.SetActive(false);
            }

            // ObjInfoBGs needs at least eight entries. A background of 0, or one equal to the
            // default, turns on entries 4 to 7; any other background turns on entries 0 to 3.
            if(_info.AvatarBG == 0 || _info.AvatarBG == Client.Ins.Player.AvatarDefaultList[2].Data.Heard)
            {
                ObjInfoBGs[4].SetActive(true);
                ObjInfoBGs[5].SetActive(true);
                ObjInfoBGs[6].SetActive(true);
                ObjInfoBGs[7].SetActive(true);
            }
            else
            {
                ObjInfoBGs[0].SetActive(true);
                ObjInfoBGs[1].SetActive(true);
                ObjInfoBGs[2].SetActive(true);
                ObjInfoBGs[3].SetActive(true);
            }

            // The pending or available state of the add button is computed only when the button is
            // visible.
            if (BtnAdd.activeSelf)
            {
                RefreshBtnAddUI();
            }

            TxtLandLevel.text = _info.HomeLevel <= 0 ? "???" : string.Format("LV.{0}", _info.HomeLevel);
            RefreshGuildContent();
            ObjHome.SetActive(true);
            TxtVip.text = $"VIP{_info.VIPLevel}";
        }

        void RefreshBtnAddUI()
        {
            BtnAddON.SetActive(!Client.Ins.Friend.IsApplyFriend(_info.ID));
            BtnAddGrey.SetActive(Client.Ins.Friend.IsApplyFriend(_info.ID));
        }

        void RefreshGuildContent()
        {
            GuildData friendGuild = _info.GuildInfo;
            GuildData myGuild = GameClient.Client.Ins.Player.Me.GuildInfo;
            // With no guild, the name text becomes the localized no-guild label and the guild icon
            // is hidden.
            if (_info.GuildInfo != null)
            {
                TxtAcc.text = _info.GuildInfo.name;
                guildIcon.SetData(_info.GuildInfo.background, _info.GuildInfo.icon);
            }
            else
            {
                TxtAcc.text = LocalizedUtil.T("UserInfo_GuildIsNull");
                guildIcon.gameObject.SetActive(false);
            }

            // Both guild buttons start hidden and are turned on only inside the async callback
            // below.
            GuildKickBtn.gameObject.SetActive(false);
            GuildInviteBtn.gameObject.SetActive(false);

            if (showGuildBtn && !isMe)
            {
                if (myGuild != null && myGuild.duty == GuildDuty.Master)
                {
                    // The reply is stored in _info.CanBeInvited, which OnClickGuildInvite checks
                    // later. A user in the master's own guild gets the kick button. Otherwise the
                    // invite button appears only while the guild is not full: yellow when the user
                    // can be invited, grey when not.
                    GameClient.Client.Ins.Guild.GetUserCanInvite(_info.ID, (can) =>
                    {
                        _info.CanBeInvited = can;
                        
                        if (friendGuild != null && friendGuild.id == myGuild.id)
                        {
                            GuildKickBtn.gameObject.SetActive(true);
                        }
                        else if (!myGuild.isMemberMax)
                        {
                            GuildInviteBtn.gameObject.SetActive(true);

                            ObjGuildInviteYellow.SetActive(_info.CanBeInvited);
                            ObjGuildInviteGrey.SetActive(!_info.CanBeInvited);
                        }
                    });
                }
            }
        }

        public void OnClickClose()
        {
            XUI.UIMod<ModMenu>.Ins.Back(true);
        }

        public void OnClickGoHome()
        {
            // On success the menu stack is cleared and the home scene is loaded behind the loading
            // dialog.
            Client.Ins.Friend.AccessFriend(_info, (ret) =>
            {
                if (ret)
                {
                    XUI.UIMod<ModMenu>.Ins.BackTo(null, true);
                    LoadingDialog.OnShow();
                    XUI.SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene);
                }
            });
        }

        public void OnClickBtnAdd()
        {
            // The grey state means an application is already pending, so no second request is
            // sent.
            if (BtnAddGrey.activeSelf)
            {
                return;
            }
            Client.Ins.Friend.SendApply(_info.ID, (ret) =>
            {
                if (ret)
                {
                    RefreshBtnAddUI();
                }
            });
        }

        public void OnClickBtnLv()
        {
            if (LvLine.activeSelf)
            {
                CommonTip.Show(LocalizedUtil.T("Level_Unknow"));
            }
        }

        public void OnClickGuildInvite()
        {
            if (!_info.CanBeInvited)
            {
                return;
            }
            
            // After confirmation the invite is sent. Whatever success value comes back,
            // CanBeInvited is cleared, the button turns grey and the friend list item is told to
            // refresh.
            CommonConfirmDialog.Show(LocalizedUtil.T("UI_FRIENDITEM_CLICKGUILDINVITE_1"), LocalizedUtil.T("UI_FRIENDITEM_CLICKGUILDINVITE_2"), () =>
            {
                Client.Ins.Guild.InviteJoin(_info.ID, (success) =>
                {
                    _info.CanBeInvited = false;

                    ObjGuildInviteYellow.SetActive(false);
                    ObjGuildInviteGrey.SetActive(true);

                    // ====================通知好友列表刷新===========================================================
                    GuildModule.RefreshFriendItem.Trigger(_info.ID);
                });
            }, null);
        }

        public void OnClickKickOut()
        {
            // On success the member is removed from the cached list and the user's guild is
            // cleared. Invite eligibility is then fetched again, and only after that reply is the
            // guild section rebuilt and OnKickMember raised.
            Client.Ins.Guild.KickOutMember(_info.ID, (success) =>
            {
                if (success)
                {
                    Client.Ins.Guild.memberList.Remove(_info.ID);

                    _info.GuildInfo = null;

                    Client.Ins.Guild.GetUserCanInvite(_info.ID, (can) =>
                    {
                        _info.CanBeInvited = can;

                        RefreshGuildContent();

                        GuildModule.OnKickMember.Trigger(_info.ID);
                    });
                }
            });
        }
    }

}
