/*
 * Holds one row of a feature-manual table read from a JsonLiteDB reader. Scalar columns are read
 * directly. List columns are '|'-separated strings parsed into int lists or key/value pairs, where
 * the exact string "-1" means no list and gives null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.JsonLiteDB;
using XTable;
using Game;

namespace UI
{
    public class FeatureManualData
    {
        public int ID;
        public FeatureType Type;
        public int SequenceIndex;
        public int TitleIndex;
        public List<int> ContentIndexList;
        public List<int> PictureIndexList;
        public List<KeyValuePair<int, int>> UnlockGoal;
        public List<KeyValuePair<int, int>> UnlockRewards;

        public FeatureManualData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Type = reader["Type"].AsEnum<FeatureType>();
            SequenceIndex = reader["Sequence"].AsInt();
            TitleIndex = reader["Title"].AsInt();

            ContentIndexList = GetSplitStringToListInt(reader["Text"].OptString(null));
            PictureIndexList = GetSplitStringToListInt(reader["Pictures"].OptString(null));
            UnlockGoal = GetSplitStringToListKeyValue(reader["UnlockConditions"].OptString(null));
            UnlockRewards = GetSplitStringToListKeyValue(reader["UnlockRewards"].OptString(null));
        }


        /// <summary>
        /// For example, "3|7|12" gives [3, 7, 12]. Any part that int.Parse cannot read throws,
        /// which stops the constructor for that row.
        /// </summary>
        public List<int> GetSplitStringToListInt(string data)
        {
            if (data == "-1")
            {
                return null;
            }

            List<int> list = new List<int>();
            string[] dataArray = data.Split('|');

            foreach (string s in dataArray)
            {
                int num = int.Parse(s);
                list.Add(num);
            }

            return list;
        }
        public List<KeyValuePair<int, int>> GetSplitStringToListKeyValue(string data)
        {
            if (data == "-1")
            {
                return null;
            }

            List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>();
            string[] dataArray = data.Split('|');

            foreach (var s in dataArray)
            {
                string[] strArray = s.Split('#');
                // Each part has the form key#value, and a part without '#' gets the value 0, so
                // "5#2|9" gives (5,2) and (9,0). Anything after a second '#' is ignored.
                KeyValuePair<int, int> item = new KeyValuePair<int, int>(int.Parse(strArray[0]), (strArray.Length > 1 ? int.Parse(strArray[1]) : 0));
                list.Add(item);
            }

            return list;
        }

    }
}
