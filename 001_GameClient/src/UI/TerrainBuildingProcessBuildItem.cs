/*
 * A building button in the left menu. UpdateCell stores the building index and sets the building
 * and type icons. It scales the button to full size when the index matches the storehouse's
 * SelectBuildingID, and to 0.85 otherwise. Clicking writes the index back to SelectBuildingID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 建筑加工中左边菜单Item
    /// </summary>
    public class TerrainBuildingProcessBuildItem : MonoBehaviour, IPointerClickHandler
    {
        public GameObject goSelect;
        public GameObject goNoSelect;
        public Image imgIcon;
        public Image imgTypeIcon;

        /// <summary>
        /// Write-only. It toggles the selected and unselected objects and uses the same 1 or 0.85
        /// scale rule as UpdateCell.
        /// </summary>
        public bool Select
        {
            set
            {
                goSelect.SetActive(value);
                goNoSelect.SetActive(!value);
                transform.localScale = value ? Vector3.one : Vector3.one * 0.85f;
            }
        }

        public int index;
        public void UpdateCell(int data, Sprite spBuild)
        {
            index = data;
            if (XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.StorehouseContent.SelectBuildingID == index)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                transform.localScale = Vector3.one * 0.85f;
            }
            imgIcon.sprite = spBuild;
            imgIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgIcon.sprite, 170f * Vector2.one, false);
            // The type icon's item ID is derived from the index. For example, index 1 gives 18 and
            // index 3 gives 20.
            imgTypeIcon.sprite = XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.GetItemSprite(data - 1 + 18);
            imgTypeIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgTypeIcon.sprite, 70f * Vector2.one, false);
        }

        /// <summary>
        /// 设置ID
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only stores the index on the dialog's storehouse content; this method does not
            // restyle the button itself.
            XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.StorehouseContent.SelectBuildingID = index;
        }
    }
}
