using System.Collections.Generic;
using Game;
using UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 5: opening chests and seed bags.</summary>
    [Collection("Engine")]
    public class JobsA_BoxTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld(
            JobsAWorld.MergeItemTable(@"""BoxTreasure"", 5002, ""Box"", 2, 3, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0"),
            "Player", "MergeForest", "Tasks", "PassCardModule");
        private readonly List<int> _opened = new List<int>();

        public JobsA_BoxTests()
        {
            _w.Ui();
            TaskEvent.EventOnOpenChest.Register(OnOpen);
        }

        public void Dispose()
        {
            TaskEvent.EventOnOpenChest.Remove(OnOpen);
            _w.Dispose();
        }

        private void OnOpen(ClientEvent e, object[] args)
        {
            _opened.Add((int)args[0]);
        }

        [Fact]
        public void Chest_StaysShutWhileTheBoardLacksRoom()
        {
            _w.Board(1);
            var box = _w.Piece<BoxTreasure>(5002, MergeForestItemType.BoxTreasure, 2);
            BoxRewardDialog.Show(new List<MergeForestItemData>(), box, new[] { 101, 102 });

            BoxRewardDialog.Ins.ClickOnConfirm();
            Assert.Empty(_opened);
            Assert.True(CommonTip.Ins.gameObject.activeSelf);
            Assert.True(BoxRewardDialog.Ins != null);
        }
    }
}
