using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class SubExShopItemModuleTests : System.IDisposable
    {
        // Item 302 is traded only once side task 77 is done.
        private const string Tables = @"{
            ""Land2Item"": [
                [""ID"", ""Name"", ""Item_type"", ""Desc"", ""Img"", ""From_map"", ""TaskUnlock""],
                [301, ""wood"", 1, ""d"", 1, ""1"", 0],
                [302, ""gem"", 1, ""d"", 2, ""1"", 77]
            ]
        }";

        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void TradeShopItem_UnlocksWithItsSideTask()
        {
            Client.Ins.SubItem.InitData(TestClient.Db(Tables), new JObject(), null);
            var shop = Client.Ins.SubExShopItem;

            Assert.True(shop.ExShopItemUnlocked(301));
            Assert.False(shop.ExShopItemUnlocked(302));
            Assert.False(shop.ExShopItemUnlocked(999));

            var done = new Auth.PbSubTask();
            done.Opened.Add(77);
            Client.Ins.SubTask.InitProtobuf(Google.Protobuf.ByteString.CopyFrom(Google.Protobuf.MessageExtensions.ToByteArray(done)));
            Assert.True(shop.ExShopItemUnlocked(302));
        }

        [Fact]
        public void TradeOffers_AreKeptInTheSave()
        {
            var shop = Client.Ins.SubExShopItem;
            var items = new System.Collections.Generic.List<System.Collections.Generic.List<int>> { new System.Collections.Generic.List<int> { 301, 5 } };
            shop.SubExItemInfos.Add(0, new global::SubItem.SubExItemInfo(items, new System.Collections.Generic.List<int> { 302, 1 }, true));

            var json = shop.ToJsonValue();
            shop.InitJson(new JObject());
            Assert.Empty(shop.SubExItemInfos);
            shop.InitJson(json);
            Assert.True(shop.SubExItemInfos[0].IsExchange);
            Assert.Equal(new[] { 301, 5 }, shop.SubExItemInfos[0].CanchangeItems[0]);
            Assert.Equal(new[] { 302, 1 }, shop.SubExItemInfos[0].ChangeReward);
        }
    }
}
