using System.Collections.Generic;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The task module on the shipped Task table: a new day clears the daily tasks (main task 1 and the daily claims: Start_MainTaskTests, Start_DailyTaskTests).</summary>
    [Collection("Engine")]
    public class TaskModuleTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly TaskModule _tasks;

        public TaskModuleTests()
        {
            _tasks = _w.Client.Tasks;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void NewDay_ClearsTheDailyTasksAndTheirCounters()
        {
            var daily = JobsADaily.Today(_w);
            JobsADaily.Do(_w, daily[0]);
            daily[0].GetReward();
            Assert.Equal("1/3", _tasks.GetDailyTaskProgress());

            _tasks.ResetDailyTask();
            Assert.Empty(_tasks.DailyTaskList);
            Assert.Empty(_tasks.DailyStatValue);
            Assert.True(_tasks.RefreshNewDayDailyTask);
            Assert.Equal(1, _tasks.DailyIndex);

            var fresh = _tasks.GetDailyTask();
            Assert.Equal(3, fresh.Count);
            Assert.All(fresh, t => Assert.Equal(TaskState.Doing, t.State));
            Assert.All(fresh, t => Assert.Equal(0, t.Progress));
        }

        [Fact]
        public void ASecondTaskAddedToTheOpenDoneDialog_PaysOnlyItsOwnCoins()
        {
            // Task 1 pays 50 coins, task 2 80: they share one coin cell (as TaskModule.ShowTaskDone adds a task to the open dialog).
            long gold = _w.Gold;
            UI.TaskDoneDialog.Show(1, TaskMode.MainTask);
            Assert.Equal(gold + 50, _w.Gold);
            UI.TaskDoneDialog.Ins.taskInfoList.Add(_tasks.GetTaskInfo(2));
            TaskEvent.EventAddTaskDoneInDialog.Trigger();
            Assert.Equal(gold + 130, _w.Gold);
        }
    }

    /// <summary>Today's daily tasks (the shipped Misc draws three of the four daily rows of Task), done as the board reports them.</summary>
    internal static class JobsADaily
    {
        public static List<TaskInfo> Today(JobsAWorld w)
        {
            w.Client.Tasks.OpenDailyTask = true;
            var tasks = w.Client.Tasks.GetDailyTask();
            Assert.Equal(3, tasks.Count);
            return tasks;
        }

        /// <summary>The events the board raises for the task's goal: coins collected or spent, trees hit, orders eaten.</summary>
        public static void Do(JobsAWorld w, TaskInfo task)
        {
            int goal = (int)task.Data.TaskNum;
            switch (task.Data.TaskType)
            {
                case TaskType.CollectCoin:
                    w.Client.Player.AddCoinFly(goal);
                    break;
                case TaskType.UseCoin:
                    w.Give(ItemType.Gold, goal);
                    Assert.True(w.Client.Player.SpendCoin(goal));
                    break;
                case TaskType.HitTree:
                    for (int i = 0; i < goal; i++) TaskEvent.EventHitTree.Trigger(0);
                    break;
                default:
                    for (int i = 0; i < goal; i++) TaskEvent.EventOnCompleteOrder.Trigger(0);
                    break;
            }
        }
    }
}
