using System;
using System.Linq;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Started clients for the main island's economy jobs: the main screen shown, the wallet read.</summary>
    internal static class IslandStart
    {
        public static void Boot()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
        }

        /// <summary>The player is past the tutorial: its guides ended, its talk closed back to the main screen.</summary>
        public static void PastTutorial()
        {
            foreach (var guide in Client.Ins.Guide.guides) guide.StopGuide();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
        }

        /// <summary>Runs the program until the condition holds (StartWorld.Wait).</summary>
        public static bool Until(Func<bool> condition)
        {
            return StartWorld.Wait(condition);
        }

        /// <summary>Waits for a dialog, closing the other popups the queue shows first (as a player taps them away); with
        /// closes, only a popup on top that it picks.</summary>
        public static bool Shows(Func<bool> shown, Func<GameObject, bool> closes = null)
        {
            return StartWorld.Wait(() =>
            {
                if (shown()) return true;
                if (UI.ModMenu.Ins.Pages.Peek().Count > 1 && (closes == null || closes(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group").transform.Cast<Transform>().Last(t => t.gameObject.activeSelf).gameObject)))
                {
                    UI.ModMenu.Ins.Back();
                    Client.Ins.DialogQueue.TryDequeue();
                }
                return false;
            });
        }

        public static long Coins => Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount;
        public static long Diamonds => Client.Ins.Item.FindItemByType(ItemType.Diamond).NowAmount;

        /// <summary>Quits and starts again on the same install; whileClosed runs between (the server's side of it).</summary>
        public static void Restart(Action whileClosed = null)
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            whileClosed?.Invoke();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        public static T[] Rows<T>(Component dialog) where T : Component
        {
            return dialog.GetComponentsInChildren<T>(true).Where(r => r.gameObject.activeSelf).ToArray();
        }
    }

    /// <summary>The coin shop from the coin bar; packs bought with diamonds; too few diamonds opens the diamond shop.</summary>
    public class Start_CoinShopTests : IDisposable
    {
        [Fact]
        public void CoinPacksTurnDiamondsIntoCoins_AndAShortfallOpensTheDiamondShop()
        {
            IslandStart.Boot();
            long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;
            UI.MainDialog.Ins.coin.OnBtnCoinShopClick();
            Assert.True(IslandStart.Until(() => CoinShopDialog.Ins != null), "no coin shop");
            var packs = IslandStart.Rows<CoinShopItem>(CoinShopDialog.Ins);
            Assert.Equal(Client.Ins.Shop.CoinShopDatas.Count, packs.Length);
            Assert.Equal("500", packs[0].Text_CoinAmount.text);
            Assert.Equal("10", packs[0].Text_Price.text);

            packs[0].BuyCoin();
            packs[1].BuyCoin();
            Assert.Equal(diamonds - 30, IslandStart.Diamonds);
            Assert.Equal(coins + 1700, IslandStart.Coins);
            // 3500 coins for 50 diamonds, while they last.
            while (IslandStart.Diamonds >= 50)
            {
                packs[2].BuyCoin();
                diamonds -= 50;
                coins += 3500;
            }

            // With fewer diamonds left than the pack asks, nothing is bought and the diamond shop opens.
            packs[2].BuyCoin();
            Assert.True(IslandStart.Until(() => DiamondShopDialog.Ins != null), "no diamond shop");
            Assert.Equal(diamonds - 30, IslandStart.Diamonds);
            Assert.Equal(coins + 1700, IslandStart.Coins);

            IslandStart.Restart();
            Assert.Equal(diamonds - 30, IslandStart.Diamonds);
            Assert.Equal(coins + 1700, IslandStart.Coins);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>The diamond shop from the diamond bar; the billing stand-in never pays, so nothing is given and the dialog says so.</summary>
    public class Start_DiamondShopTests : IDisposable
    {
        [Fact]
        public void DiamondPacksShowTheirFirstPurchaseBonus_AndAnUnpaidPurchaseGivesNothing()
        {
            lock (GameServer.Store.Lock) GameServer.Store.S.Products = GameServer.Rules.DefaultProducts();
            IslandStart.Boot();
            long diamonds = IslandStart.Diamonds;
            UI.MainDialog.Ins.diamond.OnBtnDimondShopClick();
            Assert.True(IslandStart.Until(() => DiamondShopDialog.Ins != null), "no diamond shop");
            var packs = IslandStart.Rows<DiamondShopItem>(DiamondShopDialog.Ins);
            Assert.Equal(6, packs.Length);
            // The first shop visit starts the new player's offer: twice the gems of the plain pack.
            Assert.Equal("1000", packs[1].Text_DiamondAmount.text);
            Assert.Equal("500", packs[1].Text_NormalDiamondAmount.text);
            Assert.Equal("Popular", packs[4].TxtHot.text);

            foreach (var pack in new[] { packs[1], packs[2] })
            {
                pack.OnClickBuy();
                Assert.True(IslandStart.Until(() => global::CommonTip.Ins != null && global::CommonTip.Ins.gameObject.activeSelf), "no answer shown");
                Assert.Equal(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"), global::CommonTip.Ins.Content.text.Trim());
                global::CommonTip.Ins.gameObject.SetActive(false);
            }
            Assert.Equal(diamonds, IslandStart.Diamonds);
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

namespace GameClient.Tests
{
    /// <summary>The energy shop once a chop lacks energy (the first time through its guide): stamina for coins, the premium pack, and a card drawn and taken (whichever it is) inside the day's card windows.</summary>
    public class Start_EnergyShopTests : IDisposable
    {
        static int Stamina => Client.Ins.Player._strength.NowValue;

        [Fact]
        public void StaminaBoughtWithCoins_AndTheDrawnCardTaken()
        {
            IslandStart.Boot();
            // Past the tutorial, energy never short yet: the energy guides (Guide4, Guide5) still to come.
            foreach (var guide in Client.Ins.Guide.guides.Where(g => g != Client.Ins.Guide.Guide4 && g != Client.Ins.Guide.Guide5)) guide.StopGuide();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            // Before energy first runs short the bar only tips; the first shortfall's guide points at its plus, whose
            // shop offers the guide's free pack.
            var bar = UI.MainDialog.Ins.energy;
            LandmarkStart.Tap(bar.gameObject, () => Client.Ins.Physical.GuideNoEnoughPhysical == 0, "the bar did something");
            Assert.Null(PhysicalShopDialog.Ins);
            Assert.True(Client.Ins.Player.SpendEnergy(Stamina));
            Assert.False(Client.Ins.Player.SpendEnergy(1));
            Assert.True(IslandStart.Until(() => Client.Ins.Guide.Guide4.IsActive && bar.Energy_add.GetComponent<UnityEngine.UI.Button>().enabled), "no energy guide");
            LandmarkStart.Tap(bar.Energy_add, () => PhysicalShopDialog.Ins?.GuidePhysicalItemGoods != null, "the plus opened no shop");
            LandmarkStart.Tap(PhysicalShopDialog.Ins.GuidePhysicalItemGoods.Button_Click.gameObject, () => Stamina > 0 && Client.Ins.Guide.Guide4.IsEnd, "the guide's pack gave nothing");
            PhysicalShopDialog.Ins.OnClickBack();
            Assert.True(IslandStart.Until(() => PhysicalShopDialog.Ins == null), "the shop stayed");
            // The second shortfall's card guide was played too.
            Client.Ins.Physical.GuideNoEnoughPhysical = 2;
            Assert.True(Client.Ins.Player.SpendEnergy(Stamina));
            Assert.False(Client.Ins.Player.SpendEnergy(1));
            Assert.True(IslandStart.Until(() => PhysicalShopDialog.Ins != null), "no energy shop");
            long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;

            var normal = IslandStart.Rows<PhysicalItem_Normal>(PhysicalShopDialog.Ins).Single();
            int price = int.Parse(normal.Text_Price.text), amount = int.Parse(normal.Text_GoodNum.text);
            normal.OnClickBuy();
            Assert.Equal(coins - price, IslandStart.Coins);
            Assert.Equal(amount, Stamina);
            Assert.False(normal.Btn_Buy.activeSelf);

            // The premium pack costs more coins than are left: the coin shop opens instead.
            var premium = IslandStart.Rows<PhysicalItem_Premium>(PhysicalShopDialog.Ins).Single();
            premium.OnClickBuy();
            Assert.True(IslandStart.Until(() => CoinShopDialog.Ins != null), "no coin shop");
            Assert.Equal(amount, Stamina);

            // The card is dealt only inside the day's windows (from 08:00 on the day's lists): outside them the row
            // deals none.
            bool window = Client.Ins.Physical.DetectCardTimeExpired();
            IslandStart.Rows<PhysicalItem_Card>(PhysicalShopDialog.Ins).Single().OnClickBuy();
            if (!window)
            {
                Assert.False(StartWorld.Pump(() => PhysicalCardDialog.Ins != null, 60), "a card dealt outside its window");
            }
            else
            {
                Assert.True(IslandStart.Until(() => PhysicalCardDialog.Ins != null), "no card draw");
                Assert.True(IslandStart.Until(() => !PhysicalCardDialog.Ins.DisableClick.activeSelf), "the cards were never dealt");
                var card = IslandStart.Rows<CardItem>(PhysicalCardDialog.Ins.CreatePos).First();
                card.OnClickChoice();
                Assert.True(IslandStart.Until(() => PhysicalCardDialog.Ins.ObjLuckyX3.activeSelf), "the card never turned");
                // Whatever card is drawn: taken as it is, it gives its energy once and costs nothing.
                var drawn = card.GetCardData();
                PhysicalCardDialog.Ins.OnClickBtnLuckyCancel();
                Assert.Equal(amount + drawn.HPAmount, Stamina);
                Assert.Equal(diamonds, IslandStart.Diamonds);
            }
            Assert.Equal(window, Client.Ins.Physical.HasReceiveCard);

            int kept = Stamina;
            IslandStart.Restart();
            Assert.Equal(kept, Stamina);
            Assert.Equal(window, Client.Ins.Physical.HasReceiveCard);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>The main shop from the shop button: found pieces for coins and diamonds go to the reward basket,
    /// whose tap puts them on the board;
    /// a refresh, once today's videos are used, costs more diamonds than a new player has.</summary>
    public class Start_MainShopTests : IDisposable
    {
        [Fact]
        public void PiecesBoughtWithCoinsAndDiamonds_AndARefreshForTooFewDiamonds()
        {
            IslandStart.Boot();
            IslandStart.PastTutorial();
            // At level 2 the build tab's second box level (Shop row 9) is open to a player who never had that box.
            var exp = Client.Ins.Experience;
            exp.AddExpFly((int)(exp.NowLevelNeedExp() - exp.CurrentLevelReceivedExp()));
            Assert.True(IslandStart.Shows(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
            LevelUpgradeDialog.Ins.OnClickBack();
            Assert.True(IslandStart.Until(() => LevelUpgradeDialog.Ins == null), "the level-up dialog stayed");
            UI.MainDialog.Ins.OnBtnShopClick();
            Game.ShopItems Slot(int id) => IslandStart.Rows<Game.ShopItems>(Game.ShopDialog.Ins).FirstOrDefault(i => i.shopItemID == id);
            // With a free piece unclaimed the shop opens on the special tab: the free box goes to the basket once.
            Assert.True(IslandStart.Until(() => Game.ShopDialog.Ins != null && Slot(140301) != null), "no free item");
            Assert.True(Slot(140301).Free.activeSelf);
            long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;
            int basket = Client.Ins.MergeForest.BubbleList.Count;
            Slot(140301).ClickBuy();
            Slot(140301).ClickBuy();
            Assert.Equal(basket + 1, Client.Ins.MergeForest.BubbleList.Count);
            Assert.Equal(coins, IslandStart.Coins);
            basket++;

            // The material tab lists the pieces found on the board: candy seeds for coins, wood 1 for diamonds.
            TouchScreen.Tap(Game.ShopDialog.Ins.transform.Find("materialBtn").gameObject);
            Assert.True(IslandStart.Until(() => !TouchScreen.Busy && Slot(110101) != null && Slot(830101) != null), "no material tab");

            Slot(110101).ClickBuy();
            Assert.Equal(coins - 100, IslandStart.Coins);
            Assert.Equal(basket + 2, Client.Ins.MergeForest.BubbleList.Count);
            // The diamond price rises with each buy (5, then 10).
            Slot(830101).ClickBuy();
            Assert.Equal("10", Slot(830101).price.text);
            Slot(830101).ClickBuy();
            Assert.Equal(diamonds - 15, IslandStart.Diamonds);
            Assert.Equal(basket + 4, Client.Ins.MergeForest.BubbleList.Count);
            // The build tab offers the found wood box's first level for diamonds, and not the second level, never had;
            // a slot's picture describes it.
            TouchScreen.Tap(Game.ShopDialog.Ins.transform.Find("mainShop/buildBtn").gameObject);
            Assert.True(IslandStart.Until(() => !TouchScreen.Busy && Slot(840101) != null), "no build tab");
            StartWorld.Pump(() => false, 30);
            Assert.Equal("10", Slot(840101).price.text);
            Assert.Null(Slot(840102));
            TouchScreen.Tap(Slot(840101).spriteName.gameObject);
            Assert.True(IslandStart.Until(() => !TouchScreen.Busy && Game.ShopItemsDesDialog.Ins != null), "no description");
            TouchScreen.Tap(Game.ShopItemsDesDialog.Ins.transform.Find("Main/BtnClose").gameObject);
            Assert.True(IslandStart.Until(() => Game.ShopItemsDesDialog.Ins == null), "the description stayed");

            // The refresh video never finishes; with today's videos used, the refresh asks 99 diamonds.
            Game.ShopDialog.Ins.ClickUpdateShop();
            Assert.True(IslandStart.Until(() => global::CommonTip.Ins != null && global::CommonTip.Ins.gameObject.activeSelf), "no answer to the video");
            Client.Ins.Shop.MainShopWatchTimes = Client.Ins.Config.IntControlVideoTimes;
            Game.ShopDialog.Ins.ClickUpdateShop();
            Assert.True(IslandStart.Until(() => UnityEngine.Object.FindObjectOfType<Game.ShopRefreshDialog>() != null), "no refresh dialog");
            UnityEngine.Object.FindObjectOfType<Game.ShopRefreshDialog>().ClickRefresh();
            Assert.True(IslandStart.Until(() => DiamondShopDialog.Ins != null), "no diamond shop");
            Assert.Equal(diamonds - 15, IslandStart.Diamonds);

            IslandStart.Restart();
            Assert.Equal(coins - 100, IslandStart.Coins);
            Assert.Equal(diamonds - 15, IslandStart.Diamonds);
            Assert.Equal(basket + 4, Client.Ins.MergeForest.BubbleList.Count);

            // The basket's tap puts its pieces on the board.
            int Seeds() => Game.GameManager.Ins.AllGridItems.Count(g => g.gridInfo.CurrentItem != null && g.gridInfo.CurrentItem.gameItemInfo.ID == 110101);
            int seeds = Seeds(), coming = Client.Ins.MergeForest.BubbleList.Count(id => id == 110101);
            TouchScreen.Tap(UI.MainDialog.Ins.Reward.gameObject);
            Assert.True(IslandStart.Until(() => !TouchScreen.Busy && Client.Ins.MergeForest.BubbleList.Count == 0 && Seeds() == seeds + coming), "the basket's pieces never came");
            Assert.False(UI.MainDialog.Ins.Reward.gameObject.activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
