using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XUI;
using clong = XPlugin.Security.AntiCheatValue.clong;

namespace GameClient
{
    /// <summary>
    /// 任务模块. Main and decorate tasks (chained by RequireTask), circular and home circular tasks
    /// (repeatable, offered a few at a time), daily tasks (TaskModule.Daily.cs) and the beginner
    /// tasks (TaskModule.Newbie.cs). Rows come from the Task table; progress is counted by each
    /// task's TaskChecker into the stat stores below, which are saved with the module.
    /// A finished main or circular task is rewarded at once and shown in TaskDoneDialog; when that
    /// dialog is closed (EventOnTaskCompleteShow) the tasks that require it are given and shown in
    /// NewTaskDialog.
    /// </summary>
    public partial class TaskModule : BaseModule
    {
        /// <summary>
        /// The task panel of the current scene; set by the panel itself when it starts. The main screen is
        /// reused when the player comes back from the manor (its panel does not start again), so once the
        /// manor's panel is gone the main screen's is taken while it shows.
        /// </summary>
        public global::MainTask mainTask
        {
            get
            {
                if (!ReferenceEquals(_mainTask, null) && _mainTask == null && UI.MainDialog.Ins != null && UI.MainDialog.Ins.mainTask.isActiveAndEnabled)
                {
                    return UI.MainDialog.Ins.mainTask;
                }
                return _mainTask;
            }
            set { _mainTask = value; }
        }

        private global::MainTask _mainTask;

        /// <summary>
        /// Main and decorate tasks by ID.
        /// </summary>
        public Dictionary<int, TaskInfo> mainTaskInfos = new Dictionary<int, TaskInfo>();

        public Dictionary<string, clong> NormalStatValue = new Dictionary<string, clong>();
        public Dictionary<string, clong> CircularStatValue = new Dictionary<string, clong>();
        public Dictionary<string, clong> DailyStatValue = new Dictionary<string, clong>();

        /// <summary>
        /// Red point of the task bar; main and circular tasks hang under it.
        /// </summary>
        public NotifyMark TaskNotifyMark = new NotifyMark();

        private readonly Dictionary<int, TaskData> _taskDatas = new Dictionary<int, TaskData>();
        private readonly Dictionary<int, CircularTaskInfo> _circularTasks = new Dictionary<int, CircularTaskInfo>();
        private readonly Dictionary<int, HomeCircularTaskInfo> _homeCircularTasks = new Dictionary<int, HomeCircularTaskInfo>();

        /// <summary>
        /// Whether the first main tasks have been given.
        /// </summary>
        private bool _initial;

        private readonly System.Random _random = new System.Random();

        #region BaseModule

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Task"].GetReader();
            while (reader.Read())
            {
                var data = new TaskData(reader);
                _taskDatas[data.ID] = data;
                switch (data.TaskMode)
                {
                    case TaskMode.MainTask:
                    case TaskMode.Decorate:
                        mainTaskInfos[data.ID] = CreateInfo(new NormalTaskInfo(data));
                        break;
                    case TaskMode.CircularTask:
                        _circularTasks[data.ID] = (CircularTaskInfo)CreateInfo(new CircularTaskInfo(data));
                        break;
                    case TaskMode.HomeCircularTask:
                        _homeCircularTasks[data.ID] = (HomeCircularTaskInfo)CreateInfo(new HomeCircularTaskInfo(data));
                        break;
                    case TaskMode.DailyTask:
                    case TaskMode.DynamicDailyTask:
                        _dailyTaskDatas[data.ID] = data;
                        break;
                }
            }
            InitNewbieData(db);
            cb?.Invoke();
        }

        public void Ready()
        {
            // Registered once for the life of the module: closing the done dialog gives the next
            // tasks.
            TaskEvent.EventOnTaskCompleteShow.Remove(OnTaskCompleteShow);
            TaskEvent.EventOnTaskCompleteShow.Register(OnTaskCompleteShow);
            TaskEvent.EventOnMerge2.Remove(OnMerge);
            TaskEvent.EventOnMerge2.Register(OnMerge);
            TaskEvent.EventOnMergeFive2.Remove(OnMerge);
            TaskEvent.EventOnMergeFive2.Register(OnMerge);
        }

        public void Destroy()
        {
            TaskEvent.EventOnTaskCompleteShow.Remove(OnTaskCompleteShow);
            TaskEvent.EventOnMerge2.Remove(OnMerge);
            TaskEvent.EventOnMergeFive2.Remove(OnMerge);
            foreach (var info in AllInfos())
            {
                info.Disable();
            }
            DisableNewbieCheckers();
        }

        public string ToJsonKey()
        {
            return "Tasks";
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public void InitJson(JObject json)
        {
            ResetState();
            _initial = json["Initial"].OptBool();
            foreach (JToken t in json["Main"].OptObject())
            {
                if (int.TryParse(t.Name, out int id) && mainTaskInfos.TryGetValue(id, out var info))
                {
                    info.State = (TaskState)t.OptInt();
                }
            }
            ReadStat(json["NormalStat"].OptObject(), NormalStatValue);
            ReadStat(json["CircularStat"].OptObject(), CircularStatValue);
            foreach (JToken t in json["Circular"].OptArray())
            {
                RestoreRepeatTask(_circularTasks, t.OptInt(), id => new CircularTaskInfo(_taskDatas[id]));
            }
            foreach (JToken t in json["HomeCircular"].OptArray())
            {
                RestoreRepeatTask(_homeCircularTasks, t.OptInt(), id => new HomeCircularTaskInfo(_taskDatas[id]));
            }
            foreach (JToken t in json["HomeCircularRewards"].OptArray())
            {
                SetRewarded(_homeCircularTasks, t.OptInt());
            }

            var daily = json["Daily"].OptObject();
            DailyIndex = json["DailyIndex"].OptInt();
            foreach (JToken t in json["DailyState"].OptObject())
            {
                if (int.TryParse(t.Name, out int day))
                {
                    DailyState[day] = t.OptBool();
                }
            }
            var ids = new List<int>();
            foreach (JToken t in daily["Ids"].OptArray())
            {
                ids.Add(t.OptInt());
            }
            var rewarded = new List<int>();
            foreach (JToken t in daily["Rewards"].OptArray())
            {
                rewarded.Add(t.OptInt());
            }
            ReadStat(daily["Stat"].OptObject(), DailyStatValue);
            RestoreDaily(daily["Refresh"].OptBool(), daily["Open"].OptBool(), daily["IsGone"].OptBool(),
                daily["FinishReward"].OptBool(), ids, rewarded);

            var newbie = json["Newbie"].OptObject();
            RestoreNewbie(newbie["Unlock"].OptBool(), newbie["End"].OptBool(), ReadInts(newbie["State"].OptArray()),
                ReadInts(newbie["Complete"].OptArray()), ReadBools(newbie["RewardGets"].OptArray()));
            RestoreTasks();
        }

        public void InitProtobuf(ByteString msg)
        {
            ResetState();
            var pb = new PbTask();
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            _initial = pb.Initial;
            var normal = pb.Normal ?? new PbNormalTask();
            foreach (var kv in normal.State)
            {
                if (mainTaskInfos.TryGetValue(kv.Key, out var info))
                {
                    info.State = (TaskState)kv.Value;
                }
            }
            foreach (var kv in normal.Stat)
            {
                NormalStatValue[kv.Key] = clong.Encode(kv.Value);
            }
            foreach (var id in (pb.Circular ?? new PbCircular()).Ids)
            {
                RestoreRepeatTask(_circularTasks, id, i => new CircularTaskInfo(_taskDatas[i]));
            }
            DailyIndex = pb.DailyIndex;
            foreach (var kv in pb.DailyState)
            {
                DailyState[kv.Key] = kv.Value;
            }
            if (pb.HomeCircular != null)
            {
                foreach (var kv in pb.HomeCircular.HStat)
                {
                    CircularStatValue[kv.Key] = clong.Encode(kv.Value);
                }
                foreach (var id in pb.HomeCircular.HID)
                {
                    RestoreRepeatTask(_homeCircularTasks, id, i => new HomeCircularTaskInfo(_taskDatas[i]));
                }
                foreach (var id in pb.HomeCircular.HRewards)
                {
                    SetRewarded(_homeCircularTasks, id);
                }
            }
            var daily = pb.Daily ?? new PbDailyTask();
            foreach (var kv in daily.Stat)
            {
                DailyStatValue[kv.Key] = clong.Encode(kv.Value);
            }
            RestoreDaily(daily.Refresh, daily.Open, daily.IsGone, daily.FinishReward, daily.Ids.ToList(), daily.Rewards.ToList());
            var newbie = pb.NewbieTask ?? new PbNewbieTask();
            RestoreNewbie(newbie.IsNewbieTaskUnlock, newbie.IsNewbieTaskEnd, newbie.TaskState.ToList(),
                newbie.TaskComplete.ToList(), newbie.RewardGets.ToList());
            RestoreTasks();
        }

        public JObject ToJsonValue()
        {
            var json = new JObject();
            json["Initial"] = _initial;
            var main = new JObject();
            foreach (var kv in mainTaskInfos)
            {
                if (kv.Value.State != TaskState.Locked)
                {
                    main[kv.Key.ToString()] = (int)kv.Value.State;
                }
            }
            json["Main"] = main;
            json["NormalStat"] = WriteStat(NormalStatValue);
            json["CircularStat"] = WriteStat(CircularStatValue);
            json["Circular"] = WriteInts(DoingIds(_circularTasks.Values));
            json["HomeCircular"] = WriteInts(DoingIds(_homeCircularTasks.Values));
            json["HomeCircularRewards"] = WriteInts(RewardedIds(_homeCircularTasks.Values));
            json["DailyIndex"] = DailyIndex;
            var dailyState = new JObject();
            foreach (var kv in DailyState)
            {
                dailyState[kv.Key.ToString()] = kv.Value;
            }
            json["DailyState"] = dailyState;
            json["Daily"] = new JObject
            {
                ["Refresh"] = RefreshNewDayDailyTask,
                ["Open"] = OpenDailyTask,
                ["IsGone"] = IsGoneDailyTaskDialog,
                ["FinishReward"] = GetDailyFinishReward,
                ["Ids"] = WriteInts(DailyTaskList.Select(t => t.Data.ID)),
                ["Stat"] = WriteStat(DailyStatValue),
                ["Rewards"] = WriteInts(DailyTaskList.Where(t => t.State == TaskState.Rewarded).Select(t => t.Data.ID)),
            };
            var newbie = new JObject
            {
                ["Unlock"] = _isNewbieTaskUnlock,
                ["End"] = _isNewbieTaskEnd,
            };
            var states = new JArray();
            var completes = new JArray();
            foreach (var info in _newbieTasks)
            {
                states.Add((int)info.state);
                completes.Add(info.complete);
            }
            newbie["State"] = states;
            newbie["Complete"] = completes;
            var gets = new JArray();
            foreach (var level in newbieTaskLevels)
            {
                gets.Add(newbieRewardGets.TryGetValue(level, out var got) && got);
            }
            newbie["RewardGets"] = gets;
            json["Newbie"] = newbie;
            return json;
        }

        /// <summary>
        /// The same state as ToJsonValue. ActivityPoint stays 0: the module keeps no activity
        /// points.
        /// </summary>
        public IMessage ToProtobuf()
        {
            var pb = new PbTask
            {
                DailyIndex = DailyIndex,
                Initial = _initial,
                Normal = new PbNormalTask(),
                Circular = new PbCircular(),
                Daily = new PbDailyTask
                {
                    Refresh = RefreshNewDayDailyTask,
                    Open = OpenDailyTask,
                    IsGone = IsGoneDailyTaskDialog,
                    FinishReward = GetDailyFinishReward,
                },
                NewbieTask = new PbNewbieTask
                {
                    IsNewbieTaskUnlock = _isNewbieTaskUnlock,
                    IsNewbieTaskEnd = _isNewbieTaskEnd,
                },
                HomeCircular = new PbHomeCircular(),
            };
            foreach (var kv in DailyState)
            {
                pb.DailyState[kv.Key] = kv.Value;
            }
            foreach (var info in DailyTaskList)
            {
                pb.Daily.Ids.Add(info.Data.ID);
                if (info.State == TaskState.Rewarded)
                {
                    pb.Daily.Rewards.Add(info.Data.ID);
                }
            }
            foreach (var kv in DailyStatValue)
            {
                pb.Daily.Stat[kv.Key] = kv.Value.Value;
            }
            foreach (var info in _newbieTasks)
            {
                pb.NewbieTask.TaskState.Add((int)info.state);
                pb.NewbieTask.TaskComplete.Add(info.complete);
            }
            foreach (var level in newbieTaskLevels)
            {
                pb.NewbieTask.RewardGets.Add(newbieRewardGets.TryGetValue(level, out var got) && got);
            }
            foreach (var kv in mainTaskInfos)
            {
                if (kv.Value.State != TaskState.Locked)
                {
                    pb.Normal.State[kv.Key] = (int)kv.Value.State;
                }
            }
            foreach (var kv in NormalStatValue)
            {
                pb.Normal.Stat[kv.Key] = kv.Value.Value;
            }
            pb.Circular.Ids.AddRange(DoingIds(_circularTasks.Values));
            pb.HomeCircular.HID.AddRange(DoingIds(_homeCircularTasks.Values));
            pb.HomeCircular.HRewards.AddRange(RewardedIds(_homeCircularTasks.Values));
            foreach (var kv in CircularStatValue)
            {
                pb.HomeCircular.HStat[kv.Key] = kv.Value.Value;
            }
            return pb;
        }

        public void Clear()
        {
        }

        #endregion

        #region Main tasks

        public TaskInfo GetTaskInfo(int id)
        {
            mainTaskInfos.TryGetValue(id, out var info);
            return info;
        }

        public TaskInfo GetCircularTaskInfo(int id)
        {
            _circularTasks.TryGetValue(id, out var info);
            return info;
        }

        public TaskInfo GetHomeCircularTaskInfo(int id)
        {
            _homeCircularTasks.TryGetValue(id, out var info);
            return info;
        }

        /// <summary>
        /// The tasks on the task bar: main and circular ones on the island, decorate and home
        /// circular ones in the manor. Finished tasks stay until their done dialog is closed.
        /// </summary>
        public List<TaskInfo> GetAllDoingTask(bool isHomeScene)
        {
            IEnumerable<TaskInfo> all = isHomeScene
                ? mainTaskInfos.Values.Where(t => t.Data.TaskMode == TaskMode.Decorate).Concat(_homeCircularTasks.Values)
                : mainTaskInfos.Values.Where(t => t.Data.TaskMode == TaskMode.MainTask).Concat(_circularTasks.Values);
            return all.Where(t => t.State == TaskState.Doing || t.State == TaskState.Completed).OrderBy(t => t.Data.ID).ToList();
        }

        /// <summary>
        /// Tasks of the mode that are finished (completed or rewarded).
        /// </summary>
        public List<TaskInfo> GetCompleteTask(TaskMode mode)
        {
            return AllInfos().Where(t => t.Data.TaskMode == mode &&
                                         (t.State == TaskState.Completed || t.State == TaskState.Rewarded)).ToList();
        }

        /// <summary>
        /// Main and circular tasks in progress on the island.
        /// </summary>
        public int CurrentDoingTaskCount
        {
            get { return GetAllDoingTask(false).Count; }
        }

        /// <summary>
        /// The parameters of the tasks of this type in progress, each once. Callers raise the
        /// type's event once per parameter, so an action that any task of the type is waiting for
        /// counts for it.
        /// </summary>
        public List<int> GetDoingTaskAnyParam(TaskType type)
        {
            var list = new List<int>();
            foreach (var info in AllInfos().Concat(DailyTaskList))
            {
                if (info.State != TaskState.Doing || info.Data.TaskType != type)
                {
                    continue;
                }
                if (int.TryParse(info.Data.TaskParam, out int param) && !list.Contains(param))
                {
                    list.Add(param);
                }
            }
            // The beginner tasks counting now (their checkers) take the same reports.
            foreach (var checker in _newbieCheckers.Values)
                if (_newbieTaskTypes[checker.TaskID].Key == type && int.TryParse(checker.TaskParam, out int param) && !list.Contains(param))
                    list.Add(param);
            return list;
        }

        /// <summary>
        /// Re-checks every task in progress, so goals reached while their checker was not
        /// listening (e.g. on the board before it was loaded) complete now, and shows the tasks
        /// that finished while there was no task bar.
        /// </summary>
        public void CheckAllTaskComplete()
        {
            foreach (var info in AllInfos().Concat(DailyTaskList).ToList())
            {
                if (info.State == TaskState.Doing && info.IsEnabled)
                {
                    info.TaskChecker?.Check();
                }
            }
            if (mainTask != null)
            {
                foreach (var info in AllInfos().Where(t => t.State == TaskState.Completed).ToList())
                {
                    info.GetReward();
                    ShowTaskDone(info);
                }
            }
            TaskEvent.EventOnMainBoardTaskSideListChange.Trigger();
        }

        /// <summary>
        /// The goal text of a task type (the TaskSpecify* strings).
        /// </summary>
        public string GetTaskName(TaskType type)
        {
            string key;
            switch (type)
            {
                case TaskType.Upgrade1:
                case TaskType.Upgrade2:
                case TaskType.Upgrade3:
                case TaskType.Upgrade4:
                    key = "TaskSPecifyUpgrade";
                    break;
                case TaskType.UpgradeManor:
                    key = "TaskSPecifyUpgradeManor";
                    break;
                case TaskType.UseMonument1:
                case TaskType.UseMonument2:
                case TaskType.UseMonument3:
                case TaskType.UseMonument4:
                    key = "TaskSpecifyUseMonument";
                    break;
                default:
                    key = "TaskSpecify" + type;
                    break;
            }
            return LocalizedUtil.T(key);
        }

        /// <summary>
        /// Leads the player to where the task is done: the board item it names (FindParam, or the
        /// task parameter) is centred; orders and the market open their dialogs.
        /// </summary>
        public void TaskFind(TaskInfo info)
        {
            if (info == null)
            {
                return;
            }
            int param = info.Data.FindParam;
            if (param <= 0)
            {
                int.TryParse(info.Data.TaskParam, out param);
            }
            FindTarget(info.Data.TaskType, param);
        }

        private void FindTarget(TaskType type, int param)
        {
            switch (type)
            {
                case TaskType.CompleteOrder:
                    UI.OrderDialog.Show();
                    return;
                case TaskType.PurchaseMarket:
                    Game.ShopDialog.Show(ShopNameType.MainShop, false);
                    return;
            }
            if (Game.SmoothFollow.Ins == null)
            {
                return;
            }
            foreach (var goods in Client.Ins.Book.MapGoods)
            {
                if (goods == null || goods.item == null)
                {
                    continue;
                }
                var itemInfo = goods.item.gameItemInfo;
                if (itemInfo.ID == param || (int)itemInfo.Type == param)
                {
                    Game.SmoothFollow.Ins.MoveToDropArea(goods.transform.position);
                    return;
                }
            }
        }

        /// <summary>
        /// Gives up to num circular tasks that are not in progress, picked at random.
        /// </summary>
        public void GetCircularTask(int num)
        {
            GiveRepeatTasks(_circularTasks, num, data => new CircularTaskInfo(data));
        }

        /// <summary>
        /// Gives up to num home circular tasks that are not in progress, picked at random.
        /// </summary>
        public void GetHomeCircularTask(int num)
        {
            GiveRepeatTasks(_homeCircularTasks, num, data => new HomeCircularTaskInfo(data));
        }

        /// <summary>
        /// Keeps the island's task bar filled with circular tasks once six fog areas are open:
        /// up to five tasks in all.
        /// </summary>
        public void GetOpenNewCirculayTask()
        {
            if (Client.Ins.MergeForest.allUnlockFogArea.Count < 6)
            {
                return;
            }
            int count = CurrentDoingTaskCount;
            if (count < 3)
            {
                GetCircularTask(2);
            }
            else if (count < 5)
            {
                GetCircularTask(1);
            }
        }

        /// <summary>
        /// A claimed circular task starts again from zero: its counter is cleared.
        /// </summary>
        public void ResetCompletedCircularTask(string key, CircularTaskInfo info)
        {
            CircularStatValue.Remove(key);
            MarkDirty();
        }

        public void ResetCompletedHomeCircularTask(string key)
        {
            CircularStatValue.Remove(key);
            MarkDirty();
        }

        private void GiveRepeatTasks<T>(Dictionary<int, T> tasks, int num, Func<TaskData, T> create) where T : TaskInfo
        {
            var free = tasks.Values.Where(t => t.State != TaskState.Doing && t.State != TaskState.Completed)
                .OrderBy(t => _random.Next()).Take(num).ToList();
            foreach (var old in free)
            {
                old.Disable();
                old.NotifyMark.SetParentNotify(null);
                var info = CreateInfo(create(old.Data));
                tasks[old.Data.ID] = (T)info;
                info.Enable();
                ShowNewTask(info);
            }
            if (free.Count > 0)
            {
                MarkDirty();
            }
        }

        private void RestoreRepeatTask<T>(Dictionary<int, T> tasks, int id, Func<int, T> create) where T : TaskInfo
        {
            if (!tasks.ContainsKey(id))
            {
                return;
            }
            var info = CreateInfo(create(id));
            tasks[id] = (T)info;
            info.State = TaskState.Doing;
        }

        /// <summary>
        /// After a load: the first tasks are given once; tasks in progress listen again (those
        /// whose goal was met while away complete now); tasks whose required task is done are
        /// given without a dialog.
        /// </summary>
        private void RestoreTasks()
        {
            if (!_initial)
            {
                _initial = true;
                foreach (var info in mainTaskInfos.Values)
                {
                    if (info.State == TaskState.Locked && info.ShowChecker == null && (info.Data.RequireTaskID ?? 0) == 0)
                    {
                        info.State = TaskState.Doing;
                    }
                }
            }
            foreach (var info in mainTaskInfos.Values)
            {
                if (info.State == TaskState.Locked && info.ShowChecker == null && IsRequireDone(info))
                {
                    info.State = TaskState.Doing;
                }
            }
            foreach (var info in AllInfos().Concat(DailyTaskList).ToList())
            {
                // A task finished but not yet rewarded when the game closed completes again.
                if (info.State == TaskState.Completed)
                {
                    info.State = TaskState.Doing;
                }
                if (info.State == TaskState.Doing)
                {
                    info.Enable();
                }
            }
            foreach (var info in mainTaskInfos.Values)
            {
                if (info.State == TaskState.Locked && info.ShowChecker != null && ((info.Data.RequireTaskID ?? 0) == 0 || IsRequireDone(info)))
                {
                    WaitToShow(info);
                }
            }
            RestoreNewbieCheckers();
        }

        /// <summary>
        /// A task whose row names a show condition (ShowType, e.g. a tutorial step) stays locked until the
        /// condition is met (at once if it was met before); then it is given and announced.
        /// </summary>
        private void WaitToShow(TaskInfo info)
        {
            var show = info.ShowChecker;
            show.OnTaskComplete += () =>
            {
                show.Enabled = false;
                info.Enable();
                ShowNewTask(info);
                MarkDirty();
            };
            show.Enabled = true;
        }

        private bool IsRequireDone(TaskInfo info)
        {
            int require = info.Data.RequireTaskID ?? 0;
            if (require == 0)
            {
                return false;
            }
            var pre = GetTaskInfo(require);
            return pre != null && pre.State == TaskState.Rewarded;
        }

        /// <summary>
        /// Closing a done dialog: the main tasks that required the finished one are given.
        /// </summary>
        private void OnTaskCompleteShow(ClientEvent e, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }
            int id = Convert.ToInt32(args[0]);
            foreach (var info in mainTaskInfos.Values.OrderBy(t => t.Data.ID).ToList())
            {
                if (info.State == TaskState.Locked && (info.Data.RequireTaskID ?? 0) == id)
                {
                    if (info.ShowChecker != null)
                    {
                        WaitToShow(info);
                        continue;
                    }
                    info.Enable();
                    ShowNewTask(info);
                }
            }
            MarkDirty();
        }

        /// <summary>
        /// The board reports a merge (EventOnMerge2) and a merge of five or more (EventOnMergeFive2) by the
        /// merged piece; the merge checkers count one merge (args[1]) under each doing task's parameter, as
        /// the other task events are raised, and then under the piece.
        /// </summary>
        private void OnMerge(ClientEvent e, object[] args)
        {
            bool five = e == TaskEvent.EventOnMergeFive2;
            var merge = five ? TaskEvent.EventOnMergeFive : TaskEvent.EventOnMerge;
            foreach (int param in GetDoingTaskAnyParam(five ? TaskType.MergeFive : TaskType.Merge))
            {
                merge.Trigger(param, 1);
            }
            merge.Trigger(args[0], 1);
        }

        private TaskInfo CreateInfo(TaskInfo info)
        {
            info.OnComplete += OnTaskInfoComplete;
            return info;
        }

        /// <summary>
        /// A main, decorate or circular task that reaches its goal is rewarded and shown in the
        /// done dialog (which grants the reward); without a task bar in the scene it stays
        /// completed until CheckAllTaskComplete. A daily task waits for the player to claim it.
        /// </summary>
        private void OnTaskInfoComplete(TaskInfo info)
        {
            MarkDirty();
            TaskEvent.EventOnMainBoardTaskSideListChange.Trigger();
            if (info is DailyTaskInfo)
            {
                TaskEvent.EventOnRefreshDailyTaskPrg.Trigger();
                return;
            }
            if (mainTask == null)
            {
                return;
            }
            info.GetReward();
            ShowTaskDone(info);
        }

        private void ShowTaskDone(TaskInfo info)
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                var dialog = SingleUiBehaviour<UI.TaskDoneDialog>.Ins;
                if (dialog != null)
                {
                    dialog.taskInfoList.Add(info);
                    TaskEvent.EventAddTaskDoneInDialog.Trigger();
                }
                else
                {
                    UI.TaskDoneDialog.Show(info.Data.ID, info.Data.TaskMode);
                }
            }, DialogType.First, "TaskDoneDialog");
        }

        /// <summary>
        /// The notice flies the task to the task bar, so it is shown only while there is one.
        /// </summary>
        private void ShowNewTask(TaskInfo info)
        {
            if (mainTask == null)
            {
                return;
            }
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                var dialog = SingleUiBehaviour<UI.NewTaskDialog>.Ins;
                if (dialog != null)
                {
                    dialog.taskInfoList.Add(info);
                    TaskEvent.EventAddTaskInDialog.Trigger();
                }
                else
                {
                    UI.NewTaskDialog.Show(info);
                }
            }, DialogType.First, "NewTaskDialog");
        }

        private IEnumerable<TaskInfo> AllInfos()
        {
            return mainTaskInfos.Values.Concat(_circularTasks.Values).Concat(_homeCircularTasks.Values);
        }

        private static void SetRewarded<T>(Dictionary<int, T> tasks, int id) where T : TaskInfo
        {
            if (tasks.TryGetValue(id, out var info))
            {
                info.State = TaskState.Rewarded;
            }
        }

        private static IEnumerable<int> RewardedIds<T>(IEnumerable<T> infos) where T : TaskInfo
        {
            return infos.Where(t => t.State == TaskState.Rewarded).Select(t => t.Data.ID);
        }

        private static IEnumerable<int> DoingIds<T>(IEnumerable<T> infos) where T : TaskInfo
        {
            return infos.Where(t => t.State == TaskState.Doing || t.State == TaskState.Completed).Select(t => t.Data.ID);
        }

        /// <summary>
        /// Back to the state of a new player before a save is read.
        /// </summary>
        private void ResetState()
        {
            foreach (var info in AllInfos().Concat(DailyTaskList).ToList())
            {
                info.Disable();
                info.NotifyMark.SetParentNotify(null);
                if (info.ShowChecker != null)
                {
                    info.ShowChecker.Enabled = false;
                }
            }
            foreach (var id in mainTaskInfos.Keys.ToList())
            {
                mainTaskInfos[id] = CreateInfo(new NormalTaskInfo(_taskDatas[id]));
            }
            foreach (var id in _circularTasks.Keys.ToList())
            {
                _circularTasks[id] = (CircularTaskInfo)CreateInfo(new CircularTaskInfo(_taskDatas[id]));
            }
            foreach (var id in _homeCircularTasks.Keys.ToList())
            {
                _homeCircularTasks[id] = (HomeCircularTaskInfo)CreateInfo(new HomeCircularTaskInfo(_taskDatas[id]));
            }
            NormalStatValue.Clear();
            CircularStatValue.Clear();
            DailyStatValue.Clear();
            DailyTaskList.Clear();
            DailyState.Clear();
            _initial = false;
            DisableNewbieCheckers();
        }

        private void MarkDirty()
        {
            Client.Ins.SetAndSaveLocalUploadTime(this);
        }

        #endregion

        #region Json helpers

        private static void ReadStat(JObject json, Dictionary<string, clong> stat)
        {
            foreach (JToken t in json)
            {
                stat[t.Name] = clong.Encode(t.OptLong());
            }
        }

        private static JObject WriteStat(Dictionary<string, clong> stat)
        {
            var json = new JObject();
            foreach (var kv in stat)
            {
                json[kv.Key] = kv.Value.Value;
            }
            return json;
        }

        private static JArray WriteInts(IEnumerable<int> values)
        {
            var array = new JArray();
            foreach (var v in values)
            {
                array.Add(v);
            }
            return array;
        }

        private static List<int> ReadInts(JArray array)
        {
            var list = new List<int>();
            foreach (JToken t in array)
            {
                list.Add(t.OptInt());
            }
            return list;
        }

        private static List<bool> ReadBools(JArray array)
        {
            var list = new List<bool>();
            foreach (JToken t in array)
            {
                list.Add(t.OptBool());
            }
            return list;
        }

        #endregion
    }
}
