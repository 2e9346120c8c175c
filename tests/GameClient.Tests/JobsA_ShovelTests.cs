using Game;
using UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 8: the shovel removes a piece once confirmed.</summary>
    [Collection("Engine")]
    public class JobsA_ShovelTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Shovel_ConfirmedOnAPiece_EmptiesItsCell()
        {
            _w.Ui();
            var board = GameManager.Ins;
            var weed = _w.Piece<BaseGoods>(3001, MergeForestItemType.Weeder, 1);
            _w.Client.Book.AddToMap(MergeForestItemType.Weeder, 1, weed, false);
            var cell = _w.Cell(7, weed);
            var shovel = JobsAWorld.Instance(_w.Inactive<Shovel>());
            shovel.shovelAnim = new UnityEngine.GameObject("ShovelAnim");
            shovel.shovelAnim.transform.SetParent(shovel.transform, false);
            // Dropped on this cell (the drag's raycast found it).
            shovel.currentGrid = cell;

            ShovelDialog.Show(3001);
            ShovelDialog.Ins.ClickOnConfirm();
            Assert.Null(cell.gridInfo.CurrentItem);
            Assert.True(cell.gridInfo.IsEmpty);
            Assert.True(board.EmptyGrids.ContainsKey(7));
            Assert.Null(_w.Client.Book.GetFromMap(MergeForestItemType.Weeder, 1));
        }
    }
}
