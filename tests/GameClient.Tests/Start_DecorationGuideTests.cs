using System;
using System.Linq;
using Game;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The free-decoration guide (Guide9) that area 4's fog starts: the level-4 decoration box at
    /// 434 tapped, the way home, the wall trim put out and saved, one sold, one bought in the shop, put out, turned and
    /// moved, saved; back on the board it has ended, and stays so after a restart.</summary>
    public class Start_DecorationGuideTests : IDisposable
    {
        static Guide9 Guide => Client.Ins.Guide.Guide9;

        /// <summary>What the player taps for the step: the dialog that shows, else what the guide points at.</summary>
        static GameObject Target(int step)
        {
            if (TalkGuideDialog.Ins != null) return TalkGuideDialog.Ins.transform.Find("BtnConfirm").gameObject;
            if (BoxDecorateRewardDialog.Ins != null) return BoxDecorateRewardDialog.Ins.transform.Find("Btn_Confirm").gameObject;
            if (GetNewDecorateDialog.Ins != null) return GetNewDecorateDialog.Ins.transform.Find("BtnContinue").gameObject;
            if (ShowGetRewardInShopDialog.Ins != null) return ShowGetRewardInShopDialog.Ins.Main.gameObject;
            switch (step)
            {
                case 1: return GameManager.Ins.AllGridItems[434].gridInfo.CurrentItem.gameObject;
                case 2: return HomeTileManager.Ins.home.obj_GoHome;
                case 5: case 24: return HomeMainBoard.Ins.btnDecorate;
                case 6: case 25: return HomeDecorateBoard.Ins.OSAContent.transform.GetChild(step == 6 ? 0 : 1).GetComponentInChildren<TrimItemCell>().gameObject;
                case 8: case 29: return HomeManager.Ins.curTrim.EditorButtons.btnComfirm;
                case 9: case 30: return HomeDecorateBoard.Ins.Btn_Save;
                case 10: case 31: return HomeDecorateBoard.Ins.Btn_Close;
                case 13: return HomeMainBoard.Ins.btnReplacement;
                case 14: return HomeDecorateSellBoard.Ins.SellContent.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
                case 15: return HomeChangeSellNumDialog.Ins.obj_Add;
                case 16: return HomeChangeSellNumDialog.Ins.btn_Confirm;
                case 17: return HomeDecorateSellBoard.Ins.btnConfirm;
                case 18: return HomeDecorateSellBoard.Ins.btnClose;
                case 20: return HomeMainBoard.Ins.btnShop;
                case 21: return HomeShopDialog.Ins.itemLayout.transform.GetChild(HomeShopDialog.Ins.GetPointItem("1100101")).GetComponent<HomeShopGoodItem>().BtnBuy;
                case 22: return HomeShopDialog.Ins.closeBtn;
                case 27: return HomeManager.Ins.curTrim.EditorButtons.btnRotate;
            }
            return null;
        }

        [Fact]
        public void TheFreeDecorationGuideRunsToItsEnd()
        {
            LandmarkStart.BootPastTutorial();
            // The set-up ends every guide; a player reaches area 4 before this one has run.
            Guide.IsEnd = false;
            Start_PassTests.OpenAreas(3);
            Start_AreaTests.Reach(9);
            Start_AreaTests.Tap(Start_AreaTests.Tag(4, 1));
            Client.Ins.Player.AddRelic(4);
            Start_AreaTests.Tap(Start_AreaTests.Tag(4, 2));
            Assert.True(StartWorld.Wait(() => Guide.IsActive), "area 4's fog started no guide");

            // Each step's tap once the screen has settled (a talk's or the gift's button again for their next
            // page); step 28 drags the new trim up its wall.
            int settled = 0;
            GameObject last = null;
            Assert.True(StartWorld.Wait(() =>
            {
                if (Guide.IsEnd) return true;
                if (TouchScreen.Busy || ++settled < 30) return false;
                settled = 0;
                if (Guide.Step == 28)
                {
                    var trim = HomeManager.Ins.curTrim;
                    TouchScreen.Drag(trim.gameObject, trim.curWall.transform.Find("transY1").gameObject);
                    return false;
                }
                GameObject target = Target(Guide.Step);
                if (target != null && (target != last || TalkGuideDialog.Ins != null || GetNewDecorateDialog.Ins != null)) TouchScreen.Tap(target);
                last = target;
                return false;
            }), "the guide stopped at step " + Guide.Step + "\n" + TouchScreen.Describe(GameObject.Find("Canvas")));
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null), "not back on the board");
            var home = Client.Ins.Home;
            Assert.Equal(new[] { 1100100, 1100101 }, home.GetWallInfo(2).TrimInfoList.Select(t => t.TrimID).OrderBy(id => id).ToArray());
            Assert.Equal(1, home.GetTrimBagInfo(1100100).TotalNum);

            IslandStart.Restart();
            Assert.True(Guide.IsEnd);
            Assert.Equal(2, Client.Ins.Home.GetWallInfo(2).TrimInfoList.Count);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
