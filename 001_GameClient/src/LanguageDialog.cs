/*
 * Language picker popup that freezes camera following while open, fills the scroller with the
 * menu's supported languages, and animates in and out with the shared popup effect and sounds.
 */
using FX;
using GameClient;
using OSA;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Game;
using Random = UnityEngine.Random;

public class LanguageDialog : UIBehaviour
{
    public Image Mask;
    public Transform Main;
    
    public SimpleScroller Scroller;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new[] { "UI/MergeForest/LanguageDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Checked for existence because a scene may have no SmoothFollow instance; only then is
        // movement disabled.
        if (SmoothFollow.Ins)
        {
            SmoothFollow.Ins.IsCanMove = false;
        }

        Scroller.SetDatas(UIMod<ModMenu>.Ins.SupportLangs);
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
    }

    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(true); });
        AudioManager.Ins.CloseDialogAudioClip();
    }
}
