/*
 * Shows one reward entry in the OSA grid as an icon and an amount, taken from a Vector2Int item.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RewardCellView : SimpleCellView
    {
        public Image imgIcon;
        public Text txtCount;

        /// <summary>
        /// x is the item id used to look up the sprite, and y is the count shown as text. The icon
        /// is sized to fit within 82 by 82.
        /// </summary>
        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            Vector2Int vector2Int = (Vector2Int)data;
            int x = vector2Int.x;
            int y = vector2Int.y;
            imgIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(x);
            imgIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgIcon.sprite, 82f * Vector2.one, false);
            txtCount.text = y.ToString();
        }
    }
}
