using System;
using System.Linq;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Started clients for the shop jobs: the main screen shown, and the wallet read.</summary>
    internal static class ShopStart
    {
        public static void Boot()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
        }

        public static long Coins => Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount;
        public static long Diamonds => Client.Ins.Item.FindItemByType(ItemType.Diamond).NowAmount;

        public static void Restart()
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        public static T[] Rows<T>(Component dialog) where T : Component
        {
            return dialog.GetComponentsInChildren<T>(true).Where(r => r.gameObject.activeSelf).ToArray();
        }
    }

    /// <summary>Job 20: the coin shop from the coin bar; packs bought with diamonds; too few diamonds opens the diamond shop.</summary>
    public class JobsA_CoinShopTests : IDisposable
    {
        [Fact]
        public void CoinPacksTurnDiamondsIntoCoins_AndAShortfallOpensTheDiamondShop()
        {
            ShopStart.Boot();
            long coins = ShopStart.Coins, diamonds = ShopStart.Diamonds;
            UI.MainDialog.Ins.coin.OnBtnCoinShopClick();
            Assert.True(StartWorld.Pump(() => CoinShopDialog.Ins != null, 60), "no coin shop");
            var packs = ShopStart.Rows<CoinShopItem>(CoinShopDialog.Ins);
            Assert.Equal(Client.Ins.Shop.CoinShopDatas.Count, packs.Length);
            Assert.Equal("500", packs[0].Text_CoinAmount.text);
            Assert.Equal("10", packs[0].Text_Price.text);

            packs[0].BuyCoin();
            packs[1].BuyCoin();
            Assert.Equal(diamonds - 30, ShopStart.Diamonds);
            Assert.Equal(coins + 1700, ShopStart.Coins);

            // 3500 coins cost 50 diamonds, more than are left: nothing is bought, the diamond shop opens.
            packs[2].BuyCoin();
            Assert.True(StartWorld.Pump(() => DiamondShopDialog.Ins != null, 300), "no diamond shop");
            Assert.Equal(diamonds - 30, ShopStart.Diamonds);
            Assert.Equal(coins + 1700, ShopStart.Coins);

            ShopStart.Restart();
            Assert.Equal(diamonds - 30, ShopStart.Diamonds);
            Assert.Equal(coins + 1700, ShopStart.Coins);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Job 21: the diamond shop from the diamond bar; the billing stand-in never pays, so nothing is given and the dialog says so.</summary>
    public class JobsA_DiamondShopTests : IDisposable
    {
        [Fact]
        public void DiamondPacksShowTheirFirstPurchaseBonus_AndAnUnpaidPurchaseGivesNothing()
        {
            lock (GameServer.Store.Lock) GameServer.Store.S.Products = GameServer.Rules.DefaultProducts();
            ShopStart.Boot();
            long diamonds = ShopStart.Diamonds;
            UI.MainDialog.Ins.diamond.OnBtnDimondShopClick();
            Assert.True(StartWorld.Pump(() => DiamondShopDialog.Ins != null, 60), "no diamond shop");
            var packs = ShopStart.Rows<DiamondShopItem>(DiamondShopDialog.Ins);
            Assert.Equal(6, packs.Length);
            // The first shop visit starts the new player's offer: twice the gems of the plain pack.
            Assert.Equal("1000", packs[1].Text_DiamondAmount.text);
            Assert.Equal("500", packs[1].Text_NormalDiamondAmount.text);

            foreach (var pack in new[] { packs[1], packs[2] })
            {
                pack.OnClickBuy();
                Assert.True(StartWorld.Pump(() => global::CommonTip.Ins != null && global::CommonTip.Ins.gameObject.activeSelf, 900, 1f / 30, 30), "no answer shown");
                Assert.Equal(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"), global::CommonTip.Ins.Content.text.Trim());
                global::CommonTip.Ins.gameObject.SetActive(false);
            }
            Assert.Equal(diamonds, ShopStart.Diamonds);
            Assert.False(Client.Ins.Shop.GetIsFirstBuyDiamondCurMonth(1));
            lock (GameServer.Store.Lock)
            {
                var orders = GameServer.Store.S.Orders.Values.Where(o => o.Uid == Client.Ins.Player.ID).ToList();
                Assert.Contains(orders, o => o.ProductId == 17);
                Assert.Contains(orders, o => o.ProductId == 18);
                Assert.DoesNotContain(orders, o => o.Paid);
            }
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
