using System;
using System.Linq;
using Game;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The world tree opens with map area 6 (areas 1-6 opened by their markers' taps; level and keys
    /// given as set-up). Its tasks count the stumps chopped on the board; the activity panel's world tree page shows
    /// them, an unfinished task's claim does nothing and finished ones give seeds and nutrients. From the reward basket,
    /// a seed dragged onto two others makes the tree (the page then shows the team's rank); a nutrient dragged onto it
    /// grows it to level 2. Kept after restarts. The season settled: the rank's rewards, a tier up, the tree withered.</summary>
    public class Start_WorldTreeTests : IDisposable
    {
        const string Page = "Canvas/GameArea/SafeArea/Menu/Group/ActivityDialog(Clone)/Pages/TreeOfWorld/TaskTransform/Content";
        static TheTreeOfWorldModule Tree => Client.Ins.WorldTree;

        [Fact]
        public void TasksDoneOnTheBoardClaimedOnItsPage_KeptAfterRestart()
        {
            LandmarkStart.BootPastTutorial();
            Start_PassTests.OpenAreas(5);
            Start_AreaTests.Reach(13);
            Start_AreaTests.Tap(Start_AreaTests.Tag(6, 1));
            Client.Ins.Player.AddRelic(6);
            Start_AreaTests.Tap(Start_AreaTests.Tag(6, 2));
            Assert.True(IslandStart.Shows(() => Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area6) && !MapTopTipManager.Ins.mapIndex[5].activeSelf && Tree.FirstOpenedWorldTree), "the world tree never opened");
            Assert.Equal(5, Tree.TreeWorldTasks.Count);
            foreach (var guide in Client.Ins.Guide.guides) guide.StopGuide();
            ModJumpGuide.Ins.BackTo(null, true);
            // Back on the board from a restart (the camera on the first areas' stumps), its popups closed (the pass's comes
            // with its button).
            IslandStart.Restart();
            Assert.True(IslandStart.Shows(() => Client.Ins.DiscountGift.productInitDone && MainDialog.Ins.PassCard.gameObject.activeInHierarchy && MainDialog.Ins.goWorldTree.activeInHierarchy && ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "no world tree button");

            // The three stumps in view chopped: "fell" (task 2) and "chop" (task 1) reach 3 of 3.
            foreach (int cell in new[] { 683, 684, 632 })
            {
                Assert.True(StartWorld.Wait(() => Client.Ins.Worker.worksQuene.Count > 0), "no worker free");
                Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(Start_BoardTests.At(cell)).NoTime.gameObject));
            }
            Assert.Equal(TaskState.Completed, Tree.TreeWorldTasks[1].GetCurrentTaskState(1));
            Assert.Equal(TaskState.Completed, Tree.TreeWorldTasks[2].GetCurrentTaskState(2));

            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/goWorldTree");
            Assert.True(IslandStart.Shows(() => TouchScreen.Find(Page + "/TheTreeTaskItem(Clone)#4") != null), "the world tree page never showed");
            Assert.Equal("3/3", Text(Row(2) + "/Text_Schedule"));
            Assert.Equal("3/3", Text(Row(1) + "/Text_Schedule"));

            // Task 3 (catch a floater) is not done: its claim gives nothing.
            Start_BoardTests.Tap(Row(3) + "/Btn_Collect");
            Assert.Null(ShowGetRewardInShopDialog.Ins);
            Assert.Equal(TaskState.Doing, Tree.TreeWorldTasks[3].GetCurrentTaskState(3));

            Start_BoardTests.Tap(Row(2) + "/Btn_Collect");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins != null), "no rewards shown");
            Assert.Equal(10, Client.Ins.MergeForest.BubbleList.Count(i => i == 300101));
            Assert.Equal(LocalizedUtil.T("Received"), Text(Row(2) + "/Btn_Collect/Text_BtnDescribe"));
            Start_BoardTests.Tap(Group + "/ShowGetRewardInShopDialog(Clone)/Main");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins == null), "the rewards never closed");
            Start_BoardTests.Tap(Row(1) + "/Btn_Collect");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins != null), "no rewards shown");
            Assert.Equal(10, Client.Ins.MergeForest.BubbleList.Count(i => i == 300401));
            Start_BoardTests.Tap(Group + "/ShowGetRewardInShopDialog(Clone)/Main");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins == null), "the rewards never closed");

            // After a restart the tree's dialog leads to the page: tasks 1 and 2 claimed, their rewards kept.
            IslandStart.Restart();
            Assert.True(IslandStart.Shows(() => TheTreeOfWorldOpenDialog.Ins != null), "the world tree's dialog never showed");
            // The player taps once it has opened (a tap during its opening tween is lost).
            Assert.True(StartWorld.Wait(() => TheTreeOfWorldOpenDialog.Ins.Main.GetComponent<CanvasGroup>().alpha >= 1 && TheTreeOfWorldOpenDialog.Ins.Main.localScale == Vector3.one), "the dialog never opened");
            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/TheTreeOfWorldOpenDialog(Clone)/BtnGo");
            // The panel waits in the dialog queue behind a popup queued while the dialog was open (the discount gift
            // once the store's products came): the player closes that first.
            Assert.True(StartWorld.Wait(() => TheTreeOfWorldOpenDialog.Ins == null), "the dialog never closed");
            Assert.True(IslandStart.Shows(() => TouchScreen.Find(Page + "/TheTreeTaskItem(Clone)#4") != null), "the world tree page never showed again");
            Assert.Equal(LocalizedUtil.T("Received"), Text(Row(2) + "/Btn_Collect/Text_BtnDescribe"));
            Assert.Equal(LocalizedUtil.T("Received"), Text(Row(1) + "/Btn_Collect/Text_BtnDescribe"));
            Assert.Equal(10, Client.Ins.MergeForest.BubbleList.Count(i => i == 300101));

            // Task 2's seeds from the reward basket; one dragged onto two others makes the world tree.
            Start_BoardTests.Tap(Activity + "/BtnClose");
            Assert.True(Shows(() => TouchScreen.Find(Activity) == null && ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "the panel never closed");
            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/Reward");
            Assert.True(StartWorld.Wait(() => Pieces(MergeForestItemType.WorldTreeSeed).Count == 10 && !Client.Ins.MergeForest.BubbleList.Contains(300101)), "the seeds never landed");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeDescribeDialog(Clone)") != null), "the nutrients' rules never showed");
            Start_BoardTests.Tap(Group + "/TheTreeDescribeDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeDescribeDialog(Clone)") == null), "the rules never closed");
            var seeds = Pieces(MergeForestItemType.WorldTreeSeed);
            var onto = seeds.First(a => seeds.Any(b => b != a && Next(a, b)));
            SmoothFollow.Ins.MoveTo(onto.transform);
            Assert.True(StartWorld.Wait(() => SmoothFollow.Ins.IsCanMove && Mathf.Abs(Camera.main.transform.position.x - onto.transform.position.x) < 0.01f));
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI && GameManager.isCanOption && !GameManager.Ins.GetClick()));
            TouchScreen.Drag(seeds.First(a => a != onto && !Next(a, onto)).gameObject, onto.gameObject);
            Assert.True(StartWorld.Wait(() => Client.Ins.MergeForest.IsHaveWorldTree), "no world tree grew from the seeds");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldGotDialog(Clone)") != null), "the tree's dialog never showed");
            // Its button leads to the page, now the team's rank (the player alone, 0 points).
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldGotDialog(Clone)/TransBtn");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Rank + "/Text_My_Score") != null && Text(Rank + "/Text_My_Score") == "0"), "no rank page");
            // The stage's chest not reached yet: its rewards previewed.
            Start_BoardTests.Tap(Rank + "/ScheduleBoxMgr/Box");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Rank + "/ScheduleBoxMgr/Box/BoxRewardPreView(Clone)/layout/Item(Clone)") != null), "no chest preview");
            Start_BoardTests.Tap(Activity + "/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Activity) == null), "the panel never closed");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldTransferDialog(Clone)") != null), "no transfer tip");
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldTransferDialog(Clone)/Black");
            // A nutrient dragged onto the tree: 5 points, stage 1 reached, the tree grows to level 2.
            Item tree = TheTree(), food = Pieces(MergeForestItemType.Nutrients)[0];
            SmoothFollow.Ins.MoveTo(GameManager.Ins.AllGridItems[532].transform);
            Assert.True(StartWorld.Wait(() => SmoothFollow.Ins.IsCanMove && Mathf.Abs(Camera.main.transform.position.y - GameManager.Ins.AllGridItems[532].transform.position.y) < 0.01f));
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI && GameManager.isCanOption && !GameManager.Ins.GetClick()));
            TouchScreen.Drag(food.gameObject, tree.gameObject);
            Assert.True(StartWorld.Wait(() => Tree.CurGrowPoint == 5), "the tree never took the nutrient");
            Assert.True(StartWorld.Wait(() => TheTree() != null && TheTree().gameItemInfo.Level == 2), "the tree never grew");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldLevelUpDialog(Clone)") != null), "no level-up shown");
            // (its banner plays 2.3 s before it takes a tap)
            StartWorld.Pump(() => false, 90);
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldLevelUpDialog(Clone)/Black");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldLevelUpDialog(Clone)") == null), "the level-up never closed");
            // The first points' rules (queued), closed; the tree tapped shows its growth; the tip's tap, the growth's rules.
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeDescribeDialog(Clone)") != null), "no rank rules");
            Start_BoardTests.Tap(Group + "/TheTreeDescribeDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI && GameManager.isCanOption && !GameManager.Ins.GetClick()));
            TouchScreen.Tap(TheTree().gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && TheTree().GetComponentInChildren<WorldTreeTips>() != null), "no growth tip");
            Start_BoardTests.Tap(TouchScreen.PathOf(TheTree().GetComponentInChildren<WorldTreeTips>().transform.Find("Depict").gameObject));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeDescribeDialog(Clone)") != null), "no rules from the tip");
            Start_BoardTests.Tap(Group + "/TheTreeDescribeDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeDescribeDialog(Clone)") == null), "the rules never closed");

            // After a restart: the grown tree (the event's popup, shown at each start while none grew, no more), its
            // points, and the page's team rank with the player's 5 points.
            IslandStart.Restart();
            bool popup = false;
            Assert.True(IslandStart.Shows(() => (popup |= TheTreeOfWorldOpenDialog.Ins != null) || TheTree() != null && Client.Ins.DiscountGift.productInitDone && MainDialog.Ins.PassCard.gameObject.activeInHierarchy && ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "no tree after the restart");
            Assert.False(popup, "the event's popup came back with the tree on the board");
            Assert.Equal(2, TheTree().gameItemInfo.Level);
            Start_BoardTests.Tap(Group + "/MainDialog(Clone)/goWorldTree");
            Assert.True(Shows(() => TouchScreen.Find(Rank + "/Text_My_Score") != null && Text(Rank + "/Text_My_Score") == "5"), "no rank page");
            Assert.Equal("5", Text(Rank + "/OSA_Rank/Content/OSA_Rank_CellGroupPrefab(Clone)/cellPrefab(Clone)/Text_Score"));
            Assert.Equal("Newbie 1", Text(Rank + "/TxtRank"));
            // Stage 1 reached: its chest opens.
            Start_BoardTests.Tap(Rank + "/ScheduleBoxMgr/Box");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins != null), "the stage chest gave nothing");
            Assert.Equal(2, Tree.RewardsCollectState[0]);

            // The season's end for a player back after it (the server's cycle of the player moved back a week): the
            // restart settles it: the team's rank and its rewards, the tier a step up, the tree withered. (Moved while the
            // game is closed: a request of the running game would join the new cycle, which settles it on the server.)
            int player = Client.Ins.Player.ID;
            IslandStart.Restart(() => { lock (GameServer.Store.Lock) GameServer.Store.Get(player).TreeCycle--; });
            Assert.True(IslandStart.Shows(() => TheTreeOfWorldEndDialog.Ins != null), "the season never settled");
            Assert.Equal("Your team rank: 1", Text(Group + "/TheTreeOfWorldEndDialog(Clone)/Text_Rank"));
            // What the left coins become, and back.
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldEndDialog(Clone)/Main/BtnTransfer");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldTransferCoinNewDialog(Clone)") != null), "no transfer's rules");
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldTransferCoinNewDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "/TheTreeOfWorldTransferCoinNewDialog(Clone)") == null), "the transfer's rules never closed");
            int coins = Client.Ins.Player.Coin;
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldEndDialog(Clone)/Main/BtnClose");
            // A second tap, on the shade, while it shrinks away closes nothing more: its rewards' dialog stays open.
            Start_BoardTests.Tap(Group + "/TheTreeOfWorldEndDialog(Clone)/Black");
            Assert.True(StartWorld.Wait(() => TheTreeOfWorldEndDialog.Ins == null && ShowGetRewardInShopDialog.Ins != null), "the rank's rewards never showed");
            StartWorld.Pump(() => false, 30);
            Assert.True(ShowGetRewardInShopDialog.Ins != null, "the second tap closed the rewards' dialog too");
            Assert.True(Shows(() => Client.Ins.Player.Coin >= coins + 100), "the rank's rewards never came");
            // The tier up waits in the queue behind the pass's dialog when the pass's state came while the season's dialog was
            // open; the rewards' dialog opens over it: the player taps the rewards away, then the pass.
            Assert.True(Shows(() =>
            {
                if (TouchScreen.Find(Group + "/TheTreeOfWorldRankUpDialog(Clone)") != null) return true;
                if (ShowGetRewardInShopDialog.Ins != null && !TouchScreen.Busy) TouchScreen.Tap(ShowGetRewardInShopDialog.Ins.Main.gameObject);
                return false;
            }), "no tier up");
            Assert.Equal("Newbie 2", Text(Group + "/TheTreeOfWorldRankUpDialog(Clone)/TxtRankNow"));
            // Newbie 2's rewards alone (Newbie 1's were not given again).
            var got = TouchScreen.Find(Group + "/TheTreeOfWorldRankUpDialog(Clone)").GetComponent<TheTreeOfWorldRankUpDialog>().TransRewardContent;
            Assert.Equal("10 100", got.GetChild(0).GetComponent<TreeRankRewardItem>().TxtCount.text + " " + got.GetChild(1).GetComponent<TreeRankRewardItem>().TxtCount.text);
            Assert.True(StartWorld.Wait(() => TheTree() == null && GameManager.Ins.AllGridItems.Any(g => g.gridInfo.CurrentItem?.gameItemInfo.Type == MergeForestItemType.WorldTreeWither)), "the tree never withered");
        }

        const string Group = "Canvas/GameArea/SafeArea/Menu/Group", Activity = Group + "/ActivityDialog(Clone)", Rank = Activity + "/Pages/TreeOfWorld/RankTransform";

        /// <summary>Runs until the condition holds, closing as a player does the pass and the discount gift: a start
        /// queues them when the server's pass and the store's products come, which may be before, between or after
        /// the event's own dialogs.</summary>
        static bool Shows(Func<bool> shown)
        {
            return IslandStart.Shows(shown, top => top.GetComponent<DiscountGiftDialog>() != null || top.GetComponent<PassCardDialog>() != null);
        }

        static System.Collections.Generic.List<Item> Pieces(MergeForestItemType type)
        {
            return GameManager.Ins.AllGridItems.Select(g => g.gridInfo.CurrentItem).Where(i => i != null && i.gameItemInfo.Type == type && Vector3.Distance(i.transform.position, i.gameItemInfo.CurrentGridItem.centerPos) < 0.01f).Distinct().ToList();
        }

        static Item TheTree()
        {
            return GameManager.Ins.AllGridItems.Select(g => g.gridInfo.CurrentItem).FirstOrDefault(i => i != null && i.gameItemInfo.Type == MergeForestItemType.WorldTree);
        }

        static bool Next(Item a, Item b)
        {
            int d = Math.Abs(a.gameItemInfo.CurrentGridItem.gridInfo.Index - b.gameItemInfo.CurrentGridItem.gridInfo.Index);
            return d == 1 || d == 50;
        }

        /// <summary>The page's row of the task (rows are sorted by state).</summary>
        static string Row(int task)
        {
            string name = LocalizedUtil.T("WorldTreeTask_" + task);
            var rows = TouchScreen.Find(Page).GetComponentsInChildren<TheTreeTaskItem>();
            return TouchScreen.PathOf(rows.Single(r => r.Text_TaskName.text == name).gameObject);
        }

        static string Text(string path)
        {
            return TouchScreen.Find(path).GetComponent<UnityEngine.UI.Text>().text;
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
