/*
 * Reads one world-tree reward row from a JsonLiteDB table reader into plain fields. Integer
 * columns are read with OptInt and a default of 0, and the item, count-range and coin columns are
 * read as integer lists. The class has no behavior beyond this constructor.
 */
using XPlugin.Data.JsonLiteDB;
using System.Collections.Generic;

namespace GameClient {
    /// <summary>
    /// 3634世界树奖励
    /// </summary>
    public class WorldTreeRewardData {
        /// <summary>
        /// 内容ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 奖励库类型分组
        /// </summary>
        public int Type;
        /// <summary>
        /// 内容层次
        /// </summary>
        public int Level;
        /// <summary>
        /// 目标打点
        /// </summary>
        public int StageTarget;
        /// <summary>
        /// 参数下限
        /// </summary>
        public int MinParameter;
        /// <summary>
        /// 参数上限
        /// </summary>
        public int MaxParameter;
        /// <summary>
        /// 奖励道具ID集
        /// </summary>
        public List<int> ItemID;
        /// <summary>
        /// 奖励库ID
        /// </summary>
        public int RewardsID;
        /// <summary>
        /// 奖励道具数量下限
        /// </summary>
        public List<int> NumMin;
        /// <summary>
        /// 奖励道具数量上限
        /// </summary>
        public List<int> NumMax;
        /// <summary>
        /// 货币类型
        /// </summary>
        public List<int> CoinType;
        /// <summary>
        /// 货币数量
        /// </summary>
        public List<int> CoinNum;

        public WorldTreeRewardData(JsonLiteDB.TableReader reader) {
            ID = reader["ID"].OptInt(0);
            Type = reader["Type"].OptInt(0);
            Level = reader["Level"].OptInt(0);
            StageTarget = reader["StageTarget"].OptInt(0);
            MinParameter = reader["MinParameter"].OptInt(0);
            MaxParameter = reader["MaxParameter"].OptInt(0);
            // All five list columns are parsed the same way, through
            // ReadDataHelper.StringToListInt with the flag set to true.
            ItemID = ReadDataHelper.StringToListInt(reader["ItemID"].OptString(), true);
            RewardsID = reader["RewardsID"].OptInt(0);
            NumMin = ReadDataHelper.StringToListInt(reader["NumMin"].OptString(), true);
            NumMax = ReadDataHelper.StringToListInt(reader["NumMax"].OptString(), true);
            CoinType = ReadDataHelper.StringToListInt(reader["CoinType"].OptString(), true);
            CoinNum = ReadDataHelper.StringToListInt(reader["CoinNum"].OptString(), true);
        }
    }
}
