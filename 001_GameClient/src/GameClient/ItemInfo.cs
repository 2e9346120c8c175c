/*
 * Pairs an item table row with an amount. Every assignment to Amount, including the one in each
 * constructor, calls SetAndSaveLocalUploadTime for the bag module.
 */
using XPlugin.Security;
using XPlugin.Security.AntiCheatValue;
using XPlugin.Data.Json;
using XPlugin.Data;
using UnityEngine;
using Auth;

namespace GameClient
{
    public class ItemInfo
    {

        public ItemData Data;

        private cint amount;
        public cint Amount
        {
            get { return amount; }
            set { amount = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Bag); }
        }

        /// <summary>
        /// Uses the table InitAmount, or 0 when the ID has no row; in that case Data stays null.
        /// </summary>
        public ItemInfo(int itemID): this(Client.Ins.Item[itemID], Client.Ins.Item[itemID] != null ? (int)Client.Ins.Item[itemID].InitAmount : 0)
        {

        }

        public ItemInfo(int itemID, int amount) : this(Client.Ins.Item[itemID], amount)
        {

        }

        public ItemInfo(ItemData data, int amount)
        {
            Data = data;
            Amount = amount;
        }

        public ItemInfo(ItemInfo other)
        {
            Data = other.Data;
            Amount = other.Amount;
        }
    }
}
