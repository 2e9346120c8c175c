/*
 * Unit-level checks of several activity modules loaded on the shipped tables: the activity
 * calendar and seven-day gift, weekly dance and coin events, the ice gift cycle, the feature
 * manual, beginner tasks, world tree tasks and the sweet inventor. JobsDNewbie fires the board
 * events that finish every beginner task. The dance test uses it because those activities only
 * open once the beginner tasks end. Several results follow the real clock and weekday, so they are
 * stated as rules, not fixed dates.
 */
using System;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The activity module's calendar entries, seven-day gift,
    /// weekly dance/coin boosts and ice gift window.</summary>
    [Collection("Engine")]
    public class JobsD_ActivityTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();
        private readonly ActivityModule _act = new ActivityModule();

        public JobsD_ActivityTests()
        {
            // Built once per test with the shipped tables and an empty save. Load then applies a
            // save's JSON to this same instance.
            _act.InitData(TestClient.ShippedDb(), new JObject(), null);
        }

        /// <summary>The activity module made anew on the shipped tables and loaded from this save, as a later start loads it.</summary>
        private ActivityModule Load(string save)
        {
            _act.InitJson(JObject.Parse(save));
            return _act;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private static long DaysAgo(double days)
        {
            // Local time moved back by the given days, as a timestamp. Fractions count, so 1.5 is
            // a day and a half.
            return DateTime.Now.AddDays(-days).ToTimeStamp();
        }

        [Fact]
        public void Calendar_SevenDayGiftIsEnteredForEightDays_ASecondSlotOnTheSameDayReplacesTheFirst()
        {
            long open = DaysAgo(1);
            var Act = Load("{\"StartSev\":true,\"OpenTime\":" + open + ",\"Zero\":" + open + "}");

            var entry = ActivityModule.ActivityDurationDict[ActivityType.SevenDayGift];
            Assert.False(entry.IsLongTerm);
            // The entry ends eight days after the open time. Opened yesterday, it ends seven days
            // from now.
            Assert.Equal(DateTimeExt.ToDateTime(open).AddDays(8), entry.GetLatestEndTime());
            Assert.NotNull(entry.HasRedPoint);

            var start = DateTime.Today.AddDays(1);
            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, start, start.AddHours(1));
            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, start.AddHours(2), start.AddHours(5));
            // Two slots on the same day tomorrow leave two start times rather than three. The
            // second entry ends at the later call's end, start plus 5 hours.
            Assert.Equal(2, entry.StartTime.Count);
            Assert.Equal(start.AddHours(5), entry.EndTime[1]);

            // With DrawStartTime set, the draw-card entry is expected to be long-term.
            Act.DrawStartTime = 1;
            Assert.True(ActivityModule.ActivityDurationDict[ActivityType.DrawCard].IsLongTerm);
        }

        [Fact]
        public void SevenDay_RedDotUntilEveryDayUpToTodayIsClaimed_BoughtGiftAddsThePaidRewards()
        {
            long open = DaysAgo(1.5);
            var Act = Load("{\"StartSev\":true,\"OpenTime\":" + open + ",\"Zero\":" + open + "}");
            // Opened 1.5 days back, the current day index is 1, so days 0 and 1 are both due.
            Assert.Equal(1, Act.CheckToday());
            Assert.Equal(7, Act.SevenDayGotInfos.Count);
            Assert.Equal(new[] { 1, 500 }, Act.SevenDayGiftInfos[1].FreeID);

            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[0].FreeGot = true;
            // Claiming day 0 is not enough: the dot stays until day 1's free reward is also
            // claimed.
            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[1].FreeGot = true;
            Assert.False(Act.IsNeedShowRedTip());

            Act.isBuySevenDayGift = true;
            // Buying brings the dot back for the paid rewards of the due days. It is cleared by
            // BuyGot1 on day 0 and BuyGot2 on day 1.
            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[0].BuyGot1 = true;
            Act.SevenDayGotInfos[1].BuyGot2 = true;
            Assert.False(Act.IsNeedShowRedTip());

            Act.StartSevenDay = false;
            Act.isBuySevenDayGift = false;
            Act.SevenDayGotInfos[1].FreeGot = false;
            // With the event stopped and not bought, an unclaimed day 1 no longer shows a dot.
            Assert.False(Act.IsNeedShowRedTip());
        }

        [Fact]
        public void DanceAndCoin_OpenOnlyAfterBeginnerTasks_DanceTuesdayWednesday_CoinSaturdaySunday()
        {
            var Act = Load("{\"StartDance\":true,\"Dance\":5}");
            Assert.True(Act.StartDance);
            Assert.Equal(5, Act.DanceOpenTime);
            // Before the beginner tasks end, nothing opens and the calendar has no coin entry.
            Assert.False(Act.CheckOpenActive());
            Assert.False(ActivityModule.ActivityDurationDict.ContainsKey(ActivityType.LoseCoin));

            JobsDNewbie.End(_w);
            Assert.True(Act.CheckOpenActive());

            var today = DateTime.Now.DayOfWeek;
            // Once open, the saved dance flag gives way to the weekday rule: dance on Tuesday and
            // Wednesday, coin on Saturday and Sunday. The assert therefore holds on any day.
            Assert.Equal(today == DayOfWeek.Tuesday || today == DayOfWeek.Wednesday, Act.StartDance);
            Assert.Equal(today == DayOfWeek.Saturday || today == DayOfWeek.Sunday, Act.StartCoin);
            var coin = ActivityModule.ActivityDurationDict[ActivityType.LoseCoin];
            var start = coin.GetEarliestStartTime();
            Assert.Equal(DayOfWeek.Saturday, start.DayOfWeek);
            // The coin entry runs from a Saturday for two days less one second. It ends no earlier
            // than now and starts less than a week after today, so it is the current or coming
            // weekend.
            Assert.Equal(start.AddDays(2).AddSeconds(-1), coin.GetLatestEndTime());
            Assert.True(coin.GetLatestEndTime() >= DateTime.Now);
            Assert.True((start - DateTime.Today).TotalDays < 7);
        }

        [Fact]
        public void IceGift_OpensThreeDays_ClosesThreeDays_AndNeverAgainOnceBought()
        {
            var Act = _w.Client.Activity;
            Assert.True(Act.CheckAndStartIceGift());
            Assert.True(Act.IsOpenIceGift);
            // 259200 seconds is three days, the length of the open window.
            Assert.Equal(Act.IceGiftStartTime + 259200, Act.IceGiftEndTime);

            long now = DateTime.Now.ToTimeStamp();
            Act.IceGiftStartTime = now - 300000;
            // 300000 seconds back is past the three-day window but inside the six-day (518400 s)
            // cycle. The gift closes, and its start moves one cycle on, to 218400 s from now.
            Assert.False(Act.CheckAndStartIceGift());
            Assert.False(Act.IsOpenIceGift);
            Assert.Equal(now - 300000 + 518400, Act.IceGiftStartTime);

            Act.IceGiftStartTime = now - 600000;
            // 600000 seconds back is beyond a whole cycle. The start moves to 81600 s ago, inside
            // a new three-day window, so the gift opens again.
            Assert.True(Act.CheckAndStartIceGift());
            Assert.Equal(now - 600000 + 518400, Act.IceGiftStartTime);

            Act.IsBuyIceGift = true;
            Assert.False(Act.CheckAndStartIceGift());
            Assert.False(Act.IsOpenIceGift);
        }
    }

    /// <summary>The feature manual's announcement badge per version and previews unlocked by level.</summary>
    [Collection("Engine")]
    public class JobsD_FeatureManualTests : IDisposable
    {
        // The shipped FeatureManual: one preview (2), unlocked at level 5.
        private readonly JobsDWorld _w = new JobsDWorld();

        /// <summary>The module made anew on the shipped tables and loaded from this save, as a later start loads it.</summary>
        private static FeatureManualModule Load(JObject save)
        {
            // Each Load makes a new module, so the reload below sees only what ToJsonValue wrote.
            var manual = new FeatureManualModule();
            manual.InitData(TestClient.ShippedDb(), new JObject(), null);
            manual.InitJson(save);
            return manual;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void NewVersionShowsTheAnnouncementBadge_PreviewsUnlockByLevel_ClaimedStateIsSaved()
        {
            _w.Client.Experience.NowLevel = 4;
            var manual = Load(JObject.Parse("{\"VersionReward\":[\"0.9.0\"]}"));
            // The saved version list lacks the current version, which gives one announcement
            // badge. Preview 2 is still locked at level 4 and gives no badge.
            Assert.Equal(1, manual.AnnounceRedPointCount);
            Assert.Equal(0, manual.PreviewRedPointCount);
            Assert.Equal(new[] { 2 }, manual.LockedPreviewData.ConvertAll(d => d.ID));

            _w.Client.Experience.NowLevel = 5;
            // After the level rises to 5, the state is checked again. An unlocked preview that is
            // not yet claimed counts as one badge.
            manual.CheckPreviewUnlockState();
            Assert.True(manual.IsPreviewUnlock(2));
            Assert.False(manual.IsPreviewRewardGot(2));
            Assert.Equal(1, manual.PreviewRedPointCount);

            manual.PreviewReward[2] = true;
            manual.VersionReward.Add(_w.Client.Config.Version);
            // The claim and the current version survive the round trip, so the reloaded module
            // shows no badges and no locked preview.
            var reloaded = Load(manual.ToJsonValue());
            Assert.True(reloaded.IsPreviewRewardGot(2));
            Assert.Equal(0, reloaded.AnnounceRedPointCount);
            Assert.Equal(0, reloaded.PreviewRedPointCount);
            Assert.Empty(reloaded.LockedPreviewData);
        }
    }

    /// <summary>Beginner tasks count once the tutorial unlocks them; each tier's chest needs all its tasks claimed.</summary>
    [Collection("Engine")]
    public class JobsD_BeginnerTaskTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TasksCountAfterUnlock_TierChestNeedsEveryTaskClaimed_LastChestEndsTheEvent()
        {
            // The shipped NewbieTask: tier 1 coins (100 gold) and trees (5 diamonds), chest 200 gold
            // and 10 diamonds; tier 2 orders (200 gold) and five-merges (10 diamonds), chest 500 gold and 20 diamonds.
            var tasks = _w.Client.Tasks;
            long gold = _w.Gold, diamonds = _w.Diamond;
            TaskEvent.EventOnCollectCoin.Trigger(10);
            // Coins collected before UnlockNewbieTask do not count toward any tier.
            Assert.Equal(new[] { false, false }, tasks.CheckAllNewbieTaskHaveComplete());

            tasks.UnlockNewbieTask();
            TaskEvent.EventOnCollectCoin.Trigger(10);
            JobsDNewbie.Orders();
            // Task IDs are 1 coins, 2 trees, 3 orders and 4 merges. Coins finish a tier 1 task and
            // the orders a tier 2 task, so both tiers read true.
            Assert.Equal(new[] { true, true }, tasks.CheckAllNewbieTaskHaveComplete());

            tasks.NewbieTaskGetReward(1, null);
            tasks.GetNewbieReward(1, null);
            Assert.Equal(gold + 100, _w.Gold);
            // Task 1 pays its 100 gold. The tier 1 chest is refused while task 2 is unclaimed, so
            // it is not marked as taken.
            Assert.False(tasks.newbieRewardGets.TryGetValue(1, out var got) && got);

            JobsDNewbie.Trees();
            tasks.NewbieTaskGetReward(2, null);
            tasks.GetNewbieReward(1, null);
            Assert.Equal(gold + 300, _w.Gold);
            // Task 2 adds 5 diamonds, and the chest adds 200 gold and 10 diamonds. That makes gold
            // +100 +200 = +300 and diamonds +5 +10 = +15.
            Assert.Equal(diamonds + 15, _w.Diamond);
            Assert.True(tasks.newbieRewardGets[1]);
            Assert.False(tasks.IsNewbieTaskEnd());

            JobsDNewbie.Merges();
            tasks.NewbieTaskGetReward(3, null);
            tasks.NewbieTaskGetReward(4, null);
            tasks.GetNewbieReward(2, null);
            Assert.Equal(gold + 1000, _w.Gold);
            Assert.Equal(diamonds + 45, _w.Diamond);
            // Tasks 3 and 4 add 200 gold and 10 diamonds, and the tier 2 chest adds 500 gold and
            // 20 diamonds. Gold reaches 300 + 200 + 500 = 1000 and diamonds 15 + 10 + 20 = 45, and
            // the last chest ends the event.
            Assert.True(tasks.IsNewbieTaskEnd());
        }
    }

    /// <summary>The board's reports that finish the shipped beginner tasks (their rows name no target, so any counts).</summary>
    internal static class JobsDNewbie
    {
        public static void Trees()
        {
            // Three hits, enough for the shipped tree task.
            for (int i = 0; i < 3; i++) TaskEvent.EventHitTree.Trigger(0);
        }

        public static void Orders()
        {
            // Two completed orders, enough for the shipped order task.
            for (int i = 0; i < 2; i++) TaskEvent.EventOnCompleteOrder.Trigger(0);
        }

        public static void Merges()
        {
            TaskEvent.EventOnMergeFive.Trigger(0, 5);
        }

        /// <summary>Every beginner task done and claimed, both chests taken: the event ends.</summary>
        public static void End(JobsDWorld w)
        {
            var tasks = w.Client.Tasks;
            tasks.UnlockNewbieTask();
            TaskEvent.EventOnCollectCoin.Trigger(10);
            Trees();
            Orders();
            Merges();
            // Tasks are claimed before the chests, because each chest needs every task of its tier
            // claimed.
            for (int id = 1; id <= 4; id++) tasks.NewbieTaskGetReward(id, null);
            tasks.GetNewbieReward(1, null);
            tasks.GetNewbieReward(2, null);
            Assert.True(tasks.IsNewbieTaskEnd());
        }
    }

    /// <summary>World tree tasks count only once area 6 is open; finished tasks give their nutrients; new tasks are drawn.</summary>
    [Collection("Engine")]
    public class JobsD_WorldTreeTests : IDisposable
    {
        // The shipped WorldTreeTask: task 1 counts three cuts (trigger 5) for ten of item 300401.
        private readonly JobsDWorld _w = new JobsDWorld();


        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TaskCountsAfterAreaSix_CompletedTaskPaysItsRewards_ResetDrawsFiveNewOnes()
        {
            var tree = _w.Client.WorldTree;
            var task = tree.TreeWorldTasks[1];
            // A matching trigger of 5 is ignored while area 6 is not yet in the fog-free list.
            tree.TriggerCurrentTask(5, 5);
            Assert.Equal(TaskState.Doing, task.GetCurrentTaskState(1));

            _w.Client.MergeForest.allUnlockFogArea.Add(GridArea.Area6);
            tree.TriggerCurrentTask(5, 2);
            tree.TriggerCurrentTask(7, 5);
            Assert.Equal(TaskState.Doing, task.GetCurrentTaskState(1));
            // The 2 counted earlier plus 3 reach the three cuts. The trigger 7 report was not
            // counted toward task 1, or the task would already be complete.
            tree.TriggerCurrentTask(5, 3);
            Assert.Equal(TaskState.Completed, task.GetCurrentTaskState(1));

            // Paying the completed task puts ten of item 300401 in TaskRewardsList, counts one
            // completion and marks the task rewarded.
            tree.MergeWorldTree();
            Assert.Equal(TaskState.Rewarded, task.GetCurrentTaskState(1));
            Assert.Equal(System.Linq.Enumerable.Repeat(300401, 10), tree.TaskRewardsList);
            Assert.Equal(1, tree.TaskCompleteAmount);

            // Reset replaces the set with five new tasks, all in progress.
            tree.ResetTheTreeTask();
            Assert.Equal(5, tree.TreeWorldTasks.Count);
            Assert.All(tree.TreeWorldTasks.Values, t => Assert.Equal(TaskState.Doing, t.GetCurrentTaskState(t.ID)));
        }
    }

    /// <summary>The sweet inventor's bag and recipes: ingredients in any order make the sweet, which enters the book.</summary>
    [Collection("Engine")]
    public class JobsD_SweetInventorTests : IDisposable
    {
        // The shipped ActivitySweet: ingredients 1 and 2 make sweet 4.
        private readonly JobsDWorld _w = new JobsDWorld();


        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void IngredientsMergeIntoTheSweet_ItTakesAFreedSlot_AndIsFoundInTheBook()
        {
            var sweet = _w.Client.SweetInvention;
            // With the full grid allowed, the first two items fill slots 0 and 1.
            var sugar = sweet.AddItem(sweet.GetDataByID(1), InventionModule.MaxGrid);
            var milk = sweet.AddItem(sweet.GetDataByID(2), InventionModule.MaxGrid);
            Assert.Equal(0, sugar.Gird);
            Assert.Equal(1, milk.Gird);
            // Limited to 1 grid with two slots already filled, adding is refused with null.
            Assert.Null(sweet.AddItem(sweet.GetDataByID(2), 1));
            Assert.False(sweet.GetBookUnLock(1, out _));

            Assert.Null(sweet.CheckMergeItem(1, 1));
            Assert.Null(sweet.CheckMergeItem(2));
            // One ingredient, or the same one twice, makes nothing. Ingredients 2 and 1, in
            // reverse order, make sweet 4.
            var candy = sweet.CheckMergeItem(2, 1);
            Assert.Equal(4, candy.ID);

            // Merging consumes both ingredients and the sweet takes slot 0, which they freed. It
            // is then the only bag item, its book entry is unlocked without a reward, and the
            // new-item dialog opens.
            var made = sweet.MergeItem(InventionModule.MaxGrid, candy, sugar, milk);
            Assert.Equal(0, made.Gird);
            Assert.Single(sweet.GetItemBagList(true));
            Assert.True(sweet.GetBookUnLock(4, out var rewarded));
            Assert.False(rewarded);
            Assert.NotNull(XUI.SingleUiBehaviour<UI.SweetOpenNewItemDialog>.Ins);
        }
    }
}
