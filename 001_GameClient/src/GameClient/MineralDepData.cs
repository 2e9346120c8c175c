/*
 * Holds one row of the mineral-deposit config table, with one row per mineral and star level.
 * Single-value columns are read as ints. Pipe-separated columns become integer lists, which the
 * lookups in MineralDepInfo index by counters such as the clear count or the star level.
 */
using System.Collections.Generic;

namespace GameClient
{
    public class MineralDepData
    {
        public int MineralID;
        public int MineralLevel;
        public int MapID;
        public List<int> MapGridID;
        public int CutTimes;
        public int CutExp;
        public List<int> Actpoint;
        public List<int> ClearTime;
        public List<int> FixExp;
        public List<int> Reward;
        public List<int> NumMax;
        public List<int> NumMin;
        public int ExtraReward;
        public int ExtraMax;
        public int ExtraMin;
        public int MaxGrid;

        public MineralDepData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            MineralID = reader["MineralID"].AsInt();
            // The level comes from the StarLevel column, and the lookups match it against the
            // player's current star level.
            MineralLevel = reader["StarLevel"].AsInt();
            MapID = reader["MapID"].AsInt();
            MapGridID = GetSplitString(reader["MapGridID"].AsString());
            CutTimes = reader["CutTimes"].AsInt();
            CutExp = reader["CutExp"].AsInt();
            Actpoint = GetSplitString(reader["Actpoint"].AsString());
            ClearTime = GetSplitString(reader["ClearTime"].AsString());
            FixExp = GetSplitString(reader["FixExp"].AsString());
            Reward = GetSplitString(reader["Reward"].AsString());
            NumMax = GetSplitString(reader["NumMax"].AsString());
            NumMin = GetSplitString(reader["NumMin"].AsString());
            ExtraReward = reader["ExtraReward"].AsInt();
            ExtraMax = reader["ExtraMax"].AsInt();
            ExtraMin = reader["ExtraMin"].AsInt();
            MaxGrid = reader["MaxGrid"].AsInt();
        }

        /// <summary>
        /// Splits on '|' and parses each piece, so "30|60|90" gives [30, 60, 90]. An empty string
        /// or any non-numeric piece makes int.Parse throw a FormatException, so every list column
        /// needs at least one number.
        /// </summary>
        public List<int> GetSplitString(string data)
        {
            List<int> intList = new List<int>();
            var temp = data.Split('|');
            foreach (var s in temp)
            {
                int itemId = int.Parse(s);
                intList.Add(itemId);
            }
            return intList;
        }
    }
}
