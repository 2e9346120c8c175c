/*
 * Pairs an item definition with an amount. Every Amount assignment, including the one in each
 * constructor, marks the bag module for saving through SetAndSaveLocalUploadTime.
 */
using XPlugin.Data.Json;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public class SubItemInfo
    {
        public SubItemData Data;
        private cint _amount;

        public cint Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubBag);
            }
        }

        /// <summary>
        /// Given only an id, the amount is seeded from the item's current bag amount.
        /// </summary>
        public SubItemInfo(int itemID) : this(Client.Ins.SubItem[itemID], Client.Ins.SubItem[itemID].NowAmount)
        {

        }

        public SubItemInfo(int itemID, int amount) : this(Client.Ins.SubItem[itemID], amount)
        {

        }

        public SubItemInfo(SubItemData data, int amount)
        {
            Data = data;
            Amount = amount;
        }

        public SubItemInfo(SubItemInfo other)
        {
            Data = other.Data;
            Amount = other.Amount;
        }
    }
}
