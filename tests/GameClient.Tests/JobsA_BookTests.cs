using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 17: the collection book (found items, first-find rewards).</summary>
    [Collection("Engine")]
    public class JobsA_BookTests : System.IDisposable
    {
        private const string Tables = @"""Illustrate"": [[""Tag"", ""TagPicID"", ""CategoryID"", ""Level"", ""ItemID"", ""RewardNum"", ""Mark""],
                [2, 0, 1, 3, ""7001|7002|7003"", ""5|10|20"", ""0|1|0""], [1, 0, 2, 2, ""899900|910001"", ""5|5"", ""0|0""]],
            ""HumanData"": [[""ID"", ""Feather"", ""HumanID"", ""NameID"", ""BiographyID"", ""PortraitsID"", ""OutlineID"", ""SpineID"", ""AvatarID"", ""SmallID"", ""UnlockRewardType"", ""UnlockRewardNum""],
                [1, 0, 899900, 0, 0, 0, 0, 0, 0, 910001, ""-1"", ""-1""]]";

        private readonly JobsAWorld _w = new JobsAWorld(Tables, "MergeForest", "Book", "SpriteMap");

        public JobsA_BookTests()
        {
            _w.NewSave("SpriteMap");
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Book_FoundItemsShowInTheirRow_AndTheirFirstFindRewardIsMarkedTaken()
        {
            var book = _w.Client.SpriteMap;
            Assert.False(book.SpriteMapInfos[7001].IsUnLock);
            _w.Client.Book.SaveHadGoodsID(7001);
            var row = book.GetSpriteMapItemsState(7003);
            Assert.True(row[7001].IsUnLock);
            Assert.False(row[7002].IsUnLock);
            Assert.Equal(SpriteMapMarkType.Hammer, row[7002].SpriteMapMarkType);

            book.RefreshSpriteMap(null, 7001, SpriteMapUnLockItemsType.Item);
            Assert.True(book.SpriteMapInfos[7001].IsUnLock);
            Assert.False(book.SpriteMapInfos[7001].IsGetReward);
            Assert.True(book.RecivedReward(7001));
            Assert.True(book.SpriteMapInfos[7001].IsGetReward);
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
