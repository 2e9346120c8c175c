using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;
using static GameClient.Tests.DesignWorld;

namespace GameClient.Tests
{
    /// <summary>From the start: the ice gift pack, offered once the call-for-ideas levels pass 15.</summary>
    public class Start_IceGiftTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/IceGiftPackDialog(Clone)/";

        // Past level 15 (the design contest's unlock shown), the next start pops the pack; the store refuses
        // it unpaid (a tip, nothing given, still offered); from MainDialog's icon, paid through the game's own
        // test-purchase switch (this test's call), its eight trims are given and it is offered no more after a restart.
        [Fact]
        public void IceGift_RefusedThenPaid()
        {
            BootAtHome();
            RestoreRooms();
            Tap(Shown(Board + "goCallForIdeas"));
            Tap(Shown(Map + "Map/MapRoot/HomeCallForIdeasMapItem(Clone)#0"));
            Tap(Shown(Map + "rightContent/goBtnJump"));
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/HomeCallForIdeasJumpDialog(Clone)/main/BtnSure"));
            Assert.True(StartWorld.Wait(() => Client.Ins.HomeCallForIdeas.CurLevel == 16), "the levels were not skipped");
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main"));
            Tap(Shown(Map + "BtnBack"));
            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/HomeStarDesignUnlockDialog(Clone)/BtnContinue"));
            Start_BoardTests.Restart();

            Tap(Shown(Dialog + "Content/BtnBuy"));
            Assert.Equal(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"), Tip().Trim());
            Assert.False(Client.Ins.Activity.IsBuyIceGift);
            Assert.False(Client.Ins.Home.GetTrimBagInfo(1140001).TotalNum > 0);
            Tap(Shown(Dialog + "Content/BtnClose"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog.TrimEnd('/')) == null), "the pack never closed");

            Tap(Shown("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/goBtnIceGift"));
            Client.IsTestBuy = true;
            try
            {
                Tap(Shown(Dialog + "Content/BtnBuy"));
                Assert.True(StartWorld.Wait(() => Client.Ins.Activity.IsBuyIceGift), "the paid pack was never bought");
            }
            finally
            {
                Client.IsTestBuy = false;
            }
            Assert.True(Client.Ins.Home.GetTrimBagInfo(1140008).TotalNum > 0);
            // The purchase's VIP exp shows over the reward first (a player taps again until it goes).
            const string gain = "Canvas/GameArea/SafeArea/Menu/Group/GetVIPExpDialog(Clone)";
            Shown(gain);
            Assert.True(StartWorld.Wait(() =>
            {
                if (GetVIPExpDialog.Ins == null) return true;
                var ok = TouchScreen.Find(gain + "/clickMaskBtn");
                if (ok != null && ok.activeInHierarchy && !TouchScreen.Busy) TouchScreen.Tap(ok);
                return false;
            }), "the VIP exp never closed");
            Tap(Shown(Dialog + "Reward/BtnGoOn"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Dialog.TrimEnd('/')) == null), "the reward never closed\n" + TouchScreen.Describe());

            Start_BoardTests.Restart();
            Assert.True(Client.Ins.Activity.IsBuyIceGift);
            Assert.True(Client.Ins.Home.GetTrimBagInfo(1140008).TotalNum > 0);
            Assert.False(MainDialog.Ins.goBtnIceGift.activeInHierarchy);
            Assert.Null(TouchScreen.Find(Dialog.TrimEnd('/')));
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
