using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 16: reaching a level shows the level-up dialog, which pays the level's rewards.</summary>
    [Collection("Engine")]
    public class JobsA_LevelTests : System.IDisposable
    {
        private const string Tables = @"""LevelExp"": [[""Lv"", ""Exp"", ""Energy"", ""Rewards""],
                [1, 10, 50, ""0""], [2, 20, 60, ""2#5|1#30""], [3, 30, 70, ""0""]],
            ""DecoratePos"": [[""ID"", ""DefaultItem"", ""UnlockLevel"", ""UnlockStrength""], [1801004, 0, 9, 0]],";

        private readonly JobsAWorld _w = new JobsAWorld(Tables + JobsAWorld.VipTable("0,0,0,0,0,0,0,0,0,0,0,0"),
            "Player", "VIP", "Shop", "Home", "Guide", "Tasks", "Experience");

        public JobsA_LevelTests()
        {
            _w.NewSave("Guide");
            _w.Vip(0);
            _w.Client.Player._strength = new Strength(true, 50, 60);
            _w.Ui();
            _w.MainBoard();
            TestServer.Login(_w.Client, "levels");
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void LevelUp_ShowsTheDialogAndPaysTheNewLevelsRewards()
        {
            var exp = _w.Client.Experience;
            exp.AddExpFly(9);
            Assert.Equal(1, exp.NowLevel);
            Assert.True(LevelUpgradeDialog.Ins == null);

            exp.AddExpFly(1);
            Assert.Equal(2, exp.NowLevel);
            Assert.True(LevelUpgradeDialog.Ins != null);
            Assert.Equal(5, _w.Diamond);
            Assert.Equal(30, _w.Gold);
            // The new level raises the energy cap, and the server is told.
            Assert.Equal(60, (int)_w.Client.Player.GetMaxStamina());
            TestClient.Pump(() => _w.Client.Player.Me.Level == 2);
            lock (GameServer.Store.Lock)
                Assert.Contains(GameServer.Store.S.Players.Values, p => p.Id == _w.Client.Player.Me.ID && p.Level == 2);
        }
    }
}
