/*
 * Builds a VIP level's purchasable package from a table string of reward entries, with its price
 * and original price; whether it was bought is looked up live in the VIP module.
 */
using System;
using System.Collections.Generic;

namespace GameClient
{
    public class VIPPackage
    {
        /// <summary>
        /// Keyed by reward type, so a package holds at most one reward per type; a repeated type
        /// makes Add throw.
        /// </summary>
        public Dictionary<VIPPackageItemType, VIPPackageItemData> rewardList = new Dictionary<VIPPackageItemType, VIPPackageItemData>();
        public int price;
        public int originPrice;
        public int level;
        public bool hasBought=>Client.Ins.VIP.hasBoughtPackage.Contains(level);

        public VIPPackage(int level,string param, int price,int originPrice)
        {
            // An empty string returns here, before level, price and originPrice are assigned, so
            // they keep their default of 0.
            if (string.IsNullOrEmpty(param))
            {
                return;
            }
            foreach (string rewardStr in param.Split("|"))
            {
                // Each "|"-separated entry must have at least three comma-separated integers, or
                // indexing or int.Parse throws.
                var arr = rewardStr.Split(",");
                var data = new VIPPackageItemData((VIPPackageItemType)int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]));
                rewardList.Add(data.packageRewardType,data);
            }

            this.level = level;
            this.price = price;
            this.originPrice = originPrice;
        }
    }
}
