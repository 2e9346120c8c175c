/*
 * Holds one box decoration reward row read from a JsonLiteDB table; LibraryID comes from the
 * BelongsBox column and Probability from the BoxProbability column.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class BoxDecorateReward
    {

        public int ID;
        public int LibraryID;
        public int Probability;
        public int UnlockLevel;

        public BoxDecorateReward(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            LibraryID = reader["BelongsBox"].AsInt();
            Probability = reader["BoxProbability"].AsInt();
            UnlockLevel = reader["UnlockLevel"].AsInt();
        }

    }
}
