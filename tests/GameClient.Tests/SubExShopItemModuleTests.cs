/*
 * Checks that shop items unlock with side-task state: item 101 is open from the start, 3002 opens
 * only once task 1 is recorded, and an unknown id stays locked.
 */
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class SubExShopItemModuleTests : System.IDisposable
    {
        // The shipped Land2Item: the pickaxe (3002) is traded only once side task 1 is done.
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void TradeShopItem_UnlocksWithItsSideTask()
        {
            var shop = Client.Ins.SubExShopItem;

            Assert.True(shop.ExShopItemUnlocked(101));
            Assert.False(shop.ExShopItemUnlocked(3002));
            Assert.False(shop.ExShopItemUnlocked(999));

            var done = new Auth.PbSubTask();
            done.Opened.Add(1);
            // InitProtobuf takes the serialized bytes of a PbSubTask, so the message that lists
            // task 1 as opened is encoded first.
            Client.Ins.SubTask.InitProtobuf(Google.Protobuf.ByteString.CopyFrom(Google.Protobuf.MessageExtensions.ToByteArray(done)));
            Assert.True(shop.ExShopItemUnlocked(3002));
        }
    }
}
