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
        private readonly JobsAWorld _w = new JobsAWorld();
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
            // The board down to one free cell.
            var free = GameManager.Ins.EmptyGrids;
            foreach (var cell in new List<int>(free.Keys).GetRange(1, free.Count - 1)) free.Remove(cell);
            var box = _w.Piece<BoxTreasure>(140202, MergeForestItemType.BoxTreasure, 2);
            BoxRewardDialog.Show(new List<MergeForestItemData>(), box, new[] { 101, 102 });

            BoxRewardDialog.Ins.ClickOnConfirm();
            Assert.Empty(_opened);
            Assert.Equal(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), CommonTip.Ins.Content.text.Trim());
            Assert.True(BoxRewardDialog.Ins != null);
        }
    }
}
