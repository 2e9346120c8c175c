/*
 * Map 3 guide that fires when item 112 changes and the bag holds at least six of it; five gives
 * false, six gives true, and HasDone is not consulted. It is skipped at a super bonfire level
 * above zero. Otherwise it shows a centred tip, moves the camera to tile (-8,4), and guides
 * through that building's BtnUp. It then shows one more full-screen tip and ends on the task item.
 */
namespace GameClient
{
    using System.Collections;
    using UI;
    using UnityEngine;
    using XUI;

    public class SubGuide11 : SubGuide
    {
        public SubGuide11()
        {
            Listener = SubIslandModule.itemChangeEvent;
            mapId = 3;
        }

        public override bool checkTrigger(params object[] args)
        {
            int itemId = (int)args[0];
            if(itemId == 112 && Client.Ins.SubBag.GetSubitemCount(itemId) >= 6)
            {
                return true;
            }
            return false;
        }

        public override IEnumerator DoAction()
        {
            if(Client.Ins.SubIsland.stageBonfireInfo.superBonfireLevel > 0)
            {
                yield break;
            }

            SetParamContent(519);
            guideParam.showBlackHole = false;
            // Integer halves of the screen size centre the target; for example, 1080 by 1920 gives
            // (540, 960).
            guideParam.targetPos = new Vector3(Screen.width / 2, Screen.height / 2,0);
            guideParam.radius = 2000;
            guideParam.ActClick = () => UIMod<ModMenu>.Ins.Back();
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            var cameraMoveDone = false;
            var targetPos = Client.Ins.SubIsland.CellToWorld(new Vector3Int(-8, 4, 0));
            SubIslandCamera.Ins.Move2Position(targetPos, 1f, () => { cameraMoveDone = true; });
            yield return new WaitUntil(() => cameraMoveDone);

            yield return SetParamWithTilePos(new Vector3Int(-8, 4, 0));
            guideParam.showBlackHole = true;
            guideParam.radius = 400;
            SetParamContent(510);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();

            yield return new WaitUntil(() => BuildOutputDialog.Ins.loadDone);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Content (1)/Left/BtnUp");
            SetParamContent(520);
            guideParam.GuideNodePos = new Vector3(0f, 419f, 0f);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
            SetParamContent(521);
            guideParam.radius = 2000;
            guideParam.showBlackHole = false;
            guideParam.ActClick = () => UIMod<ModMenu>.Ins.Back();
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            guideParam.ClearAll();
            // The hole is turned back on after ClearAll for the task item highlight.
            guideParam.showBlackHole = true;

            // If the task item node is not found, the guide ends without the final step.
            if(!SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/SubisLandMainDialog(Clone)/Root/Left/TaskUI/Scorll/ViewPort/Content/Scorll_CellGroupPrefab(Clone)/TaskItem(Clone)"))
            {
                yield break;
            }
            SetParamContent(505);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
        }
    }
}
