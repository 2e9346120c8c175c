/*
 * Defines daily tasks and their stat store. DailyTaskInfo creates a progress checker, plus a show
 * checker when ShowType is set. Both write through the shared DailyTaskStat into
 * Client.Ins.Tasks.DailyStatValue. Stat writes are dropped while daily tasks are closed. Claiming
 * a reward fires the daily progress refresh event.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;
using clong = XPlugin.Security.AntiCheatValue.clong;

namespace GameClient
{
    public class DailyTaskInfo : TaskInfo
    {
        public DailyTaskInfo(TaskData data) : base(data)
        {
            CreateChecker();
        }

        public override void Enable()
        {
            if (!enabled)
            {
                // A task is linked under the daily task notify mark only when it is not yet
                // enabled.
                NotifyMark.SetParentNotify(Client.Ins.Tasks.DailyTaskNotifyMark);
            }

            base.Enable();
        }

        protected override void CreateChecker()
        {
            TaskChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.TaskType, Data.TaskParam, (int) Data.TaskNum,
                DailyTaskStat.Create());
            if (!string.IsNullOrEmpty(Data.ShowType))
            {
                ShowChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.ShowType, Data.ShowParam, Data.ShowGoal,
                    DailyTaskStat.Create());
            }
        }

        public override void GetReward(Action<bool, List<RewardItemInfo>> onDone = null)
        {
            base.GetReward(onDone);
            // Fires once base.GetReward returns, without waiting for onDone to be called.
            TaskEvent.EventOnRefreshDailyTaskPrg.Trigger();
        }
    }

    public class DailyTaskStat : ITaskStat
    {
        protected static DailyTaskStat ins;

        /// <summary>
        /// Returns one lazily created instance, shared by the checkers of every daily task.
        /// </summary>
        public static DailyTaskStat Create()
        {
            if (ins == null)
            {
                ins = new DailyTaskStat();
            }

            return ins;
        }

        public Dictionary<string, clong> Root => Client.Ins.Tasks.DailyStatValue;

        public void SetStat(string key, object value)
        {
            // While daily tasks are closed, progress is frozen: this write is skipped, but GetStat
            // still returns the values already stored.
            if (!Client.Ins.Tasks.OpenDailyTask)
                return;

            var _ = JToken.Create(value);

            // The value goes through Convert.ToInt64 before it is encoded, so a non-numeric object
            // throws and a null stores 0.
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
