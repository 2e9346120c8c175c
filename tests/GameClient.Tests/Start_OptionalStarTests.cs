using System;
using System.Linq;
using Game;
using GameClient;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The optional star (a class of its own: the floaters' statics outlive a world in one process).</summary>
    public class Start_OptionalStarTests : IDisposable
    {
        /// <summary>After 20 bubbles a wave brings the optional star; its tap offers three pieces, the free draw drops one.</summary>
        [Fact]
        public void AfterTwentyBubblesTheOptionalStarOffersAPick()
        {
            LandmarkStart.BootPastTutorial();
            Start_AreaTests.Reach(5, UI.MainDialog.Ins.transform);
            Client.Ins.Flotage.CommonStarGotCount = 20;
            Client.Ins.Experience.ExpFly(Client.Ins.Experience.NextLevelExp(), UI.MainDialog.Ins.transform);
            Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
            Start_AreaTests.Tap(LevelUpgradeDialog.Ins.transform.Find("BtnContinue").gameObject);
            OptionalStar star = null;
            Assert.True(StartWorld.Wait(() => (star = UnityEngine.Object.FindObjectOfType<OptionalStar>()) != null), "no optional star came");
            // The offers the level-up brings are closed first, as the player closes them.
            Assert.True(IslandStart.Shows(() => UI.ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0));
            LandmarkStart.Tap(star.BobbleImage.gameObject, () => FloaterOptionalStarDialog.Ins != null, "the star offered nothing");
            var offers = FloaterOptionalStarDialog.Ins.optionalRewardItems;
            Assert.All(offers, o => Assert.False(string.IsNullOrEmpty(o.Name.text)));

            int pieces = GameManager.Ins.AllGridItems.Count(g => g.gridInfo.CurrentItem != null);
            LandmarkStart.Tap(FloaterOptionalStarDialog.Ins.transform.Find("BtnRandom").gameObject, () => FloaterOptionalStarDialog.Ins == null && GameManager.Ins.AllGridItems.Count(g => g.gridInfo.CurrentItem != null) > pieces, "the pick dropped no piece");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
