/*
 * Tests the merge board's count of results, the HUD's coins in flight, and collecting a coin piece
 * by tapping it. Each test builds its own JobsAWorld and disposes it afterwards, and _board reads
 * GameManager.Ins again on every use.
 */
using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Merge board and HUD.</summary>
    [Collection("Engine")]
    public class JobsA_MergeBoardTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private GameManager _board => GameManager.Ins;

        public void Dispose()
        {
            _w.Dispose();
        }

        /// <summary>
        /// This first asserts that the group can merge at all, then returns the count that
        /// CalculateCanMergeNums left in canMergeNums.
        /// </summary>
        private int Results(int draggedOnto)
        {
            Assert.True(_board.CalculateCanMergeNums(draggedOnto));
            return _board.canMergeNums;
        }

        [Fact]
        public void Merge_ThreeMakeOne_FiveMakeTwo_RemainderOfThreeMergesToo()
        {
            // The results fit groups of argument + 1 pieces. 2 pieces give nothing, 3 give 1 and 5
            // give 2. 8 = 5 + 3 gives 3, 7 = 5 + 2 gives 2 with the pair left over, and 10 = 5 + 5
            // gives 4.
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
            // With the month card active, 3 pieces still give 1, but 8 = 5 + 3 gives 2 instead of
            // 3, because the leftover three stay unmerged.
            Assert.Equal(1, Results(2));
            Assert.Equal(2, Results(7));
        }

        [Fact]
        public void Hud_CoinsInFlightShowOnlyWhenLandedAndCannotBeSpent()
        {
            long had = _w.Gold;
            var player = _w.Client.Player;
            // _w.Gold counts the 100 in flight at once but player.Coin does not. Spending all of
            // Coin therefore leaves Coin at 0 and _w.Gold at 100.
            player.AddCoinFly(100, true);
            Assert.Equal(had + 100, _w.Gold);
            Assert.Equal(had, player.Coin);

            Assert.True(player.SpendCoin((int)had));
            Assert.Equal(0, player.Coin);
            Assert.Equal(100, _w.Gold);
        }
    }

    /// <summary>Tapping a coin piece collects its coins and frees its cell.</summary>
    [Collection("Engine")]
    public class JobsA_CollectCoinTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsA_CollectCoinTests()
        {
            // The player's setting: collect on tap, without the confirm tip.
            _w.Client.Game.SwitchCollect = false;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void CoinPiece_Tapped_PaysItsCoinsAndEmptiesItsCell()
        {
            long gold = _w.Gold;
            // A coin of level 2 as the GM panel puts one on the board.
            var coin = GameManager.Ins.SpawnItemForGMConsole(100102);
            int cell = coin.gameItemInfo.nowIndex;
            coin.goods.OnClick();
            // A level-2 coin pays 3, and its cell goes back into EmptyGrids.
            Assert.Equal(gold + 3, _w.Gold);
            Assert.True(GameManager.Ins.EmptyGrids.ContainsKey(cell));
        }

        [Fact]
        public void CoinPiece_OfTheFirstLevelIsNotCollected()
        {
            long gold = _w.Gold;
            // The shipped board's coin of level 1.
            var coin = GameManager.Ins.AllGridItems[733].gridInfo.CurrentItem;
            Assert.Equal(100101, coin.gameItemInfo.ID);
            // Tapping the level-1 coin pays nothing, and its cell 733 stays occupied.
            coin.goods.OnClick();
            Assert.Equal(gold, _w.Gold);
            Assert.False(GameManager.Ins.EmptyGrids.ContainsKey(733));
        }
    }
}
