using System.Collections.Generic;
using System.Reflection;
using Game;
using UnityEngine;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 31-32: the design contest and the call-for-ideas levels (scores, stars, ranks).</summary>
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

        /// <summary>A room whose only spot (1801001) holds furniture 10001 (base score 10, style 2), as the scene would have it.</summary>
        private T ManagerWithRoom<T>() where T : HomeStarDesignManager
        {
            var roomGo = new GameObject("Room");
            roomGo.SetActive(false);
            var room = roomGo.AddComponent<Room>();
            var pos = roomGo.AddComponent<DecoratePos>();
            pos.curDecoratePosInfo = new DecoratePosInfo(1801001) { DecorateItemID = 10001 };
            room.DecoratePosArr = new[] { pos };
            // Room.Init would build the walls; this room has none.
            typeof(Room).GetField("allWall", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(room, new Dictionary<int, Wall>());
            var go = new GameObject("Manager");
            _objects.Add(go);
            _objects.Add(roomGo);
            var manager = go.AddComponent<T>();
            manager.curRoom = room;
            return manager;
        }

        // Job 31 rule: base score, style bonus (style 2 loved on day theme 1: x1.35), target bonus
        // (10001 a target: +10%) and 40% of the home's prosperity.
        [Fact]
        public void Job31_ContestScore_BaseStyleTargetProsperity()
        {
            var design = Client.Ins.HomeStarDesign;
            design.CurActivityID = 1;

            var manager = ManagerWithRoom<HomeStarDesignManager>();
            manager.CalculateScore();
            Assert.Equal(10, manager.ScoreBase);
            Assert.Equal(3, manager.ScoreStyle);
            Assert.Equal(1, manager.ScoreSpecial);
            Assert.Equal(49, manager.ScoreProsperity);
            Assert.Equal(63, manager.ScoreTotal);
        }

        // Job 32 rule: in a call-for-ideas level the prosperity bonus is a share of the room's
        // score graded by prosperity against the level target (123 of level 1's 30: x1.5).
        [Fact]
        public void Job32_LevelScore_ProsperityShareGradedByTarget()
        {
            var ideas = Client.Ins.HomeCallForIdeas;

            var manager = ManagerWithRoom<HomeCallForIdeasManager>();
            Assert.Same(ideas, Client.Ins.HomeDesign);
            manager.CalculateScore();
            Assert.Equal(11, manager.ScoreBase + manager.ScoreStyle + manager.ScoreSpecial);
            Assert.Equal(16, manager.ScoreProsperity);
            Assert.Equal(27, manager.ScoreTotal);
        }

        // Job 31: today's topic comes from the server; a design may be scored today; the daily
        // rank puts Bob's better score above mine.
        [Fact]
        public void Job31_Contest_SubmitScoreAndDailyRank()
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
