/*
 * Holds one row of the PhysicalCard table. PhysicalModule loads every row into its list, adds up
 * Weight for random picks and looks cards up by CardId.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class PhysicalCardData
    {
        public int CardId;
        public int HPAmount;
        public int Weight;
        public int Diamond;

        public PhysicalCardData(JsonLiteDB.TableReader reader)
        {
            this.CardId = reader["ID"].AsInt();
            this.HPAmount = reader["HPAmount"].AsInt();
            this.Weight = reader["Weight"].AsInt();
            this.Diamond = reader["Diamond"].AsInt();
        }
    }
}
