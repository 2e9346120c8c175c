using System;
using System.Collections.Generic;
using System.Linq;

namespace GameClient
{
    /// <summary>
    /// 每日任务. Once opened (by the tutorial), a day's tasks are drawn from the daily rows of the
    /// Task table; the player claims each one, and when all are claimed the day's tile of the
    /// seven-day reward row can be taken (GetDailyReward). A new day (ResetDailyTask) clears the
    /// tasks and their counters and moves to the next tile; the tiles start over after day 7.
    /// The reward item and VIP exp of tile d are the Misc row "DailyTaskReward{d}".
    /// </summary>
    public partial class TaskModule
    {
        /// <summary>
        /// Tasks offered a day, from Misc "DailyTaskCount".
        /// </summary>
        private const int DefaultDailyTaskCount = 5;

        private const int DailyDays = 7;

        public NotifyMark DailyTaskNotifyMark = new NotifyMark();

        /// <summary>
        /// Today's daily tasks.
        /// </summary>
        public List<TaskInfo> DailyTaskList = new List<TaskInfo>();

        /// <summary>
        /// Days the daily tasks have been reset since they opened; the tile of today is
        /// DailyIndex % 7 + 1.
        /// </summary>
        public int DailyIndex;

        /// <summary>
        /// Tiles (1..7) of the current round whose reward was taken.
        /// </summary>
        public Dictionary<int, bool> DailyState = new Dictionary<int, bool>();

        private readonly Dictionary<int, TaskData> _dailyTaskDatas = new Dictionary<int, TaskData>();

        private bool _openDailyTask;
        private bool _isGoneDailyTaskDialog;
        private bool _refreshNewDayDailyTask;
        private bool _dailyFinishReward;

        public bool OpenDailyTask
        {
            get { return _openDailyTask; }
            set
            {
                _openDailyTask = value;
                MarkDirty();
            }
        }

        /// <summary>
        /// Whether the daily dialog was ever opened (the arrow on the button is shown until then).
        /// </summary>
        public bool IsGoneDailyTaskDialog
        {
            get { return _isGoneDailyTaskDialog; }
            set
            {
                _isGoneDailyTaskDialog = value;
                MarkDirty();
            }
        }

        /// <summary>
        /// Set when a new day gave new tasks and cleared when the dialog is seen.
        /// </summary>
        public bool RefreshNewDayDailyTask
        {
            get { return _refreshNewDayDailyTask; }
            set
            {
                _refreshNewDayDailyTask = value;
                MarkDirty();
            }
        }

        /// <summary>
        /// Whether today's tile reward was taken.
        /// </summary>
        public bool GetDailyFinishReward
        {
            get { return _dailyFinishReward; }
        }

        private int NowDay
        {
            get { return DailyIndex % DailyDays + 1; }
        }

        /// <summary>
        /// Today's tasks, created first if there are none yet (and daily tasks are open):
        /// claimable ones first, then those in progress, then the claimed ones.
        /// </summary>
        public List<TaskInfo> GetDailyTask()
        {
            if (DailyTaskList.Count == 0 && OpenDailyTask)
                CreateDailyTask();
            return DailyTaskList.OrderBy(t => DailyOrder(t.State)).ThenBy(t => t.Data.ID).ToList();
        }

        private static int DailyOrder(TaskState state)
        {
            switch (state)
            {
                case TaskState.Completed: return 0;
                case TaskState.Doing: return 1;
                default: return 2;
            }
        }

        /// <summary>
        /// Draws today's tasks: every daily row whose type may be offered today (dynamic rows ask
        /// their checker), then a random pick of DailyTaskCount of them.
        /// </summary>
        public void CreateDailyTask()
        {
            foreach (var old in DailyTaskList)
            {
                old.Disable();
                old.NotifyMark.SetParentNotify(null);
            }
            DailyTaskList.Clear();
            var pool = new List<DailyTaskInfo>();
            foreach (var data in _dailyTaskDatas.Values.OrderBy(d => d.ID))
            {
                var info = new DailyTaskInfo(data);
                if (data.TaskMode == TaskMode.DynamicDailyTask &&
                    (info.TaskChecker == null || !info.TaskChecker.CheckDynamicDailyTaskShow()))
                    continue;
                pool.Add(info);
            }
            int count = DailyTaskCount();
            var picked = pool.Count <= count ? pool : pool.OrderBy(t => _random.Next()).Take(count).OrderBy(t => t.Data.ID).ToList();
            foreach (var info in picked)
            {
                CreateInfo(info);
                DailyTaskList.Add(info);
                info.Enable();
            }
            MarkDirty();
            TaskEvent.EventOnRefreshDailyTaskPrg.Trigger();
        }

        private int DailyTaskCount()
        {
            int count = Client.Ins.Player.GetMiscValue<int>("DailyTaskCount");
            return count > 0 ? count : DefaultDailyTaskCount;
        }

        /// <summary>
        /// A new day: today's tasks and counters go, the next tile of the seven-day row becomes
        /// today's (a new round starts after the seventh), and the new-day mark is lit.
        /// </summary>
        public void ResetDailyTask()
        {
            foreach (var info in DailyTaskList)
            {
                info.Disable();
                info.NotifyMark.SetParentNotify(null);
            }
            DailyTaskList.Clear();
            DailyStatValue.Clear();
            _dailyFinishReward = false;
            if (OpenDailyTask)
            {
                DailyIndex++;
                if (NowDay == 1)
                    DailyState.Clear();
                _refreshNewDayDailyTask = true;
            }
            MarkDirty();
            TaskEvent.EventOnClearDaily.Trigger();
            TaskEvent.EventOnRefreshNewDayDailyTask.Trigger();
        }

        /// <summary>
        /// True when today's tasks exist and all have been claimed.
        /// </summary>
        public bool DetectDailyRewardFinish()
        {
            return DailyTaskList.Count > 0 && DailyTaskList.All(t => t.State == TaskState.Rewarded);
        }

        /// <summary>
        /// Takes today's tile: allowed once a day, after every task is claimed.
        /// </summary>
        public bool GetDailyReward()
        {
            if (!DetectDailyRewardFinish() || _dailyFinishReward)
                return false;
            _dailyFinishReward = true;
            DailyState[NowDay] = true;
            MarkDirty();
            TaskEvent.EventOnRefreshDailyTaskPrg.Trigger();
            return true;
        }

        /// <summary>
        /// The seven tiles of the current round.
        /// </summary>
        public List<TopTaskData> GetDailyTaskTopTaskData()
        {
            var list = new List<TopTaskData>();
            for (int day = 1; day <= DailyDays; day++)
            {
                string key = "DailyTaskReward" + day;
                int itemId = Client.Ins.Player.GetMiscValue<int>(key);
                var item = Client.Ins.MergeForest.GetItemDataFromIdMap(itemId);
                DailyState.TryGetValue(day, out bool received);
                list.Add(new TopTaskData(day, item, received, NowDay, Client.Ins.Player.GetDailyTaskVIPExp(key)));
            }
            return list;
        }

        /// <summary>
        /// Lit when a task can be claimed, today's tile can be taken, or new tasks came today.
        /// </summary>
        public bool GetDailyTaskRedPoint()
        {
            if (!OpenDailyTask)
                return false;
            return DailyTaskList.Any(t => t.State == TaskState.Completed) ||
                   (DetectDailyRewardFinish() && !_dailyFinishReward) || RefreshNewDayDailyTask;
        }

        /// <summary>
        /// "claimed/total" for the daily button.
        /// </summary>
        public string GetDailyTaskProgress()
        {
            int done = DailyTaskList.Count(t => t.State == TaskState.Rewarded);
            return done + "/" + DailyTaskList.Count;
        }

        /// <summary>
        /// Seconds until the tasks are renewed at midnight.
        /// </summary>
        public float GetDayTaskLeftTime()
        {
            return Math.Max(0, SUtility.Stamp_Today_23_59_59 + 1 - SUtility.Stamp_NowDateTime);
        }

        /// <summary>
        /// Rebuilds today's tasks from a save; claimed ones stay claimed, the rest listen again in
        /// RestoreTasks.
        /// </summary>
        private void RestoreDaily(bool refresh, bool open, bool isGone, bool finishReward, List<int> ids, List<int> rewarded)
        {
            _refreshNewDayDailyTask = refresh;
            _openDailyTask = open;
            _isGoneDailyTaskDialog = isGone;
            _dailyFinishReward = finishReward;
            foreach (var id in ids)
            {
                if (!_dailyTaskDatas.TryGetValue(id, out var data))
                    continue;
                var info = (DailyTaskInfo)CreateInfo(new DailyTaskInfo(data));
                info.State = rewarded.Contains(id) ? TaskState.Rewarded : TaskState.Doing;
                DailyTaskList.Add(info);
            }
        }
    }
}
