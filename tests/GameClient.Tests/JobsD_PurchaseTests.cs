/*
 * Unit tests for the client's shop, discount, bundle, season-pass, month-card-trial and
 * continuous-top-up modules. Each class builds a fresh JobsDWorld and disposes it after every
 * test. Tests set module fields directly to second-based stamps relative to now, then read the
 * module's state getters, so each time window is checked at its edges without waiting. All classes
 * share the "Engine" collection, so xUnit runs them one after another, not in parallel.
 */
using System;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>What the shop module offers and lets claim around the paid packs.</summary>
    [Collection("Engine")]
    public class JobsD_PaidPackStateTests : IDisposable
    {
        /// <summary>
        /// Seconds in a day; the stamps below are in seconds, so month and pack windows are
        /// multiples of it.
        /// </summary>
        private const long Day = 86400;
        private readonly JobsDWorld _w = new JobsDWorld();

        private ShopModule Shop => _w.Client.Shop;
        /// <summary>
        /// Read afresh on each use, so two reads in one test can differ by the seconds the test
        /// took.
        /// </summary>
        private static long Now => SUtility.Stamp_NowDateTime;

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void MonthCard_ClaimableDailyForThirtyDaysAfterPurchase()
        {
            Assert.Equal(MonthCardState.canBuy, Shop.GetMonthSCardState());
            // Bought 29 days less a minute ago, a minute inside the thirty-day window, with
            // nothing claimed yet, so the card is open and claimable.
            Shop.sMonthCardBuys.Add(Now - 29 * Day + 60);
            Assert.True(Shop.GetMonthSCardIsOpen());
            Assert.Equal(MonthCardState.canGet, Shop.GetMonthSCardState());
            Shop.sMonthCardGets.Add(Now);
            Assert.Equal(MonthCardState.haveGet, Shop.GetMonthSCardState());

            // The fresher buy stays in the list, yet the card reads closed: the open check goes by
            // this 30-day-old buy, and a window ending at that very second counts as over.
            Shop.sMonthCardBuys.Add(Now - 30 * Day);
            Assert.False(Shop.GetMonthSCardIsOpen());
            Assert.Equal(MonthCardState.canBuy, Shop.GetMonthSCardState());
        }

        [Fact]
        public void FirstCharge_ThreeClaimsOnePerCalendarDay()
        {
            Assert.All(Shop.GetChargeItemType(), t => Assert.Equal(ChargeItemType.show, t));
            Shop.BuyFirstChargeSuccess();
            // The purchase opens only the first day's claim; the later two wait.
            Assert.Equal(new[] { ChargeItemType.can, ChargeItemType.cannot, ChargeItemType.cannot }, Shop.GetChargeItemType());

            Shop.firstChargeGetTime.Add(Now);
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.cannot, ChargeItemType.cannot }, Shop.GetChargeItemType());

            // Backdating buy and first claim by three days puts days two and three behind, so both
            // slots open together and missed days are not lost.
            Shop.firstChargeBuyTime = Now - 3 * Day;
            Shop.firstChargeGetTime[0] = Now - 3 * Day;
            Assert.Equal(new[] { ChargeItemType.haveGet, ChargeItemType.can, ChargeItemType.can }, Shop.GetChargeItemType());
        }

        [Fact]
        public void LimitedPack_StartsAfterTheLastFirstChargeClaim_ThenThreeDaysOnTwoOff()
        {
            Shop.firstChargeGetTime.Add(Now - 2 * Day);
            Shop.firstChargeGetTime.Add(Now - Day);
            // Two claims are not enough, so the pack's timer stays unset at 0.
            Shop.CorrectStopBuy();
            Assert.Equal(0, Shop.stopBuyChargeStartTime);
            // The third claim starts the pack's cycle at about now; the 5-second margin covers
            // time between the two reads of Now.
            Shop.firstChargeGetTime.Add(Now);
            Shop.CorrectStopBuy();
            Assert.True(Now - Shop.stopBuyChargeStartTime < 5);

            // With a five-day cycle (three on, two off), nine days in falls in the second off
            // spell (days 8 to 10), so the start clears and the end records day 8, where the
            // second on spell closed.
            long start = Now - 9 * Day;
            Shop.stopBuyChargeStartTime = start;
            Shop.CorrectStopBuy();
            Assert.Equal(0, Shop.stopBuyChargeStartTime);
            Assert.Equal(start + 8 * Day, Shop.stopBuyChargeEndTime);

            // Eleven days in is one day into the third cycle, which began at day 10, so the start
            // moves there and the end clears.
            start = Now - 11 * Day;
            // Zeroed so the previous case's end cannot satisfy the assert below.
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
    /// <summary>Which discount offer a player's VIP level draws, and the custom bundle's item choice.</summary>
    [Collection("Engine")]
    public class JobsD_DiscountAndBundleTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public JobsD_DiscountAndBundleTests()
        {
            // Each test here starts at VIP 0, which the first row lookup relies on.
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void DiscountGift_LockedBelowLevelSix_OfferRowFollowsTheVipLevel()
        {
            var gift = _w.Client.DiscountGift;
            // Level 5 is one short of the unlock, and a locked gift refreshes to no product.
            _w.Client.Player.Me.Level = 5;
            Assert.False(gift.IsUnlocked);
            Assert.Null(gift.RefreshProduct());
            _w.Client.Player.Me.Level = 6;
            Assert.True(gift.IsUnlocked);

            // The shipped LimitDiscounts: a row for VIP 0, 1 and 2; higher levels take the last.
            Assert.Same(gift.GiftDatas[0], gift.GetTargetDiscountGiftData());
            _w.Client.Player.Me.VipLevel = new VIPLevel(1, 100);
            Assert.Same(gift.GiftDatas[1], gift.GetTargetDiscountGiftData());
            _w.Client.Player.Me.VipLevel = new VIPLevel(5, 5000);
            Assert.Same(gift.GiftDatas[2], gift.GetTargetDiscountGiftData());
        }

        [Fact]
        public void CustomBundle_OffersTheItemsOfItsPack_SelectionReplacesTheLastOne()
        {
            var bundle = _w.Client.CustomBundle;
            // With no product chosen, the bundle offers nothing and is not valid.
            Assert.Null(bundle.GetSelectableItems());
            Assert.False(bundle.IsValid);

            bundle.CurrentSelectProduct = ProductEnum.forest_select_pack_4_99;
            // An end an hour ahead of the bundle's clock makes it valid; the offered items come
            // back as (item id, count) pairs of the chosen pack.
            bundle.EndTime = UI.TimeUtil.Timestamp + 3600;
            Assert.True(bundle.IsValid);
            var items = bundle.GetSelectableItems();
            Assert.Equal(new[] { (140301, 2), (140201, 1), (100202, 1) }, items);

            // Picking the last two after the first two leaves only the last pick, so each call
            // replaces the selection rather than adding to it.
            bundle.SelectItem(items.GetRange(0, 2));
            bundle.SelectItem(items.GetRange(1, 2));
            Assert.Equal(new[] { (140201, 1), (100202, 1) }, bundle.SelectedItems);
        }
    }
}

namespace GameClient.Tests
{
    /// <summary>Season pass tiers and a new season resetting the pass.</summary>
    [Collection("Engine")]
    public class JobsD_PassCardTests : IDisposable
    {
        // The shipped GoldenTicket: five tiers of 100 points a season.
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void NewSeasonResetsTheLevel_TiersFollowTheCumulativeScore()
        {
            var pass = _w.Client.PassCardModule;
            // Calling again with the same season number keeps the level set in between; only a new
            // number resets the pass.
            pass.InitialPassCardState(1);
            pass.CurrentLevel = 3;
            pass.InitialPassCardState(1);
            Assert.Equal(3, pass.CurrentLevel);

            pass.InitialPassCardState(2);
            Assert.Equal(0, pass.CurrentLevel);
            Assert.False(pass.IsReceiveAllLevelReward);
            Assert.Equal(GoldenTicketType.Merge, pass.LastGoldenTicketType);

            // Loads the season's tiers; five tiers of 100 points give the 500 full score.
            pass.InitialCurrentGoldenTicketData();
            Assert.Equal(5, pass.CurrentGoldenTicketList.Count);
            Assert.Equal(500, pass.FullLevelScore);
            // 260 points clear tiers 1 and 2 (200) and sit 60 into tier 3, whose 100-point size is
            // the need reported; below 500, so not max.
            pass.InitialNowScore(260);
            Assert.Equal(2, pass.GetCurrentTicketLevel());
            Assert.Equal(100, pass.NowLevelNeedScore());
            Assert.False(pass.CurrentIsMaxLevel());

            pass.InitialNowScore(500);
            Assert.Equal(5, pass.GetCurrentTicketLevel());
            Assert.True(pass.CurrentIsMaxLevel());
        }
    }

    /// <summary>The month-card trial popup starts a three-day trial once, with its extra worker.</summary>
    [Collection("Engine")]
    public class JobsD_MonthCardTrialTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();


        public void Dispose()
        {
            _w.Dispose();
        }

        /// <summary>
        /// Builds the trial dialog from its prefab and shows it as opened from the main screen.
        /// </summary>
        private UI.MonthCardLimitDialog Open()
        {
            var dialog = _w.Build<UI.MonthCardLimitDialog>();
            dialog.OnUIShow(new object[] { MonthCradFrom.Main, false });
            return dialog;
        }

        [Fact]
        public void Opening_StartsTheTrialOnce_WithOneMoreWorker()
        {
            var shop = _w.Client.Shop;
            var workers = _w.Client.Worker;
            // Workers are initialised first so the count taken here is the baseline the trial adds
            // one to.
            workers.InitWokers();
            int before = workers.worksQuene.Count;

            Open();
            long end = shop.bMonthCardTrialEnd;
            // Three days are 259200 seconds; the lower bound allows up to five seconds between the
            // dialog setting the end and this read.
            Assert.InRange(end - SUtility.Stamp_NowDateTime, 259195, 259200);
            Assert.True(shop.GetMonthBCardIsOpen());
            Assert.Equal(before + 1, workers.worksQuene.Count);

            // A second showing keeps the first end and adds no worker, so the trial starts only
            // once.
            Open();
            Assert.Equal(end, shop.bMonthCardTrialEnd);
            Assert.Equal(before + 1, workers.worksQuene.Count);
        }
    }

    /// <summary>Which stage of the continuous top-up shows its red dot, and when it ends.</summary>
    [Collection("Engine")]
    public class JobsD_ContinuousRechargeTests : IDisposable
    {
        // The shipped ContinuousRecharge: a free stage from level 3, then two paid stages.
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void RedDot_FreeStageAtItsLevel_PaidStageAfterAFirstChargeDuringTheEvent()
        {
            var shop = _w.Client.Shop;
            Assert.False(shop.IsOpenRecharge);
            shop.RechargeStarTime = SUtility.Stamp_NowDateTime - 100;
            shop.CurRechargeIndex = 0;
            Assert.True(shop.IsOpenRecharge);
            // The free stage lights its dot only from level 3.
            _w.Client.Experience.NowLevel = 2;
            Assert.False(shop.GetIsShowRechargeRed());
            _w.Client.Experience.NowLevel = 3;
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 1;
            Assert.False(shop.GetIsShowRechargeRed());
            // A first charge 200 seconds ago predates the event's start 100 seconds ago, so it
            // does not count; one stamped now falls inside the event and lights the paid stage.
            shop.firstChargeBuyTime = SUtility.Stamp_NowDateTime - 200;
            Assert.False(shop.GetIsShowRechargeRed());
            shop.firstChargeBuyTime = SUtility.Stamp_NowDateTime;
            Assert.True(shop.GetIsShowRechargeRed());

            shop.CurRechargeIndex = 2;
            Assert.False(shop.GetIsShowRechargeRed());

            // Index 3 is past the last stage, so the event reads closed.
            shop.CurRechargeIndex = 3;
            Assert.False(shop.IsOpenRecharge);
        }
    }
}
