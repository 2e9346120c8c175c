/*
 * One order icon in the handbook. InitItem stores the order ID, sets the sprite, fits it within
 * the given box using ImageScaleHelper, and greys it when the order is locked. A click asks the
 * handbook dialog to show the reward bubble at this item.
 */
using UnityEngine;
using UnityEngine.UI;
namespace UI
{
    public class OrderHandbookItem : MonoBehaviour
    {
        public Image imgOrder;
        public int orderID;
        /// <summary>
        /// 初始化图片
        /// </summary>
        /// <param name="ID">订单ID</param>
        /// <param name="spriteOrder">订单素材</param>
        /// <param name="maxSize">最大尺寸</param>
        /// <param name="isLight">是否点亮</param>
        public void InitItem(int ID,Sprite spriteOrder, Vector2 maxSize,bool isLight)
        {
            orderID = ID;
            imgOrder.sprite = spriteOrder;
            imgOrder.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(spriteOrder, maxSize, false);
            if (!isLight)
            {
                imgOrder.material = OrderHandbookDialog.Ins.mat_Gray;
            }
        }


        /// <summary>
        /// Relies on orderID having been set by InitItem, since ShowOrderReward looks the order up
        /// by it.
        /// </summary>
        public void OnBtnHandbookItemClick()
        {
            OrderHandbookDialog.Ins.ShowOrderReward(this);
        }
    }
}
