/*
 * Shows a confirmation overlay with a title and body text, and reports the user's choice through a
 * bool callback. Show passes the title, content and callback as overlay arguments, and OnUIShow
 * reads them back by index. Close and OnSure each play the popup-close effect, pop the overlay,
 * and then invoke the callback with false or true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CommonSecondDialog : XUI.UIBehaviour
    {
        public Transform main;
        public Image mask;

        public Text txtExplain;
        public Text txtTitle;

        private Action<bool> cb;
        
        public static void Show(string title,string content, Action<bool> cb)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay("UI/MonthCard/CommonSecondDialog",title,content,cb);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Indexes must match the argument order in Show: 0 is the title, 1 the content and 2
            // the callback.
            cb = (Action<bool>) args[2];
            main.localScale = Vector3.zero;
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(main, mask, null);
            txtTitle.text = (string)args[0];
            txtExplain.text = (string)args[1];
        }

        public void Close()
        {
            mask.gameObject.SetActive(false);
            // The callback runs only after the close effect finishes and the overlay has been
            // popped.
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask, delegate
                {
                    XUI.UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke(false);
                }
            );
        }
        
        public void OnSure()
        {
            mask.gameObject.SetActive(false);
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask, delegate
                {
                    XUI.UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke(true);
                }
            );
        }

      
    }
}
