using System;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// Job 73: island stories: breaking the obstacle on a story's cell starts it, its steps run in order (a task
    /// opens, items are given), its end starts the story waiting on it, and a story triggered while another runs
    /// waits its turn.
    /// </summary>
    [Collection("Engine")]
    public class JobsF_StoryTests : IDisposable
    {
        // Story 7 (breaking the bush at 1,0) opens task 1; story 9 (the bush at 3,0) opens it too (already open);
        // story 8 (after story 9) gives 3 wood without a dialog.
        private readonly JobsFIsland _map = new JobsFIsland(
            new[] { "101;\"Bush\";1;0;5;0;0;0;1;\"0,0,0\";\"\";\"\"" }, new[] { "o1;101;1", "o2;101;3" },
            tasks: new[] { "1;1;1;\"1,2001,5\";\"11\"" }, conditions: new[] { "11;3;3;0;1;\"9001\"" },
            steps: new[] { "71;5;\"1\"", "81;20;\"2001,3&0\"", "91;5;\"1\"" },
            events: new[] { "7;\"71\";2;\"1,0\"", "8;\"81\";6;\"9\"", "9;\"91\";2;\"3,0\"" });
        private readonly SubEventManager _events;

        public JobsF_StoryTests()
        {
            _events = _map.W.Build<SubEventManager>();
        }

        public void Dispose()
        {
            _map.Dispose();
        }

        private SubStoryModule Stories => _map.W.Client.SubStory;

        [Fact]
        public void BreakingTheStoryCell_RunsItsSteps_ItsEndStartsTheNextStory_OnlyOnce()
        {
            var island = _map.Island;
            island.ObstacleBaseDic["o1"].Break();
            Assert.Same(Stories.GetStory(7), Stories.processingStory);
            TestClient.Pump(() => !_events.IsDoingStory);
            Assert.True(Stories.GetStory(7).HasDone);
            Assert.Equal(TaskState.Doing, _map.W.Client.SubTask.GetTaskInfo(1).State);
            Assert.False(Stories.GetStory(8).HasDone);

            island.ObstacleBaseDic["o2"].Break();
            TestClient.Pump(() => Stories.GetStory(8).HasDone && !_events.IsDoingStory);
            Assert.Equal(3, _map.W.Client.SubBag.GetSubitemCount(2001));
            Assert.Null(Stories.processingStory);

            island.TriggerStory(SubStoryTriggerType.storyEnd, 9);
            UnityEngine.EngineHost.Tick(0.02f);
            Assert.False(_events.IsDoingStory);
            Assert.Equal(3, _map.W.Client.SubBag.GetSubitemCount(2001));
        }

        [Fact]
        public void StoryTriggeredWhileAnotherRuns_WaitsItsTurn()
        {
            var island = _map.Island;
            island.ObstacleBaseDic["o1"].Break();
            island.ObstacleBaseDic["o2"].Break();
            Assert.Same(Stories.GetStory(7), Stories.processingStory);
            Assert.Equal(new[] { 9 }, Stories.waitingStoryList);

            TestClient.Pump(() => Stories.GetStory(8).HasDone && !_events.IsDoingStory);
            Assert.True(Stories.GetStory(9).HasDone);
            Assert.Empty(Stories.waitingStoryList);
            Assert.Equal(3, _map.W.Client.SubBag.GetSubitemCount(2001));
        }
    }

    /// <summary>Job 73: the stage's guides: the next undone guide waits for its own trigger; its end marks it done, starts the story waiting on it and hands over to the next guide.</summary>
    [Collection("Engine")]
    public class JobsF_GuideTests : IDisposable
    {
        // Story 7 waits on the end of guide 2.
        private readonly JobsFIsland _map = new JobsFIsland(
            new[] { "101;\"Bush\";1;0;5;0;0;0;1;\"0,0,0\";\"\";\"\"" }, new[] { "o1;101;1" },
            tasks: new[] { "1;1;1;\"1,2001,5\";\"11\"" }, conditions: new[] { "11;3;3;0;1;\"9001\"" },
            steps: new[] { "71;5;\"1\"" }, events: new[] { "7;\"71\";8;\"2\"" });

        public void Dispose()
        {
            _map.Dispose();
        }

        [Fact]
        public void NextGuideStartsOnItsChat_ItsEndStartsItsStory_AndTheFollowingGuideListens()
        {
            var guides = _map.W.Client.SubGuide;
            var events = _map.W.Build<SubEventManager>();
            var mgr = _map.W.Build<Game.SubGuideMgr>();
            guides.InitJson(XPlugin.Data.Json.JObject.Parse("{\"done\":1}"));
            Assert.Equal(2, guides.currentGuideId);

            SubIslandModule.ChatEnd.Trigger(11005);
            Assert.Equal(0, guides.inProcessingGuideId);
            SubIslandModule.ChatEnd.Trigger(11043);
            Assert.Equal(2, guides.inProcessingGuideId);
            // The guide's own steps spotlight the stage's real map; the scene leaves before they run.
            UnityEngine.Object.DestroyImmediate(mgr.gameObject);

            // What the guide manager sends when the guide's steps end.
            guides.inProcessingGuideId = 0;
            SubGuideModule.GuideFinish.Trigger(2);
            Assert.True(guides[2].HasDone);
            Assert.Equal(3, guides.currentGuideId);
            Assert.Same(_map.W.Client.SubStory.GetStory(7), _map.W.Client.SubStory.processingStory);
            TestClient.Pump(() => !events.IsDoingStory);
            Assert.Equal(TaskState.Doing, _map.W.Client.SubTask.GetTaskInfo(1).State);
        }
    }
}
