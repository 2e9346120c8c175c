using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 18: the energy shop (stamina for coins).</summary>
    [Collection("Engine")]
    public class JobsA_EnergyShopTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_EnergyShopTests()
        {
            _w.Client.Player._strength = new Strength(true, 100, 60);
            _w.Client.Player._strength.SetValue(10);
            _w.Ui();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void EnergyShop_CoinsBuyAsMuchStaminaAsTheyCover()
        {
            _w.Give(ItemType.Gold, 103 - (int)_w.Gold);
            var item = _w.Build("Normal", "PhysicalItem_Normal").GetComponent<PhysicalItem_Normal>();
            item.Button_Click.gameObject.AddComponent<UnityEngine.UI.Image>();
            Assert.Equal("100", item.Text_Price.text);

            item.OnClickBuy();
            Assert.Equal(3, _w.Gold);
            Assert.Equal(30, (int)_w.Client.Player._strength.NowValue);
            Assert.False(item.Btn_Buy.activeSelf);
            // Shown once the flying icons land.
            Assert.Equal(10, (int)_w.Client.Player.GetStamina());
        }

        [Fact]
        public void EnergyShop_OpensWhenAChopLacksEnergy()
        {
            _w.Client.Physical.GuideNoEnoughPhysical = 2;
            Assert.False(_w.Client.Player.SpendEnergy(11));
            Assert.Equal(10, (int)_w.Client.Player.GetStamina());
            Assert.True(PhysicalShopDialog.Ins != null);
        }

        [Fact]
        public void EnergyPrices_RiseWithEachPremiumPackBought()
        {
            var shop = _w.Client.Physical;
            _w.Give(ItemType.Gold, 100 - (int)_w.Gold);
            Assert.Equal(5, shop.GetPhysicalPriceByCoin());
            Assert.Equal(20, shop.GetPhysicalByCoin());
            Assert.Equal(350, (int)shop.GetPremiumPackPrice());
            Assert.True(shop.DetectNormalItem());

            shop.BuyPremiumPackNum = 2;
            Assert.Equal(7, shop.GetPhysicalPriceByCoin());
            Assert.Equal(500, (int)shop.GetPremiumPackPrice());
            shop.BuyPremiumPackNum = 5;
            Assert.Equal(15, shop.GetPhysicalPriceByCoin());
            Assert.Equal(6, shop.GetPhysicalByCoin());
            Assert.Equal(1050, (int)shop.GetPremiumPackPrice());

            _w.Give(ItemType.Gold, 1000);
            Assert.False(shop.DetectNormalItem());
        }
    }

    /// <summary>Job 19: the main shop (buying pieces into the reward basket, purchase limits, rising prices).</summary>
    [Collection("Engine")]
    public class JobsA_MainShopTests : System.IDisposable
    {
        // The shipped Shop: row 3 sells two 830102 for 100 coins, five times; row 2 one 100103 for 5, 10, then 20 diamonds.
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_MainShopTests()
        {
            _w.Ui();
            var shop = _w.Open<Game.ShopDialog>();
            // The special tab's icon and red dot.
            for (int i = 0; i < 2; i++) new GameObject("Tab" + i).transform.SetParent(shop.specialBtn.transform, false);
            _w.Client.Book.SaveHadGoodsID(830102);
            _w.Client.Book.SaveHadGoodsID(100103);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private Game.ShopItems Slot(int itemId, CurPayType pay, int amount, int price, int limit)
        {
            var slot = _w.Build("ShopItem", "Game.ShopItems").GetComponent<Game.ShopItems>();
            slot.spriteName.AddComponent<UnityEngine.UI.Image>();
            slot.currencyType.AddComponent<UnityEngine.UI.Image>();
            slot.payImages = new Sprite[2];
            slot.BindData(itemId, 1, amount, price, (int)pay, limit, new System.Collections.Generic.List<int> { 0 });
            return slot;
        }

        [Fact]
        public void Shop_CoinOffer_BoughtUpToItsLimit_PiecesGoToTheBasket()
        {
            _w.Give(ItemType.Gold, 500 - (int)_w.Gold);
            var slot = Slot(830102, CurPayType.Coins, 2, 100, 5);
            Assert.True(slot.noFree.activeSelf);

            slot.ClickBuy();
            Assert.Equal(400, _w.Gold);
            Assert.Equal(new[] { 830102, 830102 }, _w.Client.MergeForest.BubbleList);
            for (int i = 0; i < 4; i++) slot.ClickBuy();
            Assert.Equal(0, _w.Gold);
            Assert.True(slot.SoldOut.activeSelf);
            _w.Give(ItemType.Gold, 100);
            slot.ClickBuy();
            Assert.Equal(100, _w.Gold);
            Assert.Equal(10, _w.Client.MergeForest.BubbleList.Count);
        }

        [Fact]
        public void Shop_DiamondOfferPriceRisesWithEachBuy()
        {
            long diamonds = _w.Diamond;
            var slot = Slot(100103, CurPayType.Diamod, 1, 5, 3);
            Assert.Equal("5", slot.price.text);
            slot.ClickBuy();
            Assert.Equal(diamonds - 5, _w.Diamond);
            Assert.Equal("10", slot.price.text);
            slot.ClickBuy();
            Assert.Equal(diamonds - 15, _w.Diamond);
        }

        [Fact]
        public void Shop_RefusesWhenTheBasketWouldPassFifty()
        {
            long gold = _w.Gold;
            var slot = Slot(830102, CurPayType.Coins, 2, 100, 5);
            for (int i = 0; i < 49; i++) _w.Client.MergeForest.BubbleList.Add(1);
            slot.ClickBuy();
            Assert.Equal(gold, _w.Gold);
            Assert.Equal(49, _w.Client.MergeForest.BubbleList.Count);
        }
    }

    /// <summary>Job 20: the coin shop (coin packs for diamonds), opened by a coin shortfall.</summary>
    [Collection("Engine")]
    public class JobsA_CoinShopTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_CoinShopTests()
        {
            _w.Ui();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void CoinShop_OpensOnAShortfall_AndAPackTurnsDiamondsIntoCoins()
        {
            // The dialog's pack template, which the shipped prefab does not hold yet.
            var template = _w.Build("CoinItem", "CoinShopItem");
            template.SetActive(false);
            template.GetComponent<CoinShopItem>().CoinSprites = new Sprite[3];
            Resources.Load<GameObject>("UI/MergeForest/CoinShopDialog").GetComponent<CoinShopDialog>().CoinItemPrefab = template;

            _w.Give(ItemType.Gold, 10 - (int)_w.Gold);
            Assert.False(_w.Client.Player.SpendCoin(11));
            Assert.Equal(10, _w.Gold);
            Assert.True(CoinShopDialog.Ins != null);

            // The shipped CoinShop's first pack: 500 coins for 10 diamonds.
            var pack = CoinShopDialog.Ins.GetComponentsInChildren<CoinShopItem>()[0];
            Assert.Equal("10", pack.Text_Price.text);
            _w.Give(ItemType.Diamond, 15 - (int)_w.Diamond);
            pack.BuyCoin();
            Assert.Equal(5, _w.Diamond);
            Assert.Equal(510, _w.Gold);
            pack.BuyCoin();
            Assert.Equal(510, _w.Gold);
        }
    }

    /// <summary>Job 21: the diamond shop (store purchase of a pack with its first-purchase bonus; the store never pays).</summary>
    [Collection("Engine")]
    public class JobsA_DiamondShopTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_DiamondShopTests()
        {
            _w.Ui();
            // The server's shelf has the plain packs (pack 2: 500 diamonds); this adds the tier's first-purchase pack.
            TestServer.Sell(_w.Client, (9117, "forest_diamond_pack_first_2", "[[2,1000]]"));
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void DiamondPack_ShowsItsFirstPurchaseBonus_AndAnUnpaidPurchaseGivesNothing()
        {
            long diamonds = _w.Diamond;
            var tile = _w.Build("DiamondPack", "DiamondShopItem").GetComponent<DiamondShopItem>();
            tile.BindData(1, ProductEnum.forest_diamond_pack_2, ProductEnum.forest_diamond_pack_first_2, null, "x4", true);
            Assert.Equal("1000", tile.Text_DiamondAmount.text);
            Assert.Equal("500", tile.Text_NormalDiamondAmount.text);

            tile.OnClickBuy();
            TestClient.Pump(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeSelf);
            Assert.Contains(GameServer.Store.S.Orders.Values, o => o.ProductId == 9117 && !o.Paid);
            Assert.Equal(diamonds, _w.Diamond);
            Assert.False(_w.Client.Shop.GetIsFirstBuyDiamondCurMonth(1));

            // Once the tier was bought this month, only the plain pack is offered.
            _w.Client.Shop.BuyDiamondCurMonth(1);
            tile.Refresh();
            Assert.Equal("500", tile.Text_DiamondAmount.text);
        }
    }
}
