using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The seven-day gift from the start (a process of its own: it raises the player's level, and the activities'
    /// durations are static).</summary>
    public class Start_SevenDayGiftTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/ActivityDialog(Clone)";

        // Level 6 starts the seven-day gift; its main-screen icon opens the gift's tab: the first day's
        // free reward claimed, the premium row refused while the bundle is not bought, the bundle's purchase
        // refused; the claim is kept after a restart.
        [Fact]
        public void SevenDayGift_FreeClaimPremiumRefused()
        {
            Start_PacksTests.BootPastTutorial();
            var exp = Client.Ins.Experience;
            while (exp.NowLevel < 6)
            {
                exp.AddExpFly((int)(exp.NowLevelNeedExp() - exp.CurrentLevelReceivedExp()));
                Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
                LevelUpgradeDialog.Ins.OnClickBack();
                Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins == null));
                Start_PacksTests.EndGuides();
            }
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.sevenDayGift.activeInHierarchy), "no seven-day gift icon");
            Start_PacksTests.Tap(MainDialog.Ins.sevenDayGift);
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null && ActivityDialog.Ins.GetCurTab() == ActivityType.SevenDayGift), "the seven-day gift never showed");
            const string day = Dialog + "/Pages/SevenDayGift/Content/SevenDailyItem(Clone)#0/";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/Pages/SevenDayGift/Content").transform.childCount == 7));
            Assert.Equal("Day 1", TouchScreen.Find(day + "DateDay").GetComponent<UnityEngine.UI.Text>().text);
            long coins = Client.Ins.Player.Coin, diamonds = Client.Ins.Player.Diamond;
            // The premium row waits for the bundle.
            Start_PacksTests.Tap(day + "ItemBuy1");
            Assert.False(Client.Ins.Activity.SevenDayGotInfos[0].BuyGot1);
            Start_PacksTests.Tap(day + "ItemFree");
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Coin == coins + 500), "the day's coins never came");
            Assert.Equal(diamonds, Client.Ins.Player.Diamond);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(day + "GotSpFree") != null));
            Start_PacksTests.BuyRefused(Dialog + "/Pages/SevenDayGift/BtnBuy");
            Assert.False(Client.Ins.Activity.isBuySevenDayGift);

            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Start_PacksTests.EndGuides();
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.sevenDayGift.activeInHierarchy), "no seven-day gift icon after the restart");
            Start_PacksTests.Tap(MainDialog.Ins.sevenDayGift);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(day + "GotSpFree") != null), "the claim was not kept");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
