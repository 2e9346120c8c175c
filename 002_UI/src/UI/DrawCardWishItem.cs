/*
 * Shows one candidate item in the wish list: style markers, a sprite sized to fit 250 by 250, a
 * selection highlight and an "already owned" mask. A click on an owned item shows a tip and is
 * ignored. Otherwise the item raises OnClick with its data and then highlights itself.
 */
using System;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class DrawCardWishItem : MonoBehaviour, IPointerClickHandler
    {
        public GameObject goSelect;
        public GameObject goHaveMask;
        public Image imgTrim;
        public Transform trStyle;

        private TrimData data;
        public event Action<TrimData> OnClick;
        public void UpdateItem(TrimData data)
        {
            // Child i of trStyle is shown only when Style contains i. For example, Style {0, 2}
            // with three children shows children 0 and 2.
            for (int i = 0; i < trStyle.childCount; i++)
            {
                trStyle.GetChild(i).gameObject.SetActive(data.Style.Contains(i));
            }

            imgTrim.sprite = data.GetResourceSprite();
            imgTrim.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgTrim.sprite, new Vector2(250, 250));
            goSelect.SetActive(false);
            this.data = data;
            // A non-null bag entry for this ID marks the item as owned, and the mask then blocks
            // clicks.
            goHaveMask.SetActive(Client.Ins.Home.GetTrimBagInfo(data.ID, false) != null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (goHaveMask.activeSelf)
            {
                CommonTip.Show(LocalizedUtil.T("DrawCardDialog_AlreadyHave"));
                return;
            }
            // The highlight is set after listeners run, because the dialog's handler clears all
            // highlights first.
            OnClick?.Invoke(data);
            Select();
        }

        public void Select()
        {
            goSelect.SetActive(true);
        }
    }
}
