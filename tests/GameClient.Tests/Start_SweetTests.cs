using System;
using System.Linq;
using GameClient;
using GameClient.DiscountGift;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the sweet inventor on the activity calendar, its tasks, its bench and book.</summary>
    public class Start_SweetTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/ActivityDialog(Clone)";
        const string Page = Dialog + "/Pages/SweetInvention/";
        const string Bag = "Canvas/GameArea/SafeArea/Menu/Group/SweetBagDialog(Clone)/";

        // In the server's sweet week, its calendar bar chooses its page; an unfinished task's chest only shows
        // a hint, the login task's gives sugar and milk. On the bench milk dragged onto sugar makes the sweet, which the
        // book finds. Closing the bench uploads it; after a restart the sweet is still on the bench. A friend's wish for
        // it takes it, for good; the player's own wish is answered by the friend and taken into the bench.
        [Fact]
        public void SweetInventor_CombineGiveWishReceive_KeptAfterRestart()
        {
            BootIntoTheSweetWeek();
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null && ActivityDialog.Ins.GetCurTab() == ActivityType.Calendar), "the activity panel never showed");
            var bar = TouchScreen.Find(Dialog + "/Pages/Calendar/Scroll_Item/m_Content").GetComponentsInChildren<CalendarItem>()
                .Single(r => r.TransName.Find("CalendarName_SweetInvention(Clone)") != null);
            Assert.Equal("Sweet Inventor", bar.TransName.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Start_PacksTests.Tap(bar.ImgEveryday[((int)DateTime.Now.DayOfWeek + 6) % 7].gameObject);
            Assert.Equal(ActivityType.SweetInvention, ActivityDialog.Ins.GetCurTab());
            Assert.Contains(":", Text(Page + "TxtRemain"));
            Assert.True(StartWorld.Wait(() => Text(Page + "TxtHelp").EndsWith("(0/0)")), "the friends' gifts never showed");

            // Task 2 (ten merges) is unfinished: its chest only shows the hint bubble.
            Assert.Equal(LocalizedUtil.T("SWEET_TASK_2") + " (0/10)", Text(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#1/SweetTaskItem(Clone)/TxtName"));
            Assert.Equal("Merge 10 times.", Text(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#1/SweetTaskItem(Clone)/TxtDesc"));
            Start_PacksTests.Tap(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#1/SweetTaskItem(Clone)/Reward");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Page + "TipBubbles/TipBubble_Task(Clone)") != null), "no hint for the unfinished task");
            Assert.Empty(Client.Ins.SweetInvention.BagMap);

            // The login task's chest: sugar and milk on the bench.
            Start_PacksTests.Tap(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#0/SweetTaskItem(Clone)/Reward");
            Assert.Equal(new[] { 1, 2 }, Client.Ins.SweetInvention.GetItemBagList(true).Select(b => b.ID).OrderBy(i => i));
            Assert.NotNull(TouchScreen.Find(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#0/SweetTaskItem(Clone)/RewardGot"));

            // The bench: milk dragged onto sugar.
            Start_PacksTests.Tap(Page + "ObjBtnGoto");
            Assert.True(StartWorld.Wait(() => SweetBagDialog.Ins != null), "the bench never showed");
            // The first entry shows the bench's rules, whose close is offered on their last page.
            const string Rules = "Canvas/GameArea/SafeArea/Menu/Group/SweetTipDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Rules) != null), "no rules on the first entry");
            Start_PacksTests.Tap(Rules + "/ImgRight");
            Start_PacksTests.Tap(Rules + "/ImgRight");
            Start_PacksTests.Tap(Rules + "/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Rules) == null), "the rules never closed");
            Assert.NotNull(TouchScreen.Find(Bag + "Grids#0/Icon"));
            Assert.NotNull(TouchScreen.Find(Bag + "Grids#1/Icon"));
            // The book's sweet not found yet: its bubble shows what it gives; a tap beside it hides it.
            Start_PacksTests.Tap(Bag + "BookScroll/Content/BookScroll_CellGroupPrefab(Clone)/SweetBookCell(Clone)/Icon");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Bag + "TipBubbles/TipBubble_CreateText(Clone)/Reward1Text") != null), "no bubble for the sweet");
            Start_PacksTests.Tap(Bag + "TipBubbles");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Bag + "TipBubbles") == null));
            TouchScreen.Drag(TouchScreen.Find(Bag + "Grids#1"), TouchScreen.Find(Bag + "Grids#0"));
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Assert.True(StartWorld.Wait(() => SweetOpenNewItemDialog.Ins != null), "the sweet was never made");
            var made = Client.Ins.SweetInvention.GetItemBagList(true).Single();
            Assert.Equal(4, made.ID);
            Assert.True(Client.Ins.SweetInvention.GetBookUnLock(4, out _));
            CloseFound();
            // The found sweet's gift (only bubbles: 5 of 2 and 50 of 1) gives them; once they are shown the book takes
            // claims again.
            int ones = Client.Ins.MergeForest.BubbleList.Count(i => i == 1), twos = Client.Ins.MergeForest.BubbleList.Count(i => i == 2);
            Start_PacksTests.Tap(Bag + "BookScroll/Content/BookScroll_CellGroupPrefab(Clone)/SweetBookCell(Clone)/Tip/Gift");
            Assert.True(StartWorld.Wait(() => Game.ShowGetRewardInShopDialog.Ins != null), "the sweet's gift gave nothing");
            Assert.Equal(new[] { ones + 50, twos + 5 }, new[] { Client.Ins.MergeForest.BubbleList.Count(i => i == 1), Client.Ins.MergeForest.BubbleList.Count(i => i == 2) });
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main");
            Assert.True(StartWorld.Wait(() => Game.ShowGetRewardInShopDialog.Ins == null && Client.Ins.SweetInvention.isCanGetReward), "the book stayed closed to claims");
            Start_PacksTests.Tap(Bag + "BtnClose");
            Assert.True(StartWorld.Wait(() => SweetBagDialog.Ins == null), "the bench never closed");

            Restart();
            // The start's popups closed as the player closes them (the discount gift comes once the store's products do).
            Assert.True(IslandStart.Shows(() => Client.Ins.DiscountGift.productInitDone && UI.ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "the start's popups never settled");
            Assert.True(StartWorld.Wait(() => Client.Ins.SweetInvention.BagMap.Count > 0), "the bench never came back");
            Assert.Equal(made.Gird, Client.Ins.SweetInvention.GetItemBagList(true).Single(b => b.ID == 4).Gird);
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/activity");
            Assert.True(StartWorld.Wait(() => ActivityDialog.Ins != null), "the activity panel never showed again");
            Start_PacksTests.Tap(Dialog + "/Tabs/SweetInvention");
            Assert.NotNull(TouchScreen.Find(Page + "TaskScroll/Content/TaskScroll_CellGroupPrefab(Clone)#0/SweetTaskItem(Clone)/RewardGot"));
            Start_PacksTests.Tap(Page + "ObjBtnGoto");
            Assert.True(StartWorld.Wait(() => SweetBagDialog.Ins != null), "the bench never showed again");
            Assert.Null(TouchScreen.Find(Rules));
            Assert.NotNull(TouchScreen.Find(Bag + "Grids#" + made.Gird + "/Icon"));
            Start_PacksTests.Tap(Bag + "BtnClose");
            Assert.True(StartWorld.Wait(() => SweetBagDialog.Ins == null), "the bench never closed again");

            // Giving: Mia (a friend: set-up) wishes for the sweet and the whisk. The whisk's tap sends nothing (the
            // player has none; a request would have gone out before the sweet's). The sweet is given: it leaves the
            // bench and Mia's wish shows it given by the player, on the server too.
            GameServer.Player me, mia;
            lock (GameServer.Store.Lock)
            {
                me = GameServer.Store.Get(Client.Ins.Player.ID);
                mia = GameServer.Store.All.Single(p => p.Neighbour && p.Name == "Mia");
                me.Friends.Add(mia.Id);
                mia.Friends.Add(me.Id);
            }
            Start_PacksTests.Tap(Page + "BtnHelp");
            const string wish = "Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/FriendPanel/FriendScroll/Content/FriendScroll_CellGroupPrefab(Clone)/cellPrefab(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(wish + "/WantItems#1") != null), "no friend's wish");
            Assert.Equal("Mia", Text(wish + "/TxtName"));
            Start_PacksTests.Tap(wish + "/WantItems#1");
            Start_PacksTests.Tap(wish + "/WantItems#0");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(wish + "/WantItems#0/Cleave") != null), "the gift was never sent");
            Assert.False(Client.Ins.SweetInvention.IsHaveGift(4));
            Assert.Null(TouchScreen.Find(wish + "/WantItems#1/Cleave"));
            lock (GameServer.Store.Lock)
            {
                var given = GameServer.Store.S.Sweet.Single(kv => kv.Key.EndsWith(":" + mia.Id)).Value.Received.Single();
                Assert.Equal(new[] { me.Id, 4 }, new[] { given.From, given.ItemId });
            }

            // Wishing: sugar dragged onto a wish slot and sent is the player's wish on the server.
            const string mine = "Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/GiftPanel/";
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/Tabs/TogGift");
            // The slots show empty at once and again when the server's list comes (the send button then shows).
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(mine + "Gifts#0/AddImg") != null && TouchScreen.Find(mine + "BtnCon/Grey") == null), "no wish slots");
            TouchScreen.Drag(TouchScreen.Find(mine + "TrDragIcons/Sugar"), TouchScreen.Find(mine + "Gifts#1"));
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(mine + "Gifts#0/Icon") != null), "the wish never took the sugar");
            Start_PacksTests.Tap(mine + "BtnCon");
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeSelf), "the wish was never sent");
            Assert.Equal(LocalizedUtil.T("HomeDecorate_Save"), CommonTip.Ins.Content.text.Trim());
            lock (GameServer.Store.Lock)
            {
                var wishes = GameServer.Store.S.Sweet.Single(kv => kv.Key.EndsWith(":" + me.Id)).Value.Requests.Values.Single().Items;
                Assert.Equal(new[] { 1 }, wishes.Select(w => (int)w["itemId"]));
            }

            // Mia answers the wish: on the gifts-received tab her sugar is taken into the bench.
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/Tabs/TogRecord");
            const string got = "Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/RecordPanel/FriendScroll/Content/FriendScroll_CellGroupPrefab(Clone)/cellPrefab(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(got + "/TxtGet") != null), "no gift received");
            Assert.Equal("Mia", Text(got + "/TxtName"));
            Assert.False(Client.Ins.SweetInvention.IsHaveGift(1));
            Start_PacksTests.Tap(got);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(got + "/TxtGot") != null), "the gift was never taken");
            Assert.True(Client.Ins.SweetInvention.IsHaveGift(1));
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/SweetHelpDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => SweetHelpDialog.Ins == null), "the help never closed");

            // After a restart the given sweet stays gone and the received sugar stays.
            Restart();
            Assert.True(StartWorld.Wait(() => Client.Ins.SweetInvention.TaskList.Count > 0), "the sweet week never came back");
            Assert.False(Client.Ins.SweetInvention.IsHaveGift(4));
            Assert.True(Client.Ins.SweetInvention.IsHaveGift(1));
        }

        /// <summary>Set-up: a level-8 player on the third day played, restarted into the server's sweet week; the
        /// continuous recharge and the discount gift that greet a level-6 player closed.</summary>
        static void BootIntoTheSweetWeek()
        {
            Start_PacksTests.BootPastTutorial();
            int exp = 0;
            while (Client.Ins.Experience.CalCurLevel(exp) < 8) exp += 10;
            Client.Ins.Experience.InitExp(exp, 0);
            Client.Ins.Game.SweetActivityOpenTimes = 3;
            Restart();
            Assert.True(StartWorld.Wait(() => ActivityModule.ActivityDurationDict.ContainsKey(ActivityType.SweetInvention)), "the sweet week never opened");
            // From level 6 the continuous recharge greets the player once.
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins != null), "no continuous recharge at level 8");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/ContinuousRechargeDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins == null), "the continuous recharge never closed");
            // ... and the discount gift.
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins != null), "no discount gift at level 8");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/DiscountGiftDialog(Clone)/closeBtnImg");
            Assert.True(StartWorld.Wait(() => DiscountGiftDialog.Ins == null), "the discount gift never closed");
        }

        static string Text(string path)
        {
            var go = TouchScreen.Find(path);
            Assert.True(go != null, "nothing on screen at " + path);
            return go.GetComponent<UnityEngine.UI.Text>().text;
        }

        static void CloseFound()
        {
            Assert.True(StartWorld.Wait(() => SweetOpenNewItemDialog.Ins != null), "no find shown");
            var shown = SweetOpenNewItemDialog.Ins;
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/GetSweetDialog(Clone)/Main");
            Assert.True(StartWorld.Wait(() => shown == null || SweetOpenNewItemDialog.Ins != shown), "the find never closed");
        }

        static void Restart()
        {
            Start_BoardTests.Restart();
            Start_PacksTests.EndGuides();
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
