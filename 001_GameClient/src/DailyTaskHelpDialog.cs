/*
 * Shows the daily task help popup as an overlay with the shared popup animation and dialog sound.
 * Closing plays the close sound, animates out and only then steps the menu back.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;

public class DailyTaskHelpDialog : SingleUiBehaviour<DailyTaskHelpDialog>
{
    public Transform Main;
    public Image Mask;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/MergeForest/DailyTaskHelpDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
    }

    public void OnClickBack()
    {
        AudioManager.Ins.CloseDialogAudioClip();
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            XUI.UIMod<ModMenu>.Ins.Back();
        });
    }
}
