/*
 * Plays the announcement flow through the real screens after a boot past the tutorial. It taps
 * scene paths and waits through StartWorld until each view appears. It checks the locked preview,
 * takes the news reward once and opens the manual. It then saves, quits and boots again from the
 * same install to see that the taken reward is kept.
 */
using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the hot-fix announcements, previews and feature manual.</summary>
    public class Start_AnnounceTests : IDisposable
    {
        /// <summary>
        /// Scene path of the opened announcement dialog; every element tapped or found below sits
        /// under it.
        /// </summary>
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/AnnounceDialog(Clone)";

        // The main screen's next-feature button opens the previews: the daily tasks' card waits for level 5
        // (its reward only shown); the news tab's version reward is taken once (diamonds); the manual's main page
        // lists its rows; kept after a restart.
        [Fact]
        public void Announce_PreviewNewsRewardManual()
        {
            Start_PacksTests.BootPastTutorial();
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/PrefabPreviewLock");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Preview") != null), "the previews never showed");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Preview/TransContent/PreviewItem(Clone)/ObjGoalUnComplete") != null), "no preview card");
            Assert.Equal("Reach level 5", TouchScreen.Find(Dialog + "/Contents/Preview/TransContent/PreviewItem(Clone)/TxtGoal").GetComponent<UnityEngine.UI.Text>().text);
            long diamonds = Client.Ins.Player.Diamond;
            Start_PacksTests.Tap(Dialog + "/Contents/Preview/TransContent/PreviewItem(Clone)/ObjReward");
            // The preview's goal is not met, so tapping its reward leaves the diamonds unchanged.
            Assert.Equal(diamonds, Client.Ins.Player.Diamond);

            Start_PacksTests.Tap(Dialog + "/Tabs/Announce");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Announce/Reward") != null), "no news");
            Start_PacksTests.Tap(Dialog + "/Contents/Announce/Reward");
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Diamond == diamonds + 10), "the news' diamonds never came");
            // The news reward gives 10 diamonds once, and its button then disappears.
            Assert.Null(TouchScreen.Find(Dialog + "/Contents/Announce/Reward"));

            Start_PacksTests.Tap(Dialog + "/Tabs/Main");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Main/TransContent/IntroView(Clone)/TransContent/IntroItem(Clone)#1") != null), "no manual page");
            Start_PacksTests.Tap(Dialog + "/BtnClose");
            Assert.True(StartWorld.Wait(() => AnnounceDialog.Ins == null), "the dialog never closed");

            // The parent folder of persistentDataPath is passed to Boot so the restart reads the
            // same data. The save is forced before quitting so the claim reaches it.
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Start_PacksTests.EndGuides();
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/PrefabPreviewLock");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Preview") != null), "the previews never showed again");
            Start_PacksTests.Tap(Dialog + "/Tabs/Announce");
            // After the restart, the news tab shows the opened reward state instead of the reward
            // button.
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Contents/Announce/ObjRewardOpen") != null), "the news' reward was not kept");
        }

        public void Dispose()
        {
            // xUnit disposes the class after each test, so the booted game is quit even when an
            // assert failed.
            StartWorld.Quit();
        }
    }
}
