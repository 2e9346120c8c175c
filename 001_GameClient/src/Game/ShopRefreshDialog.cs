/*
 * Confirmation popup for refreshing the shop. Both buttons play the close animation and then
 * return the UI to ShopDialog.ShopDialogGroup. Refresh then rebuilds the shop through
 * ShopDialog.UpdateShop, and close plays the close sound.
 */
using UnityEngine;
using XUI;
using UnityEngine.UI;

namespace Game
{
    public class ShopRefreshDialog : UIBehaviour
    {
        public Transform Main;
        public Image Mask;
        public static void Show()
        {
            UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/ShopRefreshDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask);
            Singleton<UI.AudioManager>.Ins.ShowDialogAudioClip();
        }

        public void ClickRefresh()
        {
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<UI.ModMenu>.Ins.BackTo(ShopDialog.ShopDialogGroup, true);
                // UpdateShop runs after BackTo, so the shop is rebuilt once the popup is gone.
                ShopDialog.Ins.UpdateShop();
            });
        }

        public void ClickClose()
        {
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<UI.ModMenu>.Ins.BackTo(ShopDialog.ShopDialogGroup, true);
                Singleton<UI.AudioManager>.Ins.CloseDialogAudioClip();
            });
        }

    }
}
