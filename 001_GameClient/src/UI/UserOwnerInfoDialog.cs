/*
 * Lets the local player view their own profile and choose an avatar, frame or background from item
 * grids. OnUIShow builds one item per entry into three lists, fills the profile, shows red dots,
 * opens tab 0 and sets the info backgrounds. Tabs 0 and 1 share the avatar content area, and tab 2
 * uses the background area. A chosen item calls Refresh on this singleton, which updates the
 * preview and sends all three slots through ChangeAvatar. Tabs visited during the session are
 * remembered, and on close Red is called on every entry whose type belongs to a visited tab.
 */
using GameClient;

using System;
using System.Collections.Generic;

using FX;

using UnityEngine;
using UnityEngine.UI;

using XPlugin.Data.Json;

namespace UI
{
    public class UserOwnerInfoDialog : XUI.SingleUiBehaviour<UserOwnerInfoDialog>
    {
        public Transform Main;
        public Image Mask;

        [Header("角色信息")]
        public Image ImgHeard;
        [Header("角色信息")]
        public Image Flag;
        public Text NameTxt;
        public Text IDTxt;
        public Text TxtVip;//vip等级
        public GameObject VIP;
        public GameObject VIPRedPoint;

        public Image ImgHeardFrame;
        public Image ImgHeardBG;

        public Image[] ImgInfoBGs;

        [Header("公会")]
        public GameObject ObjAss;
        public Text TxtAssName;
        public GuildIcon guildIcon;


        [Header("头像列表")]
        public GameObject Prefab_UserOwnerBGItem;
        public GameObject Prefab_UserOwnerAvatarItem;

        /// <summary>
        /// ObjRed and ObjSelect are indexed by tab: 0 is avatar, 1 is frame and 2 is background.
        /// </summary>
        public GameObject[] ObjRed;
        public GameObject[] ObjSelect;

        public Transform TransBGContent;//背景content
        public Transform TransAvatarContent;

        public GameObject ObjAvatarBGContent;
        public GameObject ObjAvatarContent;

        BaseUserInfo _info;

        List<UserOwnerItem> BGDataList = new List<UserOwnerItem>();
        List<UserOwnerItem> AvatarDataList = new List<UserOwnerItem>();
        List<UserOwnerItem> AvatarFrameDataList = new List<UserOwnerItem>();

        /// <summary>
        /// These are set by OnClickSelect for tabs 0, 1 and 2 and read in OnUIClose.
        /// </summary>
        bool tag1, tag2, tag3;
        NotifyMark MarkVip = new NotifyMark();//vip红点红点

        /// <summary>
        /// The starting value of -1 means no tab is selected, so the first OnClickSelect(0) is not
        /// skipped.
        /// </summary>
        int _selectIndex = -1;

        public static void Show()
        {

            XUI.UIMod<ModMenu>.Ins.Overlay("UI/UserInfo/UserOwnerInfoDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            Client.Ins.Player.FromAvatar = true;
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask, null);
            _info = Client.Ins.Player.Me;
            // InitAvatar must run before OnClickSelect, because switching tabs only toggles the
            // item objects that InitAvatar creates.
            InitAvatar();
            InitUI();
            RefreshRed();
            OnClickSelect(0);
            RefreshInfoBG();
        }

        public override void OnUIResume(bool fromCover)
        {
            // On resume, for example after UpFlagDialog closes, the VIP level, the daily-exp red
            // point and the flag are reloaded.
            base.OnUIResume(fromCover);
            TxtVip.text = string.Format("{0}", _info.VipLevel.Level);
            VIPRedPoint.SetActive(!Client.Ins.VIP.hasGotDailyExp); ;
            _info.LoadFlag(Flag);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            var list = Client.Ins.Player.AvatarInfoList;
            foreach (ItemAvatarInfo info in list)
            {
                if (tag1)
                {
                    if (info.Data.Type == AvatarType.Avatar)
                    {
                        info.Red();
                    }
                }
                if (tag2)
                {
                    // Frame and Grades both belong to tab 1, matching how RefreshAvatar merges
                    // them into one list.
                    if (info.Data.Type == AvatarType.Frame || info.Data.Type == AvatarType.Grades)
                    {
                        info.Red();
                    }
                }
                if (tag3)
                {
                    if (info.Data.Type == AvatarType.Background)
                    {
                        info.Red();
                    }
                }
            }
        }

        void InitUI()
        {
            IDTxt.text = _info.ID.ToString();
            NameTxt.text = _info.Name;
            _info.LoadAvatar(ImgHeard);
            _info.LoadAvatarFrame(ImgHeardFrame);
            _info.LoadAvatarBG(ImgHeardBG);
            _info.LoadFlag(Flag);
            SetNativeSize();
            if ( Client.Ins.Player.Me.GuildInfo != null)
            {
                ObjAss.SetActive(true);
                TxtAssName.text = Client.Ins.Player.Me.GuildInfo.name;
                guildIcon.SetData(_info.GuildInfo.background, _info.GuildInfo.icon);
            }
            else
            {
                ObjAss.SetActive(false);
            }
            TxtVip.text = string.Format("{0}", _info.VipLevel.Level);
            VIPRedPoint.SetActive(!Client.Ins.VIP.hasGotDailyExp);
        }

        public void OnClickClose()
        {
            Mask.gameObject.SetActive(false);
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, delegate
            {
                XUI.UIMod<ModMenu>.Ins.Back(true);
            });
        }

        /// <summary>
        /// This overload lets a caller open another screen only after this one has finished its
        /// close effect and been popped.
        /// </summary>
        public void OnClickClose(Action cb)
        {
            Mask.gameObject.SetActive(false);
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, delegate
            {
                XUI.UIMod<ModMenu>.Ins.Back(true);
                cb?.Invoke();
            });
        }

        public void OnClickFlag()
        {
            UpFlagDialog.Show();
        }

        public void OnClickVIP()
        {
            OnClickClose(delegate
            {
                VIPDialog.Show();
            });
        }

        public void OnClickCopy()
        {
            CommonTip.Show(LocalizedUtil.T("IDCopyTips"));
            // The displayed ID text is copied, not a fresh read of _info.
            GUIUtility.systemCopyBuffer = IDTxt.text;
        }

        public void OnClickSelect(int i)
        {
            // Reselecting the current tab does nothing.
            if (_selectIndex == i)
                return;
            _selectIndex = i;

            HideAll();
            ObjSelect[i].SetActive(true);
            // The flags are OR-ed, so a tab stays marked as visited after the user switches away.
            tag1 |= i == 0;
            tag2 |= i == 1;
            tag3 |= i == 2;
            if (i == 2)
            {
                RefreshAvatarBG();
            }
            else
            {
                RefreshAvatar(i == 0);
            }

        }

        void RefreshAvatarBG()
        {
            ObjAvatarBGContent.SetActive(true);
            ObjAvatarContent.SetActive(false);
            // All three lists are hidden, then only the background list is shown. ImgInfoBGs needs
            // six entries: the default background turns on entries 0 to 2, and any other
            // background turns on entries 3 to 5.
            ShowAvatar(AvatarDataList);
            ShowAvatar(AvatarFrameDataList);
            ShowAvatar(BGDataList);
            ShowAvatar(BGDataList, true);
            foreach (var item in ImgInfoBGs)
            {
                item.gameObject.SetActive(false);
            }
            if (_info.AvatarBG == Client.Ins.Player.AvatarDefaultList[2].Data.Heard)
            {
                ImgInfoBGs[0].gameObject.SetActive(true);
                ImgInfoBGs[1].gameObject.SetActive(true);
                ImgInfoBGs[2].gameObject.SetActive(true);
            }
            else
            {
                ImgInfoBGs[3].gameObject.SetActive(true);
                ImgInfoBGs[4].gameObject.SetActive(true);
                ImgInfoBGs[5].gameObject.SetActive(true);
            }
        }

        void RefreshAvatar(bool isAvatar)
        {
            ObjAvatarBGContent.SetActive(false);
            ObjAvatarContent.SetActive(true);
            // All lists are hidden first; then tab 0 shows avatars or tab 1 shows frames, both in
            // the same avatar content area.
            ShowAvatar(AvatarDataList);
            ShowAvatar(AvatarFrameDataList);
            ShowAvatar(BGDataList);
            if (isAvatar)
            {
                ShowAvatar(AvatarDataList, true);
            }
            else
            {
                ShowAvatar(AvatarFrameDataList, true);

            }
        }

        //刷新
        public void Refresh(int? avatar, int? avatarFrame, int? avatarBG, ItemAvatarData data)
        {
            // UserOwnerItem passes exactly one non-null slot, with data as the chosen item. Each
            // non-null slot resets the other items in its list and loads data.Heard into its
            // preview image.
            if (avatar != null)
            {
                RefreshAvatarUse(AvatarDataList, avatar);
                Client.Ins.Player.LoadAvatar(ImgHeard, data.Heard, null);
            }
            if (avatarFrame != null)
            {
                RefreshAvatarUse(AvatarFrameDataList, avatarFrame);
                Client.Ins.Player.LoadAvatar(ImgHeardFrame, data.Heard, null);
            }
            if (avatarBG != null)
            {
                RefreshAvatarUse(BGDataList, avatarBG);
                Client.Ins.Player.LoadAvatar(ImgHeardBG, data.Heard, null);
                RefreshInfoBG(data);
            }
            // Slots left null fall back to the player's current values, so ChangeAvatar always
            // gets all three. For example, choosing frame 5 sends the current avatar, 5, and the
            // current background.
            Client.Ins.Player.ChangeAvatar(avatar.HasValue ? (JToken)avatar : Client.Ins.Player.Me.Avatar,
                avatarFrame ?? Client.Ins.Player.Me.AvatarFrame,avatarBG ?? Client.Ins.Player.Me.AvatarBG);
            SetNativeSize();
        }

        private void SetNativeSize()
        {
            // Any frame other than default entry 0 is scaled to 1.2 on x and y, and SetNativeSize
            // then sizes the image to its sprite.
            if (Client.Ins.Player.AvatarDefaultList[0].Data.Heard != Client.Ins.Player.Me.AvatarFrame)
            {
                ImgHeardFrame.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
            }
            else
            {
                ImgHeardFrame.transform.localScale = Vector3.one;
            }
            ImgHeardFrame.SetNativeSize();
        }

        void InitAvatar()
        {
            RefreshAvatar();
            ShowAvatar(AvatarDataList);
            ShowAvatar(AvatarFrameDataList);
            ShowAvatar(BGDataList);
        }

        //刷新头像信息
        void RefreshAvatar()
        {
            // Sorting happens before the items are created, so grid order follows SortAvatarList.
            Client.Ins.Player.SortAvatarList();

            foreach(ItemAvatarInfo info in Client.Ins.Player.AvatarCommonInfoList)
            {
                var item = Instantiate(Prefab_UserOwnerAvatarItem, TransAvatarContent);
                var user = item.GetComponent<UserOwnerItem>();
                user.Init(info.Data);
                AvatarDataList.Add(user);
            }


            // Frames and grades share tab 1. The comparison puts unlocked entries first, since
            // true compares above false. List.Sort is not stable, so order within each group may
            // change.
            List<ItemAvatarInfo> temp = new List<ItemAvatarInfo>();
            temp.AddRange(Client.Ins.Player.AvatarFrameInfoList);
            temp.AddRange(Client.Ins.Player.AvatarGradesInfoList);
            temp.Sort((a, b) =>
            {
                return (b.IsUnlock.CompareTo(a.IsUnlock));
            });

            foreach (ItemAvatarInfo info in temp)
            {
                var item = Instantiate(Prefab_UserOwnerAvatarItem, TransAvatarContent);
                var user = item.GetComponent<UserOwnerItem>();
                user.Init(info.Data);
                AvatarFrameDataList.Add(user);

            }

            // Background items use their own prefab and their own content parent.
            foreach (ItemAvatarInfo info in Client.Ins.Player.AvatarBGInfoList)
            {
                var item = Instantiate(Prefab_UserOwnerBGItem, TransBGContent);
                var user = item.GetComponent<UserOwnerItem>();
                user.Init(info.Data);
                BGDataList.Add(user);
            }
        }

        //刷新红点
        public void RefreshRed()
        {
            ObjRed[0].SetActive(Client.Ins.Player.AvatarCommonRedMark);
            ObjRed[1].SetActive(Client.Ins.Player.AvatarFrameRedMark);
            ObjRed[2].SetActive(Client.Ins.Player.AvatarBGRedMark);
        }

        void ShowAvatar(List<UserOwnerItem> list, bool isShow = false)
        {
            foreach (var item in list)
            {
                item.gameObject.SetActive(isShow);
            }
        }

        //刷新按钮
        void RefreshAvatarUse(List<UserOwnerItem> list, int? avatar)
        {
            foreach (var item in list)
            {
                // Items whose id matches the chosen one are skipped. All others are Reset and
                // redrawn, so their markers reflect the reset state.
                if (item._info.Data.Heard == avatar)
                    continue;
                item._info.Reset();
                item.RefreshUI();
            }
        }

        void RefreshInfoBG(ItemAvatarData data = null)
        {

            // Refresh passes data because the new background is applied to the player only after
            // this call. Without data, the current AvatarBG decides, using the same six-entry
            // split as RefreshAvatarBG.
            int id = (data == null) ? _info.AvatarBG : data.Heard;
            foreach (var item in ImgInfoBGs)
            {
                item.gameObject.SetActive(false);
            }
            if (id == Client.Ins.Player.AvatarDefaultList[2].Data.Heard)
            {
                ImgInfoBGs[0].gameObject.SetActive(true);
                ImgInfoBGs[1].gameObject.SetActive(true);
                ImgInfoBGs[2].gameObject.SetActive(true);
            }
            else
            {
                ImgInfoBGs[3].gameObject.SetActive(true);
                ImgInfoBGs[4].gameObject.SetActive(true);
                ImgInfoBGs[5].gameObject.SetActive(true);
            }
        }

        void HideAll()
        {
            foreach (var item in ObjSelect)
            {
                item.SetActive(false);
            }
        }
    }
}
