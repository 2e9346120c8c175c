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
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            HomeTileManager.Ins.home.RefreshState();
        }

        static void GoHome()
        {
            Assert.True(HomeTileManager.Ins.home.obj_GoHome.activeInHierarchy);
            StartWorld.Click(HomeTileManager.Ins.home.OnBtnGoHomeClick);
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins != null && HomeManager.HasInit), "home never showed");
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
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null && GameManager.Ins != null), "the island never showed again");
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            GoHome();
        }

        // Job 23: restoring a broken spot places its default furniture and brings its exp; a spot whose
        // level is not reached shows the requirement, not the button. Kept after a restart.
        [Fact]
        public void Job23_RestoreADecorationSpot()
        {
            BootPastTutorial();
            GoHome();
            var home = Client.Ins.Home;
            DecoratePos floor = HomeManager.Ins.GetDecoratePos(1801001);
            DecoratePos terrace = HomeManager.Ins.GetDecoratePos(1801004);
            Assert.True(floor.obj_BtnUnlock.activeSelf);
            Assert.True(floor.Obj_Broken.activeSelf);
            Assert.False(terrace.obj_BtnUnlock.activeSelf);
            Assert.True(terrace.UnlockUnlock.activeSelf);
            int exp = home.Vo.Exp;

            StartWorld.Click(floor.OnBtnUnlockClick);
            StartWorld.Click(HomeManager.Ins.GetDecoratePos(1801002).OnBtnUnlockClick);
            Assert.True(floor.Obj_Unlock.activeSelf);
            Assert.False(floor.obj_BtnUnlock.activeSelf);
            Assert.Equal(10001, home.GetDecoratePosInfo(1801001).DecorateItemID);
            Assert.Equal(10002, home.GetDecoratePosInfo(1801002).DecorateItemID);
            Assert.True(home.GetWallInfo(3).IsUnlock);
            Assert.Equal(1, home.GetDecorateItemBagInfo(10001).TotalNum);
            Assert.Equal(exp + 5 + 10, home.Vo.Exp);

            // Back on the island, as a player leaves home, then a restart.
            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackClick);
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null && GameManager.Ins != null), "the island never showed again");
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.True(Client.Ins.Home.GetDecoratePosInfo(1801001).IsUnlock);
            Assert.Equal(10002, Client.Ins.Home.GetDecoratePosInfo(1801002).DecorateItemID);
            Assert.Equal(exp + 15, Client.Ins.Home.Vo.Exp);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
