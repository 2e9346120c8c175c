using System;
using System.Linq;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The 72-hour pack's way in from the start: the first-charge pack's claims (a class of its own: a fresh player, whom
    /// no other test's level-6 greetings hold up).</summary>
    public class Start_FirstChargeClaimTests : IDisposable
    {
        // The 72-hour pack's way in, the first-charge claims: the store refuses the pack (the order stays unpaid, nothing opens);
        // paid through the game's own test-purchase switch (this test's call), the day's reward is claimed once (the
        // next day's claim not yet open) and kept after a restart. The 72-hour pack opens after the third day's claim.
        [Fact]
        public void FirstCharge_PaidThenTheDaysClaimOnce()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Shop.UnlockFirstCharge();
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.firstCharge.gameObject.activeInHierarchy), "no first-charge icon");
            Start_PacksTests.Tap(MainDialog.Ins.firstCharge.gameObject);
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/FirstChargeDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "/btnState/Buy") != null), "the first-charge pack never showed");
            Start_PacksTests.BuyRefused(dialog + "/btnState/Buy");
            lock (GameServer.Store.Lock) Assert.False(GameServer.Store.S.Orders.Values.Last(o => o.Uid == Client.Ins.Player.ID).Paid);
            Assert.Equal(0, Client.Ins.Shop.firstChargeBuyTime);

            Client.IsTestBuy = true;
            try
            {
                Start_PacksTests.Tap(dialog + "/btnState/Buy");
                Assert.True(StartWorld.Wait(() => Client.Ins.Shop.firstChargeBuyTime > 0), "the paid pack was never bought");
            }
            finally
            {
                Client.IsTestBuy = false;
            }
            Assert.NotNull(TouchScreen.Find(dialog + "/btnState/Get"));
            int coins = Client.Ins.Player.Coin, diamonds = Client.Ins.Player.Diamond;
            Start_PacksTests.Tap(dialog + "/btnState/Get");
            Assert.Single(Client.Ins.Shop.firstChargeGetTime);
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Coin == coins + 1000 && Client.Ins.Player.Diamond == diamonds + 100), "the day's reward never came");
            Assert.Null(TouchScreen.Find(dialog + "/btnState/Get"));
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.cannot, ChargeItemType.cannot }, Client.Ins.Shop.GetChargeItemType());
            Assert.Equal(0, Client.Ins.Shop.stopBuyChargeStartTime);

            Start_BoardTests.Restart();
            Start_PacksTests.EndGuides();
            Assert.Single(Client.Ins.Shop.firstChargeGetTime);
            Assert.Equal(coins + 1000, Client.Ins.Player.Coin);
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.cannot, ChargeItemType.cannot }, Client.Ins.Shop.GetChargeItemType());

            // Two days on (the purchase and the claim moved back): both open days are claimed at once, the third
            // claim opens the 72-hour pack; its icon counts down, its dialog's purchase is refused.
            Client.Ins.Shop.firstChargeBuyTime -= 2 * 86400;
            Client.Ins.Shop.firstChargeGetTime[0] -= 2 * 86400;
            Start_PacksTests.Tap(MainDialog.Ins.firstCharge.gameObject);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "/btnState/Get") != null), "the next days' claim never showed");
            Start_PacksTests.Tap(dialog + "/btnState/Get");
            Assert.Equal(3, Client.Ins.Shop.firstChargeGetTime.Count);
            const string icon = "Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/stopBuyCharge";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(icon + "/stopBuyCountDown/countDown/text_time")?.GetComponent<UnityEngine.UI.Text>().text.StartsWith("71:") == true), "no 72-hour countdown");
            Start_PacksTests.Tap(dialog + "/closeBtn");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog) == null), "the first-charge pack never closed");
            Start_PacksTests.Tap(icon);
            const string pack = "Canvas/GameArea/SafeArea/Menu/Group/StopBuyChargeDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(pack + "/buyState/Buy") != null), "the 72-hour pack never showed");
            Start_PacksTests.BuyRefused(pack + "/buyState/Buy");
            Assert.DoesNotContain(true, Client.Ins.Shop.stopBuyCharges);
            Assert.Equal("Limit 3: 0/3", TouchScreen.Find(pack + "/limitText").GetComponent<UnityEngine.UI.Text>().text);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
