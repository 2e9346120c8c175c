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
            // A row of the main screen's task list (its template "UI/MergeForest/TaskItem").
            _item = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("UI/MergeForest/TaskItem"), _w.Build("TaskList").transform)).GetComponent<TaskItem>();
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
            _w.Ui();
            _dialog = _w.Open<DailyTaskDialog>();
            _dialog.TaskFinish.SetActive(false);
            // Its rows, as its show lists them.
            _dialog.RefreshTask();
        }

        public void Dispose()
        {
            _w.Client.Tasks.Destroy();
            _w.Dispose();
        }

        private DailyTaskItem Row(int id)
        {
            return System.Array.Find(_dialog.CreateTaskPos.GetComponentsInChildren<DailyTaskItem>(), r => r.taskInfo.Data.ID == id);
        }

        [Fact]
        public void DailyTask_DoneThenReceived_PaysItsReward_AndAllDoneShowsTheFinish()
        {
            var coins = Row(101);
            Assert.True(coins.Btn_Find.activeSelf);
            _w.Client.Player.AddCoinFly(4);
            coins.Fresh();
            Assert.True(coins.Btn_Receive.activeSelf);

            coins.OnClickReceive();
            Assert.Equal(TaskState.Rewarded, coins.taskInfo.State);
            Assert.True(coins.Reward.activeSelf);
            Assert.Equal(14, _w.Gold);
            Assert.False(coins.Btn_Receive.activeSelf);
            Assert.False(_dialog.TaskFinish.activeSelf);

            var spend = Row(102);
            _w.Client.Player.SpendCoin(4);
            spend.Fresh();
            spend.OnClickReceive();
            Assert.Equal(3, _w.Diamond);
            Assert.True(_dialog.TaskFinish.activeSelf);
        }
    }

    /// <summary>Job 15, top row: with every daily task claimed, today's tile claims its VIP exp from the server.</summary>
    [Collection("Engine")]
    public class JobsA_DailyTopRewardTests : System.IDisposable
    {
        private const string Tables = @"""Task"": [[""ID"", ""Icon"", ""TaskMode"", ""RequireTask"", ""TaskType"", ""TaskParam"", ""TaskNum"", ""Currency""],
                [101, 1, 3, 0, ""CollectCoin"", """", 2, ""1#10""]],";

        private readonly JobsAWorld _w = new JobsAWorld(Tables + JobsAWorld.MergeItemTable(@"""MaterialWood"", 7001, ""Wood1"", 1, 3, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0") + "," +
            JobsAWorld.VipTable("0,0,0,0,0,0,0,0,0,0,0,0", "1,10,0,0,0,0,0,0,0,0,0,0"), "Player", "VIP", "Shop", "MergeForest", "Guide", "Tasks");

        public JobsA_DailyTopRewardTests()
        {
            _w.NewSave("Guide", "Tasks");
            _w.Vip(0);
            _w.Ui();
            TestServer.Login(_w.Client, "daily");
            _w.Client.Tasks.OpenDailyTask = true;
        }

        public void Dispose()
        {
            _w.Client.Tasks.Destroy();
            _w.Dispose();
        }

        [Fact]
        public void TodaysTile_OnceEveryTaskIsClaimed_IsTakenFromTheServer()
        {
            var dialog = _w.Open<DailyTaskDialog>();
            // A day tile as the dialog's show makes it from its template.
            var tile = ((GameObject)Object.Instantiate(dialog.DailyRewardItemPre, dialog.CreateRewardPos)).GetComponent<DailyRewardItem>();
            var today = new TopTaskData(1, _w.Client.MergeForest.GetItemDataFromIdMap(7001), false, 1, 5);
            tile.BindData(today);
            Assert.False(tile.CanReceiveTitle.activeSelf);

            var task = _w.Client.Tasks.GetDailyTask()[0];
            _w.Client.Player.AddCoinFly(2);
            task.GetReward();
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
