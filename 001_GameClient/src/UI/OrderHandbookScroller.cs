/*
 * Passes the start of a drag on the handbook scroll area to the handbook dialog, which hides its
 * reward bubble.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class OrderHandbookScroller : MonoBehaviour,IBeginDragHandler
    {
        public OrderHandbookDialog _OrderHandbookDialogDialog;
        public void OnBeginDrag(PointerEventData eventData)
        {
            _OrderHandbookDialogDialog.OnBeginDrag();
        }
    }
}
