/*
 * Reveals the sub-island entry on the main dialog. After a talk step, it plays a back-and-forth
 * effect between SubAction and SubIsland, then swaps which one is visible. It then re-enters
 * CheckGuide directly at step 2, which highlights SubIsland and ends the guide in the same call.
 * The public static firstEnterSubisland flag is set to true just before ending.
 */
using UI;
using Game;
using FX;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide23 : BaseGuide
    {
        public static bool firstEnterSubisland;
        public static string GuideName => "23";

        public Guide23()
        {
            GuideKey = GuideName;
        }
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    guideData = Client.Ins.Guide.GetGuideDataByID(118, 118);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 1:
                    SingleUiBehaviour<MainDialog>.Ins.SubAction.gameObject.SetActive(true);
                    // The click mask stays on through the 0.5 second delay and the effect; only
                    // step 2 turns it off.
                    SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(true);
                    Singleton<Utility>.Ins.Delay(() =>
                    {
                        Singleton<EffectManager>.Ins.DOBackForward(SingleUiBehaviour<MainDialog>.Ins.SubAction,SingleUiBehaviour<MainDialog>.Ins.SubIsland,()=>
                        {
                            SingleUiBehaviour<MainDialog>.Ins.SubAction.gameObject.SetActive(false);
                            SingleUiBehaviour<MainDialog>.Ins.SubIsland.gameObject.SetActive(true);
                            // CheckGuide re-reads Step, so it has to come after UpStep for this
                            // call to reach case 2.
                            UpStep(1);
                            CheckGuide(); // 直接走下一步, 近期跳过了打开提示, 并且几个引导共用的lastguide点不方便控制界面关闭, 故采用这种方式
                        });
                    }, 0.5f);

                    break;
                case 2:
                    SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(false);
                    GameObject go = SingleUiBehaviour<MainDialog>.Ins.SubIsland.gameObject;
                    BlackTipMask.Show(GetUGUIPos(go), 0.6f);
                    TipsManager.Ins.InitArrowUI(go.transform, 3, 0, false, -10, -200);

                    // Set in the same call that shows the mask and arrow and then ends the guide.
                    firstEnterSubisland = true;

                    EndGuide();
                    break;
                default:
                    EndGuide();
                    break;
            }
        }

        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;

            GameManager.Ins.ClearItemMoveStateInGuide(true);

            // Saves local game data, but unlike Guide22 and Guide24 it does not dequeue a dialog.
            Client.Ins.SaveLocalGameData(false);
        }
    }
}
