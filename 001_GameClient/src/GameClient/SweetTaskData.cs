/*
 * One sweet task row from a table: plain fields, the Reset and Init flags stored as 1 in the row,
 * and a comma-separated Reward list reduced to distinct positive ids. GetReward picks one of those
 * ids at random, and GetRewardList passes the list to Utility with a length of 4.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class SweetTaskData
    {
        public int ID;
        public string Name;
        public string Des;
        public ESweetTaskType Type;
        public int Par;
        public int Icon;
        public int NextID;
        public List<int> Rewards = new List<int>();
        public bool Reset;
        public bool Init;

        public SweetTaskData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            Name = reader["Name"].OptString();
            Des = reader["Desc"].OptString();
            Icon = reader["Icon"].OptInt();
            Type = reader["Type"].OptEnum(ESweetTaskType.Login);
            Par = reader["Param"].OptInt();
            NextID = reader["NextID"].OptInt();
            Reset = reader["Reset"].OptInt() == 1;
            Init = reader["Init"].OptInt() == 1;

            Rewards.Clear();
            var rewardStrs = reader["Reward"].OptString().Split(",");
            foreach (var str in rewardStrs)
            {
                // Drops unparsable, non-positive and repeated ids and keeps the first-seen order;
                // for example, "5,0,5,9" gives [5, 9].
                int.TryParse(str, out var intVal);
                if (intVal > 0 && !Rewards.Contains(intVal))
                    Rewards.Add(intVal);
            }
        }

        public int GetReward()
        {
            // An empty list logs an error and returns 0 as the reward id.
            if (Rewards.Count == 0)
            {
                Debug.LogError($"Panda sweet task {ID} get reward error");
                return 0;
            }
            // Unity's int Random.Range excludes its upper bound, so the index always falls inside
            // the list.
            var index = Random.Range(0, Rewards.Count);
            return Rewards[index];
        }
        public List<int> GetRewardList()
        {
            if (Rewards.Count == 0)
            {
                Debug.LogError($"Panda sweet task {ID} get reward error");
                // An empty list returns null rather than an empty list.
                return null;
            }
            return Utility.GetAppointedLengthArrayFromArray(Rewards, 4);            
        }

        public void LoadIcon(UnityEngine.UI.Image img)
        {
            img.sprite = Client.Ins.Icon[Icon].GetIcon();
        }
    }
}
