using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class HomeCallForIdeasModulesTests : System.IDisposable
    {
        // Level 3 opens only once item 555 has been had.
        private const string Tables = @"{
            ""HomeCallForIdeas"": [
                [""ID"", ""Target"", ""SuggestProsperity"", ""CharacterDialogue"", ""UnlockConditions"", ""Room""],
                [1, 100, 10, -1, 0, 2],
                [2, 200, 20, -1, 0, 2],
                [3, 300, 30, -1, 555, 2]
            ]
        }";

        private readonly TestClient _client = new TestClient();
        private readonly HomeCallForIdeasModules _ideas;

        public HomeCallForIdeasModulesTests()
        {
            _ideas = Client.Ins.HomeCallForIdeas;
            _ideas.InitData(TestClient.Db(Tables), new JObject(), null);
            _ideas.InitJson(new JObject());
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void Level_OpensWhenItsItemIsHad()
        {
            Assert.Equal(1, _ideas.CurLevel);
            Assert.Equal(3, _ideas.UnlockLevel);
            Assert.Equal(1, _ideas.MaxMapID);

            _ideas.GetLevelInfo(1).StarNum = 2;
            _ideas.AddLevel();
            Assert.Equal(2, _ideas.CurLevel);

            // Level 2 starred, but level 3 is still locked: the frontier stays.
            _ideas.GetLevelInfo(2).StarNum = 1;
            _ideas.AddLevel();
            Assert.Equal(2, _ideas.CurLevel);

            Client.Ins.Book.SaveHadGoodsID(555);
            _ideas.RefreshUnlock();
            Assert.Equal(4, _ideas.UnlockLevel);
            Assert.True(_ideas.CurLevel < _ideas.UnlockLevel && _ideas.GetNewestLevelInfo().StarNum > 0);
            _ideas.AddLevel();
            Assert.Equal(3, _ideas.CurLevel);

            // The progress survives the save; the frontier is worked out again on load.
            var json = _ideas.ToJsonValue();
            _ideas.InitJson(new JObject());
            Assert.Equal(1, _ideas.CurLevel);
            _ideas.InitJson(json);
            Assert.Equal(3, _ideas.CurLevel);
            Assert.True(_ideas.isUnLock);
        }
    }
}
