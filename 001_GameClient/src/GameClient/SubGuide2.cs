/*
 * Map 1 guide started by ChatEnd id 11043 that highlights the building on tile (0,-22) with arrow
 * state 2. It then waits for BuildRepairDialog and highlights the rebuild button with arrow state
 * 4.
 */
namespace GameClient
{
    using System.Collections;
    using UI;
    using UnityEngine;
    using XUI;

    public class SubGuide2 : SubGuide
    {
        public SubGuide2()
        {
            Listener = SubIslandModule.ChatEnd;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            return (int)args[0] == 11043 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            guideParam.radius = 600;
            yield return SetParamWithTilePos(new Vector3Int(0, -22, 0));
            guideParam.GuideNodePos = new Vector3(-145f, -73f, 0f);
            SetParamContent(503);
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(2);
            yield return WaitForClick();
            CloseGuideDialog();
            // The hole and node position are set before the repair dialog opens and carry into the
            // next Show; SetParamWithUINode will replace the 600 radius.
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
