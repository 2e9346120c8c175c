/*
 * Map 1 guide started when OnAddTask reports 102 that highlights the task item, then the task
 * dialog's Goto button, then the building on tile (-1,-16) back in the main group.
 */
namespace GameClient
{
    using System.Collections;
    using UI;
    using UnityEngine;
    using XUI;

    public class SubGuide3 : SubGuide
    {
        public SubGuide3()
        {
            Listener = SubGuideModule.OnAddTask;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            return (int)args[0] == 102 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            // This wait ensures the task item is highlighted only after the flying icon finishes.
            yield return new WaitUntil(() => !Client.Ins.SubGuide.taskIconIsFlying);
            SetParamContent(505);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/SubisLandMainDialog(Clone)/Root/Left/TaskUI/Scorll/ViewPort/Content/Scorll_CellGroupPrefab(Clone)/TaskItem(Clone)");
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(4);
            yield return WaitForClick();
            yield return new WaitUntil(() => SubTaskDialog.Ins != null && SubTaskDialog.Ins.startAniDone);
            // Zero clears the text, so the Goto step shows no tip.
            SetParamContent(0);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/SubTaskDialog(Clone)/Content/Bottom/ItemTarget/Content/Right/Goto");
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(4);
            yield return WaitForClick();
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
            // SetParamWithTilePos leaves radius alone, so 600 overrides the value the Goto node
            // computed.
            guideParam.radius = 600;
            yield return new WaitUntil(()=> SubIslandCamera.Ins.IsCanMove);
            yield return SetParamWithTilePos(new Vector3Int(-1, -16, 0));
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
        }
    }
}
