using System;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the VIP page (a process of its own: the VIP dialog's page keeps static state).</summary>
    public class Start_VipTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/VIPDialog(Clone)";

        // The avatar's card leads to the VIP page: the privileges of VIP 1 and, by the arrow, VIP 2; VIP 1's
        // package asks for VIP 1 first; today's exp box gives the server's daily exp once (its ad for more never
        // finishes), which reaches VIP 1: the level-up dialog, then the page at VIP 1 with its package to buy.
        [Fact]
        public void Vip_PrivilegesDailyExpLevelUp()
        {
            Start_PacksTests.BootPastTutorial();
            // VIP exp of earlier purchases (the server's), seen from the next start on.
            lock (GameServer.Store.Lock) GameServer.Store.Get(Client.Ins.Player.ID).VipExp = 90;
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Start_PacksTests.EndGuides();

            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/ImgAvatar");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/UserOwnerInfoDialog(Clone)/BtnVIP") != null), "no user card");
            Start_PacksTests.Tap("Canvas/GameArea/SafeArea/Menu/Group/UserOwnerInfoDialog(Clone)/BtnVIP");
            Assert.True(StartWorld.Wait(() => VIPDialog.Ins != null && TouchScreen.Find(Dialog + "/getRewardBtn") != null), "the VIP page never showed");
            Assert.Equal("0", Text("levelText"));
            Assert.Equal("90/100", Text("levelSliderText"));
            Assert.Equal("VIP 1 privileges", Text("attributeViewLevelText"));
            Assert.Equal("+5", Text("attributeScroller/Content/attributeScroller_CellGroupPrefab(Clone)#0/cellPrefab(Clone)/valueLabel"));
            // VIP 1's package waits for VIP 1.
            Start_PacksTests.Tap(Dialog + "/packageViewParent/VIPPackageView(Clone)/levelLessObj");
            Assert.Equal("Reach VIP 1 to buy this package.", CommonTip.Ins.Content.text.Trim());
            Start_PacksTests.Tap(Dialog + "/rightBtn");
            Assert.Equal("VIP 2 privileges", Text("attributeViewLevelText"));
            Assert.Equal("+10", Text("attributeScroller/Content/attributeScroller_CellGroupPrefab(Clone)#0/cellPrefab(Clone)/valueLabel"));

            // Today's box: the server's daily exp, once.
            Start_PacksTests.Tap(Dialog + "/getRewardBtn");
            const string gain = "Canvas/GameArea/SafeArea/Menu/Group/GetVIPExpDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(gain + "/extraObj/BtnOk") != null), "the daily exp never came");
            Assert.Equal("X10", TouchScreen.Find(gain + "/amountText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(100, GameServer.Store.Get(Client.Ins.Player.ID).VipExp);
            Start_PacksTests.Tap(gain + "/extraObj/BtnAd");
            // The take button answers once the dialog has shown (a player taps again until it goes).
            var ok = TouchScreen.Find(gain + "/extraObj/BtnOk");
            Assert.True(StartWorld.Wait(() =>
            {
                if (GetVIPExpDialog.Ins == null) return true;
                if (!TouchScreen.Busy) TouchScreen.Tap(ok);
                return false;
            }), "the gain dialog never closed");
            Assert.True(StartWorld.Wait(() => Text("levelText") == "1" && Text("levelSliderText") == "0/200"), "the page never reached VIP 1");
            // The level-up dialog waits in the queue for the page to close.
            Start_PacksTests.Tap(Dialog + "/BtnClose");
            const string levelUp = "Canvas/GameArea/SafeArea/Menu/Group/VIPLevelUpDialog(Clone)";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(levelUp + "/BtnOk") != null), "no level-up dialog\n" + TouchScreen.Describe(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group")));
            Assert.Equal("1", TouchScreen.Find(levelUp + "/levelText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(levelUp + "/attributeScroller/Content/attributeScroller_CellGroupPrefab(Clone)#0/cellPrefab(Clone)/valueLabel") != null), "no privileges on the level-up dialog");
            Start_PacksTests.Tap(levelUp + "/BtnOk");
            Assert.True(StartWorld.Wait(() => VIPDialog.Ins != null && TouchScreen.Find(Dialog + "/packageViewParent/VIPPackageView(Clone)/canBuyObj") != null), "the page at VIP 1 never showed\n" + TouchScreen.Describe(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group")));
            Assert.Equal("1", Text("levelText"));
            Assert.True(Client.Ins.VIP.hasGotDailyExp);
        }

        static string Text(string path)
        {
            return TouchScreen.Find(Dialog + "/" + path).GetComponent<UnityEngine.UI.Text>().text;
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
