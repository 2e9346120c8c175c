using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 44-50 from the start: the activity panel and its tabs, the events' dialogs.</summary>
    public class Start_ActivityTests : IDisposable
    {
        const string Dialog = "CanvasNode/ModMenu/ActivityDialog(Clone)";

        // Job 44: the main screen's activity button opens the panel on the weekly calendar; the beginner
        // tasks (opened by the tutorial) have their tab and a bar across the week, whose tap chooses their page.
        [Fact]
        public void Job44_ActivityPanel_CalendarChoosesTheTab()
        {
            Start_PacksTests.BootPastTutorial();
            // Guide6 opens the beginner tasks.
            Client.Ins.Tasks.UnlockNewbieTask();
            Start_PacksTests.Tap("CanvasNode/ModMenu/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Pump(() => ActivityDialog.Ins != null && ActivityDialog.Ins.GetCurTab() == ActivityType.Calendar), "the activity panel never showed");
            Assert.Null(TouchScreen.Find(Dialog + "/Pages/NewbieTask"));
            // The beginner tasks last: their bar runs across the whole week.
            Assert.Equal(7, TouchScreen.Find(Dialog + "/Pages/Calendar/Scroll_Item/m_Content/CalendarItem(Clone)").GetComponentsInChildren<UnityEngine.UI.Button>().Length);
            Start_PacksTests.Tap(Dialog + "/Pages/Calendar/Scroll_Item/m_Content/CalendarItem(Clone)/ImgEveryday#2");
            Assert.Equal(ActivityType.NewbieTask, ActivityDialog.Ins.GetCurTab());
            Assert.NotNull(TouchScreen.Find(Dialog + "/Pages/NewbieTask/content"));
            Assert.Null(TouchScreen.Find(Dialog + "/Pages/Calendar"));
            Start_PacksTests.Tap(Dialog + "/Tabs/Calendar");
            Assert.Equal(ActivityType.Calendar, ActivityDialog.Ins.GetCurTab());
            Assert.NotNull(TouchScreen.Find(Dialog + "/Pages/Calendar/CurDayBG"));
            Start_PacksTests.Tap(Dialog + "/BtnClose");
            Assert.True(StartWorld.Pump(() => ActivityDialog.Ins == null), "the panel never closed");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
