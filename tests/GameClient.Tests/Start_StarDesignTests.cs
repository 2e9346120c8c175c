using System;
using GameClient;
using Game;
using UI;
using UnityEngine;
using Xunit;
using static GameClient.Tests.DesignWorld;

namespace GameClient.Tests
{
    /// <summary>From the start: the design contest opens once the call-for-ideas levels pass 15.</summary>
    public class Start_StarDesignTests : IDisposable
    {
        const string Main = "Canvas/GameArea/SafeArea/Menu/Group/HomeStarMainDialog(Clone)/";

        // With prosperity well above the first levels', the level map skips levels 1-15 (stars and
        // rewards); the contest opens (its unlock shown once); the day's theme is designed (an unchanged design
        // can't be handed in), scored and ranked first of the day; the day's box gives its reward once designed.
        // Kept after a restart.
        [Fact]
        public void DesignContest()
        {
            BootAtHome();
            RestoreRooms();
            var ideas = Client.Ins.HomeCallForIdeas;
            var contest = Client.Ins.HomeStarDesign;
            Tap(Shown(Board + "goCallForIdeas"));
            Tap(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#0"));
            Tap(Shown(Map + "rightContent/goBtnJump"));
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/HomeCallForIdeasJumpDialog(Clone)/main/BtnSure"));
            Assert.True(StartWorld.Wait(() => ideas.CurLevel == 16), "the levels were not skipped");
            Assert.Equal(3, ideas.GetLevelInfo(15).StarNum);
            Assert.Equal(0, ideas.GetLevelInfo(16).StarNum);
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main"));
            Tap(Shown(Map + "BtnBack"));

            // The contest's unlock, shown once, then its button.
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/HomeStarDesignUnlockDialog(Clone)/BtnContinue"));
            Assert.True(contest.IsUnlock && contest.HasShowUnlock);
            Tap(Shown(Board + "StarDesign"));
            // The rules show on the season's first open.
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/HomeStarQueDescDialog(Clone)/Main/BtnClose"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/HomeStarQueDescDialog(Clone)") == null), "the rules never closed");
            Tap(Shown(Main + "btn_startDes"));
            Assert.True(StartWorld.Wait(() => HomeStarDecorateBoard.Ins != null), "no design board\n" + TouchScreen.Describe(GameObject.Find("Canvas")));
            const string Design = "Canvas/GameArea/SafeArea/Menu/Group/HomeStarDecorateBoard(Clone)/";
            // Closed without handing it in: the question's confirm leaves for home and the contest's page.
            const string Exit = "Canvas/GameArea/SafeArea/Menu/Group/HomeSDExitDialog(Clone)/content/";
            Tap(Shown(Design + "Btn_Close"));
            Tap(Shown(Exit + "BtnConfirm"));
            Tap(Shown(Main + "btn_startDes"));
            Assert.True(StartWorld.Wait(() => HomeStarDecorateBoard.Ins != null), "no design board again");
            Tap(Shown(Design + "obj_SubmitGray"));
            Assert.Equal("Change something in the room before you hand it in.", Tip().Trim());
            // The wall's page (the second label shown): the other room's wall in place of this one's.
            Tap(Shown(Design + "SecondLabelArr#1"));
            ChangeAPiece(Design);
            Tap(Shown(Design + "obj_Submit"));
            const string Score = "Canvas/GameArea/SafeArea/Menu/Group/CalculateScoreBoard(Clone)/";
            Shown(Score + "ObjBtns/BtnBack");
            string score = HomeStarDesignManager.Ins.ScoreTotal.ToString();
            Assert.Equal(score, Text(Score + "TxtTotalScore"));
            Assert.Equal("1", Text(Score + "TxtRank"));
            Tap(Shown(Score + "ObjBtns/BtnBack"));

            // Back home, the contest's page: first of the day, then of the season.
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Main + "myRank/score") != null && Text(Main + "myRank/score") == score), "my score never showed");
            Assert.Equal(score, Text(Main + "firstRankHad/score"));
            Assert.True(StartWorld.Wait(() => Text(Main + "designTimes") == "(2/3)"), "designs left never showed 2/3");
            Tap(Shown(Main + "Main/BtnSeason"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Main + "Main/BtnToday") != null), "the season's ranks never showed");
            Assert.Equal(score, Text(Main + "firstRankHad/score"));
            // Designed today: the day's box gives its reward, pieces that wait in the island's bubbles.
            int chips = Chips();
            Tap(Shown(Main + "boxPlayRewardNode"));
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main"));
            Shown(Main + "boxOpenRewardNode");
            Assert.Equal(chips + 2, Chips());
            Tap(Shown(Main + "Main/BtnClose"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Main.TrimEnd('/')) == null), "the contest's page never closed");

            // A restart keeps the contest open (its unlock not shown again), today's score and the opened box.
            Client.Ins.SaveLocalGameData(true);
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            BootAtHome(install);
            Assert.True(Client.Ins.HomeStarDesign.IsUnlock);
            Tap(Shown(Board + "StarDesign"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Main + "myRank/score") != null && Text(Main + "myRank/score") == score), "my score never showed again");
            Shown(Main + "boxOpenRewardNode");
            Assert.Equal(chips + 2, Chips());
            Assert.Null(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/HomeStarDesignUnlockDialog(Clone)"));
        }

        /// <summary>The decoration box's chips among the bubbles.</summary>
        static int Chips()
        {
            return System.Linq.Enumerable.Count(Client.Ins.MergeForest.BubbleList, id => id == 500101);
        }

        static string Text(string path)
        {
            return Shown(path).GetComponent<UnityEngine.UI.Text>().text;
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
