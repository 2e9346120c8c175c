/*
 * Opens the transfer coin prefab, reached from the end dialog's transfer button, with the popup
 * effect. Closing waits for the close effect, then pops the dialog and advances the dialog queue.
 */
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class TheTreeOfWorldTransferCoinNewDialog : SingleUiBehaviour<TheTreeOfWorldTransferCoinNewDialog>
    {
        public Transform Root;
        public Image Black;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldTransferCoinNewDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Root, Black);
        }

        public void ClickOnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
    }
}
