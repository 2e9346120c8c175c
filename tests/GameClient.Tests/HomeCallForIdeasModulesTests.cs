using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class HomeCallForIdeasModulesTests : System.IDisposable
    {
        // The shipped HomeCallForIdeas: level 2 opens once goods 1 has been had, level 3 once goods 2 has.
        private readonly TestClient _client = new TestClient();
        private readonly HomeCallForIdeasModules _ideas = Client.Ins.HomeCallForIdeas;

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void Level_OpensWhenItsItemIsHad()
        {
            Assert.Equal(1, _ideas.CurLevel);
            Assert.Equal(2, _ideas.UnlockLevel);
            Assert.Equal(1, _ideas.MaxMapID);

            // Level 1 starred, but level 2 is still locked: the frontier stays.
            _ideas.GetLevelInfo(1).StarNum = 2;
            _ideas.AddLevel();
            Assert.Equal(1, _ideas.CurLevel);

            Client.Ins.Book.SaveHadGoodsID(1);
            _ideas.RefreshUnlock();
            Assert.Equal(3, _ideas.UnlockLevel);
            Assert.True(_ideas.CurLevel < _ideas.UnlockLevel && _ideas.GetNewestLevelInfo().StarNum > 0);
            _ideas.AddLevel();
            Assert.Equal(2, _ideas.CurLevel);

            // The progress survives the save; the frontier is worked out again on load.
            var json = _ideas.ToJsonValue();
            _ideas.InitJson(new JObject());
            Assert.Equal(1, _ideas.CurLevel);
            _ideas.InitJson(json);
            Assert.Equal(2, _ideas.CurLevel);
            Assert.True(_ideas.isUnLock);
        }
    }
}
