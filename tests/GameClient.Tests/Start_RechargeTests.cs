using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The continuous recharge from the start (a process of its own: it raises the player's level).</summary>
    public class Start_RechargeTests : IDisposable
    {
        // The continuous recharge from the main screen's icon: the first card's free reward claimed
        // (coins and diamonds), the third card refused while the second waits, the second asks for the
        // first-charge pack.
        [Fact]
        public void ContinuousRecharge_FreeClaimThenFirstChargeAsked()
        {
            Start_PacksTests.BootPastTutorial();
            var shop = Client.Ins.Shop;
            // Level 6 opens the recharge days.
            shop.CurRechargeIndex = 0;
            shop.RechargeStarTime = SUtility.Stamp_NowDateTime;
            const string dialog = "Canvas/GameArea/SafeArea/Menu/Group/ContinuousRechargeDialog(Clone)/trContent/";
            Assert.True(StartWorld.Wait(() => MainDialog.Ins.goRecharge.activeInHierarchy), "no recharge icon");
            Start_PacksTests.Tap(MainDialog.Ins.goRecharge);
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins != null), "the recharge days never showed");
            // At level 1 the first card's reward waits for level 3.
            Start_PacksTests.Tap(dialog + "ContinuousRechargeItem(Clone)#0/btnGetReward");
            Assert.Equal(LocalizedUtil.T("ContinuousRechargeItem_Free", 3), CommonTip.Ins.Content.text.Trim());
            Assert.Equal(0, shop.CurRechargeIndex);
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/ContinuousRechargeDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins == null), "the recharge days never closed");
            var exp = Client.Ins.Experience;
            while (exp.NowLevel < 3)
            {
                exp.AddExpFly((int)(exp.NowLevelNeedExp() - exp.CurrentLevelReceivedExp()));
                Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
                LevelUpgradeDialog.Ins.OnClickBack();
                Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins == null));
                // The level's new guides are past.
                Start_PacksTests.EndGuides();
            }
            Start_PacksTests.Tap(MainDialog.Ins.goRecharge);
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins != null), "the recharge days never showed again");
            long coins = Client.Ins.Player.Coin, diamonds = Client.Ins.Player.Diamond;
            Start_PacksTests.Tap(dialog + "ContinuousRechargeItem(Clone)#2/btnGetReward");
            Assert.Equal(LocalizedUtil.T("ContinuousRechargeItem_Tips"), CommonTip.Ins.Content.text.Trim());
            Start_PacksTests.Tap(dialog + "ContinuousRechargeItem(Clone)#0/btnGetReward");
            Assert.True(StartWorld.Wait(() => shop.CurRechargeIndex == 1 && Client.Ins.Player.Coin == coins + 500 && Client.Ins.Player.Diamond == diamonds + 20), "the free reward never came");
            // The claimed card goes; the second is first now.
            Assert.True(StartWorld.Wait(() => ContinuousRechargeDialog.Ins.transform.Find("trContent").childCount == 2 && !ContinuousRechargeDialog.Ins.isMoving));
            Start_PacksTests.Tap(dialog + "ContinuousRechargeItem(Clone)#0/btnGetReward");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/ContinuousRechargeTipsDialog(Clone)/goBtnFirst") != null), "the first-charge tip never showed");
            Assert.Equal(1, shop.CurRechargeIndex);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
