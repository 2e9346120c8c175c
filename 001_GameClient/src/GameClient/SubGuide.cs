/*
 * Scripted tutorial steps for the sub-island, where each subclass supplies a trigger test and a
 * DoAction coroutine that walks the player through highlighted targets. The coroutine fills the
 * one shared guideParam through the SetParamWith helpers. Each helper finds a map tile, a UI node
 * or a prop slot, stores its screen position and object, and installs a click action.
 * SubGuideDialog.Show then displays the step, and WaitForClick blocks until the dialog's
 * guideClick reports a tap.
 */
namespace GameClient
{
    using System.Collections;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using XUI;
    using Util;

    public class SubGuide
    {
        public int Id;
        public SubGuideTriggerType TriggerType;
        private bool hasDone = false;
        public int mapId;
        public bool HasDone
        {
            get
            {
                return hasDone;
            }
            // Every assignment, even one that leaves the value unchanged, also calls
            // SetAndSaveLocalUploadTime with Client.Ins.SubGuide.
            set
            {
                hasDone = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubGuide);
            }
        }
        public List<SubGuideActionBase> ActionList = new List<SubGuideActionBase>();
        public ClientEvent Listener;

        /// <summary>
        /// One instance is reused across every step of a guide, so radius, showBlackHole,
        /// IsShowArrow and the like carry into later Show calls until a step overwrites them.
        /// </summary>
        public SubGuideParam guideParam;

        public SubGuide()
        {
            guideParam = new SubGuideParam();
        }

        public virtual bool checkTrigger(params object[] args)
        {
            return false;
        }

        public virtual IEnumerator DoAction()
        {
            yield return null;
        }

        /// <summary>
        /// The obstacle info gives the cell object by ID and a world centre, which the island
        /// camera projects to screen pixels. The offset is added after projection, so it is in
        /// pixels.
        /// </summary>
        protected bool SetParamWithTilePos(Vector3Int tilePos, Vector3 offset = default)
        {
            GameObject targetObj = null;
            Vector3 targetPos = Vector3.zero;
            ObstacleInfo info = Client.Ins.SubIsland.GetCellToBuildInfo(tilePos);
            if (info != null)
            {
                targetObj = Client.Ins.SubIsland.GetCell(info.ID);
                targetPos = Singleton<SubIslandCamera>.Ins.mainCamera.WorldToScreenPoint(info.worldCenterPos) + offset;
            }
            else
            {
                // When no building is at the tile, the open dialog is closed and false is returned
                // with guideParam unchanged.
                Debug.LogError("引导" + Id.ToString() + "没找到目标");
                CloseGuideDialog();
                return false;
            }
            // The click first pops the current menu via ModMenu.Back, then forwards the tap to the
            // captured target.
            guideParam.ActClick = () => { UIMod<ModMenu>.Ins.Back(); GuideClick.SendOnClick(targetObj); };
            guideParam.targetPos = targetPos;
            guideParam.targetObj = targetObj;
            return true;
        }

        protected bool SetParamWithUINode(string path)
        {
            GameObject targetObj = null;
            Vector3 targetPos = Vector3.zero;
            targetObj = GameObject.Find(path);
            if(targetObj == null)
            {
                return false;
            }
            targetPos = RectTransformUtility.WorldToScreenPoint(Singleton<FX.EffectManager>.Ins.UICamera, targetObj.transform.position);
            var size = targetObj.GetComponent<RectTransform>().sizeDelta;
            // The radius is the rectangle's diagonal rounded up; for example, a 300 by 400
            // sizeDelta gives sqrt(250000) = 500. Callers wanting a fixed radius must set it after
            // this call.
            guideParam.radius = Mathf.CeilToInt(Mathf.Sqrt(size.x * size.x + size.y * size.y));
            guideParam.ActClick = () => { UIMod<ModMenu>.Ins.Back(); GuideClick.SendOnClick(targetObj); };
            guideParam.targetPos = targetPos;
            guideParam.targetObj = targetObj;
            return true;
        }

        protected bool SetParamWithPropId(int itemId)
        {
            Vector3 targetPos = Vector3.zero;
            GameObject targetObj = null;
            // Only slots 0 to 4 are searched, and the first slot holding itemId wins; empty slots
            // give a null prop and are skipped.
            for (int i = 0; i < 5; ++i)
            {
                Client.Ins.SubIsland.CurPropList.TryGetValue(i, out var prop);
                if (prop != null && itemId == prop.Data.Id)
                {
                    targetObj = SubisLandMainDialog.Ins.PropItems[i].gameObject;
                    targetPos = RectTransformUtility.WorldToScreenPoint(Singleton<FX.EffectManager>.Ins.UICamera, targetObj.transform.position);
                    break;
                }
            }
            if (targetObj == null)
            {
                Debug.LogError("没有Id为" + itemId.ToString() + "的道具");
                CloseGuideDialog();
                return false;
            }
            guideParam.ActClick = () => { UIMod<ModMenu>.Ins.Back(); GuideClick.SendOnClick(targetObj); };
            guideParam.targetPos = targetPos;
            guideParam.targetObj = targetObj;
            return true;
        }

        protected IEnumerator WaitForClick()
        {
            // The click flag is reset after the wait, so the next WaitForClick needs a fresh tap
            // instead of passing at once on the old one.
            yield return new WaitUntil(() => { return SubGuideDialog.Ins.guideClick.clicked; });
            SubGuideDialog.Ins.guideClick.clicked = false;
            yield return null;
        }

        public void CloseGuideDialog()
        {
            if (SubGuideDialog.Ins != null)
            {
                SubGuideDialog.Ins.Close();
            }
        }

        /// <summary>
        /// Both targetObj and eventData are read when each action runs, not now, and ActEndDrag is
        /// left for the caller to supply.
        /// </summary>
        public void SetParamDragActionWithoutEnd()
        {
            guideParam.ActPointerDown = () => { ExecuteEvents.Execute<IPointerDownHandler>(guideParam.targetObj, eventData, ExecuteEvents.pointerDownHandler); };
            guideParam.ActPointerUp = () => { ExecuteEvents.Execute<IPointerUpHandler>(guideParam.targetObj, eventData, ExecuteEvents.pointerUpHandler); };
            guideParam.ActBeginDrag = () => { ExecuteEvents.Execute<IBeginDragHandler>(guideParam.targetObj, eventData, ExecuteEvents.beginDragHandler); };
            guideParam.ActOnDrag = () => { ExecuteEvents.Execute<IDragHandler>(guideParam.targetObj, eventData, ExecuteEvents.dragHandler); };
        }

        public static readonly string ContentKeyPrefix = "GuideTalkTip_";
        /// <summary>
        /// Zero clears the text key; id 501, for example, becomes GuideTalkTip_501.
        /// </summary>
        public void SetParamContent(int id)
        {
            if (id == 0)
            {
                guideParam.contentLocalizedKey = null;
                return;
            }
            guideParam.contentLocalizedKey = ContentKeyPrefix + id.ToString();
        }

        public PointerEventData eventData { get { return SubGuideDialog.Ins.guideClick.currentData; } }
    }
}
