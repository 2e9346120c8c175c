using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 13: mineral deposits (work rounds and their timers).</summary>
    [Collection("Engine")]
    public class JobsA_MineTests : System.IDisposable
    {
        private const string Tables = @"""MineralDep"": [[""MineralID"", ""StarLevel"", ""MapID"", ""MapGridID"", ""CutTimes"", ""CutExp"", ""Actpoint"",
                ""ClearTime"", ""FixExp"", ""Reward"", ""NumMax"", ""NumMin"", ""ExtraReward"", ""ExtraMax"", ""ExtraMin"", ""MaxGrid""],
                [1, 0, 3, ""1"", 5, 1, ""1|2"", ""600|300"", ""1"", ""1"", ""1"", ""1"", 0, 0, 0, 1],
                [1, 1, 3, ""1"", 8, 1, ""1|2"", ""400|200"", ""1"", ""1"", ""1"", ""1"", 0, 0, 0, 1]],";

        private readonly JobsAWorld _w = new JobsAWorld(Tables + JobsAWorld.VipTable("0,0,0,0,0,0,0,0,0,0,0,0", "1,10,0,0,25,0,0,0,0,0,0,0"),
            "Player", "VIP", "Shop", "MergeForest", "MineralDep");

        public JobsA_MineTests()
        {
            _w.NewSave("MineralDep");
            _w.Vip(0);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Mine_WorkRoundTimerEndsAfterItsLevelsTime_AndKeepsThatEnd()
        {
            var mine = _w.Client.MineralDep.MineralDepInfo[1];
            Assert.Equal(MineralDepState.Lock, mine.MineralDepState);
            Assert.Equal(5, mine.GetAllCutCount(1));
            Assert.Equal(1, mine.GetCutPowers(1));

            Utility.Ins.ServerTime = 1000;
            Assert.Equal(1600, mine.MineralCutEndTime(1));
            Utility.Ins.ServerTime = 1300;
            Assert.Equal(1600, mine.MineralCutEndTime(1));

            mine.MineralStarLevel = 1;
            mine.ClearTimes = 1;
            mine.RemineTime = 0;
            mine.MineralCutTime = 0;
            Assert.Equal(8, mine.GetAllCutCount(1));
            Assert.Equal(2, mine.GetCutPowers(1));
            Assert.Equal(1500, mine.MineralCutEndTime(1));
        }

        [Fact]
        public void MineTime_MonthCardThenVipBuildSpeedShortenIt()
        {
            var mine = _w.Client.MineralDep.MineralDepInfo[1];
            _w.Client.MergeForest.MonthTicketPerTime = 0.2f;
            _w.Client.Shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime + 3600;
            Assert.Equal(480, mine.GetNowCutTime(1));

            mine.RemineTime = 0;
            _w.Vip(1);
            Assert.Equal(384, mine.GetNowCutTime(1));
        }
    }
}
