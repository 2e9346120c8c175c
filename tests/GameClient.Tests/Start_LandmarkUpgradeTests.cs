using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 11: the rebuilt first landmark upgraded with wood: the board's wood piece built by a worker, the
    /// build sped up with diamonds (SpeedBuildWindow), the wood put in, the upgrade bubble tapped; kept after a restart.</summary>
    public class Start_LandmarkUpgradeTests : IDisposable
    {
        const int Wood = 830101;

        [Fact]
        public void TheFirstLandmarkIsUpgradedWithBuiltWood()
        {
            LandmarkStart.BootPastTutorial();
            LandmarkStart.Rebuild();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            Assert.Equal(0, LandmarkStart.Info.Star);

            var wood = GameManager.Ins.AllGridItems.Select(g => g.gridInfo.CurrentItem).First(i => i != null && i.gameItemInfo.goodsInfo.id == Wood);
            var info = wood.gameItemInfo.goodsInfo;
            Assert.False(info.IsBuildFinish);
            LandmarkStart.Tap(wood.gameObject, () => wood.transform.Find("BuildTips(Clone)/NormalBuild") != null, "the wood offered no build");
            LandmarkStart.Tap(wood.transform.Find("BuildTips(Clone)/NormalBuild").gameObject, () => info.IsBuilding && !InputManager.Ins.IsTouchOnUI, "the wood was never built");
            LandmarkStart.Tap(wood.gameObject, () => UI.SpeedBuildWindow.Ins != null, "no speed-up window");
            long diamonds = IslandStart.Diamonds;
            LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/SpeedBuildWindow(Clone)/NormalSpeedUp/BtnDiamond"), () => info.IsBuildFinish && !InputManager.Ins.IsTouchOnUI && UI.ModMenu.Ins.Pages.Peek().Count == 1, "the speed-up never finished the wood");
            Assert.True(IslandStart.Diamonds < diamonds);

            // Built, the wood offers itself to the landmark; put in, the landmark offers its upgrade.
            LandmarkStart.Tap(wood.gameObject, () => wood.transform.Find("PutNPCTips(Clone)/BtnPut") != null, "the built wood offered no put-in");
            var building = TerrainBuildingManager.Ins.GetTerrainBuilding(1);
            LandmarkStart.Tap(wood.transform.Find("PutNPCTips(Clone)/BtnPut").gameObject, () => building.obj_UpgradeBubble.obj_BubbleBtnUpgrade.activeInHierarchy, "the wood never went in");
            LandmarkStart.Tap(building.obj_UpgradeBubble.obj_BubbleBtnUpgrade, () => UI.TerrainBuildingUpgradeSuccessDialog.Ins != null && LandmarkStart.Info.Star == 1, "the upgrade never showed its success");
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
