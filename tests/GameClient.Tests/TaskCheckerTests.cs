using System.Collections.Generic;
using XPlugin.Security.AntiCheatValue;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// A task stat store over a plain dictionary.
    /// </summary>
    internal sealed class MemoryTaskStat : ITaskStat
    {
        public Dictionary<string, clong> Root { get; } = new Dictionary<string, clong>();

        public void SetStat(string key, object value)
        {
            Root[key] = clong.Encode(System.Convert.ToInt64(value));
        }

        public object GetStat(string key)
        {
            return Root.TryGetValue(key, out var v) ? v.Value : 0L;
        }
    }

    internal sealed class TestTaskInfo : TaskInfo
    {
        private readonly ITaskStat _stat;

        public TestTaskInfo(TaskData data, ITaskStat stat) : base(data)
        {
            _stat = stat;
            CreateChecker();
        }

        protected override void CreateChecker()
        {
            TaskChecker = GameClient.TaskChecker.CreateChecker(Data.ID, Data.TaskType, Data.TaskParam, (int)Data.TaskNum, _stat);
        }
    }

    [Collection("Engine")]
    public class TaskCheckerTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void CreateChecker_PicksTheCheckerNamedAfterTheTaskType()
        {
            var stat = new MemoryTaskStat();
            var checker = TaskChecker.CreateChecker(7, TaskType.CollectCoin, "", 50, stat);

            Assert.IsType<CollectCoinChecker>(checker);
            Assert.Equal(7, checker.TaskID);
            Assert.Equal(50, checker.TaskGoal);
            Assert.Same(stat, checker.TaskStat);
            Assert.IsType<MergeChecker>(TaskChecker.CreateChecker(8, TaskType.Merge, "1201", 3, stat));
        }

        [Fact]
        public void CreateChecker_WithoutACheckerClass_NeverCompletesForATaskAndAtOnceForAShowType()
        {
            var stat = new MemoryTaskStat();
            var unknown = TaskChecker.CreateChecker(1, TaskType.Unknow, "", 5, stat);
            var show = TaskChecker.CreateChecker(1, "CameraMove", "[100001,1,1,10]", 1, stat);

            Assert.IsType<NullTaskChecker>(unknown);
            Assert.False(unknown.Check());
            Assert.IsType<DefaultTaskChecker>(show);
            Assert.True(show.Check());
        }

        [Fact]
        public void EnabledChecker_CountsItsEventsAndCompletesOnceAtTheGoal()
        {
            var stat = new MemoryTaskStat();
            var checker = TaskChecker.CreateChecker(1, TaskType.CollectCoin, "", 100, stat);
            int completions = 0;
            checker.OnTaskComplete += () => completions++;
            checker.Enabled = true;

            TaskEvent.EventOnCollectCoin.Trigger(60);
            TaskEvent.EventOnCollectCoin.Trigger(-5);
            Assert.Equal(60, checker.TaskProgress);
            Assert.Equal(0, completions);

            TaskEvent.EventOnCollectCoin.Trigger(40);
            TaskEvent.EventOnCollectCoin.Trigger(10);
            Assert.Equal(110, checker.TaskProgress);
            Assert.Equal(1, completions);

            checker.Enabled = false;
            TaskEvent.EventOnCollectCoin.Trigger(10);
            Assert.Equal(110, checker.TaskProgress);
        }

        [Fact]
        public void CheckerWithAParam_CountsOnlyMatchingEvents()
        {
            var stat = new MemoryTaskStat();
            var checker = TaskChecker.CreateChecker(1, TaskType.Merge, "1201", 2, stat);
            checker.Enabled = true;

            TaskEvent.EventOnMerge.Trigger(1202, 1);
            TaskEvent.EventOnMerge.Trigger(1201, 1);
            Assert.Equal(1, checker.TaskProgress);
            Assert.Equal(1, stat.GetStat("Merge_1201") is long l ? (int)l : -1);
        }

        [Fact]
        public void TaskInfo_GoesDoingCompletedRewarded_AndLightsItsRedPointMeanwhile()
        {
            var stat = new MemoryTaskStat();
            var reader = TestClient.Db(@"{""Task"": [
                [""ID"", ""Icon"", ""TaskMode"", ""RequireTask"", ""TaskType"", ""TaskParam"", ""TaskNum"", ""Currency""],
                [5, 1, 1, 0, ""UseCoin"", """", 30, """"]]}")["Task"].GetReader();
            Assert.True(reader.Read());
            var data = new TaskData(reader);
            var info = new TestTaskInfo(data, stat);
            var parent = new NotifyMark();
            info.NotifyMark.SetParentNotify(parent);
            TaskInfo completed = null;
            info.OnComplete += i => completed = i;

            Assert.Equal(TaskState.Locked, info.State);
            info.Enable();
            Assert.Equal(TaskState.Doing, info.State);
            info.GetReward((ok, rewards) => Assert.False(ok));

            TaskEvent.EventOnUseCoin.Trigger(30);
            Assert.Equal(TaskState.Completed, info.State);
            Assert.Same(info, completed);
            Assert.True(parent);
            Assert.Equal("30/30", info.ProgressStr);

            List<RewardItemInfo> got = null;
            info.GetReward((ok, rewards) => got = ok ? rewards : null);
            Assert.Equal(TaskState.Rewarded, info.State);
            Assert.NotNull(got);
            Assert.False(parent);
        }
    }
}
