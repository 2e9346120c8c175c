using System.Collections.Generic;
using XPlugin.Data.Json;
using clong = XPlugin.Security.AntiCheatValue.clong;

namespace GameClient
{
    /// <summary>
    /// One-off task whose counters persist in Tasks.NormalStatValue.
    /// </summary>
    public class NormalTaskInfo : TaskInfo
    {
        public NormalTaskInfo(TaskData data) : base(data)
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
            TaskChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.TaskType, Data.TaskParam, (int) Data.TaskNum,
                NormalTaskStat.Create());
            // The show checker exists only when ShowType is set. It reads the same store, so
            // matching keys share progress with the main checker.
            if (!string.IsNullOrEmpty(Data.ShowType))
            {
                ShowChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.ShowType, Data.ShowParam, Data.ShowGoal,
                    NormalTaskStat.Create());
            }
        }
    }

    public class NormalTaskStat : ITaskStat
    {
        protected static NormalTaskStat ins;

        /// <summary>
        /// A single instance is created on first use and shared by every normal task and its show
        /// checker.
        /// </summary>
        public static NormalTaskStat Create()
        {
            if (ins == null)
            {
                ins = new NormalTaskStat();
            }

            return ins;
        }

        public Dictionary<string, clong> Root => Client.Ins.Tasks.NormalStatValue;

        public void SetStat(string key, object value)
        {
            var _ = JToken.Create(value);

            Root[key] = clong.Encode(System.Convert.ToInt64(value));
        }

        /// <summary>
        /// Missing keys read as 0, so a counter needs no seeding before its first event.
        /// </summary>
        public object GetStat(string key)
        {
            if (Root.TryGetValue(key, out clong v))
                return v.Value;

            return 0;
        }
    }
}
