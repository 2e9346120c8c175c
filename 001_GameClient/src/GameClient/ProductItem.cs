/*
 * Pairs an item with an amount. It can be built from an item id through Client.Ins.Item, and
 * SetRatio scales the amount.
 */
using UnityEngine;
namespace GameClient
{
    /// <summary>
    /// 获得物品的表
    /// </summary>
    public class ProductItem
    {
        public ItemData Data;//数据
        public int Amount;//数量
        public ProductItem(int itemId, int amount) : this(Client.Ins.Item[itemId], amount) { }
        public ProductItem(ItemData data, int amount)
        {
            this.Data = data;
            this.Amount = amount;
        }


        /// <summary>
        /// Multiplies in place, so an amount of 5 with ratio 3 becomes 15, and calling it twice
        /// compounds.
        /// </summary>
        public void SetRatio(int ratio)
        {
            Amount *= ratio;
        }
    }
}
