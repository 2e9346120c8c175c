/*
 * Confirmation popup for signing out that locks camera movement, animates in, and on confirm asks
 * the player module to exit the account. Only a successful exit logs out, clears the reload flag,
 * deletes local data and restarts the game. A failed exit changes nothing and leaves the popup
 * open.
 */
using DG.Tweening;
using FX;
using Game;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

public class SignOutDialog : SingleUiBehaviour<SignOutDialog>
{
    public Transform Main;
    public Image Mask;
    
    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/SignOutDialog");
    }
    
    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        SmoothFollow.Ins.IsCanMove = false;

        EffectManager.Ins.PopupDialogShow(Main, Mask);

        AudioManager.Ins.ShowDialogAudioClip();
    }

    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
        });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    
    public void OnClickConfirm()
    {
        Client.Ins.Player.ExitPlayer((ret) =>
        {
            if (ret)
            {
                Debug.Log("账号退出成功");

                Client.Ins.Login.Logout();
                Client.IsReload = false;            
                Client.Ins.DeleteLocalData();
                Client.Ins.RestartGame();
            }
        });
    }

}
