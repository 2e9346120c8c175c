using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 14: the first main task on the board's task list (the shipped Task: make piece 1101 three times), tracked and opened for details.</summary>
    [Collection("Engine")]
    public class JobsA_MainTaskTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly TaskItem _item;

        public JobsA_MainTaskTests()
        {
            _w.Ui();
            _w.EndFirstGuide();
            _item = _w.Build("TaskItem", "TaskItem").GetComponent<TaskItem>();
            _item.BindData(_w.Client.Tasks.GetTaskInfo(1));
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void MainTask_TracksItsPieces_AndOpensItsDetails()
        {
            Assert.Equal("0/3", _item.Amount.text);
            TaskEvent.EventOnCreatPiece.Trigger(1101);
            TaskEvent.EventOnCreatPiece.Trigger(1102);
            TaskEvent.EventOnCreatPiece.Trigger(1101);
            Assert.False(_item.DetectTaskCompleted());
            TaskEvent.EventOnCreatPiece.Trigger(1101);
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

    /// <summary>
    /// Job 15: today's daily tasks (the shipped Misc draws three of the four daily rows of Task), done
    /// as the board reports them and claimed from the daily task dialog.
    /// </summary>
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

    [Collection("Engine")]
    public class JobsA_DailyTaskTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly DailyTaskDialog _dialog;

        public JobsA_DailyTaskTests()
        {
            _w.Ui();
            _dialog = _w.Open<DailyTaskDialog>();
            // The row prefab the dialog clones (the prefab stand-in holds a blank object there).
            _dialog.DailyTaskItemPre = _w.Build("DailyTaskItem", "DailyTaskItem");
            _dialog.DailyTaskItemPre.SetActive(false);
            _dialog.TaskFinish.SetActive(false);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private DailyTaskItem Row(TaskInfo task)
        {
            var row = _w.Build("DailyTaskItem", "DailyTaskItem").GetComponent<DailyTaskItem>();
            row.BindData(task);
            return row;
        }

        [Fact]
        public void DailyTask_DoneThenReceived_PaysItsReward_AndAllDoneShowsTheFinish()
        {
            var tasks = JobsADaily.Today(_w);
            var row = Row(tasks[0]);
            Assert.True(row.Btn_Find.activeSelf);
            JobsADaily.Do(_w, tasks[0]);
            row.Fresh();
            Assert.True(row.Btn_Receive.activeSelf);

            var reward = tasks[0].GetTaskInfo()[0];
            var item = _w.Client.Item.FindItemByType((ItemType)reward.Data.ID);
            long had = item.NowAmount;
            row.OnClickReceive();
            Assert.Equal(TaskState.Rewarded, row.taskInfo.State);
            Assert.True(row.Reward.activeSelf);
            Assert.Equal(had + (int)reward.Amount, item.NowAmount);
            Assert.False(row.Btn_Receive.activeSelf);
            Assert.False(_dialog.TaskFinish.activeSelf);

            for (int i = 1; i < tasks.Count; i++)
            {
                var next = Row(tasks[i]);
                JobsADaily.Do(_w, tasks[i]);
                next.Fresh();
                next.OnClickReceive();
            }
            Assert.True(_dialog.TaskFinish.activeSelf);
        }
    }

    /// <summary>Job 15, top row: with every daily task claimed, today's tile claims its VIP exp from the server.</summary>
    [Collection("Engine")]
    public class JobsA_DailyTopRewardTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_DailyTopRewardTests()
        {
            _w.Ui();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TodaysTile_OnceEveryTaskIsClaimed_IsTakenFromTheServer()
        {
            var tasks = JobsADaily.Today(_w);
            _w.Open<DailyTaskDialog>();
            var tile = _w.Build("Today", "DailyRewardItem").GetComponent<DailyRewardItem>();
            var today = new TopTaskData(1, _w.Client.MergeForest.GetItemDataFromIdMap(100102), false, 1, 5);
            tile.BindData(today);
            Assert.False(tile.CanReceiveTitle.activeSelf);

            foreach (var task in tasks)
            {
                JobsADaily.Do(_w, task);
                task.GetReward();
            }
            tile.Fresh();
            Assert.True(tile.CanReceiveTitle.activeSelf);

            tile.Btn_Reward.onClick.Invoke();
            TestClient.Pump(() => today.IsReceived);
            Assert.Equal(TopTaskState.TODAYRECEIVED, today.GetTopTaskState());
            lock (GameServer.Store.Lock)
                Assert.Contains(GameServer.Store.S.Players.Values, u => u.Id == _w.Client.Player.Me.ID && u.DailyTaskDays.Contains(1));
        }
    }
}
