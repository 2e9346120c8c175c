/*
 * Holds one task's configuration row: its IDs, a reward list parsed from a compact string, and the
 * IDs of the target rows it needs. The constructor parses the row, SubTaskModule later attaches
 * the matching SubTaskTarget rows through SetTargetInfo, and SubTaskInfo reads both lists.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 任务配置
    /// </summary>
    public class SubTaskData
    {
        public int ID;
        public int Title;
        public ESubTaskClass Class;
        public int MapId;
        public int Icon;
        public int HeadIcon;
        public List<SubTaskReward> Rewards = new List<SubTaskReward>();
        /// <summary>
        /// Target IDs from Conditions. Only targets listed here are attached by SubTaskModule or
        /// restored by SubTaskInfo.SetParam(int, int).
        /// </summary>
        public List<int> Targets;
        //目标信息和任务无关
        public List<SubTaskTarget> TargetInfos;


        public SubTaskData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Title = reader["Task_title"].OptInt();
            Class = reader["Task_class"].AsEnum<ESubTaskClass>();
            MapId = reader["Map_id"].AsInt();
            Icon = reader["Task_icon"].OptInt();
            HeadIcon = reader["Head_icon"].OptInt();
            Rewards.Clear();
            // Format is "type,id,amount" groups joined by '|'. For example, "1,100,5|2,7" yields
            // one reward (1,100,5); a group with fewer than three parts is skipped, and a
            // non-numeric part makes int.Parse throw.
            if (reader["Reward"].IsString)
            {
                var arr = reader["Reward"].OptString().Split('|');
                foreach (var str in arr)
                {
                    var reward = str.Split(',');
                    if (reward.Length >= 3)
                    {
                        SubTaskReward subTaskReward = new SubTaskReward(int.Parse(reward[0]), int.Parse(reward[1]), int.Parse(reward[2]));
                        Rewards.Add(subTaskReward);
                    }
                }
            }
            Targets = new List<int>();
            var str2 = reader["Conditions"].OptString();
            if (!string.IsNullOrEmpty(str2))
            {
                foreach (var s in str2.Split(','))
                {
                    // A failed TryParse leaves 0, so unparseable entries are dropped along with
                    // zeros: "3,x,0,5" gives [3,5].
                    int.TryParse(s, out int target);
                    //条件列表装的是目标信息
                    if (target != 0)
                    {
                        Targets.Add(target);
                    }
                }
            }
            TargetInfos = new List<SubTaskTarget>();
        }

        /// <summary>
        /// Appends with no duplicate check; SubTaskModule calls it only for IDs found in Targets.
        /// </summary>
        public void SetTargetInfo(SubTaskTarget info)
        {
            TargetInfos.Add(info);
        }
    }
}
