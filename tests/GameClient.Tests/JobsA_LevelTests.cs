using System;
using GameClient;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Reaching a level shows the level-up dialog with its rewards, tells the server, and level 7 opens the side island.</summary>
    public class Start_LevelTests : IDisposable
    {
        [Fact]
        public void LevelUpShowsItsRewards_TellsTheServer_AndLevelSevenOpensTheSideIsland()
        {
            IslandStart.Boot();
            IslandStart.PastTutorial();
            var exp = Client.Ins.Experience;
            Assert.Equal(1, exp.NowLevel);
            long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;

            exp.AddExpFly((int)(exp.NowLevelNeedExp() - exp.CurrentLevelReceivedExp()));
            Assert.Equal(2, exp.NowLevel);
            Assert.True(IslandStart.Until(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
            // Level 2 pays 100 coins and 4 diamonds (LevelExp) and raises the energy cap.
            Assert.Equal(coins + 100, IslandStart.Coins);
            Assert.Equal(diamonds + 4, IslandStart.Diamonds);
            Assert.Equal(110, (int)Client.Ins.Player.GetMaxStamina());
            Assert.True(IslandStart.Until(() => GameServer.Store.Get(Client.Ins.Player.ID).Level == 2), "the server never heard of it");
            LevelUpgradeDialog.Ins.OnClickBack();
            Assert.True(IslandStart.Until(() => LevelUpgradeDialog.Ins == null), "the dialog stayed");
            // Its collect pays what the dialog showed and no exp again: the player stays at the start of level 2.
            StartWorld.Pump(() => false, 60);
            Assert.Equal(0, (int)exp.CurrentLevelReceivedExp());
            Assert.Equal(coins + 100, IslandStart.Coins);

            Assert.Equal(0, Client.Ins.Player.unlockSubIslandTime);
            while (exp.NowLevel < 7)
            {
                exp.AddExpFly((int)(exp.NowLevelNeedExp() - exp.CurrentLevelReceivedExp()));
                Assert.True(IslandStart.Shows(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
                LevelUpgradeDialog.Ins.OnClickBack();
                IslandStart.Until(() => LevelUpgradeDialog.Ins == null);
            }
            Assert.NotEqual(0, Client.Ins.Player.unlockSubIslandTime);

            IslandStart.Restart();
            Assert.Equal(7, Client.Ins.Experience.NowLevel);
            Assert.NotEqual(0, Client.Ins.Player.unlockSubIslandTime);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
