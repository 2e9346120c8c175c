using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The VIP area 990 (cells 717-719, 767-769) offered by a tap on its cloud once area 10's fog,
    /// lifted by its marker, has started the VIP guide: its pieces listed, too few diamonds opens the diamond shop, 768
    /// diamonds buy it and free its cells. Kept after a restart.</summary>
    public class Start_VipAreaTests : IDisposable
    {
        const string Dialog = "Canvas/GameArea/SafeArea/Menu/Group/VipAreaLockDialog(Clone)/";

        static MergeForestGameModule Forest => Client.Ins.MergeForest;

        static void Tap(GameObject target, Func<bool> until, string what)
        {
            Assert.True(target != null, what + ": nothing to tap\n" + TouchScreen.Describe());
            LandmarkStart.Tap(target, until, what);
        }

        [Fact]
        public void TheVipAreaIsBoughtWithDiamonds()
        {
            LandmarkStart.BootPastTutorial();
            GameObject cloud = UnityEngine.Object.FindObjectOfType<MapVipLandClick>().vipAreas[0];
            Assert.False(cloud.activeSelf);
            Assert.True(GameManager.Ins.AllGridItems[768].IsBlock);

            // Areas 1-10 opened by their markers; area 10's fog starts the guide (MapStepTwo) that takes the camera to
            // the VIP area and shows its cloud.
            Start_PassTests.OpenAreas(9);
            foreach (var g in Client.Ins.Guide.guides) g.StopGuide();
            UI.ModJumpGuide.Ins.BackTo(null, true);
            // The set-up ends every guide; a player reaches area 10 before the VIP guide has run.
            Client.Ins.Guide.Guide20.IsEnd = false;
            Start_AreaTests.Reach(18);
            Start_AreaTests.Tap(Start_AreaTests.Tag(10, 1));
            Client.Ins.Player.AddRelic(10);
            Start_AreaTests.Tap(Start_AreaTests.Tag(10, 2));
            var guide = Client.Ins.Guide.Guide20;
            Assert.True(StartWorld.Wait(() => Forest.allUnlockArea.Contains(GridArea.Area990) && cloud.activeInHierarchy && !guide.IsActive && !UI.MainDialog.Ins.ClickMask.activeSelf), "the VIP guide never showed the area");

            Tap(cloud, () => VipAreaLockDialog.Ins != null, "the cloud's tap offered nothing");
            Assert.True(VipAreaLockDialog.Ins._btnDiamond.activeSelf);
            Assert.False(VipAreaLockDialog.Ins._btnVip.activeSelf);

            // What the area holds: three stumps, two wood pieces and a chest.
            Tap(TouchScreen.Find(Dialog + "Btn_RightUpper"), () => VipAreaHadItemsDialog.Ins != null, "no list of the area's pieces");
            var rows = VipAreaHadItemsDialog.Ins.content.GetComponentsInChildren<VipSmallItems>();
            Assert.Equal(new[] { "3", "2", "1" }, rows.Select(r => r.itemCount.text).ToArray());
            Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/VipAreaHadItemsDialog(Clone)/BtnClose"), () => VipAreaHadItemsDialog.Ins == null, "the list never closed");

            // Too few diamonds: the diamond shop, the area still under its cloud.
            long diamonds = IslandStart.Diamonds;
            Assert.True(diamonds < 768);
            Tap(TouchScreen.Find(Dialog + "_btnDiamond"), () => DiamondShopDialog.Ins != null, "too few diamonds: no diamond shop");
            Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/DiamondShopDialog(Clone)/BtnClose"), () => DiamondShopDialog.Ins == null, "the diamond shop never closed");
            Assert.DoesNotContain(GridArea.Area990, Forest.allUnlockFogArea);
            Assert.Equal(diamonds, IslandStart.Diamonds);

            // The diamonds a purchase brings, then the area bought.
            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(800);
            Tap(TouchScreen.Find(Dialog + "_btnDiamond"), () => VipAreaLockDialog.Ins == null && !cloud.activeSelf, "the area was never bought");
            Assert.Equal(diamonds + 800 - 768, IslandStart.Diamonds);
            Assert.Contains(GridArea.Area990, Forest.allUnlockFogArea);
            Assert.False(GameManager.Ins.AllGridItems[768].IsBlock);

            IslandStart.Restart();
            Assert.Contains(GridArea.Area990, Forest.allUnlockFogArea);
            Assert.Equal(diamonds + 800 - 768, IslandStart.Diamonds);
            Assert.False(GameManager.Ins.AllGridItems[768].IsBlock);
            Assert.Equal(140301, GameManager.Ins.AllGridItems[768].gridInfo.CurrentItem.gameItemInfo.goodsInfo.id);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
