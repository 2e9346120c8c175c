/*
 * Builds one reward configuration row from a table reader. It parses the pipe-and-comma Reward
 * text into one integer array per entry and the pipe-separated Reward_Img text into an integer
 * list. Numeric columns fall back to 0 when absent.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class ContinuousRechargeData 
    {
        public int ID { get; set; }
        public List<int[]> Reward { get; set; }
        public UnlockType UnlockType { get; set; }
        public int UnlockPar { get; set; }
        public int LevelUnlock { get; set; }
        public List<int> RewardImg { get; set; }

        public ContinuousRechargeData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt(0);
            // Example: "1,100|2,50" gives the arrays {1,100} and {2,50}; any piece that is not an
            // integer makes int.Parse throw, so the constructor fails.
            string[] rewards = reader["Reward"].OptString().Split("|");
            Reward = new List<int[]>();
            foreach (var item in rewards)
            {
                string[] reward = item.Split(",");
                int[] rew = new int[reward.Length];
                for (int i = 0; i < reward.Length; i++)
                {
                    rew[i] = int.Parse(reward[i]);
                }
                Reward.Add(rew);
            }

            UnlockType = reader["UnlockType"].OptEnum<UnlockType>(0);
            UnlockPar = reader["UnlockPar"].OptInt(0);
            LevelUnlock = reader["LevelUnlock"].OptInt(0);

            // Parsed like Reward but one integer per piece; nothing checks that its count matches
            // Reward's.
            string[] rewardImgs = reader["Reward_Img"].OptString().Split("|");
            RewardImg = new List<int>();
            foreach (var item in rewardImgs)
            {
                RewardImg.Add(int.Parse(item));
            }
        }
    }

}
