using System;
using System.Linq;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 14: a main task on the board's task list, tracked and opened for details.</summary>
    [Collection("Engine")]
    public class JobsA_MainTaskTests : System.IDisposable
    {
        private const string Tables = @"""Task"": [[""ID"", ""Icon"", ""TaskMode"", ""RequireTask"", ""TaskType"", ""TaskParam"", ""TaskNum"", ""Currency""],
                [1, 1, 1, 0, ""CollectCoin"", """", 3, ""1#100""], [2, 1, 1, 1, ""UseCoin"", """", 5, ""2#5""]]";

        private readonly JobsAWorld _w = new JobsAWorld(Tables, "Player", "Guide", "Tasks");
        private readonly TaskItem _item;

        public JobsA_MainTaskTests()
        {
            _w.NewSave("Guide", "Tasks");
            _w.Ui();
            _item = _w.Build("TaskItem", "TaskItem").GetComponent<TaskItem>();
            _item.BindData(_w.Client.Tasks.GetTaskInfo(1));
        }

        public void Dispose()
        {
            _w.Client.Tasks.Destroy();
            _w.Dispose();
        }

        [Fact]
        public void MainTask_TracksCollectedCoins_AndOpensItsDetails()
        {
            Assert.Equal("0/3", _item.Amount.text);
            _w.Client.Player.AddCoinFly(2);
            Assert.False(_item.DetectTaskCompleted());
            _w.Client.Player.AddCoinFly(5);
            Assert.True(_item.DetectTaskCompleted());

            _item.OnClickCheck();
            Assert.True(TaskInfoDialog.Ins != null);
            Assert.Equal("3/3", TaskInfoDialog.Ins.TaskAmount.text);
        }

        [Fact]
        public void MainTask_DetailsStayShutDuringAGuide()
        {
            _w.Client.Guide.Guide2.IsActive = true;
            _item.OnClickCheck();
            Assert.True(TaskInfoDialog.Ins == null);
        }
    }

    /// <summary>Job 15: the daily tasks from the task list's daily button: each goal done the way play does it, its reward
    /// claimed from its row; with all claimed, today's tile takes its VIP exp from the server.</summary>
    public class Start_DailyTaskTests : IDisposable
    {
        /// <summary>What play does towards a daily goal (the events the coin pickup, the spend, the chop and the order raise).</summary>
        static void Play(TaskInfo task)
        {
            int goal = (int)task.Goal;
            switch (task.Data.TaskType)
            {
                case TaskType.CollectCoin:
                    Client.Ins.Player.AddCoinFly(goal);
                    break;
                case TaskType.UseCoin:
                    Client.Ins.Player.AddCoinFly(goal);
                    Assert.True(Client.Ins.Player.SpendCoin(goal));
                    break;
                default:
                    var ev = task.Data.TaskType == TaskType.HitTree ? TaskEvent.EventHitTree : TaskEvent.EventOnCompleteOrder;
                    for (int i = 0; i < goal; i++)
                        foreach (int param in Client.Ins.Tasks.GetDoingTaskAnyParam(task.Data.TaskType)) ev.Trigger(param);
                    break;
            }
        }

        [Fact]
        public void EachGoalDoneAndClaimed_ThenTodaysTileTakesItsVipExp()
        {
            IslandStart.Boot();
            IslandStart.PastTutorial();
            // The guide that opens the daily tasks was played.
            Client.Ins.Tasks.OpenDailyTask = true;
            UI.MainDialog.Ins.mainTask.OnBtnDailyTaskClick();
            Assert.True(IslandStart.Until(() => DailyTaskDialog.Ins != null), "no daily tasks");
            var rows = IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Where(r => r.taskInfo != null).ToArray();
            Assert.Equal(3, rows.Length);
            Assert.All(rows, r => Assert.True(r.Btn_Find.activeSelf));
            var today = IslandStart.Rows<DailyRewardItem>(DailyTaskDialog.Ins).Last(t => t.TodayTitle.activeSelf);
            // Today's tile can't be taken before every task is claimed.
            Assert.False(Client.Ins.Tasks.GetDailyReward());

            // The goals are done on the board, the dialog closed; reopened, each row offers its reward.
            var tasks = rows.Select(r => r.taskInfo).ToList();
            DailyTaskDialog.Ins.OnClickBack();
            Assert.True(IslandStart.Until(() => DailyTaskDialog.Ins == null), "the dialog stayed");
            foreach (var task in tasks) Play(task);
            UI.MainDialog.Ins.mainTask.OnBtnDailyTaskClick();
            Assert.True(IslandStart.Until(() => DailyTaskDialog.Ins != null && IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Count(r => r.taskInfo != null) == 3), "no daily tasks");
            today = IslandStart.Rows<DailyRewardItem>(DailyTaskDialog.Ins).Last(t => t.TodayTitle.activeSelf);
            foreach (var task in tasks)
            {
                var row = IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Last(r => r.taskInfo == task);
                Assert.True(row.Btn_Receive.activeSelf, task.Data.TaskType + " not done");
                long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;
                row.OnClickReceive();
                Assert.Equal(TaskState.Rewarded, task.State);
                Assert.True(IslandStart.Coins > coins || IslandStart.Diamonds > diamonds);
            }
            Assert.True(DailyTaskDialog.Ins.TaskFinish.activeSelf);
            Assert.True(today.CanReceiveTitle.activeSelf);

            today.Btn_Reward.onClick.Invoke();
            Assert.True(IslandStart.Until(() => today.Finish.activeSelf), "today's tile was never taken");
            lock (GameServer.Store.Lock)
                Assert.NotEmpty(GameServer.Store.Get(Client.Ins.Player.ID).DailyTaskDays);

            IslandStart.Restart();
            Assert.True(Client.Ins.Tasks.DetectDailyRewardFinish());
            Assert.True(Client.Ins.Tasks.GetDailyFinishReward);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
