/*
 * Exercises TaskChecker.CreateChecker and the checkers it returns. The tests cover what comes back
 * when no checker class fits, how an enabled checker adds up the amounts of its TaskEvent triggers
 * against the goal, and how a parameter filters events. Each test builds its own NormalTaskStat.
 */
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class TaskCheckerTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void CreateChecker_WithoutACheckerClass_NeverCompletesForATaskAndAtOnceForAShowType()
        {
            var stat = NormalTaskStat.Create();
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
            var stat = NormalTaskStat.Create();
            var checker = TaskChecker.CreateChecker(1, TaskType.CollectCoin, "", 100, stat);
            int completions = 0;
            checker.OnTaskComplete += () => completions++;
            checker.Enabled = true;

            TaskEvent.EventOnCollectCoin.Trigger(60);
            // A negative amount is not counted, so progress stays at 60 rather than dropping to
            // 55.
            TaskEvent.EventOnCollectCoin.Trigger(-5);
            Assert.Equal(60, checker.TaskProgress);
            Assert.Equal(0, completions);

            TaskEvent.EventOnCollectCoin.Trigger(40);
            // The goal of 100 is reached on the 40 trigger, and progress keeps counting to 110,
            // yet OnTaskComplete has fired just once.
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
            var stat = NormalTaskStat.Create();
            var checker = TaskChecker.CreateChecker(1, TaskType.Merge, "1201", 2, stat);
            checker.Enabled = true;

            TaskEvent.EventOnMerge.Trigger(1202, 1);
            TaskEvent.EventOnMerge.Trigger(1201, 1);
            Assert.Equal(1, checker.TaskProgress);
            // A matching event is also recorded in the stat as a long, under the type and the
            // parameter joined by an underscore.
            Assert.Equal(1, stat.GetStat("Merge_1201") is long l ? (int)l : -1);
        }
    }
}
