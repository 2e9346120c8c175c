using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 2: chop trees, stumps and mines (cut rows, rewards, workers, energy).</summary>
    [Collection("Engine")]
    public class JobsA_ChopTests : System.IDisposable
    {
        private const string Tables = @"
            ""CutAct"": [[""Type"", ""CutTimes"", ""Actpoint"", ""ClearTime"", ""ClearReward"", ""Exp"", ""NumMin"", ""NumMax"", ""CutReward""],
                [8201, 1, 1, 0, 500, 1, ""1"", ""2"", ""400""], [8201, 2, 2, 0, 500, 1, ""1"", ""2"", ""400""],
                [8201, 3, 3, 0, 500, 1, ""2"", ""3"", ""400""], [8202, 1, 5, 0, 501, 1, ""1"", ""1"", ""401""]],
            ""Rewards"": [[""RewardID"", ""Probability"", ""ItemID"", ""ItemAmount"", ""UnlockLevel""],
                [400, 50, 1001, 1, 1], [400, 50, 1002, 1, 5], [401, 10, 1003, 1, 9]]";

        private readonly JobsAWorld _w = new JobsAWorld(Tables, "Player", "Experience", "MergeForest", "Reward", "Worker", "Shop", "Tasks", "Physical", "Guide");

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Chop_EachCutReadsItsRow_PastTheLastCutTheLastRowRepeats()
        {
            var forest = _w.Client.MergeForest;
            Assert.Equal(1, forest.GetChopDataByTypeAndTimes(ResourceType.Tree, 0).actPoint);
            Assert.Equal(3, forest.GetChopDataByTypeAndTimes(ResourceType.Tree, 2).actPoint);
            Assert.Equal(3, forest.GetChopDataByTypeAndTimes(ResourceType.Tree, 7).actPoint);
            Assert.Equal(5, forest.GetChopDataByTypeAndTimes(ResourceType.Mermaid, 4).actPoint);
            Assert.Null(forest.GetChopDataByTypeAndTimes(ResourceType.Cinderella, 0));
        }

        [Fact]
        public void ChopRewards_DrawOnlyWhatThePlayersLevelUnlocks_ElseTheWholePool()
        {
            var reward = _w.Client.Reward;
            var drops = reward.GetChopRewards(20, 400);
            Assert.Equal(20, drops.Count);
            Assert.All(drops, id => Assert.Equal(1001, id));

            var locked = reward.GetChopRewards(3, 401);
            Assert.Equal(new[] { 1003, 1003, 1003 }, locked);
        }

        [Fact]
        public void Workers_TwoWorkByDefault_AndEachChopTakesOne()
        {
            var workers = _w.Client.Worker;
            workers.InitWokers();
            Assert.Equal(2, workers.worksQuene.Count);
            Assert.NotNull(workers.UseWorker());
            Assert.NotNull(workers.UseWorker());
            Assert.False(workers.CanUseWorker());
            Assert.Null(workers.UseWorker());
        }
    }
}
