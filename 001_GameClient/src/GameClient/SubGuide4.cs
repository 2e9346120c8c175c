/*
 * Map 1 guide started by ChatEnd id 11045 that combines the task and repair flows. It highlights
 * the task item, then the Goto button of the second task target, then the building on tile
 * (-5,-22), and finally the repair dialog's rebuild button.
 */
namespace GameClient
{
    using System.Collections;
    using UI;
    using UnityEngine;

    public class SubGuide4 : SubGuide
    {
        public SubGuide4()
        {
            Listener = SubIslandModule.ChatEnd;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            return (int)args[0] == 11045 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            // This value stays in guideParam for every later Show in this guide, since nothing
            // here resets it.
            guideParam.spriteId = 909909;
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/SubisLandMainDialog(Clone)/Root/Left/TaskUI/Scorll/ViewPort/Content/Scorll_CellGroupPrefab(Clone)/TaskItem(Clone)");
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            // This waits only for the dialog to exist, not for its start animation as SubGuide3
            // does.
            yield return new WaitUntil(() => SubTaskDialog.Ins != null);
            SetParamContent(0);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/SubTaskDialog(Clone)/Content/Bottom/ItemTarget (1)/Content/Right/Goto");
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(4);
            yield return WaitForClick();
            // The building is targeted only once the island camera can move again after the Goto.
            yield return new WaitUntil(() => SubIslandCamera.Ins.IsCanMove);
            yield return SetParamWithTilePos(new Vector3Int(-5, -22, 0));
            // A fixed 500 replaces the radius left by the Goto button's node size.
            guideParam.radius = 500;
            SetParamContent(510);
            guideParam.GuideNodePos = new Vector3(0f, -100f, 0f);
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(2);
            yield return WaitForClick();
            CloseGuideDialog();
            // The remaining steps repeat SubGuide2's repair flow: no hole, a new node position,
            // and the rebuild button with arrow state 4.
            guideParam.showBlackHole = false;
            guideParam.GuideNodePos = new Vector3(-200f, -50f, 0f);
            yield return new WaitUntil(() => BuildRepairDialog.Ins != null);
            SetParamContent(504);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/BuildRepairDialog(Clone)/Content/Upgrade/BtnRebuild/BtnRebuild(1)");
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(4);
            yield return WaitForClick();
        }
    }
}
