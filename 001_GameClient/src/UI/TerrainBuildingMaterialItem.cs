/*
 * Shows one required material in a grid cell: its icon, a draggable copy of the icon tagged with
 * the item ID, and an "x" count. UpdateCell unpacks the cell data into Key (item ID) and Value
 * (required amount). Start caches the x positions of the dialog's storehouse left and right
 * markers. Update then hides the drag transform whenever the cell's x position falls outside that
 * range.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingMaterialItem : OSA.SimpleCellView
    {
        public Text txtCount;
        public Image imgIcon;
        public Image imgDragIcon;
        public Transform trDrag;
        [HideInInspector]
        public int Key;
        [HideInInspector]
        public int Value;
        //最大拖拽距离
        float minX;
        float maxX;

        /// <summary>
        /// Fetched once in Awake; UpdateCell writes ItemID into it, so Awake must have run before a
        /// cell is bound.
        /// </summary>
        TerrainBuildingDragIcon _dragIcon;

        private void Awake()
        {
            _dragIcon = imgDragIcon.GetComponent<TerrainBuildingDragIcon>();
        }

        private void Start()
        {
            // Needs the processing dialog singleton and its storehouse markers to exist when this
            // cell starts; the bounds are read once and are not updated if the markers move later.
            minX = XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.StorehouseContent.trLeft.position.x;
            maxX = XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.StorehouseContent.trRight.position.x;
        }

        private void Update()
        {
            float posX = transform.position.x;
            if (posX < minX || posX > maxX)
            {
                trDrag.gameObject.SetActive(false);
            }
            else
            {
                trDrag.gameObject.SetActive(true);
            }
        }

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            // The explicit cast throws if data is not a boxed Vector2Int.
            Vector2Int needInfo = (Vector2Int)data;//key为物品ID，value为需求数量
            Key = needInfo.x;
            Value = needInfo.y;
            imgIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(Key);
            // Fits the sprite inside an 86 by 86 box; the drag icon below uses the same limit so
            // both images match.
            imgIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgIcon.sprite, 86f * Vector2.one, false);
            imgDragIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(Key);
            imgDragIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgDragIcon.sprite, 86f * Vector2.one, false);
            _dragIcon.ItemID = Key;
            txtCount.text = "x" + Value.ToString();
        }
    }
}
