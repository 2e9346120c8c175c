using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameClient
{
    /// <summary>
    /// A touch surface that handles pointer events itself and passes each one on to the next
    /// object under the pointer (the first raycast hit other than itself), so objects below a
    /// full-screen touch area still get their clicks and drags. Subclasses override a handler and
    /// call base to keep passing.
    /// </summary>
    public class TouchPass : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private readonly List<RaycastResult> results = new List<RaycastResult>();

        private GameObject FindBelow(PointerEventData eventData)
        {
            var system = EventSystem.current;
            if (system == null)
                return null;
            system.RaycastAll(eventData, results);
            foreach (var r in results)
            {
                if (r.gameObject != null && r.gameObject != gameObject && !r.gameObject.transform.IsChildOf(transform))
                    return r.gameObject;
            }
            return null;
        }

        protected void Pass<T>(PointerEventData eventData, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            var below = FindBelow(eventData);
            if (below != null)
            {
                ExecuteEvents.Execute(below, eventData, function);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.pointerDownHandler);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.pointerUpHandler);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.pointerClickHandler);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.beginDragHandler);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.dragHandler);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            Pass(eventData, ExecuteEvents.endDragHandler);
        }
    }
}
