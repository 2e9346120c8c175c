using System;
using System.Linq;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the gold blessing on the activity calendar.</summary>
    public class Start_BlessingTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/ActivityDialog(Clone)";

        // A player whose beginner tasks are over (set-up: both chests taken, as their last claim leaves
        // them; a completed order is one of the tasks) boots into this week's events. The gold blessing runs
        // Saturday and Sunday every week: its calendar row opens its dialog, counting to its start or its end.
        [Fact]
        public void GoldBlessing_CalendarRowOpensItsDialog()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Tasks.UnlockNewbieTask();
            foreach (var level in Client.Ins.Tasks.newbieTaskLevels)
            {
                Client.Ins.Tasks.newbieRewardGets[level] = true;
            }
            Client.Ins.Tasks.CheckNewbieTaskModuleState();
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Start_PacksTests.EndGuides();
            Assert.True(Client.Ins.Tasks.IsNewbieTaskEnd());
            var weekend = DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
            Assert.Equal(weekend, Client.Ins.Activity.StartCoin);
            var dance = DateTime.Now.DayOfWeek == DayOfWeek.Tuesday || DateTime.Now.DayOfWeek == DayOfWeek.Wednesday;
            Assert.Equal(dance, Client.Ins.Activity.StartDance);
            if (dance)
            {
                // The Song of Abundance pops up the same way on its days (Tuesday, Wednesday).
                Assert.True(StartWorld.Wait(() => AbunDanceDialog.Ins != null), "the running dance never popped up");
                Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/AbunDanceDialog(Clone)/Main/BtnClose");
                Assert.True(StartWorld.Wait(() => AbunDanceDialog.Ins == null), "the dance never closed");
            }
            const string coin = "Canvas/GameArea/SafeArea/Menu/Group/GoldCoinDialog(Clone)/";
            if (weekend)
            {
                // While it runs, the blessing pops up over the main screen once, counting to its end.
                Assert.True(StartWorld.Wait(() => GoldCoinDialog.Ins != null), "the running blessing never popped up");
                Assert.NotNull(TouchScreen.Find(coin + "ActiveEndText"));
                Start_PacksTests.Tap(coin + "Main/BtnClose");
                Assert.True(StartWorld.Wait(() => GoldCoinDialog.Ins == null), "the gold blessing never closed");
            }

            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null && ActivityDialog.Ins.GetCurTab() == ActivityType.Calendar), "the activity panel never showed");
            // The blessing's row: its bar covers Saturday and Sunday (the week's last two cells).
            var rows = TouchScreen.Find(Dialog + "/Pages/Calendar/Scroll_Item/m_Content").GetComponentsInChildren<CalendarItem>();
            var coinRow = rows.Single(r => r.ImgEveryday[5].gameObject.activeInHierarchy && r.ImgEveryday[6].gameObject.activeInHierarchy && !r.ImgEveryday[4].gameObject.activeInHierarchy);
            Start_PacksTests.Tap(coinRow.ImgEveryday[6].gameObject);
            Assert.True(StartWorld.Wait(() => GoldCoinDialog.Ins != null), "the gold blessing never showed");
            Assert.Equal(weekend, TouchScreen.Find(coin + "ActiveEndText") != null);
            Assert.Equal(!weekend, TouchScreen.Find(coin + "ActiveStartText") != null);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(coin + "Time").GetComponent<UnityEngine.UI.Text>().text.Contains(":")), "no countdown");
            Start_PacksTests.Tap(coin + "Main/BtnClose");
            Assert.True(StartWorld.Wait(() => GoldCoinDialog.Ins == null), "the gold blessing never closed");
            Assert.NotNull(ActivityDialog.Ins);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
