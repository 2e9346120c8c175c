using System;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The rebuilt first landmark upgraded with wood: the board's wood piece built by a worker, the
    /// build sped up with diamonds (SpeedBuildWindow), the wood put in and the upgrade made from the landmark's board
    /// (TerrainBuildingUpgradeBoard); kept after a restart.</summary>
    public class Start_LandmarkUpgradeTests : IDisposable
    {
        const int Wood = 830102;
        const string Board = "Canvas/GameArea/SafeArea/Menu/Group/TerrainBuildingUpgradeBoard(Clone)/";

        [Fact]
        public void TheFirstLandmarkIsUpgradedWithBuiltWood()
        {
            LandmarkStart.BootPastTutorial();
            LandmarkStart.Rebuild();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            Assert.Equal(0, LandmarkStart.Info.Star);

            var wood = GameManager.Ins.AllGridItems[784].gridInfo.CurrentItem;
            Assert.Equal(Wood, wood.gameItemInfo.goodsInfo.id);
            var info = wood.gameItemInfo.goodsInfo;
            Assert.False(info.IsBuildFinish);
            LandmarkStart.Tap(wood.gameObject, () => wood.transform.Find("BuildTips(Clone)/NormalBuild") != null, "the wood offered no build");
            LandmarkStart.Tap(wood.transform.Find("BuildTips(Clone)/NormalBuild").gameObject, () => info.IsBuilding && !InputManager.Ins.IsTouchOnUI, "the wood was never built");
            LandmarkStart.Tap(wood.gameObject, () => UI.SpeedBuildWindow.Ins != null, "no speed-up window");
            long diamonds = IslandStart.Diamonds;
            LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/SpeedBuildWindow(Clone)/NormalSpeedUp/BtnDiamond"), () => info.IsBuildFinish && !InputManager.Ins.IsTouchOnUI && UI.ModMenu.Ins.Pages.Peek().Count == 1, "the speed-up never finished the wood");
            Assert.True(IslandStart.Diamonds < diamonds);

            // Built, the wood goes in from the landmark's board (its add button takes it off the board), whose upgrade
            // button then upgrades.
            var building = TerrainBuildingManager.Ins.GetTerrainBuilding(1);
            LandmarkStart.Tap(building.gameObject, () => TouchScreen.Find(Board + "obj_BtnAdd") != null, "the landmark's board offered no add");
            Assert.Equal("0/1", UI.TerrainBuildingUpgradeBoard.Ins.txt_RawMaterialNum.text);
            LandmarkStart.Tap(TouchScreen.Find(Board + "obj_BtnAdd"), () => TouchScreen.Find(Board + "obj_Btnpgrade") != null, "the wood never went in");
            Assert.Equal("1/1", UI.TerrainBuildingUpgradeBoard.Ins.txt_RawMaterialNum.text);
            Assert.Null(wood.gameItemInfo.CurrentGridItem);
            LandmarkStart.Tap(TouchScreen.Find(Board + "obj_Btnpgrade"), () => UI.TerrainBuildingUpgradeSuccessDialog.Ins != null && LandmarkStart.Info.Star == 1, "the upgrade never showed its success");
            Assert.True(building.obj_LevelBuildings[1].activeSelf);

            IslandStart.Restart();
            Assert.Equal(1, LandmarkStart.Info.Star);
            Assert.True(TerrainBuildingManager.Ins.GetTerrainBuilding(1).obj_LevelBuildings[1].activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
