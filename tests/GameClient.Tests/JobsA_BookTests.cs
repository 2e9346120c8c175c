using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 17: the collection book (found items, first-find rewards).</summary>
    [Collection("Engine")]
    public class JobsA_BookTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Book_FoundItemsShowInTheirRow_AndTheirFirstFindRewardIsMarkedTaken()
        {
            var book = _w.Client.SpriteMap;
            Assert.False(book.SpriteMapInfos[890001].IsUnLock);
            _w.Client.Book.SaveHadGoodsID(890001);
            var row = book.GetSpriteMapItemsState(890003);
            Assert.True(row[890001].IsUnLock);
            Assert.False(row[890002].IsUnLock);
            Assert.Equal(SpriteMapMarkType.Hammer, row[890002].SpriteMapMarkType);

            book.RefreshSpriteMap(null, 890001, SpriteMapUnLockItemsType.Item);
            Assert.True(book.SpriteMapInfos[890001].IsUnLock);
            Assert.False(book.SpriteMapInfos[890001].IsGetReward);
            Assert.True(book.RecivedReward(890001));
            Assert.True(book.SpriteMapInfos[890001].IsGetReward);
            Assert.False(book.RecivedReward(1234));
        }

        [Fact]
        public void Book_TheMainCharacterStartsFound_AndACharacterUnlocksItsSmallPortrait()
        {
            var book = _w.Client.SpriteMap;
            Assert.True(book.SpriteMapInfos[899900].IsUnLock);
            Assert.False(book.SpriteMapInfos[910001].IsUnLock);
            book.RefreshSpriteMap(null, 899900, SpriteMapUnLockItemsType.Human);
            Assert.True(book.SpriteMapInfos[910001].IsUnLock);
        }
    }
}
