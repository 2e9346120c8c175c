using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 1: merge board and HUD.</summary>
    [Collection("Engine")]
    public class JobsA_MergeBoardTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld("", "Player", "Shop");
        private readonly GameManager _board;

        public JobsA_MergeBoardTests()
        {
            var go = new GameObject("GameManager");
            go.SetActive(false);
            _board = go.AddComponent<GameManager>();
        }

        public void Dispose()
        {
            Object.DestroyImmediate(_board.gameObject);
            _w.Dispose();
        }

        private int Results(int draggedOnto)
        {
            Assert.True(_board.CalculateCanMergeNums(draggedOnto));
            return _board.canMergeNums;
        }

        [Fact]
        public void Merge_ThreeMakeOne_FiveMakeTwo_RemainderOfThreeMergesToo()
        {
            Assert.False(_board.CalculateCanMergeNums(1));
            Assert.Equal(1, Results(2));
            Assert.Equal(2, Results(4));
            Assert.Equal(3, Results(7));
            Assert.Equal(2, Results(6));
            Assert.Equal(4, Results(9));
        }

        [Fact]
        public void Merge_WithMonthCard_BigGroupsKeepTheirLeftoverThree()
        {
            _w.Client.Shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime + 3600;
            Assert.Equal(1, Results(2));
            Assert.Equal(2, Results(7));
        }

        [Fact]
        public void Hud_CoinsInFlightShowOnlyWhenLandedAndCannotBeSpent()
        {
            _w.Give(ItemType.Gold, 500);
            var player = _w.Client.Player;
            player.AddCoinFly(100, true);
            Assert.Equal(600, _w.Gold);
            Assert.Equal(500, player.Coin);

            Assert.True(player.SpendCoin(500));
            Assert.Equal(0, player.Coin);
            Assert.Equal(100, _w.Gold);
        }
    }
}
