using System.Collections.Generic;
using Game;
using UnityEngine;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The design contest and the call-for-ideas levels (scores, stars, ranks).</summary>
    [Collection("Engine")]
    public class JobsB_DesignTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();
        private readonly List<GameObject> _objects = new List<GameObject>();

        public JobsB_DesignTests()
        {
            Client.Ins.Home.Vo.Exp = 123; // prosperity 123
        }

        public void Dispose()
        {
            foreach (var go in _objects) Object.DestroyImmediate(go);
            _client.Dispose();
        }

        /// <summary>The design scene's manager (its shipped scene object), which loads the design's shipped room
        /// (HomeStarDesignRoom/StarDesignRoomN) at Start.</summary>
        private T ManagerInScene<T>(string scene) where T : HomeStarDesignManager
        {
            var go = Object.Instantiate(Resources.Load<GameObject>("Scenes/" + scene));
            _objects.Add(go);
            var manager = go.GetComponent<T>();
            TestClient.Pump(() => HomeStarDesignManager.HasInit && manager.curRoom != null);
            return manager;
        }

        // The contest's rule, on theme 1's room 1 (10001-10004 in place, 10 each): base score, style bonus (style 2
        // loved x1.35, style 1 liked x1.1), target bonus (10001 and 10002 targets: +10% each) and 40% of the
        // home's prosperity.
        [Fact]
        public void ContestScore_BaseStyleTargetProsperity()
        {
            var design = Client.Ins.HomeStarDesign;
            design.CurActivityID = 1;

            var manager = ManagerInScene<HomeStarDesignManager>("HomeStarDesignScene/HomeStarDesignManager");
            Assert.Equal(4, manager.curRoom.DecoratePosArr.Length);
            manager.CalculateScore();
            Assert.Equal(40, manager.ScoreBase);
            Assert.Equal(8, manager.ScoreStyle);
            Assert.Equal(9, manager.ScoreSpecial);
            Assert.Equal(49, manager.ScoreProsperity);
            Assert.Equal(106, manager.ScoreTotal);
        }

        // The levels' rule: in a call-for-ideas level the prosperity bonus is a share of the room's
        // score graded by prosperity against the level target (123 of level 1's 30: x1.5); level 1's room 1
        // scores 40, style 1 liked (+1), target 10001 (+10%).
        [Fact]
        public void LevelScore_ProsperityShareGradedByTarget()
        {
            var ideas = Client.Ins.HomeCallForIdeas;

            var manager = ManagerInScene<HomeCallForIdeasManager>("HomeCallForIdeasScene/HomeCallForIdeasManager");
            Assert.Same(ideas, Client.Ins.HomeDesign);
            manager.CalculateScore();
            Assert.Equal(45, manager.ScoreBase + manager.ScoreStyle + manager.ScoreSpecial);
            Assert.Equal(67, manager.ScoreProsperity);
            Assert.Equal(112, manager.ScoreTotal);
        }

        // Today's topic comes from the server; a design may be scored today; the daily
        // rank puts Bob's better score above mine.
        [Fact]
        public void Contest_SubmitScoreAndDailyRank()
        {
            var bob = TestServer.NewPlayer("Bob");
            var design = Client.Ins.HomeStarDesign;
            bool done = false;
            design.GetContextQueToNet(() => done = true);
            TestClient.Pump(() => done);
            Assert.True(design.SeasonID > 0);
            Assert.True(design.CurDay > 0);

            bool? can = null;
            design.IsCanDesiRoom(b => can = b);
            TestClient.Pump(() => can.HasValue);
            Assert.True(can.Value);

            JObject result = null;
            design.SubmitScore(80, r => result = r);
            TestClient.Pump(() => result != null);
            Assert.True(result["best"].OptBool());
            TestServer.Post("Design.UploadScore",
                "{\"season\":" + design.SeasonID + ",\"day\":" + design.CurDay + ",\"score\":90}", bob["token"].AsString());

            done = false;
            design.GetRankTodayData(() => done = true);
            TestClient.Pump(() => done);
            Assert.Equal(80, design.MyTodayScore);
            Assert.Equal(2, design.MyTodayRank);
            Assert.Equal(2, design.TodayRankDatas.Count);
        }
    }
}
