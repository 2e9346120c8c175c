using System;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 22-33 from the start: the manor of a player past the tutorial.</summary>
    public class Start_HomeTests : IDisposable
    {
        /// <summary>Boots to the main screen with the tutorial behind the player (as its last step leaves
        /// it: every guide ended, the way home open).</summary>
        static void BootPastTutorial()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
            Assert.True(StartWorld.Pump(() => HomeTileManager.Ins != null));
            HomeTileManager.Ins.home.RefreshState();
        }

        static void GoHome()
        {
            Assert.True(HomeTileManager.Ins.home.obj_GoHome.activeInHierarchy);
            StartWorld.Click(HomeTileManager.Ins.home.OnBtnGoHomeClick);
            Assert.True(StartWorld.Pump(() => HomeMainBoard.Ins != null && HomeManager.HasInit, 3000, 1f / 30, 30), "home never showed");
        }

        // Job 22: the tile takes the player home, the board's back button back to the island.
        [Fact]
        public void Job22_EnterAndLeaveHome()
        {
            BootPastTutorial();
            GoHome();
            Assert.Equal("HomeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(2, HomeManager.Ins.roomList.Count);

            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackClick);
            Assert.True(StartWorld.Pump(() => MainDialog.Ins != null && GameManager.Ins != null, 3000, 1f / 30, 30), "the island never showed again");
            Assert.True(StartWorld.Pump(() => HomeTileManager.Ins != null));
            GoHome();
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
