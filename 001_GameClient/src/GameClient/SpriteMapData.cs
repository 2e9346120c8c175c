/*
 * Builds one table row from a JsonLiteDB reader: four integer columns are read directly, and three
 * pipe-separated columns are parsed into integer lists.
 */
using XPlugin.Data.JsonLiteDB;
using System;
using System.Collections.Generic;

namespace GameClient
{
    //每一行的数据
    public class SpriteMapData
    {
        public int Tag;
        public int TagPicID;
        public int CategoryID;
        public int Level;
        public List<int> ItemID;
        public List<int> RewardNum;
        public List<int> Mark;
        public SpriteMapData(JsonLiteDB.TableReader reader)
        {
            Tag = reader["Tag"].AsInt();
            TagPicID = reader["TagPicID"].AsInt();
            CategoryID = reader["CategoryID"].AsInt();
            Level = reader["Level"].AsInt();

            ItemID = GetSplitString(reader["ItemID"].OptString());
            RewardNum = GetSplitString(reader["RewardNum"].OptString());
            Mark = GetSplitString(reader["Mark"].OptString());

        }

        /// <summary>
        /// Splits on '|' and parses each piece with int.Parse, so "3|5|7" gives [3,5,7], and a
        /// piece that is not an integer throws FormatException. The exact value "-1" returns null
        /// instead of a list.
        /// </summary>
        private List<int> GetSplitString(string data)
        {
            if (data == "-1") return null;
            List<int> list = new List<int>();
            foreach (var i in data.Split('|'))
            {
                int j = int.Parse(i);
                list.Add(j);
            }
            return list;
        }
    }
}
