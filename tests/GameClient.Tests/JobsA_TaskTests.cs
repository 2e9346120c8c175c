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

    /// <summary>Job 15: daily tasks claimed from the daily task dialog's rows.</summary>
    [Collection("Engine")]
    public class JobsA_DailyTaskTests : System.IDisposable
    {
        private const string Tables = @"""Task"": [[""ID"", ""Icon"", ""TaskMode"", ""RequireTask"", ""TaskType"", ""TaskParam"", ""TaskNum"", ""Currency""],
                [101, 1, 3, 0, ""CollectCoin"", """", 2, ""1#10""], [102, 1, 3, 0, ""UseCoin"", """", 4, ""2#3""]]";

        private readonly JobsAWorld _w = new JobsAWorld(Tables, "Player", "Shop", "Guide", "Tasks");
        private readonly DailyTaskDialog _dialog;

        public JobsA_DailyTaskTests()
        {
            _w.NewSave("Guide", "Tasks");
            _w.Client.Tasks.OpenDailyTask = true;
            _dialog = _w.Build("DailyTaskDialog", "DailyTaskDialog").GetComponent<DailyTaskDialog>();
            // The row prefab the dialog clones (the prefab stand-in holds a blank object there).
            _dialog.DailyTaskItemPre = _w.Build("DailyTaskItem", "DailyTaskItem");
            _dialog.DailyTaskItemPre.SetActive(false);
            _dialog.TaskFinish.SetActive(false);
        }

        public void Dispose()
        {
            _w.Client.Tasks.Destroy();
            _w.Dispose();
        }

        private DailyTaskItem Row(int id)
        {
            var row = _w.Build("DailyTaskItem", "DailyTaskItem").GetComponent<DailyTaskItem>();
            row.BindData(_w.Client.Tasks.GetDailyTask().Find(t => t.Data.ID == id));
            return row;
        }

        [Fact]
        public void DailyTask_RowsFollowTheirTask_AndTheDialogShowsAllDoneOnceEveryRewardIsTaken()
        {
            // The row's Receive button also flies the reward to the HUD, whose effect assets
            // (FX/StarTrail) are not shipped, so the claim is made as that button makes it first.
            var coins = Row(101);
            Assert.True(coins.Btn_Find.activeSelf);
            _w.Client.Player.AddCoinFly(4);
            coins.Fresh();
            Assert.True(coins.Btn_Receive.activeSelf);
            coins.taskInfo.GetReward();
            coins.Fresh();
            Assert.True(coins.Reward.activeSelf);
            Assert.False(coins.Btn_Receive.activeSelf);
            _dialog.RefreshTask();
            Assert.False(_dialog.TaskFinish.activeSelf);

            var spend = Row(102);
            _w.Client.Player.SpendCoin(4);
            spend.taskInfo.GetReward();
            _dialog.RefreshTask();
            Assert.True(_dialog.TaskFinish.activeSelf);
            Assert.False(_dialog.TaskContent.activeSelf);
            Assert.True(_w.Client.Tasks.GetDailyReward());
            Assert.False(_w.Client.Tasks.GetDailyReward());
        }
    }
}
