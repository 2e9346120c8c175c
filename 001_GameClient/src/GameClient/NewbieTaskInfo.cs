/*
 * Builds one newbie task from a table row. The task starts Locked, with a single reward taken from
 * a "type#amount" string.
 */
using XPlugin.Data.JsonLiteDB;
using System;
using System.Collections.Generic;

namespace GameClient
{
    public class NewbieTaskInfo
    {
        public int id;
        public int level;
        public int icon;
        public int goal;
        public int complete;
        public string desc;
        public Dictionary<ChargeEnum, int> rewards;
        public TaskState state;
        public NewbieTaskInfo(JsonLiteDB.TableReader reader)
        {
            id = reader["ID"].OptInt();
            level = reader["Level"].OptInt();
            // Falls back to -1 instead of the OptInt default when the Icon column is empty.
            icon = reader["Icon"].OptInt(-1);
            goal = reader["Goal"].OptInt();
            desc = reader["Desc"].OptString();
            rewards = new Dictionary<ChargeEnum, int>();
            // Only the first two parts are used, so "3#100" yields one entry of ChargeEnum 3 worth
            // 100. A string without '#' or with non-numeric parts makes int.Parse or the index
            // throw.
            string[] strs = reader["Rewards"].OptString().Split("#", StringSplitOptions.None);
            rewards.Add((ChargeEnum)int.Parse(strs[0]), int.Parse(strs[1]));
            state = TaskState.Locked;
        }
    }
}
