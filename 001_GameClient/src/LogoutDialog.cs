/*
 * Account-deletion popup that makes the player retype a random six-digit code before logging out.
 * Each show draws a new code and puts it into the localized tip. Confirming checks the input, then
 * asks Client.Ins.Player to log the player out; on success it logs out of login, clears local data
 * and restarts the game.
 */
using FX;
using GameClient;
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Game;
using Random = UnityEngine.Random;

public class LogoutDialog : SingleUiBehaviour<LogoutDialog>
{
    public Transform Main;
    public Text Txt_Password_Tip;
    public InputField Input_Password;
    public Image Mask;
    private string password = "";

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new[] { "UI/MergeForest/LogoutDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        RandPassword();
        Txt_Password_Tip.text = String.Format(LocalizedUtil.T("DeleteArchiveTip"), password);
        SmoothFollow.Ins.IsCanMove = false;
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
    }

    private void RandPassword()
    {
        // Unity's integer Range excludes the maximum, giving 1 to 999999, and the six-zero format
        // pads it, so 42 becomes "000042".
        int pw = Random.Range(1, 1000_000);
        password = pw.ToString("000000");
    }

    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(true); });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    public void OnClickConfirm()
    {
        if (Input_Password.text == "")
        {
            CommonTip.Show(LocalizedUtil.T("CodeEmpty"));
            return;
        }

        if (password != Input_Password.text)
        {
            CommonTip.Show(LocalizedUtil.T("CodeError"));
            return;
        }

        // Runs only after both checks pass; if the callback reports false nothing happens and the
        // popup stays open.
        Client.Ins.Player.LogoutPlayer(ret =>
        {
            if (ret)
            {
                //删除存档
                Debug.Log("账号注销成功");
                Client.Ins.Login.Logout();
                Client.IsReload = false;
                Client.Ins.DeleteLocalData();
                Client.Ins.RestartGame();
            }
        });
    }
}
