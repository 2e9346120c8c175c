using Xunit;

namespace GameClient.Tests
{
    public class AutoRestoreValueTests
    {
        private sealed class ClockValue : AutoRestoreValue
        {
            public long Now;
            public int DailyLimit;
            public override long NowTime => Now;
            protected override int oneDayRestoreLimit => DailyLimit;

            public ClockValue(bool canOverflow, int max, int restoreTime) : base(canOverflow, max, restoreTime)
            {
            }

            public void NewDay()
            {
                ResetTodayRestored();
            }
        }

        [Fact]
        public void GainsOnePointPerRestoreTime_UpToTheMax()
        {
            var v = new ClockValue(false, 10, 60) { Now = 1000 };
            v.SetValue(7, 1000, false);

            v.Now = 1059;
            Assert.Equal(7, v.NowValue);
            Assert.Equal(1, v.RestoreNextTime);
            Assert.Equal(1 + 2 * 60, v.RestoreAllTime);

            v.Now = 1000 + 125;
            Assert.Equal(9, v.NowValue);
            Assert.True(v.IsRestoring);

            v.Now = 1000 + 3600;
            Assert.Equal(10, v.NowValue);
            Assert.False(v.IsRestoring);
            Assert.Equal(0, v.RestoreAllTime);
        }

        [Fact]
        public void LoadingASavedValue_AddsThePointsEarnedSinceItsTime()
        {
            var v = new ClockValue(false, 100, 300) { Now = 10000 };
            v.SetValue(20, 10000 - 3 * 300 - 100, true);

            Assert.Equal(23, v.NowValue);
            Assert.Equal(200, v.RestoreNextTime);
            Assert.Equal(23, v.ToJson()["Amount"].OptInt());
            Assert.Equal(23, v.ToProtobuf().Amount);
        }

        [Fact]
        public void Overflow_IsKeptOnlyWhenAllowed_AndStopsRestoring()
        {
            var over = new ClockValue(true, 10, 60) { Now = 0 };
            over.SetValue(9, 0, false);
            over.ChangeValue(5);
            Assert.Equal(14, over.NowValue);
            over.Now = 6000;
            Assert.Equal(14, over.NowValue);

            var capped = new ClockValue(false, 10, 60) { Now = 0 };
            capped.SetValue(9, 0, false);
            capped.ChangeValue(5);
            Assert.Equal(10, capped.NowValue);
        }

        [Fact]
        public void DailyLimit_StopsRestoringUntilTheNextDay()
        {
            var v = new ClockValue(false, 50, 10) { Now = 0, DailyLimit = 3 };
            v.SetValue(0, 0, false);

            v.Now = 1000;
            Assert.Equal(3, v.NowValue);
            Assert.False(v.IsRestoring);

            v.NewDay();
            v.Now = 1020;
            Assert.Equal(5, v.NowValue);
        }

        [Fact]
        public void Spending_FromFull_StartsTheRestoreClockNow()
        {
            var v = new ClockValue(false, 10, 60) { Now = 0 };
            v.SetValue(10, 0, false);
            int seen = -1;
            v.OnChange += (oldValue, newValue, ani, refresh) => seen = newValue;

            v.Now = 5000;
            v.ChangeValue(-4);
            Assert.Equal(6, seen);
            Assert.Equal(60, v.RestoreNextTime);
            v.Now = 5060;
            Assert.Equal(7, v.NowValue);
        }
    }

    public class LevelModelTests
    {
        private sealed class TableLevel : LevelModel
        {
            // Total exp to reach level 1..5.
            private static readonly int[] Totals = { 0, 0, 100, 300, 600, 1000 };

            public TableLevel(int level, int exp) : base(level, exp)
            {
            }

            public override int GetExpByLevel(int level) => Totals[level];
            public override int MaxLevel => 5;
        }

        [Fact]
        public void AddExp_LevelsUpAsFarAsTheExpReaches_AndReportsTheChange()
        {
            var lv = new TableLevel(1, 0);
            int from = 0, to = 0;
            lv.OnLevelChange += (a, b) => { from = a; to = b; };

            lv.AddExp(350);

            Assert.Equal(3, (int)lv.Level);
            Assert.Equal((1, 3), (from, to));
            Assert.Equal(50, lv.NowLevelExp);
            Assert.Equal(300, lv.NowLevelMaxExp);
            Assert.Equal(250, lv.NextLevelNeedExp);
            Assert.True(lv > 2);
        }

        [Fact]
        public void Level_StopsAtTheMax()
        {
            var lv = new TableLevel(4, 600);
            lv.AddExp(5000);

            Assert.Equal(5, (int)lv.Level);
            Assert.True(lv.IsMaxLevel);
            Assert.Equal(0, lv.NowLevelMaxExp);
            Assert.Equal(0, lv.NextLevelNeedExp);
        }
    }
}
