/*
 * Tests the values that restore over time and the level model, against the shipped tables. Each
 * test gets a fresh TestClient, disposed after it, and the shared Engine collection keeps these
 * tests from running at the same time as the others that use the same singletons. Strength counts
 * from the server time that assigning Now writes into Utility.Ins.ServerTime, so its tests step
 * time by hand, while the Stamina test works from SUtility.Stamp_NowDateTime and waits with
 * TestClient.Pump.
 */
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The energy (Strength, on the server clock) and the side island's stamina (Stamina, with its daily limit).</summary>
    [Collection("Engine")]
    public class AutoRestoreValueTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>The server clock Strength reads.</summary>
        private static long Now
        {
            set { Utility.Ins.ServerTime = value; }
        }

        [Fact]
        public void GainsOnePointPerRestoreTime_UpToTheMax()
        {
            var v = new Strength(false, 10, 60);
            Now = 1000;
            v.SetValue(7, 1000, false);

            // At 59 seconds after the set time no point is earned yet: the next one is 1 second
            // away, and the two after it take 60 each, 121 seconds in all to reach 10.
            Now = 1059;
            Assert.Equal(7, v.NowValue);
            Assert.Equal(1, v.RestoreNextTime);
            Assert.Equal(1 + 2 * 60, v.RestoreAllTime);

            // 125 seconds hold two whole 60-second periods, so 7 becomes 9.
            Now = 1000 + 125;
            Assert.Equal(9, v.NowValue);
            Assert.True(v.IsRestoring);

            // Far more time than the three missing points need still stops at the maximum of 10.
            Now = 1000 + 3600;
            Assert.Equal(10, v.NowValue);
            Assert.False(v.IsRestoring);
            Assert.Equal(0, v.RestoreAllTime);
        }

        [Fact]
        public void LoadingASavedValue_AddsThePointsEarnedSinceItsTime()
        {
            var v = new Strength(false, 100, 300);
            Now = 10000;
            // The saved time lies three 300-second periods and 100 seconds back, so 20 gains 3
            // points and the next point is 200 seconds off.
            v.SetValue(20, 10000 - 3 * 300 - 100, true);

            Assert.Equal(23, v.NowValue);
            Assert.Equal(200, v.RestoreNextTime);
            // Both serialised forms carry the restored 23, not the 20 that was set.
            Assert.Equal(23, v.ToJson()["Amount"].OptInt());
            Assert.Equal(23, v.ToProtobuf().Amount);
        }

        [Fact]
        public void Overflow_IsKeptOnlyWhenAllowed_AndStopsRestoring()
        {
            Now = 0;
            var over = new Strength(true, 10, 60);
            over.SetValue(9, 0, false);
            // With overflow allowed, 9 + 5 keeps 14 above the maximum of 10, and time passing
            // leaves a value that is already over it unchanged.
            over.ChangeValue(5);
            Assert.Equal(14, over.NowValue);
            Now = 6000;
            Assert.Equal(14, over.NowValue);

            var capped = new Strength(false, 10, 60);
            capped.SetValue(9, 0, false);
            // Without overflow the same gain is clamped to 10.
            capped.ChangeValue(5);
            Assert.Equal(10, capped.NowValue);
        }

        [Fact]
        public void DailyLimit_StopsRestoringUntilTheNextDay()
        {
            // The island stamina restores at most the shipped Land2EnergyRestorePoint (50) a day.
            var v = new Stamina(200, 1, 0);
            // The 100 seconds since the saved time would restore more than 50, so the value stops
            // at the daily limit.
            v.SetValue(0, SUtility.Stamp_NowDateTime - 100, true);
            Assert.Equal(50, v.NowValue);
            Assert.False(v.IsRestoring);

            v.ResetToday();
            // Once the day's count is reset, restoring resumes, and Pump runs the engine until a
            // point beyond 50 arrives.
            TestClient.Pump(() => v.NowValue > 50);
            Assert.True(v.IsRestoring);
        }

        [Fact]
        public void Spending_FromFull_StartsTheRestoreClockNow()
        {
            Now = 0;
            var v = new Strength(false, 10, 60);
            v.SetValue(10, 0, false);
            int seen = -1;
            v.OnChange += (oldValue, newValue, ani, refresh) => seen = newValue;

            Now = 5000;
            // Spending from full starts the restore clock at the spend, 5000, not at the old time
            // 0, so the next point comes at 5060.
            v.ChangeValue(-4);
            Assert.Equal(6, seen);
            Assert.Equal(60, v.RestoreNextTime);
            Now = 5060;
            Assert.Equal(7, v.NowValue);
        }
    }

    /// <summary>Levels on the shipped VIP table (exp 0, 100, 300, 800, ... 20000 for levels 0-7).</summary>
    [Collection("Engine")]
    public class LevelModelTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void AddExp_LevelsUpAsFarAsTheExpReaches_AndReportsTheChange()
        {
            var lv = new VIPLevel(0, 0);
            int from = -1, to = -1;
            lv.OnLevelChange += (a, b) => { from = a; to = b; };

            // 350 from 0 passes 100 and 300 but not 800. That gives level 2 with 50 left over, a
            // span of 800 − 300 = 500 and 450 still needed, and a single event reports the whole
            // jump from 0 to 2.
            lv.AddExp(350);

            Assert.Equal(2, (int)lv.Level);
            Assert.Equal((0, 2), (from, to));
            Assert.Equal(50, lv.NowLevelExp);
            Assert.Equal(500, lv.NowLevelMaxExp);
            Assert.Equal(450, lv.NextLevelNeedExp);
            Assert.True(lv > 1);
        }

        [Fact]
        public void Level_StopsAtTheMax()
        {
            var lv = new VIPLevel(6, 10000);
            // Exp past the top keeps the level at 7, and the span and the need both read 0.
            lv.AddExp(50000);

            Assert.Equal(7, (int)lv.Level);
            Assert.True(lv.IsMaxLevel);
            Assert.Equal(0, lv.NowLevelMaxExp);
            Assert.Equal(0, lv.NextLevelNeedExp);
        }
    }
}
