/*
 * Holds one weighted entry of a reward library read from the Rewards table; the RewardID column
 * fills LibraryID and ItemAmount fills Amount.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class RewardData
    {
        public int LibraryID;
        /// <summary>
        /// Relative weight; RewardModule sums these within a library to draw items.
        /// </summary>
        public int Probability;
        public int ItemID;
        public int Amount;
        public int UnLockLevel;
        public RewardData(JsonLiteDB.TableReader reader)
        {
            LibraryID = reader["RewardID"].AsInt();
            Probability = reader["Probability"].AsInt();
            ItemID = reader["ItemID"].AsInt();
            Amount = reader["ItemAmount"].AsInt();
            UnLockLevel = reader["UnlockLevel"].AsInt();
        }


    }
}
