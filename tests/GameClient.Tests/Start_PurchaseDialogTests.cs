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
    public class Start_PurchaseDialogTests : IDisposable
    {
        // From level 6 the discount gift offers the first initial pack; buying it is refused (the offer
        // stays), the main screen's icon with its countdown opens it again, and the close button shuts it.
        [Fact]
        public void DiscountGift_PurchaseRefused()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Player.CheckMyLevel(DiscountGiftModule.UnlockLevel);
            Assert.True(StartWorld.Wait(() => Client.Ins.DiscountGift.productInitDone && Client.Ins.DiscountGift.IsUnlocked));
            Client.Ins.DiscountGift.RefreshProduct();
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins != null), "the discount gift never showed");
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/DiscountGiftDialog(Clone)";
            Assert.Equal("$0.99", TouchScreen.Find(dialog + "/priceText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("90%", TouchScreen.Find(dialog + "/discountText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("x1000", TouchScreen.Find(dialog + "/goodsParent/DiscountGoodsItem(Clone)#1/amountText").GetComponent<UnityEngine.UI.Text>().text);
            Start_PacksTests.Tap(dialog + "/BtnBuy");
            Assert.True(StartWorld.Wait(() => !(WaitTip.Ins != null && WaitTip.Ins.gameObject.activeInHierarchy)));
            Assert.Equal(ProductEnum.forest_discount_initial_pack_1, Client.Ins.DiscountGift.CurrentSelectProduct);
            Start_PacksTests.Tap(dialog + "/closeBtnImg");
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins == null), "the discount gift never closed");
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.discountGift.activeInHierarchy && MainDialog.Ins.discountGiftTime.text != "00:00"));
            Start_PacksTests.Tap(MainDialog.Ins.discountGift);
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins != null), "the icon never opened the gift");
        }

        // The month cards' opening also opens the first-charge pack; its icon opens the hot-fix dialog
        // with the three days' rewards; buying is refused (no claim opens) and the close button shuts it.
        [Fact]
        public void FirstCharge_PurchaseRefused()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Shop.UnlockFirstCharge();
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.firstCharge.gameObject.activeInHierarchy), "no first-charge icon (guiding: " + Client.Ins.Guide.IsGuiding + ")\n" + TouchScreen.Describe());
            Start_PacksTests.Tap(MainDialog.Ins.firstCharge.gameObject);
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/FirstChargeDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "/btnState/Buy") != null), "the first-charge pack never showed");
            Assert.Equal(2, TouchScreen.Find(dialog + "/layouts#0").transform.childCount);
            Start_PacksTests.BuyRefused(dialog + "/btnState/Buy");
            Assert.Equal(0, Client.Ins.Shop.firstChargeBuyTime);
            Assert.Empty(Client.Ins.Shop.firstChargeGetTime);
            Start_PacksTests.Tap(dialog + "/closeBtn");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog) == null), "the first-charge pack never closed");
            // Its month-card button leads to the month cards.
            Start_PacksTests.Tap(MainDialog.Ins.firstCharge.gameObject);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "/BtnBuyVip") != null));
            Start_PacksTests.Tap(dialog + "/BtnBuyVip");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog) == null && MonthCardDialog.Ins != null), "the month cards never showed");
        }

        // The VIP dialog's exchange button opens the exchange; a malformed order number is refused
        // before any request, an order number the server knows gives its VIP exp once.
        [Fact]
        public void VipExchange_GivesTheOrdersExpOnce()
        {
            Start_PacksTests.BootPastTutorial();
            const string order = "GPA.1234-5678-9012-34567";
            lock (GameServer.Store.Lock) GameServer.Store.S.ExchangeCodes[order] = 50;
            int exp = GameServer.Store.Get(Client.Ins.Player.ID).VipExp;
            VIPExchangeDialog.Show();
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/VIPExchangeDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "/getRewardBtn") != null), "the exchange never showed");
            var field = TouchScreen.Find(dialog + "/inputField").GetComponent<UnityEngine.UI.InputField>();
            TouchScreen.Type(field, "GPA.1234");
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Start_PacksTests.Tap(dialog + "/getRewardBtn");
            Assert.Equal(LocalizedUtil.T("VIPEXCHANGEDIALOG_ONCLICKGETREWARD_1"), CommonTip.Ins.Content.text.Trim());
            TouchScreen.Type(field, order);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Start_PacksTests.Tap(dialog + "/getRewardBtn");
            Assert.True(StartWorld.Wait(() => GameServer.Store.Get(Client.Ins.Player.ID).VipExp == exp + 50 && string.IsNullOrEmpty(field.text)), "the order's exp never came");
            Assert.Empty(GameServer.Store.S.ExchangeCodes);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
