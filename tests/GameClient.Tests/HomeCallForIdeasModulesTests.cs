using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class HomeCallForIdeasModulesTests : System.IDisposable
    {
        // The shipped HomeCallForIdeas: levels 1-16 are open, level 17 opens once goods 830105 (Wood 5) has been had.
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
            Assert.Equal(17, _ideas.UnlockLevel);
            Assert.Equal(2, _ideas.MaxMapID);

            // Levels 1-16 starred, but level 17 is still locked: the frontier stays on 16.
            for (int level = 1; level <= 16; level++)
            {
                _ideas.GetLevelInfo(level).StarNum = 2;
                _ideas.AddLevel();
            }
            Assert.Equal(16, _ideas.CurLevel);

            Client.Ins.Book.SaveHadGoodsID(830105);
            _ideas.RefreshUnlock();
            Assert.Equal(21, _ideas.UnlockLevel);
            Assert.True(_ideas.CurLevel < _ideas.UnlockLevel && _ideas.GetNewestLevelInfo().StarNum > 0);
            _ideas.AddLevel();
            Assert.Equal(17, _ideas.CurLevel);

            // The progress survives the save; the frontier is worked out again on load.
            var json = _ideas.ToJsonValue();
            _ideas.InitJson(new JObject());
            Assert.Equal(1, _ideas.CurLevel);
            _ideas.InitJson(json);
            Assert.Equal(17, _ideas.CurLevel);
            Assert.True(_ideas.isUnLock);
        }
    }
}
