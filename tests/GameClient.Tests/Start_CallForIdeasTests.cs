using System;
using System.Linq;
using GameClient;
using Game;
using UI;
using UnityEngine;
using Xunit;
using static GameClient.Tests.DesignWorld;

namespace GameClient.Tests
{
    /// <summary>The way to the call-for-ideas levels and the design contest as a player goes: the manor, its rooms restored, the taps.</summary>
    internal static class DesignWorld
    {
        /// <summary>A player's tap on the object, run until the touch is played.</summary>
        public static void Tap(GameObject go)
        {
            Assert.True(go.activeInHierarchy, go.name + " is not on screen\n" + TouchScreen.Describe());
            TouchScreen.Tap(go);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        public static GameObject Shown(string path)
        {
            GameObject go = null;
            Assert.True(StartWorld.Wait(() => (go = TouchScreen.Find(path)) != null), path + " never showed\n" + TouchScreen.Describe());
            return go;
        }

        public static string Tip()
        {
            string text = null;
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy && (text = CommonTip.Ins.GetComponentInChildren<UnityEngine.UI.Text>().text) != ""), "no tip");
            return text;
        }

        public const string Board = "Canvas/GameArea/SafeArea/Menu/Group/HomeMainBoard(Clone)/";
        public const string Map = "Canvas/GameArea/SafeArea/Menu/Group/HomeCallForIdeasMapBoard(Clone)/";

        /// <summary>Boots past the tutorial (every guide ended, island level 3) and goes home by the island's home tile.</summary>
        public static void BootAtHome(string install = null)
        {
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            if (install == null)
            {
                foreach (var f in typeof(GuideModule).GetFields())
                {
                    if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
                }
                ModJumpGuide.Ins.BackTo(null, true);
                ModTask.Ins.BackTo(null, true);
                // The island level 3 that manor level 3 and room 2's spots ask for.
                int islandExp = 0;
                while (Client.Ins.Experience.CalCurLevel(islandExp) < 3) islandExp += 10;
                Client.Ins.Experience.InitExp(islandExp, 0);
            }
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            HomeTileManager.Ins.home.RefreshState();
            Tap(HomeTileManager.Ins.home.obj_GoHome);
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins != null && HomeManager.HasInit), "home never showed");
        }

        /// <summary>The manor raised to level 3 by the upgrade dialog (with the exp and materials a player gathers),
        /// then room 1's floor and wall and all of room 2 restored.</summary>
        public static void RestoreRooms()
        {
            var home = Client.Ins.Home;
            for (int level = 2; level <= 3; level++)
            {
                home.Vo.Exp += home.GetMaxExp();
                Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).ChangeAmount(20);
                Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).ChangeAmount(20);
                Tap(Shown(Board + "btnLevel"));
                Assert.True(StartWorld.Wait(() => HomeUpgradeDialog.Ins != null));
                Tap(HomeUpgradeDialog.Ins.obj_BtnUpgrade);
                Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>() != null), "no success board");
                Tap(UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>().transform.Find("BtnContinue").gameObject);
                Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>() == null));
                Assert.Equal(level, home.Vo.Level);
            }
            foreach (int spot in new[] { 1801001, 1801002, 1802001 })
            {
                Tap(HomeManager.Ins.GetDecoratePos(spot).obj_BtnUnlock);
                Assert.True(StartWorld.Wait(() => home.GetDecoratePosInfo(spot).IsUnlock));
            }
            Assert.False(HomeMainBoard.Ins.goCallForIdeas.activeSelf);
            foreach (int spot in new[] { 1802002 })
            {
                Tap(HomeManager.Ins.GetDecoratePos(spot).obj_BtnUnlock);
                Assert.True(StartWorld.Wait(() => home.GetDecoratePosInfo(spot).IsUnlock));
            }
        }

        /// <summary>On the design board's first furniture page shown, a cell of another piece than the one placed
        /// is tapped (the change a design needs).</summary>
        public static void ChangeAPiece(string design)
        {
            GameObject cell = null;
            foreach (var c in Shown(design + "OSA_DecorateScroller").GetComponentsInChildren<StarDecorateItemCell>())
            {
                if (!c.ObjChoose.activeSelf) cell = c.gameObject;
            }
            Assert.True(cell != null, "no other piece\n" + TouchScreen.Describe(Shown(design + "OSA_DecorateScroller")));
            Tap(cell);
        }
    }

    /// <summary>From the start: the call-for-ideas levels open once all of room 2 is restored (manor
    /// level 3), and the design contest once the levels pass 15.</summary>
    public class Start_CallForIdeasTests : IDisposable
    {
        // Restoring room 2 opens the level map; a level not reached is refused with a tip; level 1 is
        // designed (an unchanged design can't be handed in), scored, starred and rewarded; the map shows its stars
        // and level 2 as the next. Kept after a restart.
        [Fact]
        public void CallForIdeasLevels()
        {
            BootAtHome();
            RestoreRooms();
            var ideas = Client.Ins.HomeCallForIdeas;
            Assert.True(ideas.isUnLock);
            // A rug the player got before (as the shop gives it).
            Client.Ins.Home.AddOneTrim(1100001);
            int coins = Client.Ins.Player.Coin, diamonds = Client.Ins.Player.Diamond, points = Client.Ins.Home.Vo.ExchangePoint;
            Tap(Shown(Board + "goCallForIdeas"));
            // Level 3 is not reached yet: a tip, no panel.
            Tap(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#2"));
            Assert.Equal("Finish the levels before this one first.", Tip().Trim());
            Assert.Null(TouchScreen.Find(Map + "rightContent"));
            Tap(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#0"));
            Tap(Shown(Map + "rightContent/goBtnStart"));
            Assert.True(StartWorld.Wait(() => HomeCallForIdeasBoard.Ins != null), "no design board");
            const string Design = "Canvas/GameArea/SafeArea/Menu/Group/HomeCallForIdeasBoard(Clone)/";
            // Nothing changed yet: the greyed submit only tips.
            Tap(Shown(Design + "obj_SubmitGray"));
            Assert.Equal("Change something in the room before you hand it in.", Tip().Trim());
            Assert.Null(UnityEngine.Object.FindObjectOfType<HomeCallForIdeasScoreBoard>());
            // Closing asks whether to leave without handing it in; cancel stays on the design.
            const string Exit = "Canvas/GameArea/SafeArea/Menu/Group/HomeSDExitDialog(Clone)";
            Tap(Shown(Design + "Btn_Close"));
            Tap(Shown(Exit + "/content/BtnCancel"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Exit) == null), "the question never closed");
            // The wall's page (the second label shown): room 2's wall (10007) in place of the default one.
            Tap(Shown(Design + "SecondLabelArr#1"));
            ChangeAPiece(Design);
            // The floor trims' tab: the rug goes out on the room's floor, is dragged across it and confirmed.
            Tap(Shown(Design + "FirstTabArr#2"));
            Tap(Shown(Design + "OSA_TrimScroller").GetComponentInChildren<CallForIdeasTrimItemCell>().gameObject);
            TrimFloor rug = null;
            Assert.True(StartWorld.Wait(() => (rug = UnityEngine.Object.FindObjectsOfType<TrimFloor>().FirstOrDefault(t => t.EditorButtons.gameObject.activeInHierarchy)) != null), "no rug to place");
            TouchScreen.Drag(rug.gameObject, rug.curWall.transform.Find("transY1").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Tap(rug.EditorButtons.btnComfirm);
            Assert.True(StartWorld.Wait(() => !rug.EditorButtons.gameObject.activeInHierarchy), "the rug was not placed");
            Tap(Shown(Design + "FirstTabArr#0"));
            Tap(Shown(Design + "obj_Submit"));
            const string Score = "Canvas/GameArea/SafeArea/Menu/Group/HomeCallForIdeasScoreBoard(Clone)/";
            // Base 40, style +1 (a loved style), the wished floor +4, prosperity x1.5: 112; the rug brings it to 132 of 30, three stars.
            Shown(Score + "ObjBtns/BtnHome");
            Assert.Equal("132", Shown(Score + "TxtTotalScore").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(5, Shown(Score + "rewardScroller/Content").transform.childCount);
            Assert.Equal(3, ideas.GetLevelInfo(1).StarNum);
            Assert.Equal(2, ideas.CurLevel);
            Assert.Equal(coins + 300, Client.Ins.Player.Coin);
            Assert.Equal(diamonds + 15, Client.Ins.Player.Diamond);
            Assert.Equal(points + 20, Client.Ins.Home.Vo.ExchangePoint);
            Tap(Shown(Score + "ObjBtns/BtnHome"));
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins != null && HomeCallForIdeasMapBoard.Ins != null && HomeCallForIdeasMapBoard.Ins.isActiveAndEnabled), "the map never showed again");
            Assert.True(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#0/trStarRoot").activeSelf);

            // A restart keeps the stars and the next level.
            Client.Ins.SaveLocalGameData(true);
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            BootAtHome(install);
            Assert.Equal(3, Client.Ins.HomeCallForIdeas.GetLevelInfo(1).StarNum);
            Assert.Equal(2, Client.Ins.HomeCallForIdeas.CurLevel);
            Assert.Equal(coins + 300, Client.Ins.Player.Coin);
            Tap(Shown(Board + "goCallForIdeas"));
            Assert.Equal("Maple Street, house 2", Shown(Map + "txtMapName").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#0/trStarRoot").activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
