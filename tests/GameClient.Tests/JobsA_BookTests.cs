using System;
using System.Linq;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 17: the collection book from the main screen: found items in their rows, a first-find reward claimed once.</summary>
    public class Start_BookTests : IDisposable
    {
        [Fact]
        public void FoundItemsShowInTheBook_AndAFirstFindRewardIsClaimedOnce()
        {
            IslandStart.Boot();
            IslandStart.PastTutorial();
            // A merge finds its first wood and its first candy (the merge's own step into the book).
            Client.Ins.SpriteMap.RefreshSpriteMap(null, 830101, SpriteMapUnLockItemsType.Item);
            Client.Ins.SpriteMap.RefreshSpriteMap(null, 110101, SpriteMapUnLockItemsType.Item);
            UI.MainDialog.Ins.OnBtnMapClick();
            Assert.True(IslandStart.Until(() => Game.SpriteMapDialog.Ins != null), "no book");
            var entries = IslandStart.Rows<Game.MapSmallItems>(Game.SpriteMapDialog.Ins);
            Assert.NotEmpty(entries);
            // The book opens on the materials: the found entries (in colour) wait with their rewards.
            var found = entries.Where(e => !e.tip.activeSelf && e.reward.activeSelf).ToArray();
            Assert.NotEmpty(found);
            Assert.Equal("Level 1", found[0].peoNameNode.GetComponent<UnityEngine.UI.Text>().text);
            long coins = IslandStart.Coins;
            found[0].ClickGetReward();
            Assert.True(IslandStart.Coins > coins);
            Assert.False(found[0].reward.activeSelf);
            long paid = IslandStart.Coins;
            // A second tap on a claimed entry pays nothing.
            found[0].ClickGetReward();
            Assert.Equal(paid, IslandStart.Coins);

            // The people tab swaps the rows for the characters' pages (Snow White's three entries), and is the chosen tab.
            var book = Game.SpriteMapDialog.Ins;
            TouchScreen.Tap(book.transform.Find("mainMap/PeopleBtn").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && book.transform.Find("tempBtns/PeopleBtn") != null
                && IslandStart.Rows<Game.MapPeoBigItems>(book).Length > 0 && IslandStart.Rows<Game.MapSmallItems>(book).All(e => e.GetComponentInParent<Game.MapPeoBigItems>() != null)), "the people tab never showed");
            Assert.Equal(3, IslandStart.Rows<Game.MapSmallItems>(book).Length);

            IslandStart.Restart();
            Assert.Equal(paid, IslandStart.Coins);
            Assert.Contains(Client.Ins.SpriteMap.SpriteMapInfos.Values, i => i.IsGetReward);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
