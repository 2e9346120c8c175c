/*
 * Checks the first mineral deposit against the shipped tables: cut count, cut power and when a
 * work round ends, and how the month-card trial and the VIP level shorten the cut time.
 */
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Mineral deposits (work rounds and their timers).</summary>
    [Collection("Engine")]
    public class JobsA_MineTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Mine_WorkRoundTimerEndsAfterItsLevelsTime_AndKeepsThatEnd()
        {
            var mine = _w.Client.MineralDep.MineralDepInfo[0];
            // The first mine stands in area 2, closed at the start.
            Assert.Equal(MineralDepState.Lock, mine.MineralDepState);
            Assert.Equal(3, mine.GetAllCutCount(0));
            Assert.Equal(2, mine.GetCutPowers(0));

            Utility.Ins.ServerTime = 1000;
            Assert.Equal(1060, mine.MineralCutEndTime(0));
            // Moving the clock from 1000 to 1030 leaves the end at 1060. The end is the round's 60
            // seconds at level 0, kept rather than counted again from the current time.
            Utility.Ins.ServerTime = 1030;
            Assert.Equal(1060, mine.MineralCutEndTime(0));

            mine.MineralStarLevel = 1;
            mine.ClearTimes = 1;
            mine.RemineTime = 0;
            mine.MineralCutTime = 0;
            Assert.Equal(4, mine.GetAllCutCount(0));
            Assert.Equal(2, mine.GetCutPowers(0));
            // At star level 1 with one clear and the stored times zeroed, a round has 4 cuts and
            // ends at 1180, 150 seconds after the current 1030.
            Assert.Equal(1180, mine.MineralCutEndTime(0));
        }

        [Fact]
        public void MineTime_MonthCardThenVipBuildSpeedShortenIt()
        {
            var mine = _w.Client.MineralDep.MineralDepInfo[0];
            _w.Client.Shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime + 3600;
            Assert.Equal(42, mine.GetNowCutTime(0));

            // Cleared before VIP 5 is applied, so the expected 34 is read after this reset.
            mine.RemineTime = 0;
            _w.Vip(5);
            Assert.Equal(34, mine.GetNowCutTime(0));
        }
    }
}
