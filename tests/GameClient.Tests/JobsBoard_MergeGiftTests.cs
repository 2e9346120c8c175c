using System.Linq;
using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// The merge-gift offer: a coin of level 4 made on the shipped board gets the gift MergeGiftManager drops
    /// beside it (the shipped hot-fix prefab "MergeGiftPack"); its tap opens the offer (hot-fix MergeGiftPackDialog),
    /// paid with an ad. The hot-fix types are those of the loaded part, so they are reached by name.
    /// </summary>
    [Collection("Engine")]
    public class JobsBoard_MergeGiftTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public JobsBoard_MergeGiftTests()
        {
            _w.EndFirstGuide();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private static Component Named(GameObject go, string type)
        {
            return go == null ? null : go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type);
        }

        private static T Field<T>(Component c, string name)
        {
            return (T)c.GetType().GetField(name).GetValue(c);
        }

        [Fact]
        public void MergeGift_OfALevelFourCoin_IsOfferedForAnAd()
        {
            // A coin of level 4 as the GM panel puts one on the board; the merge that makes one asks for its gift.
            var coin = GameManager.Ins.SpawnItemForGMConsole(100104);
            MergeGiftManager.Ins.CheckShowMergeGift(coin);
            Assert.True(MergeGiftManager.Ins.IsShowingGift(100104));
            var gift = coin.transform.parent.Cast<Transform>().Select(t => Named(t.gameObject, "MergeGiftPack")).Single(c => c != null);

            // The player's tap on the gift's sprite opens the offer.
            TouchScreen.Tap(gift.transform.Find("RendererGift").gameObject);
            Component dialog = null;
            TestClient.Pump(() => (dialog = Named(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/MergeGiftPackDialog(Clone)"), "MergeGiftPackDialog")) != null);
            Assert.True(Field<GameObject>(dialog, "ObjBtnVideo").activeSelf);
            Assert.False(Field<GameObject>(dialog, "ObjBtnBuy").activeSelf);

            // The video button's ad never finishes: its tip shows, no reward, the gift stays.
            TouchScreen.Tap(TouchScreen.Find(TouchScreen.PathOf(dialog.gameObject) + "/ObjBtnVideo"));
            TestClient.Pump(() => !TouchScreen.Busy && global::CommonTip.Ins != null && global::CommonTip.Ins.gameObject.activeSelf);
            Assert.Equal(LocalizedUtil.T("AD_NOT_READY"), global::CommonTip.Ins.Content.text.Trim());
            Assert.True(MergeGiftManager.Ins.IsShowingGift(100104));
            Assert.False(MergeGiftManager.Ins.IsShownGift(100104));
        }
    }
}
