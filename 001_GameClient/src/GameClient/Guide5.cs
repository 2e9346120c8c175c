/*
 * Guides the card-pack purchase. It opens the same way as Guide4: the energy add button in the
 * tile scene, a skip to step 1 in the home scene, then the shop's card goods button with
 * horizontal scrolling locked. Step 2 only opens PhysicalCardDialog; its highlight comes from
 * SetGuideCard, which CheckGuide never calls. CheckGuideUpStep advances step 0 only during big
 * step 4. CheckChoiceCard, while the guide is active, advances the step, calls JudgeIsGuiding(4)
 * and marks the guide ended and saved through ShopGuide.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace GameClient
{
    // 卡包购买引导
    public class Guide5 : BaseGuide
    {
        public static string GuideName => "5";

        public Guide5() { GuideKey = GuideName; }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    if (FX.EffectManager.Ins.sceneType == UI.LoadingScene.TileScene)
                    {
                        GameObject target = UI.MainDialog.Ins.energy.Energy_add;
                        BlackTipMask.Show(GetUGUIPos(target), 1);
                        TipsManager.Ins.InitArrowUI(target.transform, 1, 0, false, 0, -140);
                        UI.MainDialog.Ins.energy.GetComponent<Button>().enabled = false;
                    }

                    // The home scene skips the energy button and recurses straight into step 1.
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

                    // Same pattern as Guide4's step 1, but aimed at GuidePhysicalItemCard. It also
                    // needs the dialog instance to exist right after Show.
                    GameObject target2 = SingleUiBehaviour<PhysicalShopDialog>.Ins.GuidePhysicalItemCard.Button_Click.gameObject;
                    BlackTipMask.Show(GetUGUIPos(target2), 1);
                    TipsManager.Ins.InitArrowUI(target2.transform, 7, 0, false, 30, -132);
                    SingleUiBehaviour<PhysicalShopDialog>.Ins.ContentNode.transform.GetComponent<ScrollRect>().horizontal = false;
                    break;
                case 2:
                    // Only opens the card dialog. No mask or arrow is set in this step.
                    if (!SingleUiBehaviour<PhysicalCardDialog>.Ins)
                    {
                        PhysicalCardDialog.Show();
                    }
                    break;
                case 3:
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
            if (SingleUiBehaviour<PhysicalShopDialog>.Ins)
            {
                SingleUiBehaviour<PhysicalShopDialog>.Ins.ContentNode.transform.GetComponent<ScrollRect>().horizontal = true;
            }
            Client.Ins.DialogQueue.TryDequeue();
        }
        public void SetGuideCard()
        {
            // Reads PhysicalCardDialog.Ins without a check, so the card dialog must already be
            // open when this is called.
            GameObject target3 = SingleUiBehaviour<PhysicalCardDialog>.Ins.StartPos.gameObject;
            BlackTipMask.Show(GetUGUIPos(target3), 0.7f);
            TipsManager.Ins.InitArrowUI(target3.transform, 7, 0, false, 30, -132);
        }
        public void ShopGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SaveLocalGameData(false);
        }

        public void CheckGuideUpStep()
        {
            // Only acts during big step 4 while this guide is still at step 0. It clears the
            // overlays and raises the step without redrawing.
            if (Client.Ins.Guide.IsGuiding
                && Client.Ins.Guide.NowGuidingBigStep == 4 && Client.Ins.Guide.Guide5.Step == 0)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }

                TipsManager.Ins.DespawnUITip();
                Client.Ins.Guide.Guide5.UpStep();
            }
        }

        /// <summary>
        /// The step is raised before JudgeIsGuiding(4) runs, and then ShopGuide sets IsEnd and
        /// saves. EndGuide is not called on this path, so its scrolling restore and queue dequeue
        /// do not happen here.
        /// </summary>
        public void CheckChoiceCard()
        {
            if (Client.Ins.Guide.IsGuiding
                && Client.Ins.Guide.Guide5.IsActive)
            {
                Client.Ins.Guide.Guide5.UpStep();
                Client.Ins.Guide.JudgeIsGuiding(4);
                Client.Ins.Guide.Guide5.ShopGuide();
                
            }
        }
    }
}
