/*
 * Shows a guild dialog as an overlay through the menu module and animates it in and out. Show
 * pushes the prefab path, OnUIShow plays the popup on main and mask, and Close navigates back only
 * after the closing animation finishes.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using YUtil;
using XUI;

namespace UI
{
    public class GuildGoodDialog : XUI.SingleUiBehaviour<GuildGoodDialog>
    {
        public Transform main;
        public Image mask;
        
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guild/GuildGoodDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(main, mask);
        }

        public void Close()
        {
            // The mask is hidden before the close animation starts, not after it finishes.
            mask.gameObject.SetActive(false);
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
            });
        }
    }
}
