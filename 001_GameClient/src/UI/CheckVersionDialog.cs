/*
 * Overlay dialog with a single action: its button opens the platform store through the client's
 * native bridge.
 */
using GameClient;
using XUI;

namespace UI
{
    public class CheckVersionDialog : UIBehaviour
    {
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/CheckVersionDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
        }

        public void OnClickGotoRenew()
        {
            Client.Ins.Native.OpenStore();
        }
    }
}
