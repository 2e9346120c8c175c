/*
 * Fills one pool entry with a background chosen by rarity. Each style child is shown only if its
 * index is listed in the trim's Style, and the trim icon is fitted within 220x220. When no trim
 * data exists, only the background is set.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class DrawCardIllustrateItem : MonoBehaviour
    {
        public Image imgBg;
        public Image imgTrim;
        public Transform trStyle;
        public Sprite spBg1;
        public Sprite spBg2;

        public void UpdateItem(int trimID, bool isRare)
        {
            imgBg.sprite = isRare ? spBg1 : spBg2;
            var data = Client.Ins.Home.GetTrimData(trimID);
            if (data == null)
            {
                return;
            }

            for (int i = 0; i < trStyle.childCount; i++)
            {
                trStyle.GetChild(i).gameObject.SetActive(data.Style.Contains(i));
            }

            imgTrim.sprite = data.GetResourceSprite(0, false);
            imgTrim.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgTrim.sprite, new Vector2(220, 220));
        }
    }
}
