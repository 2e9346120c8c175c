/*
 * Five scripted tutorial steps for the sub-island, each a SubGuide subclass. Each one sets a
 * Listener in its constructor and accepts a trigger only for one guide id, and only while HasDone
 * is false. It then runs DoAction as a coroutine, filling the inherited guideParam with a target,
 * finger path, radius, text and callbacks, and showing it through SubGuideDialog. Each step then
 * yields on a WaitUntil over live game state, such as ProduceQueue counts, a local done flag or a
 * click. Later settings depend on targets resolved by earlier yields, so the steps must keep their
 * order.
 */
using System;
using System.Collections;
using FX;
using Google.Protobuf.WellKnownTypes;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace GameClient
{
    /// <summary>
    /// Walks the player through a first production at the building on cell (-5,-22). The player
    /// opens its output dialog, drags an item into the product list and presses the force-done
    /// button until the queue empties. A second drag then starts another production.
    /// </summary>
    public class SubGuide5 : SubGuide
    {
        public SubGuide5()
        {
            Listener = SubGuideModule.OnAddTask;
            mapId = 1;
        }

        /// <summary>
        /// args[0] must be a boxed int: any other type throws InvalidCastException on the unboxing
        /// cast, and an empty args array throws IndexOutOfRangeException.
        /// </summary>
        public override bool checkTrigger(params object[] args)
        {
            var guideId = (int) args[0];
            return guideId == 103 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            // Once the first production is done, the whole sequence is skipped and the coroutine
            // ends without showing anything.
            if (!Client.Ins.SubIsland.firstProduceDone)
            {
                // Move2Position reports completion only through its callback, so this flag lets
                // WaitUntil hold the coroutine until the half-second camera move ends, before the
                // tile position is read.
                var moveDone = false;
                Singleton<SubIslandCamera>.Ins.Move2Position(
                    Client.Ins.SubIsland.CellToWorld(new Vector3Int(-5, -22, 0)),
                    0.5f, () => { moveDone = true; });
                yield return new WaitUntil(() => moveDone);
                yield return SetParamWithTilePos(new Vector3Int(-5, -22, 0), new Vector3(0, 0, 0));
                guideParam.radius = 500;
                SetParamContent(510);
                guideParam.GuideNodePos = new Vector3(0, -100, 0);
                SubGuideDialog.Show(guideParam);
                guideParam.IsShowArrow = true;
                SubGuideDialog.Ins.SetArrowState(2);
                // Waits in two stages so that loadDone is never read while BuildOutputDialog.Ins
                // is still null; the UI paths below are only found after loading.
                yield return new WaitUntil(() => BuildOutputDialog.Ins != null);
                yield return new WaitUntil(() => BuildOutputDialog.Ins.loadDone);
                // The first drag prompt appears only when nothing is queued; if a production
                // already exists, the guide goes straight to the force-done button.
                if (Client.Ins.SubIsland.ProduceQueue.Count == 0)
                {
                    yield return SetParamWithUINode(
                        "Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Bottom/ItemSelectPannel/Item0");
                    SetParamContent(511);
                    guideParam.showBlackHole = false;
                    // Snapshot of the queue length: the wait below ends only when the queue grows
                    // past it, e.g. 0 before the drop and 1 after a successful one.
                    var producingCount = Client.Ins.SubIsland.ProduceQueue.Count;
                    SetParamDragActionWithoutEnd();
                    // Forwards end-drag to the real item with the inherited eventData, so the
                    // item's own drop handling runs.
                    guideParam.ActEndDrag = new Action(() =>
                    {
                        ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj,
                            eventData, ExecuteEvents.endDragHandler);
                    });
                    // The path is also kept in startPos and endPos because guideParam.ClearAll
                    // wipes it before the second drag prompt reuses it.
                    guideParam.fingerStartPos = startPos =
                        guideParam.targetObj.transform.position;
                    var contentItem0 =
                        GameObject.Find(
                            "Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Content (1)/ProductList/Product0");
                    // If Product0 is not found, the finger stays hidden, and fingerEndPos and
                    // endPos keep their earlier values.
                    if (contentItem0 != null)
                    {
                        guideParam.fingerEndPos = endPos = contentItem0.transform.position;
                        guideParam.showFinger = true;
                    }

                    // The click callback is cleared; only pointer-down is forwarded to the real
                    // item with the inherited eventData.
                    guideParam.ActClick = null;
                    guideParam.ActPointerDown = new Action(() =>
                    {
                        ExecuteEvents.Execute<IPointerDownHandler>(guideParam.targetObj,
                            eventData, ExecuteEvents.pointerDownHandler);
                    });
                    SubGuideDialog.Show(guideParam);
                    yield return new WaitUntil(() =>
                        producingCount < Client.Ins.SubIsland.ProduceQueue.Count);
                    // Yields one more frame before the force-done button is looked up by path.
                    yield return null;
                }

                // Reached after the drag step and also when a production was already queued;
                // ClearAll drops the earlier settings before the force-done highlight is built.
                guideParam.ClearAll();
                guideParam.radius = 300;
                yield return SetParamWithUINode(
                    "Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Content (1)/ProductList/Product0/ForceDoneBtn");
                guideParam.GuideNodePos = new Vector3(0, -160, 0);
                SetParamContent(513);
                guideParam.showBlackHole = true;
                guideParam.ActClick = () =>
                {
                    GuideClick.SendOnClick(guideParam.targetObj);
                };
                SubGuideDialog.Show(guideParam);
                guideParam.IsShowArrow = true;
                SubGuideDialog.Ins.SetArrowState(4);
                // Ends only when ProduceQueue.Count reaches 0.
                yield return new WaitUntil(() =>
                    Client.Ins.SubIsland.ProduceQueue.Count == 0);
                // A cleared parameter set without the black hole is shown for half a second before
                // the next prompt is built.
                guideParam.ClearAll();
                guideParam.showBlackHole = false;
                SubGuideDialog.Show(guideParam);
                yield return new WaitForSeconds(0.5f);
                guideParam.ClearAll();
                guideParam.spriteId = 909909;
                yield return SetParamWithUINode(
                    "Canvas/GameArea/SafeArea/Menu/Group/BuildOutputDialog(Clone)/Bottom/ItemSelectPannel/Item0");
                guideParam.GuideNodePos = new Vector3(0, -100, 0);
                guideParam.showBlackHole = false;
                // Second snapshot with the same growth test as the first drag, e.g. 0 becomes 1.
                var product2 = Client.Ins.SubIsland.ProduceQueue.Count;
                SetParamDragActionWithoutEnd();
                guideParam.ActEndDrag = new Action(() =>
                {
                    ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj,
                        eventData, ExecuteEvents.endDragHandler);
                });
                guideParam.ActClick = () =>
                {
                    GuideClick.SendOnClick(guideParam.targetObj);
                };
                // Reuses the path saved during the first drag; if that step was skipped, startPos
                // and endPos still hold their default zero vectors.
                guideParam.fingerStartPos = startPos;
                guideParam.fingerEndPos = endPos;
                guideParam.showFinger = true;
                SetParamContent(512);
                SubGuideDialog.Show(guideParam);
                yield return new WaitUntil(() => product2 < Client.Ins.SubIsland.ProduceQueue.Count);
                // Calls Back(true) on the menu module once the second production is queued.
                XUI.UIMod<UI.ModMenu>.Ins.Back(true);
            }
        }

        /// <summary>
        /// Finger path of the first drag prompt, kept across ClearAll calls for the second prompt.
        /// </summary>
        private Vector3 startPos;
        private Vector3 endPos;
    }

    /// <summary>
    /// Teaches using prop 105. A fake package item is spawned at the prop's slot in the main
    /// dialog, and the prop is only really used when that item is dropped on an obstacle whose data
    /// ID is 124.
    /// </summary>
    public class SubGuide6 : SubGuide
    {
        public SubGuide6()
        {
            Listener = SubGuideModule.OnAddTask;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            var guideId = (int) args[0];
            return guideId == 105 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            // Reset at the start so the final wait depends only on a drop made during this run.
            done = false;
            // If the tile cannot be resolved, the guide ends without showing anything.
            if (!SetParamWithTilePos(new Vector3Int(-4, -15, 0), new Vector3(0, 30, 0)))
            {
                yield break;
            }

            SetParamContent(522);
            guideParam.GuideNodePos = new Vector3(0, 437, 0);
            guideParam.spriteId = 909909;
            guideParam.ActClick = null;
            guideParam.showBlackHole = true;
            guideParam.radius = 400;
            var propIndex = Client.Ins.SubIsland.GetPropIndex(105);
            // GetPropIndex returns a nullable slot index; with no slot, the guide ends after
            // setting parameters but before showing the dialog.
            if (propIndex == null)
            {
                yield break;
            }

            guideParam.fingerStartPos = SubisLandMainDialog.Ins.PropItems[propIndex.Value].transform.position;
            guideParam.showFinger = true;
            // Maps the target tile from island world space to the main dialog's plane. mainCamera
            // turns it into a screen point, and the UI camera turns that into a rectangle point,
            // so the finger end lies over the tile on screen.
            var vector3 = guideParam.targetObj.transform.position;
            var screenPoint = Singleton<SubIslandCamera>.Ins.mainCamera.WorldToScreenPoint(vector3);
            Vector3 uiWp;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(
                SubisLandMainDialog.Ins.GetComponent<RectTransform>(),
                screenPoint,
                EffectManager.Ins.UICamera,
                out uiWp);
            guideParam.fingerEndPos = uiWp;
            SubGuideDialog.Show(guideParam);
            // The fake item is parented under the guide dialog's tempObjParent and placed at the
            // prop slot, so the player drags this copy instead of the real package item.
            var uiIns = GameObject.Instantiate(
                Util.GALTAVIOUtil.Load<GameObject>("UI/Guide/FakePackageItemForGuide", ".prefab"),
                SubGuideDialog.Ins.tempObjParent);
            uiIns.transform.position = guideParam.fingerStartPos;
            fakeItem = uiIns.GetComponent<FakePackageItemForGuide>();
            fakeItem.uiDrag._OnEndDrag += FakeItemOnEndDrag;
            fakeItem.uiDrag._OnBeginDrag += FakeItemOnBeginDrag;
            fakeItem.SetSprite(105);
            // Only FakeItemOnEndDrag ends this wait; a drop in the wrong place resets the item and
            // the wait goes on.
            yield return new WaitUntil(() => done);
        }

        /// <summary>
        /// Raycasts from the drop's screen position (z = 0) for an obstacle. On ID 124 it uses one
        /// item 105 at that position and releases the wait; otherwise the fake item returns through
        /// ResetUI.
        /// </summary>
        private void FakeItemOnEndDrag(PointerEventData data)
        {
            var obstacle = (ObstacleBase) ((Vector3) data.position).RaycastToFind(Util.RaycastFindOption.Obstacle);
            if (obstacle != null && obstacle._info.Data.ID == 124)
            {
                Client.Ins.SubIsland.UseProp(data.position, Client.Ins.SubItem[105], 1);
                done = true;
            }
            else
            {
                fakeItem.ResetUI();
            }
        }

        private void FakeItemOnBeginDrag()
        {
            fakeItem.HideFx();
        }

        /// <summary>
        /// Set by FakeItemOnEndDrag on a successful drop and polled by DoAction's final WaitUntil.
        /// </summary>
        private bool done = false;
        private FakePackageItemForGuide fakeItem;
    }

    /// <summary>
    /// Moves the camera to cell (-4,-13) and waits for a click there. It then shows a second prompt
    /// with no target, whose click calls Back(true) on the menu module.
    /// </summary>
    public class SubGuide7 : SubGuide
    {
        public SubGuide7()
        {
            // Unlike SubGuide5, 6 and 8, this guide listens to the story module's task-finish
            // trigger.
            Listener = SubStoryModule.TaskFinishTrigger;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            var guideId = (int) args[0];
            return guideId == 104 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            var targetPos = Client.Ins.SubIsland.CellToWorld(new Vector3Int(-4, -13, 0));
            var cameraMoveDone = false;
            Singleton<SubIslandCamera>.Ins.Move2Position(targetPos, 0.5f, () => { cameraMoveDone = true; });
            yield return new WaitUntil(() => cameraMoveDone);
            if (!SetParamWithTilePos(new Vector3Int(-4, -13, 0), new Vector3(0, 0, 0)))
            {
                yield break;
            }

            guideParam.spriteId = 909909;
            guideParam.showBlackHole = true;
            SetParamContent(508);
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(2);
            yield return WaitForClick();
            // The second prompt has no target object, no black hole and a 2000 radius.
            guideParam.targetObj = null;
            guideParam.showBlackHole = false;
            guideParam.radius = 2000;
            guideParam.ActClick = new Action(() => { XUI.UIMod<UI.ModMenu>.Ins.Back(true); });
            SetParamContent(509);
            SubGuideDialog.Show(guideParam);
            yield return WaitForClick();
        }
    }

    /// <summary>
    /// Guides dragging prop 104 onto the obstacle with data ID 130 near cell (-5,12), forwarding
    /// every pointer and drag event from the guide overlay to the real prop item.
    /// </summary>
    public class SubGuide8 : SubGuide
    {
        public SubGuide8()
        {
            Listener = SubGuideModule.OnAddTask;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            var guideId = (int) args[0];
            return guideId == 113 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            yield return SetParamWithPropId(104);
            guideParam.ActClick = null;
            // Captured by the ActEndDrag closure; it is the only thing that ends this coroutine.
            var done = false;
            guideParam.showBlackHole = false;
            guideParam.ActPointerDown = new Action(() =>
            {
                ExecuteEvents.Execute<IPointerDownHandler>(guideParam.targetObj,
                    eventData, ExecuteEvents.pointerDownHandler);
            });
            guideParam.ActPointerUp = new Action(() =>
            {
                ExecuteEvents.Execute<IPointerUpHandler>(guideParam.targetObj,
                    eventData, ExecuteEvents.pointerUpHandler);
            });
            guideParam.ActBeginDrag = new Action(() =>
            {
                ExecuteEvents.Execute<IBeginDragHandler>(guideParam.targetObj,
                    eventData, ExecuteEvents.beginDragHandler);
            });
            guideParam.ActOnDrag = new Action(() =>
            {
                ExecuteEvents.Execute<IDragHandler>(guideParam.targetObj, eventData,
                    ExecuteEvents.dragHandler);
            });
            // Only a drop over obstacle 130 sets done. A drop elsewhere still ends the real drag,
            // but with a new default PointerEventData instead of the inherited eventData, so the
            // item does not receive this drop's position.
            guideParam.ActEndDrag = new Action(() =>
            {
                var obstacle = (ObstacleBase) ((Vector3) eventData.position).RaycastToFind(Util.RaycastFindOption.Obstacle);
                if (obstacle != null && obstacle._info.Data.ID == 130)
                {
                    ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj,
                        eventData, ExecuteEvents.endDragHandler);
                    done = true;
                }
                else
                {
                    var data = new PointerEventData(null);
                    ExecuteEvents.Execute<IEndDragHandler>(guideParam.targetObj,
                        data, ExecuteEvents.endDragHandler);
                }
            });
            guideParam.showFinger = true;
            guideParam.fingerStartPos = guideParam.targetObj.transform.position;
            // Same world → screen → dialog-plane conversion as SubGuide6, so the finger ends over
            // cell (-5,12).
            var vector3 = Client.Ins.SubIsland.CellToWorld(new Vector3Int(-5, 12, 0));
            var screenPoint = Singleton<SubIslandCamera>.Ins.mainCamera.WorldToScreenPoint(vector3);
            Vector3 uiWp;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(
                SubisLandMainDialog.Ins.GetComponent<RectTransform>(),
                screenPoint,
                EffectManager.Ins.UICamera,
                out uiWp);
            guideParam.fingerEndPos = uiWp;
            guideParam.spriteId = 909909;

            guideParam.GuideNodePos = new Vector3(0, -50, 0);
            SetParamContent(507);
            SubGuideDialog.Show(guideParam);


            yield return new WaitUntil(() => done);
        }
    }

    /// <summary>
    /// After story 23 ends, highlights the Map button and waits for the level-choice dialog. It
    /// then plays the talk lines of guide data 119 one at a time and finally points at the level
    /// dialog's Back button.
    /// </summary>
    public class SubGuide9 : SubGuide
    {
        public SubGuide9()
        {
            Listener = SubIslandModule.StoryEnd;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            var guideId = (int) args[0];
            return guideId == 23 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            guideParam.radius = 1;
            yield return SetParamWithUINode(
                "Canvas/GameArea/SafeArea/Menu/Group/SubisLandMainDialog(Clone)/Root/BottonManager/Map");
            
            SetParamContent(515);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Show(guideParam);
            SubGuideDialog.Ins.SetArrowState(2);
            yield return WaitForClick();
            yield return new WaitUntil(() => ChooseLevelsDialog.Ins != null);
            // DesID's count sets how many lines are shown, so RoleTalk must have at least that
            // many entries.
            var guideData = Client.Ins.Guide.GetGuideDataByID(-1, 119);
            var total = guideData.DesID.Count;
            for (var i = 0; i < total; i++)
            {
                var roleL = guideData.RoleLeft;
                var roleR = guideData.RoleRight;
                // strFace always comes from the first RoleTalk entry, while roleTalk follows the
                // current index.
                var strFace = guideData.RoleTalk[0];
                var roleTalk = guideData.RoleTalk[i];
                var nMsgID = guideData.DesID[i];
                TalkGuideDialog.Show(roleL, roleR, strFace, roleTalk, nMsgID.ToString());
                var done = false;
                TalkGuideDialog.Ins.GuideAction = new Action(() =>
                {
                    if (i == total - 1)
                    {
                        XUI.UIMod<UI.ModMenu>.Ins.Back(true);
                        SubIslandModule.ChatEnd.Trigger(guideData.ID);
                    }

                    done = true;
                });
                yield return new WaitUntil(() => done);
            }

            yield return SetParamWithUINode(
                "Canvas/GameArea/SafeArea/Menu/Group/SubLevelDialog(Clone)/Content/Btn/Back");
            SetParamContent(516);
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(2);
            yield return WaitForClick();
        }
    }
}
