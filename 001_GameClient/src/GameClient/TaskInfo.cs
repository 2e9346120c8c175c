using System;
using System.Collections.Generic;

namespace GameClient
{
    /// <summary>
    /// 任务对象. A task row (Data) with its checker: Locked until enabled, Doing while its checker
    /// listens, Completed when the checker reaches the goal (its red point is lit), Rewarded once
    /// the reward is taken. Subclasses pick the stat store in CreateChecker.
    /// </summary>
    public abstract class TaskInfo
    {
        public TaskData Data;
        public TaskChecker TaskChecker;
        public TaskChecker ShowChecker;
        public TaskState State = TaskState.Locked;
        public NotifyMark NotifyMark = new NotifyMark();

        /// <summary>
        /// Fired when the task becomes Completed.
        /// </summary>
        public event Action<TaskInfo> OnComplete;

        protected bool enabled;

        protected TaskInfo(TaskData data)
        {
            Data = data;
        }

        protected abstract void CreateChecker();

        public int Icon => Data.Icon;

        public int Goal => TaskChecker != null ? TaskChecker.TaskGoal : 0;

        public int Progress
        {
            get
            {
                if (TaskChecker == null)
                    return 0;
                if (State == TaskState.Rewarded)
                    return Goal;
                return Math.Min(TaskChecker.TaskProgress, Goal);
            }
        }

        public string ProgressStr => Progress + "/" + Goal;

        public bool IsEnabled => enabled;

        public virtual void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            if (State == TaskState.Locked)
                State = TaskState.Doing;
            if (TaskChecker != null)
            {
                TaskChecker.OnTaskComplete += OnCheckerComplete;
                TaskChecker.Enabled = true;
            }
        }

        public virtual void Disable()
        {
            if (!enabled)
                return;
            enabled = false;
            if (TaskChecker != null)
            {
                TaskChecker.OnTaskComplete -= OnCheckerComplete;
                TaskChecker.Enabled = false;
            }
        }

        private void OnCheckerComplete()
        {
            if (State != TaskState.Doing)
                return;
            State = TaskState.Completed;
            NotifyMark.ChangeNotify(true);
            OnComplete?.Invoke(this);
        }

        /// <summary>
        /// Takes the reward of a completed task: the task becomes Rewarded and onDone gets true and
        /// the reward list (the caller shows and grants it). Any other state gives false and null.
        /// </summary>
        public virtual void GetReward(Action<bool, List<RewardItemInfo>> onDone = null)
        {
            if (State != TaskState.Completed)
            {
                onDone?.Invoke(false, null);
                return;
            }
            State = TaskState.Rewarded;
            NotifyMark.ChangeNotify(false);
            onDone?.Invoke(true, GetTaskInfo());
        }

        /// <summary>
        /// The rewards of the task.
        /// </summary>
        public List<RewardItemInfo> GetTaskInfo()
        {
            return Data.RewardList;
        }
    }
}
