/*
 * Holds one coin-shop row read from a JsonLiteDB table reader, keeping the coin amount and price
 * as cint values rather than plain ints.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class CoinShopData
    {
        public int ID;
        public XPlugin.Security.AntiCheatValue.cint CoinAmount;
        public XPlugin.Security.AntiCheatValue.cint Price;

        public CoinShopData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            CoinAmount = reader["CoinAmount"].AsInt();
            Price = reader["Price"].AsInt();
        }
    }
}
