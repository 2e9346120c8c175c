/*
 * Map 3 guide started by ChatEnd id 11319 that highlights the building on tile (-8,4), then its
 * BtnUp in the build output dialog. If the bonfire already has a super level it stops there.
 * Otherwise it shows a full-screen tip, moves the camera to tile (-5,4), and has the player drag
 * prop 105 onto that tile. It finishes only when the drop lands on that tile.
 */
namespace GameClient
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UI;
    using Util;
    using XUI;

    public class SubGuide10 : SubGuide
    {
        public SubGuide10()
        {
            Listener = SubIslandModule.ChatEnd;
            mapId = 3;
        }

        public override bool checkTrigger(params object[] args)
        {
            return (int)args[0] == 11319 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            yield return SetParamWithTilePos(new Vector3Int(-8, 4,0));
            guideParam.radius = 400;
            SetParamContent(510);
            guideParam.GuideNodePos = new Vector3(0f, -12f, 0f);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            // BtnUp is found by path, so the dialog must finish loading first.
            yield return new WaitUntil(() => BuildOutputDialog.Ins.loadDone);
            yield return SetParamWithUINode("Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Content (1)/Left/BtnUp");
            SetParamContent(520);
            guideParam.GuideNodePos = new Vector3(0f, 419f, 0f);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();

            if (Client.Ins.SubIsland.stageBonfireInfo.superBonfireLevel > 0)
            {
                yield break;
            }
            guideParam.showBlackHole = false;
            SetParamContent(517);
            guideParam.GuideNodePos = new Vector3(0f, 419f, 0f);
            // With radius 2000 and no hole the whole screen is the tap area, and the click only
            // backs out of the menu.
            guideParam.radius = 2000;
            guideParam.ActClick = () => UIMod<ModMenu>.Ins.Back();
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
            var cameraMoveDone = false;
            SubIslandCamera.Ins.Move2Position(Client.Ins.SubIsland.CellToWorld(new Vector3Int(-5, 4, 0)), 1f, () => { cameraMoveDone = true; });
            yield return new WaitUntil(() => cameraMoveDone);
            if (!SetParamWithPropId(105))
                yield break;
            guideParam.radius = 100;
            // With ActClick null a plain tap forwards nothing; only the drag actions reach the
            // prop.
            guideParam.ActClick = null;

            var ob = Client.Ins.SubIsland.GetCell(GALTAVIOUtil.Vector3IntToId(new Vector3Int(-5, 4, 0)));
            if (ob == null)
                yield break;
            guideParam.showBlackHole = false;
            guideParam.showFinger = true;
            // The finger starts at the prop's UI position. The tile's world position is projected
            // to screen by the island camera, then mapped into world space on the main dialog's
            // rect with the UI camera, so both ends share the UI's space.
            guideParam.fingerStartPos = guideParam.targetObj.transform.position;
            var endPos = ob.transform.position;
            var endPos1 = SubIslandCamera.Ins.mainCamera.WorldToScreenPoint(endPos);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(SubisLandMainDialog.Ins.GetComponent<RectTransform>(), endPos1, Singleton<FX.EffectManager>.Ins.UICamera, out var endPos2);

            guideParam.fingerEndPos = endPos2 + new Vector3(0.6f, 0.6f, 0f);
            
            SetParamContent(518);
            guideParam.GuideNodePos = new Vector3(0f, -66f, 0f);
            SetParamDragActionWithoutEnd();
            var done = false;
            guideParam.ActEndDrag = () => {
                // The drop counts only if the raycast under the release point hits the obstacle on
                // tile (-5,4). Any other release still ends the prop's drag, but with blank
                // PointerEventData, and the guide keeps waiting.
                var hit = GALTAVIOUtil.RaycastToFind(eventData.position, RaycastFindOption.Obstacle) as ObstacleBase;
                if (hit != null && hit._info.tilePos == new Vector3Int(-5, 4, 0))
                {
                    ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj, eventData, ExecuteEvents.endDragHandler);
                    done = true;
                }
                else
                {
                    ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj, new PointerEventData(null), ExecuteEvents.endDragHandler);
                }
            };
            SubGuideDialog.Show(guideParam);
            yield return new WaitUntil(() => done);

        }
    }
}
