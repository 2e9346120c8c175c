/*
 * Lets the player drag an item icon onto a gift slot. The trigger callbacks keep a list of
 * SweetApplyItemUI slots the icon overlaps. While dragging, the icon follows the pointer. On
 * release, the overlapped slot nearest the pointer receives the item through the gift panel, and
 * the icon returns to the position given to Init.
 */
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XUI;

public class SweetHelpDragIcon : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Image imgIcon;

    private RectTransform _rect;

    private SweetItemData _data;

    private Vector2 _initPos;

    private System.Collections.Generic.List<SweetApplyItemUI> triggerIndex;

    /// <summary>
    /// Awake creates the overlap list, so the trigger and drag callbacks rely on it having run.
    /// </summary>
    private void Awake()
    {
        _rect = this.transform.rectTransform();
        triggerIndex = new System.Collections.Generic.List<SweetApplyItemUI>();
    }

    public void Init(SweetItemData data,Vector3 pos)
    {
        _data = data;
        _initPos = pos;
        transform.position = pos;
        data.LoadIcon(imgIcon);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 worldPos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out worldPos);
        transform.position = worldPos;
        // Moving the icon to the last sibling draws it above the other children of its parent
        // while it is dragged.
        this.transform.SetSiblingIndex(this.transform.parent.childCount -1);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 worldPos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out worldPos);
        this.transform.position = worldPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SweetApplyItemUI triggerSlot = null;

        // With more than two overlaps, only the first two in entry order are compared; a tie goes
        // to the first.
        if (triggerIndex.Count == 1)
        {
            triggerSlot = triggerIndex[0];
        }
        else if(triggerIndex.Count > 1)
        {
            Vector3 worldPos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out worldPos);
            var dis1 = Vector3.Distance(worldPos, triggerIndex[0].transform.position);
            var dis2 = Vector3.Distance(worldPos, triggerIndex[1].transform.position);

            if (dis1 > dis2)
            {
                triggerSlot = triggerIndex[1];
            }
            else
            {
                triggerSlot = triggerIndex[0];
            }
        }

        if(triggerSlot != null)
        {
            Client.Ins.Guide.Guide26.NextGuide();
            SweetHelpDialog.Ins.GiftPanel.ChangeGiftItem(_data, triggerSlot.Index);
        }
        // The icon returns to its start whether or not a slot was hit.
        transform.position = _initPos;
    }

    /// <summary>
    /// Only colliders that carry SweetApplyItemUI count as slots.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other){
        SweetApplyItemUI collider = other.gameObject.GetComponent<SweetApplyItemUI>();
        if (collider == null){
            return;
        }

        // Ignoring duplicates keeps each slot listed once, so a single exit removes it.
        if (triggerIndex.Contains(collider))
        {
            return;
        }
        triggerIndex.Add(collider);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        SweetApplyItemUI collider = other.gameObject.GetComponent<SweetApplyItemUI>();
        if (collider == null)
        {
            return;
        }

        if (triggerIndex.Contains(collider))
        {
            triggerIndex.Remove(collider);
        }
    }
}
