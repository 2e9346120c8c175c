/*
 * Shows a popup for an avatar item and calls an optional callback when the popup is dismissed.
 * Show does nothing while an instance already exists, maps small ids to a head id through the
 * player module, and overlays the dialog. OnUIShow stores the id and callback, plays the popup
 * effect, starts a short input lock and picks the layout. A click closes the dialog, but only
 * after the 0.2 second delay has passed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class GetAvatarDialog : XUI.SingleUiBehaviour<GetAvatarDialog>
    {
        public Action cb;
        public Image mask;
        public Transform main;

        bool touchEnable = false;

        [Header("头像")]
        public GameObject ObjAvatar;
        public Image ImgAvatar;

        [Header("背景")]
        public GameObject ObjAvatarBG;
        public Image ImgIcon1;
        public Image ImgIcon2;

        int ImgID = -1;

        public static void Show(int id, Action cb = null)
        {
            if (Ins)
                return;

            // Ids of 900000 and above are used as given; smaller ones are first converted by
            // GetAvatarHeadByID.
            if (id < 900000)
            {
                id = GameClient.Client.Ins.Player.GetAvatarHeadByID(id);
            }
            XUI.UIMod<ModMenu>.Ins.Overlay("UI/UserInfo/GetAvatarDialog", id, cb);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            ImgID = (int)args[0];
            cb = (Action)args[1];
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(main, mask, null);
            SetData();
            InitUI();
        }

        void SetData()
        {
            // touchEnable stays false until this delay fires, so OnClick ignores taps in the first
            // 0.2 seconds after the dialog is shown.
            Singleton<GameClient.Utility>.Ins.Delay(delegate
            {
                touchEnable = true;
            }, 0.2f);
        }

        void InitUI()
        {
            // Type 2 uses the background layout and loads the same id into both icon images; any
            // other type shows the single avatar image.
            if (GameClient.Client.Ins.Player.GetAvatarType(ImgID) == 2)
            {
                ObjAvatar.SetActive(false);
                ObjAvatarBG.SetActive(true);
                GameClient.Client.Ins.Player.LoadAvatar(ImgIcon1, ImgID, null);
                GameClient.Client.Ins.Player.LoadAvatar(ImgIcon2, ImgID, null);
            }
            else
            {
                ObjAvatarBG.SetActive(false);
                ObjAvatar.SetActive(true);
                GameClient.Client.Ins.Player.LoadAvatar(ImgAvatar, ImgID, null);
            }
        }

        public void OnClick()
        {
            if (!touchEnable)
                return;
            // The flag is cleared before closing, so further taps during the close effect cannot
            // start a second close.
            touchEnable = false;
            Close();
        }

        void Close()
        {
            mask.gameObject.SetActive(false);
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask, delegate
            {
                XUI.UIMod<ModMenu>.Ins.Back(true);
                cb?.Invoke();
            });
        }
    }
}
