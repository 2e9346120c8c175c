using System.Collections.Generic;
using Game;
using UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>On the shipped board: the free box on cell 884 stays shut while the board lacks room (its opening: Start_BoardTests).</summary>
    [Collection("Engine")]
    public class JobsBoard_ChestTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsBoard_ChestTests()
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

        private static Item At(int cell)
        {
            return GameManager.Ins.AllGridItems[cell].gridInfo.CurrentItem;
        }

        [Fact]
        public void Box_StaysShutWhileTheBoardLacksRoom()
        {
            var opened = new List<int>();
            System.Action<ClientEvent, object[]> onOpen = (e, args) => opened.Add((int)args[0]);
            TaskEvent.EventOnOpenChest.Register(onOpen);
            // The board down to one free cell.
            var free = GameManager.Ins.EmptyGrids;
            foreach (var cell in new List<int>(free.Keys).GetRange(1, free.Count - 1))
            {
                free.Remove(cell);
            }
            Tap(At(884));
            TestClient.Pump(() => BoxRewardDialog.Ins != null && !UnityEngine.TouchScreen.Busy);

            BoxRewardDialog.Ins.ClickOnConfirm();
            TaskEvent.EventOnOpenChest.Remove(onOpen);
            Assert.Empty(opened);
            Assert.Equal(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), CommonTip.Ins.Content.text.Trim());
            Assert.True(BoxRewardDialog.Ins != null);
        }
    }
}
