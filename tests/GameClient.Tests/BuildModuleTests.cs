using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class BuildModuleTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        private static FastWorkMan NewWorker(long seconds)
        {
            var go = new GameObject("FastWorkMan");
            go.SetActive(false);
            var man = go.AddComponent<FastWorkMan>();
            man.goodsInfo = new GoodsInfo();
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
            build.AddFastWorkMan(7, small);
            build.AddFastWorkMan(8, big);
            Assert.True(build.IsCanUseFastWork());
            // The worker whose budget covers the build most closely is taken.
            Assert.Equal(8, build.GetOneWorkerManUID(600));
            Assert.Equal(7, build.GetOneWorkerManUID(200));
            Assert.Same(big, build.GetFastWorkMan(8));

            // Out on a build (as StartWork marks it), a worker is not offered again.
            big.FastBuilding = true;
            Assert.Equal(7, build.GetOneWorkerManUID(600));
            small.FastBuilding = true;
            Assert.False(build.IsCanUseFastWork());

            // Back from the build with budget left, it is offered again.
            big.FastBuilding = false;
            Assert.Equal(8, build.GetOneWorkerManUID(600));

            // Used up, it leaves the list.
            build.RemoveFormMaps(8);
            Assert.Null(build.GetFastWorkMan(8));
            Assert.Equal(-1, build.GetOneWorkerManUID(600));
        }
    }
}
