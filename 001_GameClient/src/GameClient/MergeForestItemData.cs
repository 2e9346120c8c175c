/*
 * Builds two kinds of config rows from a table reader. MergeForestItemData copies one item row's
 * columns into public fields, and MergeForestSpriteData maps an ID to a sprite name. Each
 * constructor reads only the reader's current row, so the caller advances the reader and builds
 * one object per row.
 */
namespace GameClient
{
    public class MergeForestItemData
    {
        public int id;
        public string name;
        public MergeForestItemType itemType;
        public int level;
        public int maxLevel;
        public int times;
        public float xOffset;
        public float yOffset;
        public int shape;
        public int buildTime;
        public int growTime;
        public int spawnGoods;
        public int CoinNum;
        public int isEradicate; //是否建造时铲除
        public int Exp;
        public int Coins;

        public MergeForestItemData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            // ItemType is read with an explicit fallback of MergeForestItemType.None. The other
            // columns use plain As* reads with no fallback given.
            itemType = reader["ItemType"].OptEnum<MergeForestItemType>(MergeForestItemType.None);
            id = reader["ID"].AsInt();
            name = reader["Name"].AsString();
            level = reader["Level"].AsInt();
            maxLevel = reader["MaxLevel"].AsInt();
            times = reader["Times"].AsInt();
            shape = reader["Shape"].AsInt();
            buildTime = reader["BuildTime"].AsInt();
            isEradicate = reader["IsEradicate"].AsInt();
            growTime = reader["GrowTime"].AsInt();
            CoinNum = reader["CoinNum"].AsInt();
            Exp = reader["Exp"].AsInt();
            Coins = reader["Coins"].AsInt();
            xOffset = reader["XOffset"].AsFloat();
            yOffset = reader["YOffset"].AsFloat();
        }
    }

    public class MergeForestSpriteData
    {
        public int ID;
        public string spriteName;

        public MergeForestSpriteData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            // ID is read with a fallback of 0.
            ID = reader["ID"].OptInt(0);
            var name = reader["Name"];
            // The Name column may hold text or a number, and a number such as 105 becomes the
            // string "105". Any other kind of value leaves spriteName null.
            if (name.IsString)
                spriteName = name.AsString();
            else if (name.IsNumber)
                spriteName = name.AsInt().ToString();
        }
    }
}
