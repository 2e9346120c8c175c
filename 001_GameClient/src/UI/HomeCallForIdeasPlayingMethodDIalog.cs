/*
 * Opens a rules pop-up as an overlay, scales it in from zero with the shared popup effect and
 * fills its two text fields; Close plays the closing effect before popping the overlay.
 */
using DG.Tweening;
using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI {
    public class HomeCallForIdeasPlayingMethodDIalog : UIBehaviour
    {
        public Transform main;
        public Image mask;
        public Text TxtUp;
        public Text TxtDown;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/HomeCallForIdeas/HomeCallForIdeasPlayingMethodDIalog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            main.localScale = Vector3.zero;
            EffectManager.Ins.PopupDialogShow(main, mask);
            InitUI();
        }

        /// <summary>
        /// Runs on every show, so both fields are rewritten each time the pop-up opens.
        /// </summary>
        void InitUI() {
            TxtUp.text= "4321";
            TxtDown.text = "1234";
        }
        //关闭弹窗并返回
        public void Close()
        {
            mask.gameObject.SetActive(false);
            FX.EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                XUI.UIMod<ModMenu>.Ins.Back();
            });
        }

    }
}
