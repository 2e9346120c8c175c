/*
 * Forwards UI drag events on the shovel to the Shovel singleton. Starting a drag stops camera
 * movement and begins the shovel drag; ending the drag finishes it. The pointer-down, pointer-up
 * and per-frame drag handlers do nothing.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class ShovelDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Camera follow is switched off before the shovel drag starts, so dragging does not
            // pan the view.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<Shovel>.Ins.DragShovel();
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Singleton<Shovel>.Ins.DragEnd();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
