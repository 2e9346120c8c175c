using System.Linq;
using System;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 55 and 56: VIP exp from the daily claim and from an exchanged order id, through the server.</summary>
    [Collection("Engine")]
    public class JobsD_VipTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("VIP", JobsDWorld.VipCols, "0;0", "1;100", "2;300"), "VIP", "Player");

        public JobsD_VipTests()
        {
            _w.Managers();
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private int Exp => (int)_w.Client.Player.Me.VipLevel.Exp;

        [Fact]
        public void DailyExp_IsClaimedOncePerDay()
        {
            var vip = _w.Client.VIP;
            int done = 0;
            vip.GetDailyExp(() => done++);
            TestClient.Pump(() => done == 1);
            Assert.True(vip.hasGotDailyExp);
            Assert.Equal(10, Exp);
            Assert.Equal(10, vip.todayGotExp);

            vip.GetDailyExp(() => done++);
            TestClient.Pump(() => true);
            Assert.Equal(1, done);
            Assert.Equal(10, Exp);
        }

        [Fact]
        public void Exchange_OnlyAWellFormedUnusedOrderIdGivesItsExp()
        {
            const string code = "GPA.1234-5678-9012-34567";
            TestServer.Post("Admin.addExchangeCode", "{\"code\":\"" + code + "\",\"exp\":120}");
            var dialog = _w.Build<VIPExchangeDialog>();
            var input = dialog.inputField;

            dialog.OnInputValueChanged(" GPA.1234-5678-9012-3456 ");
            Assert.Equal("GPA.1234-5678-9012-3456", input.text);
            dialog.OnClickGetReward();
            TestClient.Pump(() => true);
            Assert.Equal(0, Exp);

            dialog.OnInputValueChanged(code);
            dialog.OnClickGetReward();
            TestClient.Pump(() => Exp > 0);
            Assert.Equal(120, Exp);
            Assert.Equal(1, (int)_w.Client.Player.Me.VipLevel.Level);
            TestClient.Pump(() => string.IsNullOrEmpty(input.text));

            dialog.OnInputValueChanged(code);
            dialog.OnClickGetReward();
            TestClient.Pump(() => string.IsNullOrEmpty(input.text));
            Assert.Equal(120, Exp);
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Job 59: the ice gift pack runs up to the store's refusal and grants nothing.</summary>
    [Collection("Engine")]
    public class JobsD_IceGiftPackTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(string.Join(",",
                TestClient.Tab("VIP", JobsDWorld.VipCols, "0;0"),
                TestClient.Tab("TrimItem", "ID,IsVIP,SizeX,SizeY,Height,ImageUI,CanRotate,Exp,SellPrice,UnlockLevel,BelongsBox,BuyWithPoints,BuyWithDiamonds,BoxProbability,ShopProbability", "1100001;3;1;1;0;0;0;0;0;1"),
                TestClient.Tab("HomeLevel", "ID,MaxExp,Stone,Wood,Flower,IslandLevel,MaxCake,CakeStrength,ShopDiamondItemNum,ShopPointItemNum,UnlockRoom,CakeRewardNumMin,CakeRewardNumMax,LikeRewardNum", "1;100")),
            "VIP", "Player", "Home", "Activity");

        public JobsD_IceGiftPackTests()
        {
            _w.Managers();
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
            _w.Client.Home.InitJson(new JObject());
            _w.Client.Activity.InitJson(new JObject());
            TestServer.Sell(_w.Client, (901, "IceGiftPack", "[[2,100]]"));
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Buy_StoreRefuses_PackStaysOnOffer()
        {
            Assert.True(_w.Client.Activity.CheckAndStartIceGift());
            var dialog = _w.Build<UI.IceGiftPackDialog>();
            dialog.OnUIShow();
            dialog.OnBtnBuy();
            TestClient.Pump(() => CommonTip.Ins != null && CommonTip.Ins.Content.text.Length > 0);
            lock (GameServer.Store.Lock)
                Assert.Contains(GameServer.Store.S.Orders.Values, o => o.ProductId == 901 && !o.Paid);
            Assert.False(_w.Client.Activity.IsBuyIceGift);
            Assert.True(_w.Client.Activity.IsOpenIceGift);
            Assert.Null(_w.Client.Home.GetTrimBagInfo(1100001, false));
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Jobs 52, 57 and 58: what the shop module offers and lets claim around the paid packs.</summary>
    [Collection("Engine")]
    public class JobsD_PaidPackStateTests : IDisposable
    {
        private const long Day = 86400;
        private readonly JobsDWorld _w = new JobsDWorld("", "Shop");

        private ShopModule Shop => _w.Client.Shop;
        private static long Now => SUtility.Stamp_NowDateTime;

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void MonthCard_ClaimableDailyForThirtyDaysAfterPurchase()
        {
            Assert.Equal(MonthCardState.canBuy, Shop.GetMonthSCardState());
            Shop.sMonthCardBuys.Add(Now - 29 * Day + 60);
            Assert.True(Shop.GetMonthSCardIsOpen());
            Assert.Equal(MonthCardState.canGet, Shop.GetMonthSCardState());
            Shop.sMonthCardGets.Add(Now);
            Assert.Equal(MonthCardState.haveGet, Shop.GetMonthSCardState());

            Shop.sMonthCardBuys.Add(Now - 30 * Day);
            Assert.False(Shop.GetMonthSCardIsOpen());
            Assert.Equal(MonthCardState.canBuy, Shop.GetMonthSCardState());
        }

        [Fact]
        public void FirstCharge_ThreeClaimsOnePerCalendarDay()
        {
            Assert.All(Shop.GetChargeItemType(), t => Assert.Equal(ChargeItemType.show, t));
            Shop.BuyFirstChargeSuccess();
            Assert.Equal(new[] { ChargeItemType.can, ChargeItemType.cannot, ChargeItemType.cannot }, Shop.GetChargeItemType());

            Shop.firstChargeGetTime.Add(Now);
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.cannot, ChargeItemType.cannot }, Shop.GetChargeItemType());

            Shop.firstChargeBuyTime = Now - 3 * Day;
            Shop.firstChargeGetTime[0] = Now - 3 * Day;
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.can, ChargeItemType.can }, Shop.GetChargeItemType());
        }

        [Fact]
        public void LimitedPack_StartsAfterTheLastFirstChargeClaim_ThenThreeDaysOnTwoOff()
        {
            Shop.firstChargeGetTime.Add(Now - 2 * Day);
            Shop.firstChargeGetTime.Add(Now - Day);
            Shop.CorrectStopBuy();
            Assert.Equal(0, Shop.stopBuyChargeStartTime);
            Shop.firstChargeGetTime.Add(Now);
            Shop.CorrectStopBuy();
            Assert.True(Now - Shop.stopBuyChargeStartTime < 5);

            long start = Now - 9 * Day;
            Shop.stopBuyChargeStartTime = start;
            Shop.CorrectStopBuy();
            Assert.Equal(0, Shop.stopBuyChargeStartTime);
            Assert.Equal(start + 8 * Day, Shop.stopBuyChargeEndTime);

            start = Now - 11 * Day;
            Shop.stopBuyChargeEndTime = 0;
            Shop.stopBuyChargeStartTime = start;
            Shop.CorrectStopBuy();
            Assert.Equal(start + 10 * Day, Shop.stopBuyChargeStartTime);
            Assert.Equal(0, Shop.stopBuyChargeEndTime);
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Jobs 60 and 61: which discount offer a player's VIP level draws, and the custom bundle's item choice.</summary>
    [Collection("Engine")]
    public class JobsD_DiscountAndBundleTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(string.Join(",",
                TestClient.Tab("VIP", JobsDWorld.VipCols, "0;0", "1;100", "2;300"),
                TestClient.Tab("LimitDiscounts", "VIPRange,1Discount,3Discount,5Discount", "0;100;0;0", "1;0;100;0", "2;0;0;100"),
                TestClient.Tab("SelectPackage", "GoodsID,SelectItems", "\"forest_select_pack_4_99\";\"1,101,2|1,102,3|1,103,1|1,104,5\"")),
            c =>
            {
                c.SubIsland.SpecialValueDic["1DiscountPackageTime"] = "86400";
                c.SubIsland.SpecialValueDic["3DiscountPackageTime"] = "259200";
                c.SubIsland.SpecialValueDic["5DiscountPackageTime"] = "432000";
            },
            "VIP", "Player", "DiscountGift", "CustomBundle");

        public JobsD_DiscountAndBundleTests()
        {
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void DiscountGift_LockedBelowLevelSix_OfferTypeFollowsTheVipRow()
        {
            var gift = _w.Client.DiscountGift;
            _w.Client.Player.Me.Level = 5;
            Assert.False(gift.IsUnlocked);
            Assert.Null(gift.RefreshProduct());
            _w.Client.Player.Me.Level = 6;
            Assert.True(gift.IsUnlocked);

            Assert.Equal(DiscountGift.DiscountType.One, gift.GetTargetDiscountType(gift.GetTargetDiscountGiftData()));
            _w.Client.Player.Me.VipLevel = new VIPLevel(1, 100);
            Assert.Equal(DiscountGift.DiscountType.Three, gift.GetTargetDiscountType(gift.GetTargetDiscountGiftData()));
            _w.Client.Player.Me.VipLevel = new VIPLevel(2, 300);
            Assert.Equal(DiscountGift.DiscountType.Five, gift.GetTargetDiscountType(gift.GetTargetDiscountGiftData()));
        }

        [Fact]
        public void CustomBundle_OffersTheItemsOfItsPack_SelectionReplacesTheLastOne()
        {
            var bundle = _w.Client.CustomBundle;
            Assert.Null(bundle.GetSelectableItems());
            Assert.False(bundle.IsValid);

            bundle.CurrentSelectProduct = ProductEnum.forest_select_pack_4_99;
            bundle.EndTime = UI.TimeUtil.Timestamp + 3600;
            Assert.True(bundle.IsValid);
            var items = bundle.GetSelectableItems();
            Assert.Equal(new[] { (101, 2), (102, 3), (103, 1), (104, 5) }, items);

            bundle.SelectItem(items.GetRange(0, 3));
            bundle.SelectItem(items.GetRange(1, 3));
            Assert.Equal(new[] { (102, 3), (103, 1), (104, 5) }, bundle.SelectedItems);
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Job 51: season pass tiers and a new season resetting the pass.</summary>
    [Collection("Engine")]
    public class JobsD_PassCardTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("GoldenTicket", "ID,TicketType,TicketLevel,TicketScore,AllScore",
                "1;1;1;50;50", "2;2;1;100;100", "3;2;2;150;250", "4;2;3;200;450"),
            "PassCardModule");

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void NewSeasonResetsTheLevel_TiersFollowTheCumulativeScore()
        {
            var pass = _w.Client.PassCardModule;
            pass.InitJson(JObject.Parse("{\"Type\":1,\"CurLv\":3,\"Received\":1}"));
            pass.InitialPassCardState(1);
            Assert.Equal(3, pass.CurrentLevel);

            pass.InitialPassCardState(2);
            Assert.Equal(0, pass.CurrentLevel);
            Assert.False(pass.IsReceiveAllLevelReward);
            Assert.Equal(GoldenTicketType.Merge, pass.LastGoldenTicketType);

            pass.InitialCurrentGoldenTicketData();
            Assert.Equal(3, pass.CurrentGoldenTicketList.Count);
            Assert.Equal(450, pass.FullLevelScore);
            pass.InitialNowScore(260);
            Assert.Equal(2, pass.GetCurrentTicketLevel());
            Assert.Equal(200, pass.NowLevelNeedScore());
            Assert.False(pass.CurrentIsMaxLevel());

            pass.InitialNowScore(450);
            Assert.Equal(10, pass.GetCurrentTicketLevel());
            Assert.True(pass.CurrentIsMaxLevel());
        }
    }

    /// <summary>Job 53: the month-card trial popup starts a three-day trial once, with its extra worker.</summary>
    [Collection("Engine")]
    public class JobsD_MonthCardTrialTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld("", "Shop", "Worker");

        public JobsD_MonthCardTrialTests()
        {
            _w.Managers();
            _w.Build<Game.SmoothFollow>();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        /// <summary>The popup as its prefab holds it: the open button has its two labels.</summary>
        private UI.MonthCardLimitDialog Open()
        {
            var dialog = _w.Build<UI.MonthCardLimitDialog>();
            for (int i = 0; i < 2; i++) new UnityEngine.GameObject("Label" + i).transform.SetParent(dialog.Btn_open.transform, false);
            dialog.OnUIShow(new object[] { MonthCradFrom.Main, false });
            return dialog;
        }

        [Fact]
        public void Opening_StartsTheTrialOnce_WithOneMoreWorker()
        {
            var shop = _w.Client.Shop;
            var workers = _w.Client.Worker;
            workers.InitWokers();
            int before = workers.worksQuene.Count;

            Open();
            long end = shop.bMonthCardTrialEnd;
            Assert.InRange(end - SUtility.Stamp_NowDateTime, 259195, 259200);
            Assert.True(shop.GetMonthBCardIsOpen());
            Assert.Equal(before + 1, workers.worksQuene.Count);

            Open();
            Assert.Equal(end, shop.bMonthCardTrialEnd);
            Assert.Equal(before + 1, workers.worksQuene.Count);
        }
    }

    /// <summary>Job 62: which stage of the continuous top-up shows its red dot, and when it ends.</summary>
    [Collection("Engine")]
    public class JobsD_ContinuousRechargeTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("ContinuousRecharge", "ID,Reward,UnlockType,UnlockPar,LevelUnlock,Reward_Img",
                "1;\"1,101,1\";1;0;0;\"1\"", "2;\"1,101,1\";2;47;0;\"1\"", "3;\"1,101,1\";1;0;10;\"1\"", "4;\"1,101,1\";3;0;0;\"1\""),
            "Shop", "Experience");

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void RedDot_FreeStageAtItsLevel_PaidStageAfterAFirstChargeDuringTheEvent_MonthCardStageWithACard()
        {
            var shop = _w.Client.Shop;
            Assert.False(shop.IsOpenRecharge);
            shop.RechargeStarTime = SUtility.Stamp_NowDateTime - 100;
            shop.CurRechargeIndex = 0;
            Assert.True(shop.IsOpenRecharge);
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 1;
            Assert.False(shop.GetIsShowRechargeRed());
            shop.firstChargeBuyTime = SUtility.Stamp_NowDateTime - 200;
            Assert.False(shop.GetIsShowRechargeRed());
            shop.firstChargeBuyTime = SUtility.Stamp_NowDateTime;
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 2;
            _w.Client.Experience.NowLevel = 9;
            Assert.False(shop.GetIsShowRechargeRed());
            _w.Client.Experience.NowLevel = 10;
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 3;
            Assert.False(shop.GetIsShowRechargeRed());
            shop.sMonthCardBuys.Add(SUtility.Stamp_NowDateTime);
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 4;
            Assert.False(shop.IsOpenRecharge);
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Job 54: the month-card bundle runs up to the store's refusal, grants neither card, and can be tried again.</summary>
    [Collection("Engine")]
    public class JobsD_MonthCardBundleTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(TestClient.Tab("VIP", JobsDWorld.VipCols, "0;0", "1;100"), "VIP", "Player", "Shop");

        public JobsD_MonthCardBundleTests()
        {
            _w.Managers();
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
            TestServer.Sell(_w.Client, (946, "forest_monthlycard_bundle_pack", "[[2,100]]"));
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private static int Orders
        {
            get { lock (GameServer.Store.Lock) return GameServer.Store.S.Orders.Values.Count(o => o.ProductId == 946); }
        }

        [Fact]
        public void Buy_StoreRefuses_NoCardIsGranted_AndTheButtonWorksAgain()
        {
            int before = Orders;
            var dialog = _w.Build<UI.MonthCardCombinationDialog>();
            dialog.OnBtnBuy();
            TestClient.Pump(() => Orders == before + 1);
            // The button takes a second order only once the first has been refused.
            TestClient.Pump(() =>
            {
                dialog.OnBtnBuy();
                return Orders >= before + 2;
            });
            Assert.Equal(0, _w.Client.Shop.CombinationCardEnd);
            Assert.Empty(_w.Client.Shop.sMonthCardBuys);
            Assert.Empty(_w.Client.Shop.bMonthCardBuys);
        }
    }
}
