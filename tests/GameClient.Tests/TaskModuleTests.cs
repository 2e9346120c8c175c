using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class TaskModuleTests : System.IDisposable
    {
        private const string Tables = @"{
            ""Item"": [
                [""ItemType"", ""ID"", ""ItemID"", ""InitAmount"", ""MaxAmount"", ""DPrice"", ""Name""],
                [1, 1, 1, 0, 999999, 0, ""Gold""],
                [2, 2, 2, 0, 999999, 0, ""Diamond""]
            ],
            ""Task"": [
                [""ID"", ""Icon"", ""TaskMode"", ""RequireTask"", ""TaskType"", ""TaskParam"", ""TaskNum"", ""Currency""],
                [1, 1, 1, 0, ""CollectCoin"", """", 3, ""1#100""],
                [2, 1, 1, 1, ""UseCoin"", """", 5, ""2#5""],
                [101, 1, 3, 0, ""CollectCoin"", """", 2, ""1#10""],
                [102, 1, 3, 0, ""UseCoin"", """", 4, ""1#10""]
            ]
        }";

        private readonly TestClient _client = new TestClient();
        private readonly TaskModule _tasks;

        public TaskModuleTests()
        {
            var db = TestClient.Db(Tables);
            Client.Ins.Item.InitData(db, new JObject(), null);
            _tasks = Client.Ins.Tasks;
            _tasks.InitData(db, new JObject(), null);
            _tasks.Ready();
            _tasks.InitJson(new JObject());
        }

        public void Dispose()
        {
            _tasks.Destroy();
            _client.Dispose();
        }

        [Fact]
        public void MainTask_CompletesThroughItsChecker_AndGrantsItsReward()
        {
            var task = _tasks.GetTaskInfo(1);
            Assert.Equal(TaskState.Doing, task.State);
            Assert.Equal(TaskState.Locked, _tasks.GetTaskInfo(2).State);

            TaskEvent.EventOnCollectCoin.Trigger(2);
            Assert.Equal("2/3", task.ProgressStr);
            TaskEvent.EventOnCollectCoin.Trigger(1);
            Assert.Equal(TaskState.Completed, task.State);
            Assert.True(_tasks.TaskNotifyMark.IsNotify);

            bool granted = false;
            List<RewardItemInfo> rewards = null;
            task.GetReward((ok, list) => { granted = ok; rewards = list; });
            Assert.True(granted);
            Assert.Equal(TaskState.Rewarded, task.State);
            Assert.Single(rewards);
            Assert.Equal(1, rewards[0].Data.ID);
            Assert.Equal(100, (int)rewards[0].Amount);

            // Closing the done dialog gives the task that required this one.
            task.TaskChecker.RewardedUIDone();
            Assert.Equal(TaskState.Doing, _tasks.GetTaskInfo(2).State);
            Assert.True(_tasks.ToJsonValue()["Main"]["1"].OptInt() == (int)TaskState.Rewarded);
        }

        [Fact]
        public void NewDay_ClearsTheDailyTasksAndTheirCounters()
        {
            _tasks.OpenDailyTask = true;
            var daily = _tasks.GetDailyTask();
            Assert.Equal(2, daily.Count);
            TaskEvent.EventOnCollectCoin.Trigger(2);
            var done = _tasks.DailyTaskList.Find(t => t.Data.ID == 101);
            Assert.Equal(TaskState.Completed, done.State);
            done.GetReward();
            Assert.Equal("1/2", _tasks.GetDailyTaskProgress());

            _tasks.ResetDailyTask();
            Assert.Empty(_tasks.DailyTaskList);
            Assert.Empty(_tasks.DailyStatValue);
            Assert.True(_tasks.RefreshNewDayDailyTask);
            Assert.Equal(1, _tasks.DailyIndex);

            var fresh = _tasks.GetDailyTask();
            Assert.Equal(2, fresh.Count);
            Assert.All(fresh, t => Assert.Equal(TaskState.Doing, t.State));
            Assert.All(fresh, t => Assert.Equal(0, t.Progress));
        }
    }
}
