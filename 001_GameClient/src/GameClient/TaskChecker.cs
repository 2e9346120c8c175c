using System;
using UnityEngine;

namespace GameClient
{
    /// <summary>
    /// 任务检测器. One subclass per TaskType, named after it ("CollectCoin" -> CollectCoinChecker).
    /// A checker listens to its EventEnums while enabled, keeps its counters in the ITaskStat it
    /// was given (GetStat/SetStat) and is complete once TaskProgress reaches TaskGoal.
    /// </summary>
    public abstract class TaskChecker
    {
        /// <summary>
        /// Fired once when the progress reaches the goal.
        /// </summary>
        public event Action OnTaskComplete;

        public int TaskID { get; private set; }
        public string TaskParam { get; private set; }
        public ITaskStat TaskStat { get; private set; }

        protected int goal;
        protected bool enabled;
        protected bool completed;

        public abstract int TaskProgress { get; }

        public virtual int TaskGoal => goal;

        public virtual void SetTaskParam(string paramStr)
        {
        }

        protected virtual ClientEvent[] EventEnums => new ClientEvent[0];

        /// <summary>
        /// Subclasses count first and then call base, which shows the new count on the task rows
        /// and checks for completion.
        /// </summary>
        protected virtual void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            TaskEvent.EventOnMainBoardTaskSideListChange.Trigger();
            Check();
        }

        /// <summary>
        /// Whether a dynamic daily task of this type may be offered today.
        /// </summary>
        public virtual bool CheckDynamicDailyTaskShow()
        {
            return true;
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                foreach (var e in EventEnums)
                {
                    if (value)
                        e.Register(OnEvent);
                    else
                        e.Remove(OnEvent);
                }
                if (value)
                    Check();
            }
        }

        public virtual bool Check()
        {
            if (TaskProgress >= TaskGoal)
            {
                if (!completed)
                {
                    completed = true;
                    OnTaskComplete?.Invoke();
                }
            }
            else
            {
                completed = false;
            }
            return completed;
        }

        /// <summary>
        /// Called once the reward dialog of the finished task has been shown: the task lists drop
        /// finished tasks and show the next ones.
        /// </summary>
        public void RewardedUIDone()
        {
            Enabled = false;
            TaskEvent.EventOnTaskCompleteShow.Trigger(TaskID);
        }

        public void SetStat(string key, object value)
        {
            TaskStat.SetStat(key, value);
        }

        public object GetStat(string key)
        {
            return TaskStat.GetStat(key);
        }

        public T GetStat<T>(string key)
        {
            var val = GetStat(key);
            if (val != null)
                return (T)Convert.ChangeType(val, typeof(T));
            return default(T);
        }

        public static TaskChecker CreateChecker(int id, TaskType type, string param, int goal, ITaskStat stat)
        {
            TaskChecker checker = type == TaskType.Unknow ? null : Create(type.ToString());
            if (checker == null)
            {
                Debug.LogError("TaskChecker " + type + " not found! task " + id);
                checker = new NullTaskChecker();
            }
            return Init(checker, id, param, goal, stat);
        }

        /// <summary>
        /// For the show checkers: a show type with no checker class of its own is done at once.
        /// </summary>
        public static TaskChecker CreateChecker(int id, string type, string param, int goal, ITaskStat stat)
        {
            TaskChecker checker = string.IsNullOrEmpty(type) ? null : Create(type);
            if (checker == null)
            {
                checker = new DefaultTaskChecker();
            }
            return Init(checker, id, param, goal, stat);
        }

        private static TaskChecker Create(string name)
        {
            var baseType = typeof(TaskChecker);
            var t = baseType.Assembly.GetType(baseType.Namespace + "." + name + "Checker");
            if (t == null || !baseType.IsAssignableFrom(t) || t.IsAbstract)
                return null;
            return Activator.CreateInstance(t) as TaskChecker;
        }

        private static TaskChecker Init(TaskChecker checker, int id, string param, int goal, ITaskStat stat)
        {
            checker.TaskID = id;
            checker.TaskParam = param;
            checker.goal = goal;
            checker.TaskStat = stat ?? new NullTaskStat();
            if (!string.IsNullOrEmpty(param))
            {
                checker.SetTaskParam(param);
            }
            return checker;
        }
    }
}
