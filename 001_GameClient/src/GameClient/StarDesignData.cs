using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 家园设计大赛赛题 (table StarDesign), played in room prefab ActivityRoom. StylePreference holds one preference per decoration
    /// style (-3..3, negative means avoid); TargetItems are the wanted or avoided items and
    /// TargetPreference their preference at the same index. Lists are '|'-separated in the table.
    /// </summary>
    public class StarDesignData
    {
        public int ID;
        public int ThemeBG;
        public int ActivityRoom;
        public List<int> StylePreference;
        public List<int> TargetItems;
        public List<int> TargetPreference;
        public int MaxTrimWallNum;
        public int MaxTrimFloorNum;

        public StarDesignData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            ThemeBG = reader["ThemeBG"].OptInt();
            ActivityRoom = reader["ActivityRoom"].OptInt();
            StylePreference = ReadDataHelper.StringToListInt(reader["StylePreference"].OptString()) ?? new List<int>();
            TargetItems = ReadDataHelper.StringToListInt(reader["TargetItems"].OptString()) ?? new List<int>();
            TargetPreference = ReadDataHelper.StringToListInt(reader["TargetPreference"].OptString()) ?? new List<int>();
            MaxTrimWallNum = reader["MaxTrimWallNum"].OptInt();
            MaxTrimFloorNum = reader["MaxTrimFloorNum"].OptInt();
        }
    }

    /// <summary>
    /// 家园设计大赛排名奖励 (table StarDesignReward): ranks RankRangeMin..RankRangeMax of reward list
    /// Type get RewardCount[i] of RewardID[i] (type 3 is the daily box).
    /// </summary>
    public class StarRankRewardData
    {
        public int ID;
        public int Type;
        public int RankRangeMin;
        public int RankRangeMax;
        public List<int> RewardID;
        public List<int> RewardCount;

        public StarRankRewardData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Type = reader["Type"].OptInt();
            RankRangeMin = reader["RankRangeMin"].OptInt();
            RankRangeMax = reader["RankRangeMax"].OptInt();
            RewardID = ReadDataHelper.StringToListInt(reader["RewardID"].OptString()) ?? new List<int>();
            RewardCount = ReadDataHelper.StringToListInt(reader["RewardCount"].OptString()) ?? new List<int>();
        }
    }
}
