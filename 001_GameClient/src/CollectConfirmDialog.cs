/*
 * Confirmation popup for the collect setting. Show overlays its prefab, and OnUIShow animates Main
 * and Mask in with a sound. Both buttons animate them out before navigating back.
 */
using FX;
using GameClient;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Random = UnityEngine.Random;

public class CollectConfirmDialog : SingleUiBehaviour<CollectConfirmDialog>
{
    public Image Mask;
    public Transform Main;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new[] { "UI/MergeForest/CollectConfirmDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
    }

    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(true); });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    public void OnClickConfirm()
    {
        // Toggles the collect switch first, then InitData refreshes the settings dialog so it
        // reflects the new state while this popup closes.
        Client.Ins.Game.SwitchCollectBtn();
        SettingDialog.Ins.InitData();

        EffectManager.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(true); });
    }
}
