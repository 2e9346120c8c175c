using System;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 44, 46, 49 and 59: the activity module's calendar entries, seven-day gift,
    /// weekly dance/coin boosts and ice gift window.</summary>
    [Collection("Engine")]
    public class JobsD_ActivityTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("SevenDayGift", "Day,FreeID,BuyID1,BuyID2", "1;\"1|100\";\"2|5\";\"2|10\""),
            "Tasks", "Activity");

        private ActivityModule Act => _w.Client.Activity;

        public void Dispose()
        {
            _w.Dispose();
        }

        private static long DaysAgo(double days)
        {
            return DateTime.Now.AddDays(-days).ToTimeStamp();
        }

        [Fact]
        public void Calendar_SevenDayGiftIsEnteredForEightDays_ASecondSlotOnTheSameDayReplacesTheFirst()
        {
            long open = DaysAgo(1);
            Act.InitJson(JObject.Parse("{\"StartSev\":true,\"OpenTime\":" + open + ",\"Zero\":" + open + "}"));

            var entry = ActivityModule.ActivityDurationDict[ActivityType.SevenDayGift];
            Assert.False(entry.IsLongTerm);
            Assert.Equal(DateTimeExt.ToDateTime(open).AddDays(8), entry.GetLatestEndTime());
            Assert.NotNull(entry.HasRedPoint);

            var start = DateTime.Today.AddDays(1);
            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, start, start.AddHours(1));
            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, start.AddHours(2), start.AddHours(5));
            Assert.Equal(2, entry.StartTime.Count);
            Assert.Equal(start.AddHours(5), entry.EndTime[1]);

            Act.DrawStartTime = 1;
            Assert.True(ActivityModule.ActivityDurationDict[ActivityType.DrawCard].IsLongTerm);
        }

        [Fact]
        public void SevenDay_RedDotUntilEveryDayUpToTodayIsClaimed_BoughtGiftAddsThePaidRewards()
        {
            long open = DaysAgo(1.5);
            Act.InitJson(JObject.Parse("{\"StartSev\":true,\"OpenTime\":" + open + ",\"Zero\":" + open + "}"));
            Assert.Equal(1, Act.CheckToday());
            Assert.Equal(7, Act.SevenDayGotInfos.Count);
            Assert.Equal(new[] { 1, 100 }, Act.SevenDayGiftInfos[1].FreeID);

            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[0].FreeGot = true;
            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[1].FreeGot = true;
            Assert.False(Act.IsNeedShowRedTip());

            Act.isBuySevenDayGift = true;
            Assert.True(Act.IsNeedShowRedTip());
            Act.SevenDayGotInfos[0].BuyGot1 = true;
            Act.SevenDayGotInfos[1].BuyGot2 = true;
            Assert.False(Act.IsNeedShowRedTip());

            Act.StartSevenDay = false;
            Act.isBuySevenDayGift = false;
            Act.SevenDayGotInfos[1].FreeGot = false;
            Assert.False(Act.IsNeedShowRedTip());
        }

        [Fact]
        public void DanceAndCoin_OpenOnlyAfterBeginnerTasks_DanceTuesdayWednesday_CoinSaturdaySunday()
        {
            Act.InitJson(JObject.Parse("{\"StartDance\":true,\"Dance\":5}"));
            Assert.True(Act.StartDance);
            Assert.Equal(5, Act.DanceOpenTime);
            Assert.False(ActivityModule.ActivityDurationDict.ContainsKey(ActivityType.LoseCoin));

            _w.Client.Tasks.InitJson(JObject.Parse("{\"Newbie\":{\"Unlock\":true,\"End\":true}}"));
            Assert.True(Act.CheckOpenActive());

            var today = DateTime.Now.DayOfWeek;
            Assert.Equal(today == DayOfWeek.Tuesday || today == DayOfWeek.Wednesday, Act.StartDance);
            Assert.Equal(today == DayOfWeek.Saturday || today == DayOfWeek.Sunday, Act.StartCoin);
            var coin = ActivityModule.ActivityDurationDict[ActivityType.LoseCoin];
            var start = coin.GetEarliestStartTime();
            Assert.Equal(DayOfWeek.Saturday, start.DayOfWeek);
            Assert.Equal(start.AddDays(2).AddSeconds(-1), coin.GetLatestEndTime());
            Assert.True(coin.GetLatestEndTime() >= DateTime.Now);
            Assert.True((start - DateTime.Today).TotalDays < 7);
        }

        [Fact]
        public void IceGift_OpensThreeDays_ClosesThreeDays_AndNeverAgainOnceBought()
        {
            Assert.True(Act.CheckAndStartIceGift());
            Assert.True(Act.IsOpenIceGift);
            Assert.Equal(Act.IceGiftStartTime + 259200, Act.IceGiftEndTime);

            long now = DateTime.Now.ToTimeStamp();
            Act.IceGiftStartTime = now - 300000;
            Assert.False(Act.CheckAndStartIceGift());
            Assert.False(Act.IsOpenIceGift);
            Assert.Equal(now - 300000 + 518400, Act.IceGiftStartTime);

            Act.IceGiftStartTime = now - 600000;
            Assert.True(Act.CheckAndStartIceGift());
            Assert.Equal(now - 600000 + 518400, Act.IceGiftStartTime);

            Act.IsBuyIceGift = true;
            Assert.False(Act.CheckAndStartIceGift());
            Assert.False(Act.IsOpenIceGift);
        }
    }

    /// <summary>Job 50: the feature manual's announcement badge per version and previews unlocked by level.</summary>
    [Collection("Engine")]
    public class JobsD_FeatureManualTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("FeatureManual", "ID,Type,Sequence,Title,Text,Pictures,UnlockConditions,UnlockRewards",
                "1;100;1;1;\"1\";\"1\";\"-1\";\"1#100\"", "2;200;2;1;\"1\";\"1\";\"1#5\";\"1#50\"", "3;200;1;1;\"1\";\"1\";\"1#9\";\"1#50\""),
            c => c.Config = new ClientConfig { Version = "2.1.0" },
            "Experience", "FeatureManual");

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void NewVersionShowsTheAnnouncementBadge_PreviewsUnlockByLevel_ClaimedStateIsSaved()
        {
            var manual = _w.Client.FeatureManual;
            _w.Client.Experience.NowLevel = 4;
            manual.InitJson(JObject.Parse("{\"VersionReward\":[\"2.0.0\"]}"));
            Assert.Equal(1, manual.AnnounceRedPointCount);
            Assert.Equal(0, manual.PreviewRedPointCount);
            Assert.Equal(new[] { 3, 2 }, manual.LockedPreviewData.ConvertAll(d => d.ID));

            _w.Client.Experience.NowLevel = 5;
            manual.CheckPreviewUnlockState();
            Assert.True(manual.IsPreviewUnlock(2));
            Assert.False(manual.IsPreviewRewardGot(2));
            Assert.False(manual.IsPreviewUnlock(3));
            Assert.Equal(2, manual.TotalRedPointCount);

            manual.PreviewReward[2] = true;
            manual.VersionReward.Add("2.1.0");
            var saved = manual.ToJsonValue();
            var reloaded = new FeatureManualModule();
            reloaded.InitData(TestClient.ShippedDb(), new JObject(), null);
            reloaded.InitJson(saved);
            Assert.True(reloaded.IsPreviewRewardGot(2));
            Assert.Equal(0, reloaded.AnnounceRedPointCount);
            Assert.Equal(0, reloaded.PreviewRedPointCount);
            Assert.Equal(new[] { 3 }, reloaded.LockedPreviewData.ConvertAll(d => d.ID));
        }
    }

    /// <summary>Job 45: beginner tasks count once the tutorial unlocks them; each tier's chest needs all its tasks claimed.</summary>
    [Collection("Engine")]
    public class JobsD_BeginnerTaskTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(string.Join(",",
                TestClient.Tab("VIP", JobsDWorld.VipCols, "0;0"),
                TestClient.Tab("NewbieTask", "ID,Level,Icon,Goal,Desc,Rewards,TaskType,TaskParam",
                    "1;1;1;2;\"\";\"2#10\";\"CollectCoin\";\"\"", "2;1;1;1;\"\";\"2#5\";\"UseCoin\";\"\"", "3;3;1;1;\"\";\"2#1\";\"CollectCoin\";\"\""),
                TestClient.Tab("NewbieTaskReward", "Level,Rewards", "1;\"2#100\"")),
            "VIP", "Player", "Shop", "Tasks");

        public JobsD_BeginnerTaskTests()
        {
            _w.Client.Player.Me.VipLevel = new VIPLevel(0);
        }

        public void Dispose()
        {
            _w.Client.Tasks.Destroy();
            _w.Dispose();
        }

        [Fact]
        public void TasksCountAfterUnlock_TierChestNeedsEveryTaskClaimed_LastChestEndsTheEvent()
        {
            var tasks = _w.Client.Tasks;
            tasks.InitJson(new JObject());
            TaskEvent.EventOnCollectCoin.Trigger(2);
            Assert.Equal(new[] { false, false }, tasks.CheckAllNewbieTaskHaveComplete());

            tasks.UnlockNewbieTask();
            TaskEvent.EventOnCollectCoin.Trigger(2);
            Assert.Equal(new[] { true, true }, tasks.CheckAllNewbieTaskHaveComplete());

            tasks.NewbieTaskGetReward(1, null);
            tasks.GetNewbieReward(1, null);
            Assert.Equal(10, _w.Diamond);
            Assert.False(tasks.newbieRewardGets[1]);

            TaskEvent.EventOnUseCoin.Trigger(1);
            tasks.NewbieTaskGetReward(2, null);
            tasks.GetNewbieReward(1, null);
            Assert.Equal(115, _w.Diamond);
            Assert.True(tasks.newbieRewardGets[1]);
            Assert.False(tasks.IsNewbieTaskEnd());

            tasks.NewbieTaskGetReward(3, null);
            tasks.GetNewbieReward(3, null);
            Assert.Equal(116, _w.Diamond);
            Assert.True(tasks.IsNewbieTaskEnd());
        }
    }

    /// <summary>Job 48: world tree tasks count only once area 6 is open; finished tasks give their nutrients; new tasks are drawn.</summary>
    [Collection("Engine")]
    public class JobsD_WorldTreeTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("WorldTreeTask", "TaskID,TaskType,TaskParam,TaskSchedule,RewardsAmount,TaskRewards",
                "1;8;8;3;2;501", "2;2;2;3;1;501", "3;2;2;3;1;501", "4;2;2;3;1;501", "5;2;2;3;1;501", "6;2;2;3;1;501"),
            "WorldTree");

        public JobsD_WorldTreeTests()
        {
            _w.Managers();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TaskCountsAfterAreaSix_CompletedTaskPaysItsRewards_ResetDrawsFiveNewOnes()
        {
            var tree = _w.Client.WorldTree;
            tree.TriggerOpenTask(1);
            var task = tree.TreeWorldTasks[1];
            tree.TriggerCurrentTask(8, 3);
            Assert.Equal(TaskState.Doing, task.GetCurrentTaskState(1));

            _w.Client.MergeForest.allUnlockFogArea.Add(GridArea.Area6);
            tree.TriggerCurrentTask(8, 2);
            tree.TriggerCurrentTask(2, 5);
            Assert.Equal(TaskState.Doing, task.GetCurrentTaskState(1));
            tree.TriggerCurrentTask(8, 5);
            Assert.Equal(TaskState.Completed, task.GetCurrentTaskState(1));

            tree.MergeWorldTree();
            Assert.Equal(TaskState.Rewarded, task.GetCurrentTaskState(1));
            Assert.Equal(new[] { 501, 501 }, tree.TaskRewardsList);
            Assert.Equal(1, tree.TaskCompleteAmount);

            tree.ResetTheTreeTask();
            Assert.Equal(5, tree.TreeWorldTasks.Count);
            Assert.All(tree.TreeWorldTasks.Values, t => Assert.Equal(TaskState.Doing, t.GetCurrentTaskState(t.ID)));
        }
    }

    /// <summary>Job 47: the sweet inventor's bag and recipes: ingredients in any order make the sweet, which enters the book.</summary>
    [Collection("Engine")]
    public class JobsD_SweetInventorTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld(
            TestClient.Tab("ActivitySweet", "ID,Name,Icon,Type,Price,Formula,Reward",
                "1;\"Sugar\";1;1;1;\"\";\"\"", "2;\"Milk\";1;1;1;\"\";\"\"", "3;\"Candy\";1;4;5;\"1|2\";\"\""),
            "Guide", "SweetInvention");

        public JobsD_SweetInventorTests()
        {
            _w.Managers();
            _w.Client.Guide.InitJson(new JObject());
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void IngredientsMergeIntoTheSweet_ItTakesAFreedSlot_AndIsFoundInTheBook()
        {
            var sweet = _w.Client.SweetInvention;
            var sugar = sweet.AddItem(sweet.GetDataByID(1), InventionModule.MaxGrid);
            var milk = sweet.AddItem(sweet.GetDataByID(2), InventionModule.MaxGrid);
            Assert.Equal(0, sugar.Gird);
            Assert.Equal(1, milk.Gird);
            Assert.Null(sweet.AddItem(sweet.GetDataByID(2), 1));
            Assert.False(sweet.GetBookUnLock(1, out _));

            Assert.Null(sweet.CheckMergeItem(1, 1));
            Assert.Null(sweet.CheckMergeItem(2));
            var candy = sweet.CheckMergeItem(2, 1);
            Assert.Equal(3, candy.ID);

            var made = sweet.MergeItem(InventionModule.MaxGrid, candy, sugar, milk);
            Assert.Equal(0, made.Gird);
            Assert.Single(sweet.GetItemBagList(true));
            Assert.True(sweet.GetBookUnLock(3, out var rewarded));
            Assert.False(rewarded);
            Assert.NotNull(XUI.SingleUiBehaviour<UI.SweetOpenNewItemDialog>.Ins);
        }
    }
}
