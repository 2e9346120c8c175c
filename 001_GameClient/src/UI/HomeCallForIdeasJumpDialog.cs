/*
 * Shows a pop-up with a caller-given title and text and reports the player's choice through a
 * callback. Show hands the title, content and callback to the overlay as args 0, 1 and 2, and
 * OnUIShow reads them back in that order. Close and OnSure both run the close effect, pop the
 * overlay, then invoke the callback with false or true.
 */
using DG.Tweening;
using FX;
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI {
    public class HomeCallForIdeasJumpDialog : UIBehaviour
    {
        public Transform main;
        public Image mask;
        public Text txtExplain;
        public Text txtTitle;

        private Action<bool> cb;

        public static void Show(string title, string content, Action<bool> cb)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/HomeCallForIdeas/HomeCallForIdeasJumpDialog" }, title, content, cb);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // The cast throws if the third argument is not an Action<bool>; a null callback is
            // accepted because it is only invoked with ?..
            cb = (Action<bool>)args[2];
            main.localScale = Vector3.zero;
            EffectManager.Ins.PopupDialogShow(main, mask);
            txtTitle.text = (string)args[0];
            txtExplain.text = (string)args[1];
        }

        //关闭弹窗并返回
        public void Close()
        {
            mask.gameObject.SetActive(false);
            FX.EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                XUI.UIMod<ModMenu>.Ins.Back();
                cb?.Invoke(false);
            });
        }

        public void OnSure()
        {
            mask.gameObject.SetActive(false);
            FX.EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                XUI.UIMod<ModMenu>.Ins.Back();
                cb?.Invoke(true);
            });
        }

    }
}
