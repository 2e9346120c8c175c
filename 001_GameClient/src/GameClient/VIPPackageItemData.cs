/*
 * Holds one reward entry of a VIP package, made of its reward type, item ID and amount, and finds
 * the icon sprite for it with a separate lookup for currency, normal and trim items.
 */
using UnityEngine;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class VIPPackageItemData
    {
        public VIPPackageItemType packageRewardType;
        public int itemID;
        public int amount;
        
        public VIPPackageItemData(VIPPackageItemType _type, int _itemID, int _amount)
        {
            packageRewardType = _type;
            itemID = _itemID;
            amount = _amount;
        }

   

        /// <summary>
        /// Returns null for any package type outside the three handled cases, and for a currency
        /// whose Icon entry is null.
        /// </summary>
        public Sprite GetRewardSprite()
        {
            Sprite sprite = null;
            switch (packageRewardType)
            {
                case VIPPackageItemType.Currency:
                {
                    sprite = Client.Ins.Icon[itemID]?.GetIcon();
                    break;
                }
                case VIPPackageItemType.NormalItem:
                {
                    sprite = Utility.Ins.GetSpriteByID(itemID);
                    break;
                }
                case VIPPackageItemType.TrimItem:
                {
                    var trimData = Client.Ins.Home.GetTrimData(itemID);
                    // When ImageUI is 0 the first ImageResource entry is used instead, so that
                    // array must then have at least one element.
                    sprite = Utility.Ins.GetSpriteByID(trimData.ImageUI == 0 ? trimData.ImageResource[0] : trimData.ImageUI);
                    break;
                }
            }

            return sprite;
        }
    }
}
