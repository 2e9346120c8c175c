/*
 * Fills one reward slot. Avatar backgrounds load the avatar into both images, other rewards take
 * the reward sprite, and the amount label reads X plus the count.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VIPPackageViewItem : MonoBehaviour
    {
        public VIPPackageItemType type;
        public Image icon;//这个得手动设置大小
        public Image icon2;//这个得手动设置大小
        public Text amountText;

        public void SetData(VIPPackageItemData data)
        {
            if (data.packageRewardType == VIPPackageItemType.AvatarBG)
            {
                Client.Ins.Player.LoadAvatar(this.icon, data.itemID);
                Client.Ins.Player.LoadAvatar(this.icon2, data.itemID);
            }
            else
            {
                icon.sprite = data.GetRewardSprite();
            }

            amountText.text = string.Format("X{0}", data.amount);
            // Visibility follows the slot's own type field, not the reward's type: TrimItem slots
            // hide the label. For example, amount 5 shows X5 on other slots.
            amountText.gameObject.SetActive(type != VIPPackageItemType.TrimItem);
        }
    }
}
