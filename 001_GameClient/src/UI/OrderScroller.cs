/*
 * Passes the begin, drag and end phases of a drag on the order scroll area to OrderDialog's
 * OnBeginDrag, OnDrag and OnDragEnd, without the event data. It must sit on the object that
 * receives the drag events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// 挂在拖拽模块上，处理拖动委托
    /// </summary>
    public class OrderScroller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Must be assigned; otherwise the first drag throws a NullReferenceException.
        /// </summary>
        public OrderDialog _OrderDialog;
        public void OnBeginDrag(PointerEventData eventData)
        {
            _OrderDialog.OnBeginDrag();
        }
        public void OnDrag(PointerEventData eventData)
        {
            _OrderDialog.OnDrag();
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            _OrderDialog.OnDragEnd();
        }
    }
}
