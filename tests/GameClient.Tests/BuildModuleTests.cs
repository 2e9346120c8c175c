using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The fast workers: the pieces (MergeItem 1602) that build for their budget of seconds.</summary>
    [Collection("Engine")]
    public class BuildModuleTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>A fast worker as the GM panel puts one on the board, with the budget given.</summary>
        private static FastWorkMan NewWorker(long seconds)
        {
            var man = (FastWorkMan)GameManager.Ins.SpawnItemForGMConsole(160201).goods;
            man.goodsInfo.AllTimes = seconds;
            return man;
        }

        [Fact]
        public void FastWorker_IsTakenAndGivenBack()
        {
            var build = Client.Ins.Build;
            Assert.False(build.IsCanUseFastWork());
            Assert.Equal(-1, build.GetOneWorkerManUID(600));

            var small = NewWorker(300);
            var big = NewWorker(3600);
            int smallId = small.item.gameItemInfo.UID, bigId = big.item.gameItemInfo.UID;
            // A worker on the board offers itself once it has settled.
            TestClient.Pump(() => build.GetFastWorkMan(smallId) != null && build.GetFastWorkMan(bigId) != null);
            Assert.True(build.IsCanUseFastWork());
            // The worker whose budget covers the build most closely is taken.
            Assert.Equal(bigId, build.GetOneWorkerManUID(600));
            Assert.Equal(smallId, build.GetOneWorkerManUID(200));

            // Out on a build (as StartWork marks it), a worker is not offered again.
            big.FastBuilding = true;
            Assert.Equal(smallId, build.GetOneWorkerManUID(600));
            small.FastBuilding = true;
            Assert.False(build.IsCanUseFastWork());

            // Back from the build with budget left, it is offered again.
            big.FastBuilding = false;
            Assert.Equal(bigId, build.GetOneWorkerManUID(600));

            // Used up, it leaves the list.
            build.RemoveFormMaps(bigId);
            Assert.Null(build.GetFastWorkMan(bigId));
            Assert.Equal(-1, build.GetOneWorkerManUID(600));
        }
    }
}
