using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// Job 9, the merge-gift offer: the gift MergeGiftManager drops beside a merged piece (HotFix class
    /// Game.MergeGiftPack, set up by SendMessage("Init", piece)) and the offer it opens (MergeGiftPackDialog).
    /// Their prefabs ("MergeGiftPack", "MergeGiftPackDialog" of bundle 3) are not shipped: both are built as
    /// their prefabs hold them, and the dialog is shown with what the gift's tap passes to MergeGiftPackDialog.Show.
    /// </summary>
    [Collection("Engine")]
    public class JobsBoard_MergeGiftTests : System.IDisposable
    {
        private readonly JobsBoardWorld _b = new JobsBoardWorld(
            HandBuiltAWorld.MergeItemTable(@"""Coin"", 1004, ""Coin4"", 4, 6, 0, 11, 0, 0, 0, 40, 0, 0, 0, 0",
                @"""MermaidToken"", 800205, ""Token5"", 5, 7, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0") + "," + JobsBoardWorld.Sprites(1004, 800205),
            new (int, int, int, int, string)[] { (102, (int)MergeForestItemType.Coin, 1004, 4, null), (120, (int)MergeForestItemType.MermaidToken, 800205, 5, null) },
            "Player", "Shop", "VIP", "MergeForest", "Book", "Guide", "Tasks", "Experience", "Game");

        public void Dispose()
        {
            _b.Dispose();
        }

        /// <summary>The gift MergeGiftManager drops for the piece, and its offer as the gift's tap opens it.</summary>
        private UI.MergeGiftPackDialog Offer(int cell)
        {
            var piece = _b.At(cell);
            var pack = _b.Prefab<MergeGiftPack>();
            pack.SendMessage("Init", piece);
            Assert.True(MergeGiftManager.Ins.IsShowingGift(piece.gameItemInfo.ID));

            var dialog = _b.Prefab<UI.MergeGiftPackDialog>();
            var giftType = typeof(MergeGiftPack).GetField("_giftType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pack);
            dialog.OnUIShow(giftType, piece.gameItemInfo.ID, piece.gameItemInfo.Level, pack);
            return dialog;
        }

        [Fact]
        public void MergeGift_OfALevelFourCoin_IsOfferedForAnAd()
        {
            var dialog = Offer(102);
            Assert.True(dialog.ObjBtnVideo.activeSelf);
            Assert.False(dialog.ObjBtnBuy.activeSelf);
        }

        [Fact]
        public void MergeGift_OfAToken_FirstSoldAtHalfPrice_ThenGoesToTheBubbles()
        {
            _b.W.Give(ItemType.Diamond, 300);
            var dialog = Offer(120);
            Assert.True(dialog.ObjBtnBuy.activeSelf);
            Assert.Equal("200", dialog.TxtCost.text);

            dialog.OnClickBtnBuy();
            TestClient.Pump(() => !MergeGiftManager.Ins.IsShowingGift(800205));
            Assert.Equal(100, _b.W.Diamond);
            Assert.True(MergeGiftManager.Ins.IsShownGift(800205));
            Assert.Contains(800205, _b.Forest.BubbleList);
        }
    }
}
