using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The first landmark raised to three stars with wood (a Wood_3 merged on the board from three
    /// Wood_2), then its processing: a tap on the landmark opens TerrainBuildingProcessingDialog; kept after a
    /// restart. The extra wood is made by the game's own call: a player chops it, at random.</summary>
    public class Start_LandmarkProcessTests : IDisposable
    {
        const int Planks = 18;
        static readonly int[] Machine = { 586, 635, 636, 637, 686 };

        static Item Piece(int cell) => GameManager.Ins.AllGridItems[cell].gridInfo.CurrentItem;

        /// <summary>A wood piece made on a cell by the game's own call, built, as the wood box drops it.</summary>
        static void Spawn(int level, int cell)
        {
            GameManager.Ins.CreateNewItem(MergeForestItemType.Wood, level, GameManager.Ins.AllGridItems[cell], GameManager.Ins.AllGridItems[cell].centerPos, isBoxReward: true);
            Assert.True(StartWorld.Wait(() => Piece(cell)?.gameItemInfo.Level == level && !InputManager.Ins.IsTouchOnUI));
        }

        /// <summary>Builds the wood (sped up with diamonds), puts it into landmark 1 and taps its upgrade.</summary>
        static void BuildAndPutIn(Item wood, int star)
        {
            var info = wood.gameItemInfo.goodsInfo;
            if (!info.IsBuildFinish)
            {
                LandmarkStart.Tap(wood.gameObject, () => wood.transform.Find("BuildTips(Clone)/NormalBuild") != null, "the wood offered no build");
                LandmarkStart.Tap(wood.transform.Find("BuildTips(Clone)/NormalBuild").gameObject, () => info.IsBuilding && !InputManager.Ins.IsTouchOnUI, "the wood was never built");
                LandmarkStart.Tap(wood.gameObject, () => UI.SpeedBuildWindow.Ins != null, "no speed-up window");
                LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/SpeedBuildWindow(Clone)/NormalSpeedUp/BtnDiamond"), () => info.IsBuildFinish && !InputManager.Ins.IsTouchOnUI && UI.ModMenu.Ins.Pages.Peek().Count == 1, "the speed-up never finished the wood");
            }
            ModTask.Ins.BackTo(null, true); // a task's done dialog that came meanwhile, closed
            LandmarkStart.Tap(wood.gameObject, () => wood.transform.Find("PutNPCTips(Clone)/BtnPut") != null, "the built wood offered no put-in");
            var building = TerrainBuildingManager.Ins.GetTerrainBuilding(1);
            LandmarkStart.Tap(wood.transform.Find("PutNPCTips(Clone)/BtnPut").gameObject, () => building.obj_UpgradeBubble.obj_BubbleBtnUpgrade.activeInHierarchy, "the wood never went in");
            LandmarkStart.Tap(building.obj_UpgradeBubble.obj_BubbleBtnUpgrade, () => UI.TerrainBuildingUpgradeSuccessDialog.Ins != null && LandmarkStart.Info.Star == star, "the upgrade never showed its success");
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
        }

        [Fact]
        public void TheThreeStarLandmarkProcesses()
        {
            LandmarkStart.BootPastTutorial();
            LandmarkStart.Rebuild();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            BuildAndPutIn(Piece(784), 1);

            // Three Wood_2 merge into a Wood_3: the third dragged onto the pair.
            foreach (int cell in new[] { 783, 784, 735 }) Spawn(2, cell);
            TouchScreen.Drag(Piece(735).gameObject, GameManager.Ins.AllGridItems[784].gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && !GameManager.Ins.IsDraggingItem() && Piece(784)?.gameItemInfo.Level == 3), "three Wood_2 never merged");

            // A Wood_4; the board's five Wood_1 go to the machine (a delivery needs up to 8 planks, 2 a piece).
            Spawn(4, 735);
            BuildAndPutIn(Piece(784), 2);
            BuildAndPutIn(Piece(735), 3);

            var landmark = TerrainBuildingManager.Ins.GetTerrainBuilding(1);
            LandmarkStart.Tap(landmark.gameObject, () => UI.TerrainBuildingProcessingDialog.Ins != null, "the three-star landmark opened no processing");
            var dialog = UI.TerrainBuildingProcessingDialog.Ins;
            Assert.Equal("Deliveries", dialog.TxtTitle.text);

            // No planks yet: handing in an order is refused with a tip.
            LandmarkStart.Tap(dialog.OrderContent.GoBtnCommitGrey, () => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy, "no tip for too few goods");
            Assert.Equal("Not enough goods for this delivery.", CommonTip.Ins.Content.text.Trim());
            // The search points an arrow at the processing tab, which hides it.
            LandmarkStart.Tap(dialog.OrderContent.transform.Find("BtnSearch").gameObject, () => dialog.tips != null && dialog.tips.activeSelf, "no arrow at the processing tab");

            // The order that needs the fewest planks (3, 5 or 8, by its star).
            var orders = Client.Ins.TerrainBuilding.GetOrderInfos();
            int pick = Enumerable.Range(0, 3).OrderBy(i => orders[i].MaterialData[Planks]).First(), need = orders[pick].MaterialData[Planks];

            // The processing tab lists the board's Wood_1; one dragged onto the machine is queued, sped up with
            // diamonds and its two planks collected, until the order's planks are there.
            LandmarkStart.Tap(dialog.TrBtnProcess.gameObject, () => dialog.StorehouseContent.gameObject.activeSelf, "no processing tab");
            Assert.False(dialog.tips.activeSelf);
            var content = dialog.StorehouseContent;
            for (int i = 0; Client.Ins.Bag.AcquireItemInfo(Planks).Amount < need; i++)
            {
                var material = content.materialScroller.GetComponentsInChildren<UI.TerrainBuildingMaterialItem>().Single(c => c.gameObject.activeInHierarchy);
                Assert.Equal(830101, material.Key);
                Assert.Equal("x" + (Machine.Length - i), material.txtCount.text);
                TouchScreen.Drag(material.imgDragIcon.gameObject, content.transform.Find("Content").gameObject);
                Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && Client.Ins.TerrainBuilding.ProcessInfos.ContainsKey(1) && content.txtTime.text != ""), "the wood was never queued");
                Assert.Null(Piece(Machine[i]));
                long diamonds = IslandStart.Diamonds;
                LandmarkStart.Tap(content.transform.Find("BtnSpeedUp").gameObject, () => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/ProcessSpeedCampDialog(Clone)/Video/BtnBuy") != null, "no speed-up");
                LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/ProcessSpeedCampDialog(Clone)/Video/BtnBuy"), () => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/ProcessSpeedCampDialog(Clone)") == null && content.trCollectItems.GetChild(0).gameObject.activeSelf, "the speed-up finished nothing");
                Assert.True(IslandStart.Diamonds < diamonds);
                long planks = Client.Ins.Bag.AcquireItemInfo(Planks).Amount;
                LandmarkStart.Tap(content.transform.Find("BtnCollect").gameObject, () => Client.Ins.Bag.AcquireItemInfo(Planks).Amount == planks + 2, "the planks were never collected");
            }

            // The order handed in: its planks go, its reward comes, a new set of orders is dealt.
            LandmarkStart.Tap(dialog.TrBtnOrder.gameObject, () => dialog.OrderContent.gameObject.activeSelf, "no order tab");
            long held = Client.Ins.Bag.AcquireItemInfo(Planks).Amount;
            LandmarkStart.Tap(dialog.OrderContent.OrderItems[pick].gameObject, () => dialog.OrderContent.GoBtnCommit.activeSelf, "the order cannot be handed in");
            LandmarkStart.Tap(dialog.OrderContent.GoBtnCommit, () => Client.Ins.Bag.AcquireItemInfo(Planks).Amount == held - need && Game.ShowGetRewardInShopDialog.Ins != null, "the order was never handed in");
            Assert.True(Game.ShowGetRewardInShopDialog.Ins.Goods.transform.GetChild(0).gameObject.activeSelf);
            LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/ShowGetRewardInShopDialog(Clone)/Main"), () => Game.ShowGetRewardInShopDialog.Ins == null, "the rewards never closed");

            IslandStart.Restart();
            Assert.Equal(3, LandmarkStart.Info.Star);
            Assert.Equal(held - need, Client.Ins.Bag.AcquireItemInfo(Planks).Amount);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
