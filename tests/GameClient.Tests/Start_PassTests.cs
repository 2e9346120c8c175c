using System;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The season pass, shown once map area 6's fog lifts (areas 1-6 opened by their markers' taps,
    /// level, keys and the pass's score given as set-up): MainDialog's pass button opens PassCardDialog, a tier's free
    /// claim takes the free rewards of the tiers reached, the golden ticket with too few diamonds opens the diamond
    /// shop and is not bought. The score and claims are kept after a restart.</summary>
    public class Start_PassTests : IDisposable
    {
        static MergeForestGameModule Forest => Client.Ins.MergeForest;

        /// <summary>Opens areas 1 to last in turn (those not yet open): the level tag at the area's level, then its keys
        /// for the fog.</summary>
        internal static void OpenAreas(int last)
        {
            for (int area = 1; area <= last; area++)
            {
                if (Forest.allUnlockFogArea.Contains((GridArea)area)) continue;
                Client.Ins.MapLockCond.MapLockCondData.TryGetValue(area, out var lockCond);
                Start_AreaTests.Reach(lockCond.Level);
                Start_AreaTests.Tap(Start_AreaTests.Tag(area, 1));
                Assert.Contains((GridArea)area, Forest.allUnlockArea);
                Client.Ins.Player.AddRelic(lockCond.Keys);
                Start_AreaTests.Tap(Start_AreaTests.Tag(area, 2));
                int shown = area;
                Assert.True(IslandStart.Shows(() => Client.Ins.Player.Relic == 0 && !MapTopTipManager.Ins.mapIndex[shown - 1].activeSelf && UI.ModMenu.Ins.Pages.Peek().Count == 1), "the fog of area " + area + " never lifted");
                Assert.Contains((GridArea)area, Forest.allUnlockFogArea);
            }
        }

        /// <summary>Waits for the pass's dialog to show its tiers, closing the other popups first as a player does.</summary>
        static bool ShowsPass()
        {
            var pass = Client.Ins.PassCardModule;
            return StartWorld.Wait(() =>
            {
                if (UI.PassCardDialog.Ins != null)
                {
                    return UI.PassCardDialog.Ins.PassCardList.Count == pass.CurrentGoldenTicketList.Count && pass.CurrentGoldenTicketList.Count > 0;
                }
                if (UI.ModMenu.Ins.Pages.Peek().Count > 1)
                {
                    UI.ModMenu.Ins.Back();
                    Client.Ins.DialogQueue.TryDequeue();
                }
                return false;
            });
        }

        [Fact]
        public void PassShowsOnceAreaSixOpens()
        {
            LandmarkStart.BootPastTutorial();
            OpenAreas(5);
            var pass = Client.Ins.PassCardModule;
            Assert.False(UI.MainDialog.Ins.PassCard.gameObject.activeSelf);

            // Area 6's fog lifted opens the pass: its dialog shows its tiers by itself (other popups closed as a player does).
            Start_AreaTests.Reach(13);
            Start_AreaTests.Tap(Start_AreaTests.Tag(6, 1));
            Client.Ins.Player.AddRelic(6);
            Start_AreaTests.Tap(Start_AreaTests.Tag(6, 2));
            Assert.True(ShowsPass(), "the pass never showed");
            Assert.Contains(GridArea.Area6, Forest.allUnlockFogArea);
            Assert.True(MapTopTipManager.Ins.mapIndex[6].activeSelf);
            Start_AreaTests.Tap(UI.PassCardDialog.Ins.transform.Find("BtnClose").gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardDialog.Ins == null));
            // The guides that areas 3 and 5 start are ended as a player ends them.
            foreach (var guide in Client.Ins.Guide.guides) guide.StopGuide();
            UI.ModJumpGuide.Ins.BackTo(null, true);
            Assert.True(IslandStart.Shows(() => UI.MainDialog.Ins.PassCard.gameObject.activeInHierarchy && UI.ModMenu.Ins.Pages.Peek().Count == 1), "the pass button never showed");

            // Two tiers reached (100 and 200 of score).
            pass.AddPassCardScore(250);
            Assert.True(IslandStart.Shows(() => pass.GetCurrentTicketLevel() == 2 && UI.MainDialog.Ins.RedPoint.gameObject.activeSelf && UI.ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0));
            // Tier 3 under way: the total of the level after it is tier 4's 400 of score.
            Assert.Equal(400, pass.NextLevelNeedScore());
            Start_AreaTests.Tap(UI.MainDialog.Ins.PassCard.gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardDialog.Ins != null && UI.PassCardDialog.Ins.PassCardList.Count == pass.CurrentGoldenTicketList.Count), "the pass never showed its tiers");
            Assert.False(UI.PassCardDialog.Ins.PassCardList[0].isReceived);
            // The rules open and close again.
            Start_AreaTests.Tap(UI.PassCardDialog.Ins.transform.Find("BtnTip").gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardTipsDialog.Ins != null));
            Start_AreaTests.Tap(UI.PassCardTipsDialog.Ins.transform.Find("BtnClose").gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardTipsDialog.Ins == null), "the pass's rules never closed");
            Start_AreaTests.Tap(UI.PassCardDialog.Ins.PassCardList[0].transform.Find("BtnFree").gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardDialog.Ins.PassCardList[1].isReceived), "the free rewards were never taken");
            Assert.False(UI.PassCardDialog.Ins.PassCardList[2].isReceived);

            // The golden ticket costs more diamonds than the player has: the diamond shop, no ticket.
            Client.Ins.Player.SpendDiamond(Client.Ins.Player.Diamond);
            Start_AreaTests.Tap(UI.PassCardDialog.Ins.BtnBuy.gameObject);
            Assert.True(IslandStart.Until(() => UI.PassCardTicketDialog.Ins != null));
            Start_AreaTests.Tap(UI.PassCardTicketDialog.Ins.goConfirm);
            Assert.True(IslandStart.Until(() => DiamondShopDialog.Ins != null), "no diamond shop for the ticket");
            Assert.False(pass.IsBuyGoldenTiket);
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            Assert.True(IslandStart.Until(() => UI.PassCardDialog.Ins == null));

            IslandStart.Restart();
            // The pass shows itself again, with the tiers claimed, the score kept and no golden ticket.
            Assert.True(ShowsPass(), "the pass never showed again");
            Assert.True(UI.PassCardDialog.Ins.PassCardList[1].isReceived);
            Assert.False(UI.PassCardDialog.Ins.PassCardList[2].isReceived);
            Assert.Equal(250, pass.NowScore);
            Assert.False(pass.IsBuyGoldenTiket);
            // The last tier reached: the pass's top level.
            var again = Client.Ins.PassCardModule;
            again.AddPassCardScore(250);
            Assert.True(again.CurrentIsMaxLevel() && again.GetCurrentTicketLevel() == again.CurrentGoldenTicketList.Count);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
