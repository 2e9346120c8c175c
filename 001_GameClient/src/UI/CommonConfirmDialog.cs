/*
 * Generic confirm/cancel popup. Show passes the title, text and two callbacks as overlay
 * arguments, and OnUIShow unpacks them by position. Either button plays the close effect, then
 * removes the overlay and runs the matching callback.
 */
using FX;
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;
namespace UI
{
    public class CommonConfirmDialog : SingleUiBehaviour<CommonConfirmDialog>
    {
        public Image mask;
        public Transform main;
        public Text mainText;
        public Text titleText;

        Action onConfirm;
        Action onCancel;
        string content;
        string title;

        public static void Show(string _title, string text, Action confirmCb, Action cancelCb = null)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/Common/CommonConfirmDialog" }, _title,text, confirmCb, cancelCb);
        }

        /// <summary>
        /// Arguments arrive in the order Show passes them: title, text, confirm callback, cancel
        /// callback.
        /// </summary>
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            title = (string)args[0];
            content = (string)args[1];
            onConfirm = (Action)args[2];
            onCancel = (Action)args[3];


            mainText.text = content;
            titleText.text = title;
            EffectManager.Ins.PopupDialogShow(main, mask);
        }

        public void OnClickConfirm()
        {
            Close(true);
        }

        public void OnClickCancel()
        {
            Close(false);
        }

        /// <summary>
        /// Back runs before the chosen callback, so the dialog is already removed when the callback
        /// runs. A null cancel callback simply does nothing.
        /// </summary>
        void Close(bool confirm)
        {
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                if (confirm)
                {
                    onConfirm?.Invoke();
                }
                else
                {
                    onCancel?.Invoke();
                }
            });
        }
    }
}
