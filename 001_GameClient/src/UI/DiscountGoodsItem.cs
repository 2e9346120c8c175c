/*
 * Draws one reward in the discount gift dialog, sizing the icon to its sprite and showing a bubble
 * only for one item type.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DiscountGoodsItem : MonoBehaviour
    {
        public Image icon;
        public Text amountText;
        public GameObject goBubble;

        public void SetData(int itemId, int amount)
        {
            icon.sprite = Client.Ins.DiscountGift.GetSprite(itemId);
            // Native size is applied only when the module returned a sprite.
            if (icon.sprite != null)
            {
                icon.SetNativeSize();
            }
            amountText.text = "x" + amount.ToString();
            // The bubble shows for the QingXiang item and is hidden for all others.
            goBubble.SetActive(itemId == (int)DiamondShopType.QingXiang);
        } 
    }
}
