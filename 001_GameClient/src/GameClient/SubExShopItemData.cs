/*
 * Exchange-shop item row: six need columns and one reward column are each parsed into a list of
 * integer lists, alongside an ID and a reward icon id.
 */
using UnityEngine;
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class SubExShopItemData
    {
        public int ID;
        public List<List<int>> Exchange_Need1;
        public List<List<int>> Exchange_Need2;
        public List<List<int>> Exchange_Need3;
        public List<List<int>> Exchange_Need4;
        public List<List<int>> Exchange_Need5;
        public List<List<int>> Exchange_Need6;
        public List<List<int>> Exchange_Reward;
        public int Exchange_Reward_Icon;

        public SubExShopItemData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Exchange_Need1 = GetSplitString(reader["Exchange_Need1"].OptString());
            Exchange_Need2 = GetSplitString(reader["Exchange_Need2"].OptString());
            Exchange_Need3 = GetSplitString(reader["Exchange_Need3"].OptString());
            Exchange_Need4 = GetSplitString(reader["Exchange_Need4"].OptString());
            Exchange_Need5 = GetSplitString(reader["Exchange_Need5"].OptString());
            Exchange_Need6 = GetSplitString(reader["Exchange_Need6"].OptString());
            Exchange_Reward = GetSplitString(reader["Exchange_Reward"].OptString());
            Exchange_Reward_Icon = reader["Exchange_Reward_Icon"].AsInt();
        }

        /// <summary>
        /// Splits on '|' into groups and then each group on ',' into integers, so "101,5|102,3"
        /// becomes [[101,5],[102,3]]. The exact string "-1" yields null rather than a list, so
        /// readers of these fields must handle null.
        /// </summary>
        List<List<int>> GetSplitString(string data)
        {
            if (data == "-1") return null;
            List<List<int>> list = new List<List<int>>();
            string[] splitData = data.Split('|');
            for (int i = 0; i < splitData.Length; i++)
            {
                List<int> tempList = new List<int>();
                var tempData = splitData[i].Split(',');
                foreach (var item in tempData)
                {
                    // Each piece must be an integer; an empty string or a stray separator makes
                    // int.Parse throw FormatException.
                    int tempInt = int.Parse(item);
                    tempList.Add(tempInt);
                }
                list.Add(tempList);
            }
            return list;
        }
    }
}
