/*
 * Draws one reward slot of the bundle dialog and opens the selection dialog when tapped.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class CustomBundleItem : MonoBehaviour
    {
        public Image icon;
        public Text amountText;
        public GameObject emptyNode;
        public GameObject notEmptyNode;
        
        /// <summary>
        /// A null item shows the empty node; a value shows the sprite for its id and the amount as
        /// "X" plus the count, so (id, 5) shows X5.
        /// </summary>
        public void SetData((int, int)? item)
        {
            emptyNode.SetActive(!item.HasValue);
            notEmptyNode.SetActive(item.HasValue);
            if (item.HasValue)
            {
                int id = item.Value.Item1;

                icon.sprite = Client.Ins.DiscountGift.GetSprite(id);
                amountText.text = "X" + item.Value.Item2.ToString();
            }
        }

        public void OnClick()
        {
            // Reads the bundle dialog's singleton, so taps are ignored while a purchase is
            // pending; that dialog must be open.
            if (SingleUiBehaviour<CustomBundleDialog>.Ins.isBuying)
            {
                return;
            }

            CustomBundleSelectDialog.Show();
        }
    }
}
