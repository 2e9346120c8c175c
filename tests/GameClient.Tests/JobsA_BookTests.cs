using System;
using System.Linq;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The collection book from the main screen: found items in their rows, a first-find reward claimed once.</summary>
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
            var book = Game.SpriteMapDialog.Ins;
            // The book opens on the people tab, the chosen tab: Snow White's page first, whose three entries (the main
            // character's, which the book holds open from the start) wait with their rewards; no entry of the other
            // characters' pages, none of them found, shows a reward.
            Assert.True(StartWorld.Wait(() => book.transform.Find("tempBtns/PeopleBtn") != null && IslandStart.Rows<Game.MapPeoBigItems>(book).Length > 0), "the book opened on no people tab");
            var pages = IslandStart.Rows<Game.MapPeoBigItems>(book);
            Assert.Equal("Pinocchio", pages[1].unLockPeoName.text);
            var snowWhite = IslandStart.Rows<Game.MapSmallItems>(pages[0]);
            Assert.Equal(3, snowWhite.Length);
            Assert.All(snowWhite, e => Assert.True(e.reward.activeSelf));
            Assert.All(pages.Skip(1).SelectMany(p => IslandStart.Rows<Game.MapSmallItems>(p)), e => Assert.False(e.reward.activeSelf));
            long coins = IslandStart.Coins;
            snowWhite[0].ClickGetReward();
            Assert.Equal(coins + 2, IslandStart.Coins);
            Assert.False(snowWhite[0].reward.activeSelf);

            // The materials tab swaps the pages for the rows: the found entries (in colour) wait with their rewards.
            TouchScreen.Tap(book.transform.Find("mainMap/MaterialBtn").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && book.transform.Find("tempBtns/MaterialBtn") != null
                && IslandStart.Rows<Game.MapPeoBigItems>(book).Length == 0 && IslandStart.Rows<Game.MapSmallItems>(book).Length > 0), "the materials tab never showed");
            var found = IslandStart.Rows<Game.MapSmallItems>(book).Where(e => !e.tip.activeSelf && e.reward.activeSelf).ToArray();
            Assert.NotEmpty(found);
            Assert.Equal("Level 1", found[0].peoNameNode.GetComponent<UnityEngine.UI.Text>().text);
            coins = IslandStart.Coins;
            found[0].ClickGetReward();
            Assert.True(IslandStart.Coins > coins);
            Assert.False(found[0].reward.activeSelf);
            long paid = IslandStart.Coins;
            // A second tap on a claimed entry pays nothing.
            found[0].ClickGetReward();
            Assert.Equal(paid, IslandStart.Coins);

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
