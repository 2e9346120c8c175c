using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 16: reaching a level shows the level-up dialog, which pays the level's rewards.</summary>
    [Collection("Engine")]
    public class JobsA_LevelTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_LevelTests()
        {
            _w.Ui();
            _w.EndFirstGuide();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void LevelUp_ShowsTheDialogAndPaysTheNewLevelsRewards()
        {
            // The shipped LevelExp: level 2 from 20 exp, paying 100 coins and 4 diamonds, 110 energy.
            var exp = _w.Client.Experience;
            long gold = _w.Gold, diamonds = _w.Diamond;
            exp.AddExpFly(19);
            Assert.Equal(1, exp.NowLevel);
            Assert.True(LevelUpgradeDialog.Ins == null);

            exp.AddExpFly(1);
            Assert.Equal(2, exp.NowLevel);
            Assert.True(LevelUpgradeDialog.Ins != null);
            Assert.Equal(diamonds + 4, _w.Diamond);
            Assert.Equal(gold + 100, _w.Gold);
            // The new level raises the energy cap, and the server is told.
            Assert.Equal(110, (int)_w.Client.Player.GetMaxStamina());
            TestClient.Pump(() => _w.Client.Player.Me.Level == 2);
            lock (GameServer.Store.Lock)
                Assert.Contains(GameServer.Store.S.Players.Values, p => p.Id == _w.Client.Player.Me.ID && p.Level == 2);
        }
    }
}
