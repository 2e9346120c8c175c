/*
 * Pairs an item ID with a count and its SubItemData. The ID constructor looks the data up in
 * Client.Ins.SubItem; the other two take it from the given data or from another instance.
 */
namespace GameClient
{
    public class SubItemAmount
    {
        public SubItemData Data;
        public int ItemId;

        int _Amount;
        public int Amount
        {
            get
            {
                return _Amount;
            }
            set
            {
                _Amount = value;
            }
        }

        public SubItemAmount(int itemID, int amount = 0)
        {
            ItemId = itemID;
            Data = Client.Ins.SubItem[itemID];
            Amount = amount;
        }

        public SubItemAmount(SubItemData data, int amount = 0)
        {
            ItemId = data.Id;
            Data = data;
            Amount = amount;
        }

        /// <summary>
        /// The ID is taken from other.Data, so other must have non-null Data.
        /// </summary>
        public SubItemAmount(SubItemAmount other)
        {
            ItemId = other.Data.Id;
            Data = other.Data;
            Amount = other.Amount;
        }
    }
}
