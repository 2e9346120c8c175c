/*
 * Confirmation popup for refreshing the home shop. Confirming spends 99 diamonds and only on
 * success rebuilds the shop and closes. If the spend fails, the popup stays open.
 */
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class HomeShopRefreshDialog : SingleUiBehaviour<HomeShopRefreshDialog>
{
    public Transform Main;
    public Image Mask;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/HomeShopRefreshDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
    }

    public void ClickRefresh()
    {
        if (Client.Ins.Player.SpendDiamond(99))
        {
            HomeShopDialog.Ins.UpdateShop();
            ClickClose();
        }
    }

    public void ClickClose()
    {
        // Popping the menu and playing the close sound both wait until the close animation ends.
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            ModMenu.Ins.Back();
            AudioManager.Ins.CloseDialogAudioClip();
        });
    }
}
