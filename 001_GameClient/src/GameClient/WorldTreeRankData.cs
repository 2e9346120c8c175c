/*
 * Reads one rank tier row, covering the full tier value and its split into main and sub rank, the
 * cycle, the target score, the reward item and count lists, and the avatar ID.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient {
    /// <summary>
    /// 3633_世界树排行榜据
    /// </summary>
    public class WorldTreeRankData {
        public int ID;
        public WorldTreeRank Rank;
        public WorldTreeRank RankMain;
        public int RankSub;
        public int Schedule;
        public int TargetScore;
        public List<int> RewardIDList = new List<int>();
        public List<int> RewardCountList = new List<int>();
        public int RewardAvatarID;

        public WorldTreeRankData(JsonLiteDB.TableReader reader) {
            ID = reader["ID"].OptInt(0);
            int rankVal = reader["Tier"].AsInt();
            Rank = (WorldTreeRank)rankVal;
            // The tier value holds the main rank in its tens and the sub rank in its units: 23
            // gives RankMain (WorldTreeRank)2 and RankSub 3, while Rank keeps the full 23.
            RankMain = (WorldTreeRank)(rankVal / 10);
            RankSub = rankVal % 10;
            Schedule = reader["GameCycle"].AsInt();
            TargetScore = reader["TargetPoints"].AsInt();

            RewardIDList = GetSplitStringToListInt(reader["TierRewardItem"].OptString());
            RewardCountList = GetSplitStringToListInt(reader["TierRewardNum"].OptString());
            RewardAvatarID = reader["TierAvatarID"].AsInt();
        }

        public List<int> GetSplitStringToListInt(string data) {
            // The exact string "-1" yields null rather than an empty list, so either reward list
            // can be null; otherwise "101|102" becomes [101, 102], and any part that int.Parse
            // rejects throws.
            if (data == "-1") {
                return null;
            }

            List<int> dataList = new List<int>();

            foreach (string s in data.Split('|')) {
                int sint = int.Parse(s);
                dataList.Add(sint);
            }

            return dataList;
        }
    }
}
