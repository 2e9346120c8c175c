/*
 * Shows one bag entry per grid cell, fetched by index from SweetBagDialog.Ins, and at each drag
 * start either picks the item up or hands the pointer events on to gParent. A drag picks the item
 * up when its first movement is more horizontal than vertical or when the dialog's CanMove is set.
 * While it is carried, the count text shows Amount minus one, but Amount itself changes only in
 * OnPointerUp, after EndMoveBagItem reports a successful drop. _isDrag, set in OnBeginDrag,
 * decides in the later handlers whether the dialog or gParent gets each event.
 */
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class SweeBagItemCell : SimpleCellView, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerUpHandler
    {
        public Image Bg;
        public Image Icon;
        public Text TxtNum;
        private SweetBagInfo _info;
        [Header("父节点")]
        public GameObject gParent;
        private int _amount;
        private bool _isDrag;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            // The bound data is the cell index. Even indexes show the Bg stripe. GetDataByIndex
            // can return null for an empty slot, which hides the icon and the count.
            var index = (int)data;
            Bg.gameObject.SetActive(index % 2 == 0);
            _info = SweetBagDialog.Ins.GetDataByIndex(index);
            Icon.gameObject.SetActive(_info != null);
            TxtNum.gameObject.SetActive(_info != null);

            if (_info != null)
            {
                _info.Data.LoadIcon(Icon);
                TxtNum.text = string.Format("x{0}", _info.Amount);
            }
        }

        public void OnClickClick()
        {

        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // The event is forwarded before the null check, so gParent can prepare its own drag
            // whether or not this cell holds an item.
            this.PassEvent(eventData, ExecuteEvents.initializePotentialDrag);
            if (_info == null)
            {
                return;
            }
            _isDrag = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_info == null)
            {
                this.PassEvent(eventData, ExecuteEvents.beginDragHandler);
                return;
            }

            // Example: a delta of (5, 2) picks the item up; a delta of (1, 6) is passed to gParent
            // unless CanMove is true.
            _isDrag = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) || SweetBagDialog.Ins.CanMove;
            if (_isDrag)
            {
                SweetBagDialog.Ins.StartMoveBagItem(eventData, _info);
                // _amount is the count left if the drop succeeds. With Amount 1 it becomes 0, so
                // the icon and count are hidden for the whole drag.
                _amount = _info.Amount - 1;

                TxtNum.text = string.Format("x{0}", _amount);
                if (_amount == 0)
                {
                    TxtNum.text = "";
                    Icon.gameObject.SetActive(false);
                    TxtNum.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                this.PassEvent(eventData, ExecuteEvents.beginDragHandler);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isDrag && _info != null)
            {
                SweetBagDialog.Ins.StayMoveBagItem(eventData);
            }
            else
            {
                this.PassEvent(eventData, ExecuteEvents.dragHandler);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // gParent gets the end event only when it also received the drag, so its own drag can
            // finish.
            if (!_isDrag || _info == null)
            {
                this.PassEvent(eventData, ExecuteEvents.endDragHandler);
            }
            // While the entry still has a nonzero Amount, its icon and count are shown again from
            // Amount rather than from the previewed _amount.
            if (_info != null && _info.Amount != 0)
            {
                TxtNum.text = string.Format("x{0}", _info.Amount);
                Icon.gameObject.SetActive(true);
                TxtNum.gameObject.SetActive(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_isDrag)
            {
                _isDrag = false;

                if (_info != null)
                {
                    // If the drop fails, the original count text comes back and Amount stays as it
                    // was. If it succeeds and items remain, Amount is reduced by one. When the
                    // last item was moved, Amount is not written and RefreshLeftUI is called
                    // instead.
                    var isSuc = SweetBagDialog.Ins.EndMoveBagItem(eventData);
                    if (!isSuc)
                    {
                        TxtNum.text = string.Format("x{0}", _info.Amount);
                        return;
                    }
                    if (_amount > 0)
                    {
                        _info.Amount = _amount;
                    }
                    else
                    {
                        SweetBagDialog.Ins.RefreshLeftUI();
                    }
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SweetBagDialog.Ins.OnEnterPanel(null);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SweetBagDialog.Ins.OnExitPanel(null);
            Debug.LogError("OnPointerExit");
        }

        public void OnPointerClick(PointerEventData eventData)
        {

        }

        /// <summary>
        /// Runs the given handler on gParent, so the parent receives every event this cell
        /// declines.
        /// </summary>
        private void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            ExecuteEvents.Execute(gParent, data, function);
        }
    }
}
