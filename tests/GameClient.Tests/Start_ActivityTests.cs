using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the activity panel and its tabs, the events' dialogs.</summary>
    public class Start_ActivityTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/ActivityDialog(Clone)";

        // The main screen's activity button opens the panel on the weekly calendar; the beginner
        // tasks (opened by the tutorial) have their tab and a bar across the week, whose tap chooses their page.
        [Fact]
        public void ActivityPanel_CalendarChoosesTheTab()
        {
            Start_PacksTests.BootPastTutorial();
            // Guide6 opens the beginner tasks.
            Client.Ins.Tasks.UnlockNewbieTask();
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null && ActivityDialog.Ins.GetCurTab() == ActivityType.Calendar), "the activity panel never showed");
            Assert.Null(TouchScreen.Find(Dialog + "/Pages/NewbieTask"));
            // The beginner tasks last: their bar runs across the whole week.
            Assert.Equal(7, TouchScreen.Find(Dialog + "/Pages/Calendar/Scroll_Item/m_Content/CalendarItem(Clone)").GetComponentsInChildren<UnityEngine.UI.Button>().Length);
            Assert.Equal("Beginner Tasks", TouchScreen.Find(Dialog + "/Pages/Calendar/Scroll_Item/m_Content/CalendarItem(Clone)/TransName/CalendarName_NewbieTask(Clone)/Txt_Name").GetComponent<UnityEngine.UI.Text>().text);
            Start_PacksTests.Tap(Dialog + "/Pages/Calendar/Scroll_Item/m_Content/CalendarItem(Clone)/ImgEveryday#2");
            Assert.Equal(ActivityType.NewbieTask, ActivityDialog.Ins.GetCurTab());
            Assert.NotNull(TouchScreen.Find(Dialog + "/Pages/NewbieTask/content"));
            Assert.Null(TouchScreen.Find(Dialog + "/Pages/Calendar"));
            Start_PacksTests.Tap(Dialog + "/Tabs/Calendar");
            Assert.Equal(ActivityType.Calendar, ActivityDialog.Ins.GetCurTab());
            Assert.NotNull(TouchScreen.Find(Dialog + "/Pages/Calendar/CurDayBG"));
            Start_PacksTests.Tap(Dialog + "/BtnClose");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins == null), "the panel never closed");
        }

        // Coins bought in the coin shop finish the first beginner task; on its tab the tier's chest is only
        // previewed while a task is left, the task's claim gives its coins; three stump chops finish the second, whose
        // claim lets the chest pay; kept after a restart, where a five-piece merge counts for tier 2.
        [Fact]
        public void BeginnerTasks_TaskDoneAndClaimed()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Tasks.UnlockNewbieTask();
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/coin/coins");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/CoinShopDialog(Clone)/CreatePos/CoinShopItem(Clone)#0/Button_Buy") != null), "no coin shop");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/CoinShopDialog(Clone)/CreatePos/CoinShopItem(Clone)#0/Button_Buy");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/CoinShopDialog(Clone)/Button_Close");
            Assert.True(StartWorld.Wait(() => CoinShopDialog.Ins == null), "the coin shop never closed");

            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null), "the activity panel never showed");
            Start_PacksTests.Tap(Dialog + "/Tabs/NewbieTask");
            const string page = Dialog + "/Pages/NewbieTask/";
            Assert.Equal("0/2", TouchScreen.Find(page + "progressText").GetComponent<UnityEngine.UI.Text>().text);
            long coins = Client.Ins.Player.Coin;
            // A tier with a task left: the chest only shows what it holds.
            Start_PacksTests.Tap(page + "rewardIcon");
            Assert.NotNull(TouchScreen.Find(page + "rewardMask"));
            Assert.Equal("X200", TouchScreen.Find(page + "rewardContent/NewbieRewardItem(Clone)#0/amountText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(Client.Ins.Tasks.newbieRewardGets[1]);
            Assert.Null(TouchScreen.Find(page + "content/newbieTaskLinePre(Clone)#1/btnState/Claim"));
            Start_PacksTests.Tap(page + "content/newbieTaskLinePre(Clone)#0/btnState/Claim");
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Coin == coins + 100), "the task's coins never came");
            Assert.Equal("1/2", TouchScreen.Find(page + "progressText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.NotNull(TouchScreen.Find(page + "content/newbieTaskLinePre(Clone)#0/btnState/Done"));

            // The trees task's Go leads back to the board (the main screen stays), where three chops count for it: two
            // stumps by the two workers, then a third stump once they are back (the panel takes no jump for a moment
            // after a claim).
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins.fobidTime <= 0));
            Start_PacksTests.Tap(page + "content/newbieTaskLinePre(Clone)#1/btnState/Go");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins == null), "Go never closed the panel");
            Assert.NotNull(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity"));
            Game.Item first = Start_BoardTests.At(683), second = Start_BoardTests.At(684), third = Start_BoardTests.At(530);
            Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(first).NoTime.gameObject));
            Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(second).NoTime.gameObject));
            Assert.True(StartWorld.Wait(() => first.goods.goodsInfo.IsCanGetReward && second.goods.goodsInfo.IsCanGetReward), "the chops never ended");
            Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(third).NoTime.gameObject));
            Assert.True(StartWorld.Wait(() => third.goods.goodsInfo.IsCanGetReward), "the third chop never ended");

            // Its claim gives its diamonds; with the tier's tasks claimed, the chest opens.
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null), "the activity panel never showed");
            Start_PacksTests.Tap(Dialog + "/Tabs/NewbieTask");
            Assert.Equal("3/3", TouchScreen.Find(page + "content/newbieTaskLinePre(Clone)#1/goalText").GetComponent<UnityEngine.UI.Text>().text);
            long diamonds = Client.Ins.Player.Diamond;
            Start_PacksTests.Tap(page + "content/newbieTaskLinePre(Clone)#1/btnState/Claim");
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Diamond == diamonds + 5), "the trees task's diamonds never came");
            Assert.Equal("2/2", TouchScreen.Find(page + "progressText").GetComponent<UnityEngine.UI.Text>().text);
            coins = Client.Ins.Player.Coin;
            Start_PacksTests.Tap(page + "rewardIcon");
            Assert.True(StartWorld.Wait(() => Client.Ins.Tasks.newbieRewardGets[1] && Client.Ins.Player.Coin == coins + 200 && Client.Ins.Player.Diamond == diamonds + 15), "the tier's chest never paid");

            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Start_PacksTests.EndGuides();
            // Five logs dragged together on the board count for tier 2's "Merge five pieces 5 times".
            Start_BoardTests.Drag(586, 636);
            Assert.True(StartWorld.Wait(() => Client.Ins.Tasks.GetNewbieTaskInfosByLevel()[2][1].complete == 1), "the five-piece merge never counted");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null), "the activity panel never showed again");
            Start_PacksTests.Tap(Dialog + "/Tabs/NewbieTask");
            Assert.Equal("2/2", TouchScreen.Find(page + "progressText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.NotNull(TouchScreen.Find(page + "content/newbieTaskLinePre(Clone)#1/btnState/Done"));
            Assert.True(Client.Ins.Tasks.newbieRewardGets[1]);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
