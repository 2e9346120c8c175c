using System;
using GameClient;
using GameClient.DiscountGift;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the purchase dialogs reached from the main screen, the store
    /// refusing (billing stands in unpaid), and their free parts.</summary>
    public class Start_PacksTests : IDisposable
    {
        /// <summary>Boots to the main screen with every guide ended (as the tutorial's last step leaves it).</summary>
        internal static void BootPastTutorial()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            EndGuides();
            Assert.True(StartWorld.Wait(() => Client.Ins.IAP.GetProductList().Count > 0), "no store products");
        }

        /// <summary>Ends every guide (as the tutorial's last step leaves them) and goes back to the main screen.</summary>
        internal static void EndGuides()
        {
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
            ModMenu.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
        }

        /// <summary>A player's tap on the object, run until the touch is played.</summary>
        internal static void Tap(GameObject go)
        {
            Assert.True(go.activeInHierarchy, go.name + " is not on screen");
            TouchScreen.Tap(go);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        internal static void Tap(string path)
        {
            var go = TouchScreen.Find(path);
            Assert.True(go != null, "nothing on screen at " + path + "\n" + TouchScreen.Describe());
            Tap(go);
        }

        /// <summary>Taps the buy button and waits for the store's refusal toast.</summary>
        internal static void BuyRefused(string path)
        {
            // An earlier toast has gone.
            Assert.True(StartWorld.Wait(() => CommonTip.Ins == null || !CommonTip.Ins.gameObject.activeSelf));
            Tap(path);
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeSelf), "no refusal shown");
            Assert.Equal(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"), CommonTip.Ins.Content.text.Trim());
            Assert.False(WaitTip.Ins != null && WaitTip.Ins.gameObject.activeInHierarchy);
        }

        // The month cards open at level 4 (the dialog pops up once); buying either card is refused
        // and no card is granted.
        [Fact]
        public void MonthCards_PurchaseRefused()
        {
            BootPastTutorial();
            Client.Ins.Shop.UnlockMonthCard();
            Assert.True(StartWorld.Wait(() => MonthCardDialog.Ins != null && MonthCardDialog.Ins.main.gameObject.activeSelf), "the month card dialog never showed");
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/MonthCardDialog(Clone)";
            BuyRefused(dialog + "/buyBtn2/Buy");
            BuyRefused(dialog + "/buyBtn1/Buy");
            Assert.Empty(Client.Ins.Shop.sMonthCardBuys);
            Assert.Empty(Client.Ins.Shop.bMonthCardBuys);
            Assert.Equal(MonthCardState.cantBuy, Client.Ins.Shop.GetMonthSCardState());
        }

        // Closing the first month card popup offers the big card's trial, which starts at once
        // (three days, one more worker), shows on the main screen and is kept after a restart; the
        // trial's open button leads back to the cards.
        [Fact]
        public void MonthCardTrial_StartsOnceAndIsKept()
        {
            BootPastTutorial();
            int workers = Client.Ins.Worker.GetWorkerNum();
            Client.Ins.Shop.UnlockMonthCard();
            Assert.True(StartWorld.Wait(() => MonthCardDialog.Ins != null && MonthCardDialog.Ins.main.gameObject.activeSelf), "the month card dialog never showed");
            Tap("Canvas/GameArea/SafeArea/Menu/Group/MonthCardDialog(Clone)/closeBtn");
            Assert.True(StartWorld.Wait(() => MonthCardLimitDialog.Ins != null && MonthCardLimitDialog.Ins.Using.activeSelf), "the trial dialog never showed");
            long end = Client.Ins.Shop.bMonthCardTrialEnd;
            Assert.InRange(end - SUtility.Stamp_NowDateTime, 259190, 259200);
            Assert.Equal(workers + 1, Client.Ins.Worker.GetWorkerNum());
            Assert.Equal(MonthCardState.canGet, Client.Ins.Shop.GetMonthBCardState());

            Tap("Canvas/GameArea/SafeArea/Menu/Group/MonthCardLimitDialog(Clone)/Btn_open");
            Assert.True(StartWorld.Wait(() => MonthCardLimitDialog.Ins == null && MonthCardDialog.Ins != null && MonthCardDialog.Ins.main.gameObject.activeSelf), "the cards never showed again");
            Assert.True(MonthCardDialog.Ins.buyBtn2.transform.GetChild(1).gameObject.activeSelf);
            // The trial's first sign-in: its rewards fly, the piggy bank shows.
            Tap("Canvas/GameArea/SafeArea/Menu/Group/MonthCardDialog(Clone)/buyBtn2/Get");
            Assert.True(StartWorld.Wait(() => MonthCardDialog.Ins.Pig.activeSelf && TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/MonthCardDialog(Clone)/Pig/HomeStarBoxRewardPreView(Clone)") != null), "the sign-in's rewards never showed");
            Tap("Canvas/GameArea/SafeArea/Menu/Group/MonthCardDialog(Clone)/closeBtn");
            Assert.True(StartWorld.Wait(() => MonthCardDialog.Ins == null && MonthCardLimitDialog.Ins == null));
            Assert.True(MainDialog.Ins.monthCard.gameObject.activeInHierarchy);

            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.Equal(end, Client.Ins.Shop.bMonthCardTrialEnd);
            Assert.Equal(1, Client.Ins.Shop.TrySignDay);
            Assert.True(Client.Ins.Shop.isOpenMonthCard);
        }

        // When the card trial ends the month-card bundle is offered for an hour; buying it is refused
        // (no card), and closing it leaves its icon with the countdown on the main screen, which opens it again.
        [Fact]
        public void MonthCardBundle_PurchaseRefused()
        {
            BootPastTutorial();
            var shop = Client.Ins.Shop;
            shop.isOpenMonthCard = true;
            // The three days of the trial have gone by.
            shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime - 1;
            Assert.True(StartWorld.Wait(() => MonthCardCombinationDialog.Ins != null && MonthCardCombinationDialog.Ins.canvasMain.alpha > 0.99f), "the bundle never showed");
            Assert.InRange(shop.CombinationCardEnd - SUtility.Stamp_NowDateTime, 3590, 3600);
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/MonthCardCombinationDialog(Clone)";
            Assert.StartsWith("$9.99", TouchScreen.Find(dialog + "/txtPrice").GetComponent<UnityEngine.UI.Text>().text);

            Tap(dialog + "/canvasMain/BtnBuy");
            Assert.True(StartWorld.Wait(() => !(WaitTip.Ins != null && WaitTip.Ins.gameObject.activeInHierarchy)));
            Assert.Empty(shop.sMonthCardBuys);
            Assert.Empty(shop.bMonthCardBuys);
            Assert.True(shop.CombinationCardEnd > 0);

            Tap(dialog + "/closeBtn");
            Assert.True(StartWorld.Wait(() => MonthCardCombinationDialog.Ins == null), "the bundle never closed");
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.monthCardCombination.gameObject.activeInHierarchy && MainDialog.Ins.Txt_CombinationTime.text.Length > 0));
            Tap(MainDialog.Ins.monthCardCombination.gameObject);
            Assert.True(StartWorld.Wait(() => MonthCardCombinationDialog.Ins != null), "the icon never opened the bundle");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
