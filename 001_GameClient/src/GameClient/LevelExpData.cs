/*
 * Builds one level row from the LevelExp table: the level, the exp needed within it, energy and
 * reward items, plus cumulative bounds from the running total the loader passes in. With beginExp
 * 100 and Exp 200, TotalExp is 300.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 等级表
    /// </summary>
    public class LevelExpData
    {
        public int level; //等级

        public int exp; //经验

        public int Energy;

        public int BeginExp;

        public int TotalExp;

        public List<LevelRewardItem> levelRewards = new List<LevelRewardItem>();

        /// <summary>
        /// 经验表数据
        /// </summary>
        /// <param name="reader"></param>
        public LevelExpData(JsonLiteDB.TableReader reader,int beginExp)
        {
            level = reader["Lv"].AsInt();
            exp = reader["Exp"].AsInt();
            Energy = reader["Energy"].AsInt();
            BeginExp = beginExp;
            TotalExp = exp + BeginExp;
            string rewards = reader["Rewards"].AsString();
            // An empty value or "0" means no rewards. Otherwise "101#5|102#3" yields two items;
            // extra '#' fields are ignored and non-numeric ones make int.Parse throw.
            if (string.IsNullOrEmpty(rewards) || rewards == "0")
            {
                return;
            }

            foreach (var reward in rewards.Split('|'))
            {
                var split2 = reward.Split('#');
                LevelRewardItem item = new LevelRewardItem(int.Parse(split2[0]), int.Parse(split2[1]));
                levelRewards.Add(item);
            }
        }
    }
}
