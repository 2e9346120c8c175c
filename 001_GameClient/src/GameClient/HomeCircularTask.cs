/*
 * Defines home circular tasks and a second stat type. HomeCircularTaskInfo builds its checkers on
 * CircularTaskStat, so its counters sit in the same CircularStatValue dictionary as circular
 * tasks. Two tasks that use the same stat key therefore share one count. After a reward is
 * claimed, it asks the task manager to reset the completed home circular task by its
 * TaskType_TaskParam key.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;
using clong = XPlugin.Security.AntiCheatValue.clong;

namespace GameClient
{
    public class HomeCircularTaskInfo : TaskInfo
    {
        public HomeCircularTaskInfo(TaskData data) : base(data)
        {
            CreateChecker();
        }

        public override void Enable() //节点/总任务红点设置
        {
            if (!enabled)
            {
                NotifyMark.SetParentNotify(Client.Ins.Tasks.TaskNotifyMark);
            }

            base.Enable();
        }

        protected override void CreateChecker()
        {
            // Uses CircularTaskStat. HomeCircularTaskStat.Root points at the same dictionary, so
            // counts land in one place either way.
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
            // Only the TaskType_TaskParam key is passed here; the task itself is not.
            Client.Ins.Tasks.ResetCompletedHomeCircularTask($"{Data.TaskType}_{Data.TaskParam}");
        }

    }

    public class HomeCircularTaskStat : ITaskStat
    {
        protected static HomeCircularTaskStat ins;

        public static HomeCircularTaskStat Create()
        {
            if (ins == null)
            {
                ins = new HomeCircularTaskStat();
            }

            return ins;
        }

        /// <summary>
        /// Points at the same CircularStatValue dictionary that CircularTaskStat uses.
        /// </summary>
        public Dictionary<string, clong> Root => Client.Ins.Tasks.CircularStatValue;

        public void SetStat(string key, object value)
        {
            var _ = JToken.Create(value);

            // The value is converted with Convert.ToInt64 first, so a non-numeric object throws
            // and a null stores 0.
            Root[key] = clong.Encode(Convert.ToInt64(value));
        }

        public object GetStat(string key)
        {
            if (Root.TryGetValue(key, out clong v))
                return v.Value;

            return 0;
        }
    }
}
