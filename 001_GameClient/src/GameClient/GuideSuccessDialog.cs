/*
 * Pops up a success dialog during the first guide. It advances Guide1 by two steps as it opens
 * and, when shown with tip step 0, resumes Guide1 after closing. Show passes the tip step through
 * the overlay, OnUIShow stores it, and ClickClose reads it once the close animation ends.
 */
using XUI;
using UnityEngine;
using UnityEngine.UI;
using FX;
using UI;
using Game;

namespace GameClient
{
    public class GuideSuccessDialog : SingleUiBehaviour<GuideSuccessDialog>
    {
        public Transform Main;
        public Image Mask;
        public GameObject RoleLeft;
        public GameObject RoleRight;

        int _tipStep;

        public static void Show(int tipStep)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guide/GuideSuccessDialog" }, tipStep);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            // Advancing here, before ClickClose calls CheckGuide, means Guide1 resumes at the new
            // step.
            Client.Ins.Guide.Guide1.UpStep(2);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Rebuild);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            RoleLeft.SetActive(true);
            RoleRight.SetActive(true);
            // args[0] must be a boxed int, or this cast throws.
            _tipStep = (int)args[0];
            if (_tipStep == 0 && LoadingDialog.IsNewDevice)
            {
                StatEvent.Novice_Guide_Rebuilding_Swing.Trigger();
            }
            InitDialog();
        }

        void InitDialog()
        {
        }

        public void ClickClose()
        {
            RoleLeft.SetActive(false);
            RoleRight.SetActive(false);
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, delegate
            {
                Singleton<EffectManager>.Ins.StopLightAction();
                // Going back in the menu and resuming the guide both wait for the close
                // animation's callback.
                XUI.UIMod<ModMenu>.Ins.Back(true);
                if (_tipStep == 0)
                {
                    Client.Ins.Guide.Guide1.CheckGuide();
                }
            });
        }
    }
}
