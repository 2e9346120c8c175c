/*
 * Holds a diamond shop row's ID and amounts; the constructor takes a table reader but reads
 * nothing, so every field keeps its default.
 */
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;

namespace GameClient
{
    public class DiamondShopData
    {
        public int ID;
        public XPlugin.Security.AntiCheatValue.cint DiamondAmount;
        public XPlugin.Security.AntiCheatValue.cint Price;
        public XPlugin.Security.AntiCheatValue.cint CoinAmount;
        public DiamondShopData(JsonLiteDB.TableReader reader)
        {
            
        }
    }
}
