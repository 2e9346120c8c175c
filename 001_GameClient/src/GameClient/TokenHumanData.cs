/*
 * Reads one token character config row into fields. The id columns are plain ints, while the
 * unlock reward columns hold pipe-separated lists.
 */
using System;
using System.Collections.Generic;

namespace GameClient
{
    public class TokenHumanData
    {
        public int ID;
        public int tokenID;
        public int HumanID;

        public List<int> UnLockRewardType;
        public List<int> UnLockRewardNum;

        public int NameID;

        public int BiographyID;
        public int PortraitsID;

        public int OutLineID;

        public int SpineID;
        public int AvatarID;
        public int SmallID;
        
        public int BodyImgId;

        public TokenHumanData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            // tokenID comes from the Feather column.
            tokenID = reader["Feather"].AsInt();
            HumanID = reader["HumanID"].AsInt();
            // Either list can be null when its column holds -1.
            UnLockRewardType = GetSplitString(reader["UnlockRewardType"].OptString());
            UnLockRewardNum = GetSplitString(reader["UnlockRewardNum"].OptString());
            NameID = reader["NameID"].AsInt();
            BiographyID = reader["BiographyID"].AsInt();
            PortraitsID = reader["PortraitsID"].AsInt();
            OutLineID = reader["OutlineID"].AsInt();
            SpineID = reader["SpineID"].AsInt();
            AvatarID = reader["AvatarID"].AsInt();
            SmallID = reader["SmallID"].AsInt();
            // BodyID is optional and defaults to 0.
            BodyImgId = reader["BodyID"].OptInt(0);
        }

        /// <summary>
        /// "-1" means no list and returns null, so callers must check for null. Otherwise "1|5"
        /// gives [1, 5], and an empty string makes int.Parse throw a FormatException.
        /// </summary>
        private List<int> GetSplitString(string data) {
            if (data == "-1")
            {
                return null;
            }
            List<int> intList = new List<int>();
            var temp = data.Split('|');
            foreach (var s in temp) {
                int itemId = int.Parse(s);
                intList.Add(itemId);
            }
            return intList;
        }
    }
}
