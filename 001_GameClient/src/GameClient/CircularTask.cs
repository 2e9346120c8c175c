/*
 * Defines circular tasks and the store that holds their counters. When a CircularTaskInfo is built
 * it creates a progress checker, and also a show checker when ShowType is set. Both checkers are
 * handed the shared CircularTaskStat, which keeps its counts in Client.Ins.Tasks.CircularStatValue
 * as encoded clong values. When a reward is claimed, the task is passed back to the task manager
 * under a TaskType_TaskParam key so that the completed circular task can be reset.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;
using clong = XPlugin.Security.AntiCheatValue.clong;

namespace GameClient
{
    public class CircularTaskInfo : TaskInfo
    {
        public CircularTaskInfo(TaskData data) : base(data)
        {
            CreateChecker();
        }

        public override void Enable() //节点/总任务红点设置
        {
            if (!enabled)
            {
                // The task is linked under the main task notify mark only while enabled is still
                // false, before base.Enable runs.
                NotifyMark.SetParentNotify(Client.Ins.Tasks.TaskNotifyMark);
            }

            base.Enable();
        }

        protected override void CreateChecker()
        {
            TaskChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.TaskType, Data.TaskParam, (int) Data.TaskNum,
                CircularTaskStat.Create());
            if (!string.IsNullOrEmpty(Data.ShowType))
            {
                ShowChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.ShowType, Data.ShowParam, Data.ShowGoal,
                    CircularTaskStat.Create());
            }
        }

        public override void GetReward(Action<bool, List<RewardItemInfo>> onDone = null)
        {
            base.GetReward(onDone);
            // This runs as soon as base.GetReward returns, not inside onDone. For example, a
            // TaskType of A with a TaskParam of 7 gives the key A_7.
            Client.Ins.Tasks.ResetCompletedCircularTask($"{Data.TaskType}_{Data.TaskParam}", this);
        }
    }

    public class CircularTaskStat : ITaskStat
    {
        protected static CircularTaskStat ins;

        /// <summary>
        /// Lazily builds a single instance that every circular checker shares. The instance holds
        /// no data itself, because Root is read from the task manager on each access.
        /// </summary>
        public static CircularTaskStat Create()
        {
            if (ins == null)
            {
                ins = new CircularTaskStat();
            }

            return ins;
        }

        public Dictionary<string, clong> Root => Client.Ins.Tasks.CircularStatValue;

        public void SetStat(string key, object value)
        {
            var _ = JToken.Create(value);

            Root[key] = clong.Encode(Convert.ToInt64(value));
        }

        /// <summary>
        /// A key with no stored value reads as 0.
        /// </summary>
        public object GetStat(string key)
        {
            if (Root.TryGetValue(key, out clong v))
                return v.Value;

            return 0;
        }
    }
}
