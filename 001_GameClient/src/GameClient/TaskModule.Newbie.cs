using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using XUI;

namespace GameClient
{
    /// <summary>
    /// 新手任务. Rows of the NewbieTask table (NewbieTaskInfo, plus the TaskType and TaskParam its
    /// checker counts) grouped into tiers by Level, the player level that opens the tier. They
    /// start counting when the tutorial unlocks them (UnlockNewbieTask); each finished task is
    /// claimed on its own, and a tier whose tasks are all claimed gives its chest (the
    /// NewbieTaskReward row of that Level). When every chest is taken the beginner tasks end.
    /// </summary>
    public partial class TaskModule
    {
        /// <summary>
        /// Tier levels, ascending.
        /// </summary>
        public int[] newbieTaskLevels = new int[0];

        /// <summary>
        /// Chest of each tier: [ChargeEnum, amount] pairs.
        /// </summary>
        public Dictionary<int, int[][]> newbieRewards = new Dictionary<int, int[][]>();

        /// <summary>
        /// Whether the chest of each tier was taken.
        /// </summary>
        public Dictionary<int, bool> newbieRewardGets = new Dictionary<int, bool>();

        private readonly List<NewbieTaskInfo> _newbieTasks = new List<NewbieTaskInfo>();
        private readonly Dictionary<int, KeyValuePair<TaskType, string>> _newbieTaskTypes = new Dictionary<int, KeyValuePair<TaskType, string>>();
        private readonly Dictionary<int, TaskChecker> _newbieCheckers = new Dictionary<int, TaskChecker>();
        private bool _isNewbieTaskUnlock;
        private bool _isNewbieTaskEnd;

        private void InitNewbieData(JsonLiteDB db)
        {
            var reader = db["NewbieTask"].GetReader();
            while (reader.Read())
            {
                var info = new NewbieTaskInfo(reader);
                Enum.TryParse(reader["TaskType"].OptString(), out TaskType type);
                _newbieTaskTypes[info.id] = new KeyValuePair<TaskType, string>(type, reader["TaskParam"].OptString());
                _newbieTasks.Add(info);
            }
            newbieTaskLevels = _newbieTasks.Select(t => t.level).Distinct().OrderBy(l => l).ToArray();
            foreach (var level in newbieTaskLevels)
            {
                newbieRewardGets[level] = false;
                newbieRewards[level] = new int[0][];
            }
            var rewardReader = db["NewbieTaskReward"].GetReader();
            while (rewardReader.Read())
            {
                int level = rewardReader["Level"].OptInt();
                var pairs = new List<int[]>();
                foreach (var pair in rewardReader["Rewards"].OptString().Split('|'))
                {
                    var parts = pair.Split('#');
                    if (parts.Length == 2 && int.TryParse(parts[0], out int type) && int.TryParse(parts[1], out int num))
                        pairs.Add(new[] { type, num });
                }
                newbieRewards[level] = pairs.ToArray();
            }
        }

        public bool IsNewbieTaskEnd()
        {
            return _isNewbieTaskEnd;
        }

        /// <summary>
        /// Called by the tutorial: the beginner tasks start counting.
        /// </summary>
        public void UnlockNewbieTask()
        {
            if (_isNewbieTaskUnlock)
                return;
            _isNewbieTaskUnlock = true;
            foreach (var info in _newbieTasks)
            {
                if (info.state == TaskState.Locked)
                    info.state = TaskState.Doing;
            }
            RestoreNewbieCheckers();
            ActivityModule.SetLongTermActivity(ActivityType.NewbieTask);
            MarkDirty();
        }

        /// <summary>
        /// After all data is loaded: ends the beginner tasks once every chest is taken, otherwise
        /// makes sure the unlocked tasks are counting.
        /// </summary>
        public void CheckNewbieTaskModuleState()
        {
            if (!_isNewbieTaskEnd && _isNewbieTaskUnlock &&
                newbieTaskLevels.All(l => newbieRewardGets.TryGetValue(l, out var got) && got))
            {
                _isNewbieTaskEnd = true;
                MarkDirty();
            }
            if (_isNewbieTaskEnd)
                DisableNewbieCheckers();
            else
                RestoreNewbieCheckers();
            // The activity panel's beginner-task tab shows while the unlocked tasks last.
            if (_isNewbieTaskUnlock && !_isNewbieTaskEnd)
                ActivityModule.SetLongTermActivity(ActivityType.NewbieTask);
            else
                ActivityModule.RemoveActivity(ActivityType.NewbieTask);
        }

        /// <summary>
        /// Per tier level: [claimed tasks, tasks].
        /// </summary>
        public Dictionary<int, int[]> GetNewbieTaskProgress()
        {
            var progress = new Dictionary<int, int[]>();
            foreach (var level in newbieTaskLevels)
            {
                var tasks = _newbieTasks.Where(t => t.level == level).ToList();
                progress[level] = new[] { tasks.Count(t => t.state == TaskState.Rewarded), tasks.Count };
            }
            return progress;
        }

        /// <summary>
        /// Per tier, in newbieTaskLevels order: whether a task of it can be claimed.
        /// </summary>
        public bool[] CheckAllNewbieTaskHaveComplete()
        {
            return newbieTaskLevels.Select(l => _newbieTasks.Any(t => t.level == l && t.state == TaskState.Completed)).ToArray();
        }

        public Dictionary<int, List<NewbieTaskInfo>> GetNewbieTaskInfosByLevel()
        {
            var dic = new Dictionary<int, List<NewbieTaskInfo>>();
            foreach (var level in newbieTaskLevels)
                dic[level] = _newbieTasks.Where(t => t.level == level).ToList();
            return dic;
        }

        /// <summary>
        /// Claims a finished beginner task; its rewards fly from the given transform.
        /// </summary>
        public void NewbieTaskGetReward(int taskId, Transform from)
        {
            var info = _newbieTasks.Find(t => t.id == taskId);
            if (info == null || info.state != TaskState.Completed)
                return;
            info.state = TaskState.Rewarded;
            GiveCharges(info.rewards.Select(kv => new[] { (int)kv.Key, kv.Value }), from);
            MarkDirty();
        }

        /// <summary>
        /// Takes the chest of a tier whose tasks are all claimed.
        /// </summary>
        public void GetNewbieReward(int level, Transform from)
        {
            if (newbieRewardGets.TryGetValue(level, out var got) && got)
                return;
            var progress = GetNewbieTaskProgress();
            if (!progress.TryGetValue(level, out var p) || p[0] != p[1])
                return;
            newbieRewardGets[level] = true;
            newbieRewards.TryGetValue(level, out var rewards);
            GiveCharges(rewards ?? new int[0][], from);
            CheckNewbieTaskModuleState();
            MarkDirty();
        }

        /// <summary>
        /// Leads the player to where the beginner task is done, closing the activity pages.
        /// </summary>
        public void NewbieTaskJump(int taskId)
        {
            if (!_newbieTaskTypes.TryGetValue(taskId, out var type))
                return;
            UIMod<UI.ModMenu>.Ins.BackTo(UI.MainDialog.mainDialogUIGroup, true);
            int.TryParse(type.Value, out int param);
            FindTarget(type.Key, param);
        }

        /// <summary>
        /// Board items are gathered into one reward dialog; currencies fly from the transform.
        /// </summary>
        private void GiveCharges(IEnumerable<int[]> rewards, Transform from)
        {
            var items = new List<ChargeEnum>();
            var amounts = new List<int>();
            foreach (var r in rewards)
            {
                if (Client.Ins.MergeForest.IsItem(r[0]))
                {
                    items.Add((ChargeEnum)r[0]);
                    amounts.Add(r[1]);
                }
                else
                {
                    Client.Ins.Shop.GiveOutRewards((ChargeEnum)r[0], r[1], from);
                }
            }
            if (items.Count > 0)
                Client.Ins.Shop.GiveOutItemRewards(items, amounts);
        }

        private void RestoreNewbie(bool unlock, bool end, List<int> states, List<int> completes, List<bool> rewardGets)
        {
            _isNewbieTaskUnlock = unlock;
            _isNewbieTaskEnd = end;
            for (int i = 0; i < _newbieTasks.Count; i++)
            {
                var info = _newbieTasks[i];
                info.state = i < states.Count ? (TaskState)states[i] : (unlock ? TaskState.Doing : TaskState.Locked);
                info.complete = i < completes.Count ? completes[i] : 0;
            }
            for (int i = 0; i < newbieTaskLevels.Length; i++)
                newbieRewardGets[newbieTaskLevels[i]] = i < rewardGets.Count && rewardGets[i];
        }

        /// <summary>
        /// Each unfinished task counts through its own checker; the checker's counter is the
        /// task's complete value.
        /// </summary>
        private void RestoreNewbieCheckers()
        {
            if (!_isNewbieTaskUnlock || _isNewbieTaskEnd)
                return;
            foreach (var info in _newbieTasks)
            {
                if (info.state != TaskState.Doing || _newbieCheckers.ContainsKey(info.id))
                    continue;
                var type = _newbieTaskTypes[info.id];
                var target = info;
                var checker = TaskChecker.CreateChecker(info.id, type.Key, type.Value, info.goal, new NewbieTaskStat(info));
                checker.OnTaskComplete += () => OnNewbieTaskComplete(target);
                _newbieCheckers[info.id] = checker;
                checker.Enabled = true;
            }
        }

        private void OnNewbieTaskComplete(NewbieTaskInfo info)
        {
            if (info.state != TaskState.Doing)
                return;
            info.complete = info.goal;
            info.state = TaskState.Completed;
            if (_newbieCheckers.TryGetValue(info.id, out var checker))
            {
                checker.Enabled = false;
                _newbieCheckers.Remove(info.id);
            }
            MarkDirty();
        }

        private void DisableNewbieCheckers()
        {
            foreach (var checker in _newbieCheckers.Values)
                checker.Enabled = false;
            _newbieCheckers.Clear();
        }

        /// <summary>
        /// The counter store of one beginner task: whatever key its checker uses, the value is the
        /// task's complete count (capped at its goal).
        /// </summary>
        private class NewbieTaskStat : ITaskStat
        {
            private readonly NewbieTaskInfo _info;

            public NewbieTaskStat(NewbieTaskInfo info)
            {
                _info = info;
            }

            public Dictionary<string, XPlugin.Security.AntiCheatValue.clong> Root
            {
                get { return new Dictionary<string, XPlugin.Security.AntiCheatValue.clong>(); }
            }

            public void SetStat(string key, object value)
            {
                _info.complete = Math.Min(Convert.ToInt32(value), _info.goal);
            }

            public object GetStat(string key)
            {
                return _info.complete;
            }
        }
    }
}
