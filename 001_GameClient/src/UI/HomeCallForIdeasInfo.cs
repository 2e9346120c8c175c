using System.Collections.Generic;
using GameClient;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace UI
{
    /// <summary>
    /// Rewards of one star of a call-for-ideas level: (item id, amount) pairs. Reads as a list or
    /// as an array.
    /// </summary>
    public class HomeCallForIdeasReward : List<Vector2Int>
    {
        public static implicit operator Vector2Int[](HomeCallForIdeasReward reward)
        {
            return reward?.ToArray();
        }
    }

    /// <summary>
    /// 集思广益关卡配置: like a design-contest theme (style and item preferences), the level's
    /// place on its map (Pos, "x,y"), the item that unlocks it (UnlockConditions), the score its
    /// design must reach (Target; 110% and 130% of it give the second and third star), the
    /// prosperity suggested before playing it, the talk shown when it opens (CharacterDialogue,
    /// -1 for none), and Reward[star] for stars 1 to 3. In the table Reward lists the stars
    /// separated by ';', each a '|'-separated list of "itemId,amount".
    /// </summary>
    public class HomeCallForIdeasData
    {
        public int ID;
        public int Level;
        public int MapID;
        public int Target;
        public int SuggestProsperity;
        public int CharacterDialogue = -1;
        public List<HomeCallForIdeasReward> Reward = new List<HomeCallForIdeasReward>();
        public List<int> StylePreference = new List<int>();
        public List<int> TargetItems = new List<int>();
        public List<int> TargetPreference = new List<int>();
        public Vector2 Pos;
        public int UnlockConditions;

        public HomeCallForIdeasData()
        {
        }

        public HomeCallForIdeasData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Level = reader["Level"].OptInt(ID);
            MapID = reader["MapID"].OptInt();
            Target = reader["Target"].OptInt();
            SuggestProsperity = reader["SuggestProsperity"].OptInt();
            CharacterDialogue = reader["CharacterDialogue"].OptInt(-1);
            Reward = ParseReward(reader["Reward"].OptString());
            StylePreference = ReadDataHelper.StringToListInt(reader["StylePreference"].OptString()) ?? new List<int>();
            TargetItems = ReadDataHelper.StringToListInt(reader["TargetItems"].OptString()) ?? new List<int>();
            TargetPreference = ReadDataHelper.StringToListInt(reader["TargetPreference"].OptString()) ?? new List<int>();
            var pos = ReadDataHelper.StringToListVector2(reader["Pos"].OptString());
            Pos = pos != null && pos.Count > 0 ? pos[0] : Vector2.zero;
            UnlockConditions = reader["UnlockConditions"].OptInt();
        }

        public static List<HomeCallForIdeasReward> ParseReward(string str)
        {
            var result = new List<HomeCallForIdeasReward>();
            if (string.IsNullOrEmpty(str))
                return result;
            foreach (var star in str.Split(';'))
            {
                var reward = new HomeCallForIdeasReward();
                foreach (var item in star.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    var pair = item.Split(',');
                    if (pair.Length >= 2)
                        reward.Add(new Vector2Int(int.Parse(pair[0]), int.Parse(pair[1])));
                }
                result.Add(reward);
            }
            return result;
        }
    }

    /// <summary>
    /// 集思广益关卡进度: the stars won, how many star rewards were taken (ReceiveCount) and the best
    /// score of one level, with the level's config (data). HomeCallForIdeasModule saves it.
    /// </summary>
    public class HomeCallForIdeasInfo
    {
        public int Level;
        public int StarNum;
        public int ReceiveCount;
        public int TotalScore;
        public HomeCallForIdeasData data;

        public HomeCallForIdeasInfo(HomeCallForIdeasData data)
        {
            this.data = data;
            Level = data != null ? data.Level : 0;
        }
    }
}
