/*
 * Pops up the contest-theme instruction panel over the current UI with the shared popup animation.
 * On close it plays the closing animation, then steps the menu back and plays the dialog-close
 * sound.
 */
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeStarQueDescDialog : SingleUiBehaviour<HomeStarQueDescDialog>
    {
        public Transform Main;
        public Image Mask;
        
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeStarDesign/HomeStarQueDescDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Main, Mask);
        }


        public void ClickClose()
        {
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                AudioManager.Ins.CloseDialogAudioClip();
            });
        }
    }
}
