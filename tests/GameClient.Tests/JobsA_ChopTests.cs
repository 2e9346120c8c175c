/*
 * Tests the shipped chop tables through a JobsAWorld: which CutAct row a cut uses, which pieces a
 * chop reward pool drops, and how many workers can be taken at once.
 */
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Chop trees, stumps and mines (cut rows, rewards, workers).</summary>
    [Collection("Engine")]
    public class JobsA_ChopTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Chop_PastTheLastCutTheLastRowRepeats_ATypeWithoutRowsHasNone()
        {
            // The shipped CutAct gives the tree one row, for its third cut.
            var forest = _w.Client.MergeForest;
            // The count of cuts starts at 0, so 2 is the third cut. Any later count, such as 7,
            // returns that same last row object.
            var third = forest.GetChopDataByTypeAndTimes(ResourceType.Tree, 2);
            Assert.Equal(3, third.cutTimes);
            Assert.Equal(2, third.actPoint);
            Assert.Same(third, forest.GetChopDataByTypeAndTimes(ResourceType.Tree, 7));
            Assert.Null(forest.GetChopDataByTypeAndTimes(ResourceType.Cinderella, 0));
        }

        [Fact]
        public void ChopRewards_AreDrawnFromTheirPool_AnUnknownPoolGivesNothing()
        {
            var reward = _w.Client.Reward;
            // Twenty draws from pool 1 all come from its three pieces, and the unknown pool 999
            // yields an empty list.
            var drops = reward.GetChopRewards(20, 1);
            Assert.Equal(20, drops.Count);
            Assert.All(drops, id => Assert.Contains(id, new[] { 100101, 100102, 830101 }));
            Assert.Empty(reward.GetChopRewards(3, 999));
        }

        [Fact]
        public void Workers_TwoWorkByDefault_AndEachChopTakesOne()
        {
            var workers = _w.Client.Worker;
            // InitWokers fills worksQuene with two workers. Each UseWorker takes one, and once
            // none are left it returns null.
            workers.InitWokers();
            Assert.Equal(2, workers.worksQuene.Count);
            Assert.NotNull(workers.UseWorker());
            Assert.NotNull(workers.UseWorker());
            Assert.False(workers.CanUseWorker());
            Assert.Null(workers.UseWorker());
        }
    }
}
