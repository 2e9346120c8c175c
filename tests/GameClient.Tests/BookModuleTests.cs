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
        public void Goods_EnterAndLeaveTheBookMap()
        {
            var book = Client.Ins.Book;
            var fruit = NewGoods();
            var other = NewGoods();

            book.AddToMap(MergeForestItemType.FruitCandy, 1, fruit, false);
            book.AddToMap(MergeForestItemType.FruitCandy, 2, other, false);
            Assert.Same(fruit, book.GetFromMap(MergeForestItemType.FruitCandy, 1));
            Assert.Single(book.GetFromMapCount(MergeForestItemType.FruitCandy, 1));
            Assert.Contains(fruit, book.MapGoods);
            Assert.Contains(fruit, book.FruitGoods);
            Assert.Equal(2, book.GetFromMapNoLevel(MergeForestItemType.FruitCandy).Count);

            book.RemoveFromMap(MergeForestItemType.FruitCandy, 1, fruit);
            Assert.Null(book.GetFromMap(MergeForestItemType.FruitCandy, 1));
            Assert.DoesNotContain(fruit, book.MapGoods);
            Assert.DoesNotContain(fruit, book.FruitGoods);

            book.RemoveCurrentGoods(other);
            Assert.Null(book.GetFromMap(MergeForestItemType.FruitCandy, 2));
            Assert.Empty(book.MapGoods);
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
