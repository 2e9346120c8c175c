/*
 * Reads one token pet config row: its id, the Feather column as tokenID, and HumanID.
 */
namespace GameClient
{
    public class TokenPetData
    {
        public int ID;
        public int tokenID;
        public int HumanID;

        public TokenPetData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            tokenID = reader["Feather"].AsInt();
            HumanID = reader["HumanID"].AsInt();
        }
    }
}
