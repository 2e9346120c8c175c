using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The custom bundle from the start (a process of its own: it raises the player's level).</summary>
    public class Start_CustomBundleTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/CustomBundleDialog(Clone)";

        // Once the discount gift's sale is over, the next start offers the custom bundle: buying with no
        // rewards chosen is refused, three rewards are chosen in the choice dialog, the purchase is refused
        // (nothing given), and the main screen's icon opens the offer again.
        [Fact]
        public void CustomBundle_ChooseThenPurchaseRefused()
        {
            Start_PacksTests.BootPastTutorial();
            Client.Ins.Player.CheckMyLevel(GameClient.DiscountGift.DiscountGiftModule.UnlockLevel);
            Assert.True(StartWorld.Wait(() => Client.Ins.DiscountGift.productInitDone && Client.Ins.DiscountGift.IsUnlocked));
            // As the level-up to 6 does: the first discount gift.
            Client.Ins.DiscountGift.RefreshProduct();
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins != null), "the discount gift never showed\n" + TouchScreen.Describe(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group")));
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/DiscountGiftDialog(Clone)/closeBtnImg");
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins == null), "the discount gift never closed");
            // A day later: the discount gift's sale is over.
            Client.Ins.DiscountGift.SaleCloseTime = TimeUtil.Timestamp - 1;
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog + "/BtnBuy") != null), "the custom bundle never showed");
            var shop = Client.Ins.CustomBundle;
            Start_PacksTests.Tap(Dialog + "/BtnBuy");
            Assert.Equal(LocalizedUtil.T("SelectPackage_Buy_Tips"), CommonTip.Ins.Content.text.Trim());

            Start_PacksTests.Tap(Dialog + "/itemParent/CustomBundleItem(Clone)#0");
            const string select = "Canvas/GameArea/SafeArea/Menu/Group/CustomBundleSelectDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(select + "/scroller/Content/scroller_CellGroupPrefab(Clone)#2/cellPrefab(Clone)") != null), "the choice never showed");
            for (int i = 0; i < 3; i++)
            {
                Start_PacksTests.Tap(select + "/scroller/Content/scroller_CellGroupPrefab(Clone)#" + i + "/cellPrefab(Clone)");
            }
            Start_PacksTests.Tap(select + "/confirmBtn");
            Assert.True(StartWorld.Wait(() => CustomBundleSelectDialog.Ins == null && shop.SelectedItems.Count == 3), "the choice never closed");

            Start_PacksTests.Tap(Dialog + "/BtnBuy");
            Assert.True(StartWorld.Wait(() => !(WaitTip.Ins != null && WaitTip.Ins.gameObject.activeInHierarchy) && !CustomBundleDialog.Ins.isBuying));
            Assert.True(shop.IsValid);
            Start_PacksTests.Tap(Dialog + "/BtnClose");
            Assert.True(StartWorld.Wait(() => CustomBundleDialog.Ins == null), "the custom bundle never closed");
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.customBundle.activeInHierarchy && MainDialog.Ins.customBundleTime.text != "00:00"), "no custom bundle icon");
            Start_PacksTests.Tap(MainDialog.Ins.customBundle);
            Assert.True(StartWorld.Wait(() => CustomBundleDialog.Ins != null), "the icon never opened the offer");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
