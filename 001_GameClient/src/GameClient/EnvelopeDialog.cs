/*
 * Envelope popup in the first guide. Showing it locks camera movement, moves Guide1 to step 1 and
 * plays the popup effect. Clicking it closes the popup with an effect, leaves the overlay, and
 * re-checks Guide1 only while guiding big step 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    public class EnvelopeDialog : XUI.SingleUiBehaviour<EnvelopeDialog>
    {
        public Transform Main;
        public Image Mask;
        public static void Show()
        {
            XUI.UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/Guide/EnvelopeDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Camera sliding stays off until the guide ends.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;//在引导结束前都不能滑动
            Client.Ins.Guide.Guide1.UpStep(1);
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask);

            InitShowAction();
        }

        private void InitShowAction()
        {

        }

        public void ClickEnvelope()
        {
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<FX.EffectManager>.Ins.StopLightAction();
                XUI.UIMod<UI.ModMenu>.Ins.Back();
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
                {
                    Client.Ins.Guide.Guide1.CheckGuide();
                }
            });
        }
    }
}
