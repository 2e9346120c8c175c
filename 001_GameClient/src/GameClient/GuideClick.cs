/*
 * An invisible UI graphic that receives pointer and drag events and passes each one to an optional
 * Action callback, so guide code can react to touches on a region that has no visible widget.
 * Down, up and drag events also store their PointerEventData in currentData, and a click sets
 * clicked after its callback has run. Clear drops every callback but keeps clicked and
 * currentData. The static helpers fake these events on any GameObject through SendMessage, passing
 * a PointerEventData that has no EventSystem.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameClient
{
    /// <summary>
    ///  没有UI层的透明按钮引导使用
    /// </summary>
    public class GuideClick : MaskableGraphic, IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,
        IDragHandler,IBeginDragHandler,IEndDragHandler
    {
        public System.Action ActClick;
        public System.Action ActPointerDown;
        public System.Action ActPointerUp;
        public System.Action ActPointerEnter;
        public System.Action ActPointerExit;
        public System.Action ActBeginDrag;
        public System.Action ActOnDrag;
        public System.Action ActEndDrag;
        //用于报道是否点击了，在引导管理类中判断点击了才能进入下一引导。主要是解决在close方法中判断是否点击了，修改点击了的标记，所以需要提前缓存，等close中判断完后再修改数据状态
        public bool clicked = false;
        //点击的时候的事件参数
        public PointerEventData currentData;

        /// <summary>
        /// Turning legacy mesh generation off makes Unity call the VertexHelper overload of
        /// OnPopulateMesh below.
        /// </summary>
        protected GuideClick()
        {
            useLegacyMeshGeneration = false;
        }

        /// <summary>
        /// Clearing the helper leaves no vertices, so nothing is drawn, while the graphic's rect
        /// still takes raycasts and pointer events as long as raycastTarget is on.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }


        /// <summary>
        /// The callback runs before clicked is set, so code inside ActClick still sees the previous
        /// value; a click does not update currentData.
        /// </summary>
        public void  OnPointerClick(PointerEventData eventData)
        {
            if (null != ActClick)
            {
                ActClick();
            }

            clicked = true;
        }

        /// <summary>
        /// currentData is stored before the callback, so ActPointerDown can read the event that
        /// fired it; up and drag handlers follow the same order.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            currentData = eventData;
            if (null != ActPointerDown)
            {
                ActPointerDown();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            currentData = eventData;
            if (null != ActPointerUp)
            {
                ActPointerUp();
            }
        }

        /// <summary>
        /// Enter and exit only forward the call; currentData keeps whatever the last down, up or
        /// drag event stored.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (null != ActPointerEnter)
            {
                ActPointerEnter();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (null != ActPointerExit)
            {
                ActPointerExit();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            currentData = eventData;
            if (null != ActOnDrag)
            {
                ActOnDrag();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            currentData = eventData;
            if (null != ActBeginDrag)
            {
                ActBeginDrag();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            currentData = eventData;
            if (null != ActEndDrag)
            {
                ActEndDrag();
            }
        }

        public void Clear()
        {
            ActClick = null;
            ActPointerDown = null;
            ActPointerUp = null;
            ActPointerEnter = null;
            ActPointerExit = null;
            ActBeginDrag = null;
            ActOnDrag = null;
            ActEndDrag = null;
        }

        #region 静态方法

        /// <summary>
        /// SendMessage calls every method named OnPointerClick on the target's components, and with
        /// the default options it logs an error when none exists. The event data has no
        /// EventSystem, so its position and raycast fields hold only defaults.
        /// </summary>
        public static void SendOnClick(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnPointerClick", null_data);
        }

        /// <summary>
        /// Sends the named method with no argument, so the receiving method must take no
        /// parameters.
        /// </summary>
        public static void SendMessageCustom(GameObject targetGO, string method)
        {
            targetGO.SendMessage(method);
        }

        public static void SendOnPointerDown(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnPointerDown", null_data);
        }

        public static void SendOnPointerUp(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnPointerUp", null_data);
        }

        public static void SendEnter(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnPointerEnter", null_data);
        }

        public static void SendExit(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnPointerExit", null_data);
        }

        public static void SendOnBeginDrag(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnBeginDrag", null_data);
        }
        public static void SendOnDrag(GameObject targetGO)
        {
            UnityEngine.Debug.LogError("SendOnDrag");
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnDrag", null_data);
        }

        public static void SendOnEndDrag(GameObject targetGO)
        {
            PointerEventData null_data = new PointerEventData(null);
            targetGO.SendMessage("OnEndDrag", null_data);
        }

        #endregion
    }
}
