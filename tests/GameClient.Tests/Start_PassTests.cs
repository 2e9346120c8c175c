using System;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 51: the season pass, shown once map area 6's fog lifts (areas 1-6 opened by their markers' taps,
    /// level and keys given as set-up).</summary>
    public class Start_PassTests : IDisposable
    {
        static MergeForestGameModule Forest => Client.Ins.MergeForest;

        static GameObject Tag(int area, int tag) => MapTopTipManager.Ins.mapIndex[area - 1].transform.GetChild(tag).gameObject;

        static void Reach(int level)
        {
            while (Client.Ins.Experience.NowLevel < level)
            {
                int now = Client.Ins.Experience.NowLevel;
                Client.Ins.Experience.ExpFly(Client.Ins.Experience.NextLevelExp(), MapTopTipManager.Ins.transform);
                Assert.True(IslandStart.Shows(() => Client.Ins.Experience.NowLevel > now && UI.ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "no level " + (now + 1));
            }
        }

        static void Tap(GameObject tag)
        {
            TouchScreen.Tap(tag);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            StartWorld.Pump(() => false, 30);
        }

        /// <summary>Opens areas 1 to 6 in turn: the level tag at the area's level, then its keys for the fog.</summary>
        static void OpenAreasToSix()
        {
            for (int area = 1; area <= 6; area++)
            {
                Client.Ins.MapLockCond.MapLockCondData.TryGetValue(area, out var lockCond);
                Reach(lockCond.Level);
                Tap(Tag(area, 1));
                Assert.Contains((GridArea)area, Forest.allUnlockArea);
                Client.Ins.Player.AddRelic(lockCond.Keys);
                Tap(Tag(area, 2));
                int shown = area;
                Assert.True(IslandStart.Shows(() => Client.Ins.Player.Relic == 0 && !MapTopTipManager.Ins.mapIndex[shown - 1].activeSelf && UI.ModMenu.Ins.Pages.Peek().Count == 1), "the fog of area " + area + " never lifted");
                Assert.Contains((GridArea)area, Forest.allUnlockFogArea);
            }
        }

        [Fact]
        public void PassShowsOnceAreaSixOpens()
        {
            LandmarkStart.BootPastTutorial();
            OpenAreasToSix();
            Assert.True(MapTopTipManager.Ins.mapIndex[6].activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
