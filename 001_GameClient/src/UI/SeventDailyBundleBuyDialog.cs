/*
 * Overlay popup for the seven-day bundle that scales in with a popup effect. Back closes it and
 * reopens SeventDailyBundleShowDialog; Close only pops the overlay.
 */
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SeventDailyBundleBuyDialog : XUI.UIBehaviour
    {
        public Transform main;
        public Image mask;


        public static void Show()
        {
            XUI.UIMod<ModMenu>.Ins.Overlay("UI/Activity/SevenDaily/SeventDailyBundleBuyDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // Starting at zero scale lets PopupDialogShow animate the popup open.
            main.localScale = Vector3.zero;
            EffectManager.Ins.PopupDialogShow(main, mask, null);
        }

        public void Back()
        {
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                XUI.UIMod<ModMenu>.Ins.Back();
                SeventDailyBundleShowDialog.Show();
            });
        }

        public void Close()
        {
            EffectManager.Ins.PopupDialogClose(main, mask, () => { XUI.UIMod<ModMenu>.Ins.Back(); });
        }
    }
}
