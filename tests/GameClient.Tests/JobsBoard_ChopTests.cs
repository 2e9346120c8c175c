using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 2 on the shipped board: the stump on cell 683 (CutAct 8201), its tap, the chop bar, the worker's round, the drops.</summary>
    [Collection("Engine")]
    public class JobsBoard_ChopTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsBoard_ChopTests()
        {
            _w.EndFirstGuide();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        /// <summary>The player's tap on a piece (EasyTouch's simple tap, where the piece stands on screen).</summary>
        private static void Tap(Item piece)
        {
            UnityEngine.Input.mousePosition = GameManager.Ins.gameCamera.WorldToScreenPoint(piece.transform.position);
            piece.SimpleClickByET(new HedgehogTeam.EasyTouch.Gesture());
        }

        [Fact]
        public void Stump_TappedAndChopped_SpendsEnergyAndAWorker_ThenDropsItsRewardsOnTheBoard()
        {
            var player = _w.Client.Player;
            var workers = _w.Client.Worker;
            var stump = GameManager.Ins.AllGridItems[683].gridInfo.CurrentItem;
            Assert.Equal(MergeForestItemType.TreeStump, stump.gameItemInfo.Type);
            int energy = player.GetStamina(), free = workers.worksQuene.Count, pieces = Pieces();
            int chops = stump.goods.goodsInfo.LeftChopTimes;

            Tap(stump);
            TestClient.Pump(() => !UnityEngine.TouchScreen.Busy && stump.GetComponentInChildren<ChopTips>() != null);
            stump.GetComponentInChildren<ChopTips>().OnClickChop();
            Assert.True(player.GetStamina() < energy);
            Assert.Equal(free - 1, workers.worksQuene.Count);

            TestClient.Pump(() => workers.worksQuene.Count == free);
            Assert.Equal(chops - 1, stump.goods.goodsInfo.LeftChopTimes);
            Tap(stump);
            TestClient.Pump(() => !UnityEngine.TouchScreen.Busy && Pieces() > pieces);
        }

        private static int Pieces()
        {
            int n = 0;
            foreach (var grid in GameManager.Ins.AllGridItems)
            {
                if (grid.gridInfo.CurrentItem != null)
                {
                    n++;
                }
            }
            return n;
        }
    }
}
