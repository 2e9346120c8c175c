/*
 * Shows the world tree transfer popup with six light transforms animated by the effect manager.
 * Closing first disables the backdrop button, then pops the dialog and advances the dialog queue
 * after the close effect.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;

namespace UI
{
    public class TheTreeOfWorldTransferDialog : SingleUiBehaviour<TheTreeOfWorldTransferDialog>
    {
        public Transform Main;
        public Image Black;
        public Transform light1;
        public Transform light2;
        public Transform light3;
        public Transform light4;
        public Transform light5;
        public Transform light6;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldTransferDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            // Each of the six lights gets its own LightAction call, started together with the
            // popup effect.
            Singleton<EffectManager>.Ins.LightAction(light1);
            Singleton<EffectManager>.Ins.LightAction(light2);
            Singleton<EffectManager>.Ins.LightAction(light3);
            Singleton<EffectManager>.Ins.LightAction(light4);
            Singleton<EffectManager>.Ins.LightAction(light5);
            Singleton<EffectManager>.Ins.LightAction(light6);
        }

        public void ClickOnClose()
        {
            // Turning off Black's Button stops further backdrop taps from starting a second close
            // while the effect plays.
            Black.GetComponent<Button>().enabled = false;
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
