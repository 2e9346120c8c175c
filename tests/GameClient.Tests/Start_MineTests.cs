using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The first mine (in area 2) tapped on the board: repaired by a worker, sped up with diamonds
    /// (MineralSpeedCampDialog), worked a round for energy, its output dropped on the board; a round with too
    /// little energy opens the energy shop; kept after a restart.</summary>
    public class Start_MineTests : IDisposable
    {
        const string Mine = "MineralDepManager/mineralDepNode";

        static MineralDepInfo Info => Client.Ins.MineralDep.MineralDepInfo[0];
        static int Stamina => Client.Ins.Player._strength.NowValue;
        static int Pieces => GameManager.Ins.AllGridItems.Count(g => g.gridInfo.CurrentItem != null);

        static GameObject Find(string path) => TouchScreen.Find(path);

        [Fact]
        public void TheMineIsRepaired_SpedUp_AndWorked_ItsOutputDropped()
        {
            LandmarkStart.BootPastTutorial();
            // The mine stands in area 2: its fog (area 1's lifted by the set-up) lifted as the keys lift it (MapStepTwo).
            foreach (var area in new[] { GridArea.Area2 })
            {
                Client.Ins.MergeForest.allUnlockArea.Add(area);
                Client.Ins.MergeForest.allUnlockFogArea.Add(area);
                Client.Ins.MergeForest.RefreshBlockGridLockState((int)area);
            }
            Assert.True(StartWorld.Wait(() => Info.MineralDepState == MineralDepState.UnLock), "the mine stayed locked");
            LandmarkStart.Tap(Find(Mine), () => Find(Mine + "/BuildTips(Clone)/NormalBuild") != null, "the mine's tap offered no repair");
            LandmarkStart.Tap(Find(Mine + "/BuildTips(Clone)/NormalBuild"), () => Info.MineralDepState == MineralDepState.Repair, "the repair never started");
            Assert.NotNull(Find(Mine + "/WorkerPerfab(Clone)"));

            // Tapped while repairing, the mine offers to finish it with diamonds.
            LandmarkStart.Tap(Find(Mine), () => MineralSpeedCampDialog.Ins != null, "no speed-up dialog");
            long diamonds = IslandStart.Diamonds;
            LandmarkStart.Tap(Find("Canvas/GameArea/SafeArea/Menu/Group/MineralSpeedCampDialog(Clone)/Normal/BtnBuy"), () => Info.MineralDepState == MineralDepState.Mining && MineralSpeedCampDialog.Ins == null, "the speed-up never finished the repair");
            Assert.True(IslandStart.Diamonds < diamonds);

            // A round of work: its energy, a worker, then the output waits on the mine and drops on a tap.
            int stamina = Stamina;
            LandmarkStart.Tap(Find(Mine), () => Find(Mine + "/ChopTips(Clone)/NoTime") != null, "no work offered");
            LandmarkStart.Tap(Find(Mine + "/ChopTips(Clone)/NoTime"), () => Info.MineralDepState == MineralDepState.Reward, "the round never ended");
            Assert.Equal(stamina - 2, Stamina);
            Assert.Equal(1, Info.CutTimes);
            int output = Info.RewardItemID.Count(id => id != 0), pieces = Pieces;
            Assert.True(output > 0);
            LandmarkStart.Tap(Find(Mine), () => Info.MineralDepState == MineralDepState.Mining, "the output never dropped");
            Assert.Equal(pieces + output, Pieces);

            // The next round with too little energy opens the energy shop and leaves the mine as it was.
            Client.Ins.Physical.GuideNoEnoughPhysical = 2;
            Assert.True(Client.Ins.Player.SpendEnergy(Stamina - 1));
            LandmarkStart.Tap(Find(Mine), () => Find(Mine + "/ChopTips(Clone)/NoTime") != null, "no work offered");
            LandmarkStart.Tap(Find(Mine + "/ChopTips(Clone)/NoTime"), () => PhysicalShopDialog.Ins != null, "no energy shop");
            Assert.Equal(MineralDepState.Mining, Info.MineralDepState);
            Assert.Equal(1, Info.CutTimes);

            IslandStart.Restart();
            Assert.Equal(MineralDepState.Mining, Info.MineralDepState);
            Assert.Equal(1, Info.CutTimes);
            Assert.Equal(1, Info.ClearTimes);
            Assert.True(Find(Mine + "/UnLockMineral") != null);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
