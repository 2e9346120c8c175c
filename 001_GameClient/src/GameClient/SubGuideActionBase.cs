/*
 * Table-driven guide steps: each SubGuideActionBase is built from one JsonLiteDB row holding a
 * step type, a parameter and optional target columns, and subclasses override DoAction to run one
 * step as a coroutine. The base DoAction gives each step a fresh SubGuideParam. FindTargetGo then
 * resolves the target from a tile position or a UI node path and writes the object and its screen
 * position into that param. SubGuideButton forwards pointer clicks to a UnityEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.JsonLiteDB;
using Util;

namespace GameClient
{
    public class SubGuideActionBase
    {
        public enum FindObjType
        {
            Target,
            BeginNode,
            EndNode,
        }

        public readonly int Id;
        public int type;
        public string param;
        public SubGuideParam guideParam;
        public Vector3Int? targetTilePos;
        public string textId;
        public int spriteId;
        public string targetGoNode;
        public string beginDragNode;
        public string endDragNode;
        public string endDragObjPos;

        /// <summary>
        /// ID, GuideStep_type and GuideStep_type_par are read without defaults, while the other
        /// columns use Opt readers. TargetGoObjPos becomes a nullable Vector3Int that FindTargetGo
        /// prefers whenever it has a value.
        /// </summary>
        public SubGuideActionBase(JsonLiteDB.TableReader db)
        {
            param = db["GuideStep_type_par"].ToString();
            type = db["GuideStep_type"].AsInt();
            Id = db["ID"].AsInt();
            spriteId = db["SpriteId"].OptInt(0);
            targetTilePos = db["TargetGoObjPos"].OptString().OptVector3Int();
            textId = db["LocalizedTextKey"].OptString();
            targetGoNode = db["TargetGoNode"].OptString();
            beginDragNode = db["BeginDragNode"].OptString();
            endDragNode = db["EndDragNode"].OptString();
            endDragObjPos = db["EndDragObjPos"].OptString();
        }

        /// <summary>
        /// A tile position wins over a node path. For a tile, the building on that cell is fetched
        /// and its centre projected to screen with the island camera. For a node, GameObject.Find
        /// is used and its RectTransform must exist. If neither resolves, null and Vector3.zero are
        /// still written to guideParam.
        /// </summary>
        public GameObject FindTargetGo()
        {
            GameObject targetObj = null;
            Vector3 pos = Vector3.zero;
            if (targetTilePos != null)
            {
                var cellInfo = Client.Ins.SubIsland.GetCellToBuildInfo(targetTilePos.Value);
                if (cellInfo != null)
                {
                    targetObj = Client.Ins.SubIsland.GetCell(cellInfo.ID);
                    Debug.LogError($"{targetObj.transform.position} {cellInfo.worldPos}->{cellInfo.worldCenterPos}");
                    pos = Singleton<SubIslandCamera>.Ins.mainCamera.WorldToScreenPoint(cellInfo.worldCenterPos);
                }
            }
            else if (!string.IsNullOrEmpty(targetGoNode))
            {
                Debug.LogError(targetGoNode);
                targetObj = GameObject.Find(targetGoNode);
                if (targetObj != null)
                {
                    pos = targetObj.GetComponent<RectTransform>().position;
                }
            }

            guideParam.targetObj = targetObj;
            guideParam.targetPos = pos;
            return targetObj;
        }

        /// <summary>
        /// Subclasses call this first so each step starts with a new guideParam; for the last step,
        /// pointer-up also calls Back(true) on the menu module.
        /// </summary>
        public virtual IEnumerator DoAction(bool lastOne)
        {
            guideParam = new SubGuideParam();
            if (lastOne)
            {
                guideParam.ActPointerUp = new Action(() =>
                {
                    Debug.LogError(nameof(guideParam.ActPointerUp));
                    XUI.UIMod<UI.ModMenu>.Ins.Back(true);
                });
            }

            yield return true;
        }

        protected IEnumerator WaitForBool(bool target)
        {
            yield return new WaitUntil(() => target);
        }
    }

    public class DoClick : SubGuideActionBase
    {
        private int spriteId;
        private Vector3Int showPos;
        private int textId;

        public DoClick(JsonLiteDB.TableReader db) : base(db)
        {
        }

        /// <summary>
        /// Waits half a second before the lookup; if no target is found, it logs and ends without
        /// showing the dialog. Otherwise, the click callback clicks the target and releases the
        /// wait.
        /// </summary>
        public override IEnumerator DoAction(bool lastOne)
        {
            yield return base.DoAction(lastOne);
            var click = false;
            guideParam.radius = 200;
            yield return new WaitForSeconds(0.5f);
            var target = FindTargetGo();
            if (target == null)
            {
                Debug.LogError($"引导{Id}没找到目标");
                yield break;
            }

            guideParam.ActClick = new Action(() =>
            {
                GuideClick.SendOnClick(target);
                click = true;
            });
            SubGuideDialog.Show(guideParam);
            yield return new WaitUntil(() => click);
        }
    }

    public class DoDrag : SubGuideActionBase
    {
        public DoDrag(JsonLiteDB.TableReader db) : base(db)
        {
        }
    }

    public class CameraLocate : SubGuideActionBase
    {
        private Vector2Int posParam;

        public CameraLocate(JsonLiteDB.TableReader db) : base(db)
        {
        }

        /// <summary>
        /// Does not call the base DoAction, so guideParam is not replaced. If param does not yield
        /// a Vector2Int, .Value throws InvalidOperationException.
        /// </summary>
        public override IEnumerator DoAction(bool lastOne)
        {
            posParam = param.OptVector2Int().Value;
            Debug.LogError(posParam);
            // With the guide dialog open, the menu is first taken back to the sub-island main
            // dialog group, and only then does the camera move.
            if (SubGuideDialog.Ins != null)
            {
                XUI.UIMod<UI.ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
            }

            var cameraMoveDone = false;
            Singleton<SubIslandCamera>.Ins.Move2Position(
                Client.Ins.SubIsland.CellToWorld(posParam.ToVector3Int()),
                0.5f, () => { cameraMoveDone = true; });
            yield return new WaitUntil(() => cameraMoveDone);
        }
    }

    public class BackToMainMenu : SubGuideActionBase
    {
        public BackToMainMenu(JsonLiteDB.TableReader db) : base(db)
        {
        }

        public override IEnumerator DoAction(bool last)
        {
            if (SubGuideDialog.Ins != null)
            {
                XUI.UIMod<UI.ModMenu>.Ins.Back(true);
            }

            yield return null;
        }
    }

    public class SubGuideButton : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        public UnityEngine.Events.UnityEvent OnClickEvent;

        /// <summary>
        /// OnClickEvent is skipped when it is null.
        /// </summary>
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            OnClickEvent?.Invoke();
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }
    }
}
