/*
 * Popup announcing an obtained decoration: shows its icon, and on the first click closes and runs
 * the optional callback while flying a decoration effect, followed by a home-experience effect
 * when experience was gained.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using System;
using FX;
using XUI;

namespace UI.UI.VIP
{
    public class GetTrimDialog : SingleUiBehaviour<GetTrimDialog>
    {
        public Action cb;
        public Image icon;
        public Image mask;
        public Transform main;
        private int itemId;
        private int addHomeExp;
        private bool clicked;
        public static void Show(int id,int addExp,Action cb = null)
        {
            // Arguments travel through Overlay and are unpacked by position in OnUIShow: item id,
            // experience, callback.
            ModMenu.Ins.Overlay("UI/VIP/GetTrimDialog", id, addExp, cb);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Land2BuildFinish);
            itemId = (int)args[0];
            addHomeExp = (int)args[1];
            cb = (Action)args[2];
            icon.sprite = GameClient.Utility.Ins.GetSpriteByID(itemId);
            icon.SetNativeSize();
            EffectManager.Ins.PopupDialogShow(main, mask);
        }

        public void OnClick()
        {
            // clicked stops a second click from starting another close.
            if (clicked)
            {
                return;
            }
            clicked = true;
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                ModMenu.Ins.Back();
                if (cb != null)
                {
                    cb();
                }
            });

            // Both effects are skipped when MainDialog is not open, since the experience effect is
            // placed at its trans_EffAddExp.
            if (MainDialog.Ins == null)
            {
                return;
            }
            EffectManager.Ins.ShowDecorationEffect(itemId, icon.transform, () =>
            {
                if (addHomeExp > 0)
                {
                    EffectManager3D.Ins.AddHomeExpEffect(MainDialog.Ins.trans_EffAddExp.position, addHomeExp, null, MainDialog.Ins.transform);
                }
            });
        }
    }
}
