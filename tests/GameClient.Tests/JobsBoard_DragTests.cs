using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 1 on a built board: the player's drag merges, moves or swaps pieces.</summary>
    [Collection("Engine")]
    public class JobsBoard_DragTests : System.IDisposable
    {
        private const int Wood = (int)MergeForestItemType.MaterialWood;

        private readonly JobsBoardWorld _b = new JobsBoardWorld(
            HandBuiltAWorld.MergeItemTable(@"""MaterialWood"", 7001, ""Wood1"", 1, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0",
                @"""MaterialWood"", 7002, ""Wood2"", 2, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0",
                @"""MaterialWood"", 7003, ""Wood3"", 3, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0") + "," + JobsBoardWorld.Sprites(7001, 7002, 7003),
            new (int, int, int, int, string)[] { (102, Wood, 7001, 1, null), (103, Wood, 7001, 1, null), (107, Wood, 7001, 1, null), (110, Wood, 7002, 2, null) },
            "Player", "Shop", "VIP", "MergeForest", "Book", "Guide", "Tasks", "Experience");

        public void Dispose()
        {
            _b.Dispose();
        }

        [Fact]
        public void Drag_OntoTwoLikePieces_MergesTheThreeIntoOneOfTheNextLevel()
        {
            _b.Drag(107, 103);
            Assert.Equal(2, _b.At(103).gameItemInfo.Level);
            Assert.Null(_b.At(102));
            Assert.Null(_b.At(107));
        }

        [Fact]
        public void Drag_OntoAnEmptyCell_MovesThePiece()
        {
            var piece = _b.At(107);
            _b.Drag(107, 120);
            Assert.Same(piece, _b.At(120));
            Assert.Null(_b.At(107));
            Assert.True(_b.Board.EmptyGrids.ContainsKey(107));
            Assert.False(_b.Board.EmptyGrids.ContainsKey(120));
        }

        [Fact]
        public void Drag_OntoAnUnlikePiece_SwapsItAside()
        {
            var big = _b.At(110);
            var small = _b.At(102);
            _b.Drag(110, 102);
            Assert.Same(big, _b.At(102));
            Assert.NotNull(small.gameItemInfo.CurrentGridItem);
            Assert.Same(small, small.gameItemInfo.CurrentGridItem.gridInfo.CurrentItem);
            Assert.Equal(1, small.gameItemInfo.Level);
        }
    }
}
