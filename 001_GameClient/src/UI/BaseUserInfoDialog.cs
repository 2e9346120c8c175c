/*
 * Shows a player's profile card built from a BaseUserInfo passed to Show, which overlays the
 * UserInfoDialog prefab and hands the object to OnUIShow. OnUIShow stores it in _info and InitUI
 * fills the view from it. The click handlers read the same _info later, so they depend on OnUIShow
 * having run first. The add-friend controls follow the friend module: BtnAdd appears only for
 * non-friends, and its two child states show whether an application is already pending.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class BaseUserInfoDialog : UIBehaviour
    {
        public Image Heard;
        public Image Flag;
        public Text LvTxt;
        public Text NameTxt;
        public Text IDTxt;
        public Text TxtVip;
        public GameObject VIP;
        public GameObject BtnAdd;
        public GameObject LvLine;
        public GameObject BtnAddON;
        public GameObject BtnAddGrey;

        BaseUserInfo _info;

        public static void Show(BaseUserInfo info)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/UserInfoDialog" }, info);
        }

        public override void OnUIShow(params object[] args)
        {
            _info = args[0] as BaseUserInfo;
            InitUI();
        }

        void InitUI()
        {
            IDTxt.text = _info.ID.ToString();
            NameTxt.text = _info.Name;
            // A level of zero or below counts as unknown. The text then reads ??? and LvLine is
            // shown, and OnClickBtnLv uses LvLine as its cue.
            LvTxt.text = _info.Level > 0 ? _info.Level.ToString() : "???";
            LvLine.SetActive(_info.Level <= 0);
            BtnAdd.SetActive(!Client.Ins.Friend.IsMyFriend(_info.ID));
            //头像
            _info.LoadAvatar(Heard);
            _info.LoadFlag(Flag);
            //申请
            if (BtnAdd.activeSelf)
                RefreshBtnAddUI();

            TxtVip.text = string.Format("VIP{0}", _info.VIPLevel);
            VIP.SetActive(_info.VIPLevel > 0);
        }

        void RefreshBtnAddUI()
        {
            // Both states come from the same IsApplyFriend check with opposite values, so
            // BtnAddGrey marks a pending application and BtnAddON marks none.
            BtnAddON.SetActive(!Client.Ins.Friend.IsApplyFriend(_info.ID));
            BtnAddGrey.SetActive(Client.Ins.Friend.IsApplyFriend(_info.ID));
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back();
        }

        public void OnClickGoHome()
        {
            //去TA家
            Client.Ins.Friend.AccessFriend(_info, (ret) =>
            {
                if (ret)
                {
                    UIMod<ModMenu>.Ins.BackTo(null);
                    LoadingDialog.OnShow();
                    LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene);
                }
            });
        }

        public void OnClickBtnAdd()
        {
            // A grey button means an application is already pending, so the tap does nothing.
            if (BtnAddGrey.activeSelf)
                return;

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
                CommonTip.Show(LocalizedUtil.T("Level_Unknow"));
        }
    }
}
