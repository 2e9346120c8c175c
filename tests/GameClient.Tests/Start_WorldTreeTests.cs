using System;
using System.Linq;
using Game;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 48: the world tree opens with map area 6 (areas 1-6 opened by their markers' taps; level and keys
    /// given as set-up). Its tasks count the stumps chopped on the board; the activity panel's world tree page shows
    /// them, an unfinished task's claim does nothing and a finished one gives its nutrients. Kept after a restart, where
    /// the tree's own dialog leads to the page again.</summary>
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
            // Back on the board from a restart (the camera on the first areas' stumps), its popups closed.
            IslandStart.Restart();
            Assert.True(IslandStart.Shows(() => MainDialog.Ins.goWorldTree.activeInHierarchy && ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "no world tree button");

            // The three stumps in view chopped: "fell" (task 2) reaches 3 of 3, "chop" (task 1) 3 of 5.
            foreach (int cell in new[] { 683, 684, 632 })
            {
                Assert.True(StartWorld.Wait(() => Client.Ins.Worker.worksQuene.Count > 0), "no worker free");
                Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(Start_BoardTests.At(cell)).NoTime.gameObject));
            }
            Assert.Equal(TaskState.Doing, Tree.TreeWorldTasks[1].GetCurrentTaskState(1));
            Assert.Equal(TaskState.Completed, Tree.TreeWorldTasks[2].GetCurrentTaskState(2));

            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/goWorldTree");
            Assert.True(IslandStart.Shows(() => TouchScreen.Find(Page + "/TheTreeTaskItem(Clone)#4") != null), "the world tree page never showed");
            Assert.Equal("3/3", Text(Row(2) + "/Text_Schedule"));
            Assert.Equal("3/5", Text(Row(1) + "/Text_Schedule"));
            int bubbles = Client.Ins.MergeForest.BubbleList.Count(i => i == 300401);

            // Task 1 is not done: its claim gives nothing.
            Start_BoardTests.Tap(Row(1) + "/Btn_Collect");
            Assert.Null(ShowGetRewardInShopDialog.Ins);
            Assert.Equal(TaskState.Doing, Tree.TreeWorldTasks[1].GetCurrentTaskState(1));

            Start_BoardTests.Tap(Row(2) + "/Btn_Collect");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins != null), "no rewards shown");
            Assert.Equal(bubbles + 10, Client.Ins.MergeForest.BubbleList.Count(i => i == 300401));
            Assert.Equal(LocalizedUtil.T("Received"), Text(Row(2) + "/Btn_Collect/Text_BtnDescribe"));
            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main");
            Assert.True(StartWorld.Wait(() => ShowGetRewardInShopDialog.Ins == null), "the rewards never closed");

            // After a restart the tree's dialog leads to the page: task 2 claimed, task 1's progress kept.
            IslandStart.Restart();
            Assert.True(IslandStart.Shows(() => TheTreeOfWorldOpenDialog.Ins != null), "the world tree's dialog never showed");
            Start_BoardTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/TheTreeOfWorldOpenDialog(Clone)/BtnGo");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Page + "/TheTreeTaskItem(Clone)#4") != null), "the world tree page never showed again");
            Assert.Equal(LocalizedUtil.T("Received"), Text(Row(2) + "/Btn_Collect/Text_BtnDescribe"));
            Assert.Equal("3/5", Text(Row(1) + "/Text_Schedule"));
            Assert.Equal(bubbles + 10, Client.Ins.MergeForest.BubbleList.Count(i => i == 300401));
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
