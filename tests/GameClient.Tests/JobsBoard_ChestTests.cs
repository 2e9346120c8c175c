using System.Collections.Generic;
using Game;
using UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 5 on the shipped board: the free box on cell 884 (Box row 1: two or three pieces of reward pool 1).</summary>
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

        /// <summary>The pieces on the board whose id is one of ids.</summary>
        private static int Count(params int[] ids)
        {
            int n = 0;
            foreach (var grid in GameManager.Ins.AllGridItems)
            {
                if (grid.gridInfo.CurrentItem != null && System.Array.IndexOf(ids, grid.gridInfo.CurrentItem.gameItemInfo.ID) >= 0)
                {
                    n++;
                }
            }
            return n;
        }

        [Fact]
        public void Box_TappedAndConfirmed_LeavesTheBoardForItsRewardPieces()
        {
            var box = At(884);
            Assert.Equal(MergeForestItemType.FreeBox, box.gameItemInfo.Type);
            int[] pool = { 100101, 100102, 830101 };
            int before = Count(pool), chests = Count(140301), rolled = box.goods.goodsInfo.RewardsArr.Length;
            Assert.InRange(rolled, 2, 3);

            Tap(box);
            TestClient.Pump(() => BoxRewardDialog.Ins != null && !UnityEngine.TouchScreen.Busy);
            BoxRewardDialog.Ins.ClickOnConfirm();
            TestClient.Pump(() => At(884) == null || At(884).gameItemInfo.ID != 140301);
            Assert.Equal(before + rolled, Count(pool));
            Assert.Equal(chests - 1, Count(140301));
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
