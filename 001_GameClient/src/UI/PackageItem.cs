/*
 * Bag slot that shows one item's icon, amount and red dot, and lets items of type Prop be dragged
 * onto a bag prop slot. Other items pass their drag events on to the enclosing ScrollRect, so the
 * list still scrolls when one of them is dragged. While dragged, a prop is reparented under the
 * PackageDialog so it can move freely. On release, the index of the nearby bag prop slot (or -1)
 * goes to AddPropList, and the item snaps back to its saved parent and local position. Fresh must
 * run first, because it sets the SubItemData that canDrag reads and finds the ScrollRect.
 */
using System;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

namespace UI {
    public class PackageItem : MonoBehaviour,  IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Image imgItem;
        public Text txtNum;
        public GameObject redHot;

        [NonSerialized] public SubItemType SubItemType;
        
        private	Vector3 newPosition;
        private	Vector3 oldPosition;
        private Transform OldParent;
        private Transform TempParent;
        public SubItemData SubItemData;
        private int PropCount;

        /// <summary>
        /// Reads SubItemData, so every drag handler relies on Fresh having assigned it.
        /// </summary>
        private bool canDrag => SubItemData.SubItemType == SubItemType.Prop;
        public void Fresh(SubBagInfo info)
        {
            imgItem.sprite = Utility.Ins.GetSpriteSubIsLandByID(info.Data.Img);
            txtNum.text = info.Amount.ToString();
            PropCount = (int) info.Amount;
            SubItemType = info.Data.SubItemType;
            SubItemData = info.Data;
            redHot.SetActive(info.redHot);
            // The home parent and position are captured after a 0.5 second delay. The check skips
            // this while the item sits under the dialog, so a refresh during a drag does not
            // record the drag parent as home.
            Utility.Ins.Delay(() =>
            {
                if (TempParent != null && transform.parent == TempParent) return;
                oldPosition = this.transform.localPosition;
                OldParent = transform.parent;
                TempParent = GameObject.Find("Canvas").GetComponentInChildren<PackageDialog>().transform;
            },0.5f);
            // The ScrollRect is looked up three parents up; if that object has none, scrollView
            // stays null and the forwarding calls below do nothing.
            scrollView = this.transform.parent.parent.parent.GetComponent<ScrollRect>();
        }
        
        UnityEngine.UI.ScrollRect scrollView;
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!canDrag)
            {
                scrollView?.OnBeginDrag(eventData);
                return;
            }
           
            // Covers a drag that starts before the delayed capture in Fresh has run.
            if (TempParent == null)
            {
                oldPosition = transform.localPosition;
                OldParent = transform.parent;
                TempParent = GameObject.Find("Canvas").GetComponentInChildren<PackageDialog>().transform;
            }
            transform.SetParent(TempParent);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!canDrag)
            {
                scrollView?.OnDrag(eventData);
                return;
            }
            
            // Projects the pointer's screen position onto the plane of this item's rect, so the
            // item follows the pointer.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.GetComponent<RectTransform>(), Input.mousePosition, eventData.enterEventCamera, out newPosition);
            transform.position = newPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!canDrag)
            {
                scrollView?.OnEndDrag(eventData);
                return;
            }

            EndDrag(eventData);
        }

        private void EndDrag(PointerEventData eventData)
        {
            // AddPropList receives -1 when no slot is in range; either way the item then returns
            // to its home parent and position.
            Client.Ins.SubIsland.AddPropList(SubItemData, CheckDis());
            ResetCurItem();
        }

        /// <summary>
        /// 返回距离足够近的道具格索引，没有则返回 -1
        /// </summary>
        /// <returns></returns>
        public int CheckDis()
        {
            int index = -1;
            for (int i = 0; i < PackageDialog.Ins.BagPropItems.Length; i++)
            {
                // The first slot whose position is under 0.5 world units away wins, even if a
                // later slot is closer.
                var dis = Vector3.Distance(transform.position, PackageDialog.Ins.BagPropItems[i].transform.position);
                if (dis < 0.5f)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        private void ResetCurItem()
        {
            transform.SetParent(OldParent);
            transform.localPosition = oldPosition;
        }
    }
}
