using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class BookModuleTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        private static BaseGoods NewGoods()
        {
            // Inactive, so the goods' engine messages (which need a board) never run.
            var go = new GameObject("Goods");
            go.SetActive(false);
            return go.AddComponent<BaseGoods>();
        }

        [Fact]
        public void GoodsHad_AreKeptInTheSave()
        {
            var book = Client.Ins.Book;
            book.SaveHadGoodsID(899900);
            Assert.True(book.HadGoodsItems.ContainsKey(899900));

            var json = book.ToJsonValue();
            book.InitJson(new XPlugin.Data.Json.JObject());
            Assert.False(book.HadGoodsItems.ContainsKey(899900));
            book.InitJson(json);
            Assert.True(book.HadGoodsItems.ContainsKey(899900));
        }
    }
}
