/*
 * Guides the stamina purchase. In the tile scene, step 0 highlights the energy add button and
 * disables the energy panel's Button; in the home scene it jumps straight to step 1. Step 1 opens
 * PhysicalShopDialog if needed, highlights the guide goods button and locks horizontal scrolling,
 * and EndGuide unlocks scrolling when the dialog still exists. CheckGuideUpStep moves step 0 to
 * step 1 and clears its overlays, but only during big step 3; it does not redraw. ShopGuide marks
 * the guide ended and saves, skipping EndGuide's cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace GameClient
{
    // 体力购买引导
    public class Guide4 : BaseGuide
    {
        public static string GuideName => "4";

        public Guide4() { GuideKey = GuideName; }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    if (FX.EffectManager.Ins.sceneType == UI.LoadingScene.TileScene)
                    {
                        GameModule.EventOnRefreshStamina?.Trigger();
                        GameObject target = UI.MainDialog.Ins.energy.Energy_add;
                        BlackTipMask.Show(GetUGUIPos(target),1);
                        TipsManager.Ins.InitArrowUI(target.transform, 1, 0, false, 0, -140);
                        UI.MainDialog.Ins.energy.GetComponent<Button>().enabled = false;
                    }

                    // In the home scene, step 0 recurses into step 1 and opens the shop directly.
                    // In any scene other than the tile or home scene, step 0 shows nothing.
                    if (FX.EffectManager.Ins.sceneType == UI.LoadingScene.HomeScene)
                    {
                        UpStep();
                        CheckGuide();
                        return;
                    }
                    break;
                case 1:
                    if (!SingleUiBehaviour<PhysicalShopDialog>.Ins)
                    {
                        PhysicalShopDialog.Show();
                    }

                    // The singleton is read right after Show, so this step relies on Show creating
                    // the instance synchronously.
                    GameObject target5 = SingleUiBehaviour<PhysicalShopDialog>.Ins.GuidePhysicalItemGoods.Button_Click.gameObject;
                    BlackTipMask.Show(GetUGUIPos(target5),1);
                    TipsManager.Ins.InitArrowUI(target5.transform, 7,0,false,30,-132);
                    SingleUiBehaviour<PhysicalShopDialog>.Ins.ContentNode.transform.GetComponent<ScrollRect>().horizontal = false;
                    break;
                case 2:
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
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true);

            // Scrolling is only restored when the shop dialog still exists. A closed dialog is
            // skipped.
            if (SingleUiBehaviour<PhysicalShopDialog>.Ins)
            {
                SingleUiBehaviour<PhysicalShopDialog>.Ins.ContentNode.transform.GetComponent<ScrollRect>().horizontal = true;
            }
            Client.Ins.DialogQueue.TryDequeue();
        }
        public void ShopGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SaveLocalGameData(false);
        }

        public void CheckGuideUpStep()
        {
            // All three conditions must hold: a guide is running, the current big step is 3, and
            // this guide is still at step 0. The step is raised without calling CheckGuide, so
            // step 1 is drawn only when something else calls it.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 3
                                           && Client.Ins.Guide.Guide4.Step==0)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }
                TipsManager.Ins.DespawnUITip();
                Client.Ins.Guide.Guide4.UpStep();
            }
        }
    }

}
