using System;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The map's locked areas opened by their markers' taps (MapTopTipManager's tags), past area 1
    /// (the tutorial's key opened it): area 2 from level 5, its fog lifted for two keys, which shows area 3's marker;
    /// area 3's fog lifted starts the wood guide. Kept after a restart.</summary>
    public class Start_AreaTests : IDisposable
    {
        static MergeForestGameModule Forest => Client.Ins.MergeForest;

        /// <summary>Area n's marker tag (0 character, 1 level, 2 keys, 3 home level).</summary>
        internal static GameObject Tag(int area, int tag) => MapTopTipManager.Ins.mapIndex[area - 1].transform.GetChild(tag).gameObject;

        /// <summary>The exp of merges until the level is reached (flying from the map's markers, else from), each
        /// level-up's dialog closed as the player closes it.</summary>
        internal static void Reach(int level, Transform from = null)
        {
            while (Client.Ins.Experience.NowLevel < level)
            {
                int now = Client.Ins.Experience.NowLevel;
                Client.Ins.Experience.ExpFly(Client.Ins.Experience.NextLevelExp(), from ?? MapTopTipManager.Ins.transform);
                Assert.True(IslandStart.Shows(() => Client.Ins.Experience.NowLevel > now && UI.ModMenu.Ins.Pages.Peek().Count == 1 && Client.Ins.DialogQueue.queueCount == 0), "no level " + (now + 1));
            }
        }

        /// <summary>A marker's tag tapped, and a second for what the tap opens.</summary>
        internal static void Tap(GameObject tag)
        {
            TouchScreen.Tap(tag);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            StartWorld.Pump(() => false, 30);
        }

        [Fact]
        public void AreasOpenByLevelTheirFogLiftsForKeys()
        {
            LandmarkStart.BootPastTutorial();
            Assert.Equal(1, Client.Ins.Experience.NowLevel);
            // Area 1 was opened by the tutorial's key (the set-up); area 2's marker shows.
            Assert.Contains(GridArea.Area1, Forest.allUnlockFogArea);
            Assert.False(MapTopTipManager.Ins.mapIndex[0].activeSelf);
            Assert.True(Tag(2, 1).activeInHierarchy);

            // Below level 5 the tap leaves area 2 locked.
            Tap(Tag(2, 1));
            Assert.DoesNotContain(GridArea.Area2, Forest.allUnlockArea);

            // Area 2 asks level 5 and two keys; once open, area 3's marker shows.
            Reach(5);
            Tap(Tag(2, 1));
            Assert.Contains(GridArea.Area2, Forest.allUnlockArea);
            Assert.True(Tag(2, 2).activeInHierarchy);
            Assert.False(Tag(2, 1).activeSelf);

            // With no key the fog stays.
            Tap(Tag(2, 2));
            Assert.DoesNotContain(GridArea.Area2, Forest.allUnlockFogArea);

            Client.Ins.Player.AddRelic(3);
            Tap(Tag(2, 2));
            Assert.True(StartWorld.Wait(() => Client.Ins.Player.Relic == 1 && !MapTopTipManager.Ins.mapIndex[1].activeSelf), "the fog of area 2 never lifted");
            Assert.Contains(GridArea.Area2, Forest.allUnlockFogArea);
            Assert.True(MapTopTipManager.Ins.mapIndex[2].activeSelf);

            // Area 3 opened starts the wood guide: its Wood_1 dragged as the hand shows merges the five into two Wood_2.
            Reach(7);
            Client.Ins.Guide.Guide6.IsEnd = false; // the set-up ended every guide; a player meets this one here
            Tap(Tag(3, 1));
            Client.Ins.Player.AddRelic(2);
            Tap(Tag(3, 2));
            Assert.True(StartWorld.Wait(() => Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 5 && GuideHand.Ins != null && Client.Ins.Player.Relic == 0), "the wood guide never started");
            Item wood = GameManager.Ins.AllGridItems[586].gridInfo.CurrentItem;
            TouchScreen.Drag(wood.gameObject, GameManager.Ins.AllGridItems[636].gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && Client.Ins.Guide.Guide6.Step > 0), "the guide's drag never merged the wood");
            Assert.Equal(2, GameManager.Ins.AllGridItems[636].gridInfo.CurrentItem.gameItemInfo.Level);

            IslandStart.Restart();
            Assert.Contains(GridArea.Area2, Forest.allUnlockFogArea);
            Assert.Contains(GridArea.Area3, Forest.allUnlockFogArea);
            Assert.Equal(0, Client.Ins.Player.Relic);
            Assert.Equal(7, Client.Ins.Experience.NowLevel);
            Assert.Equal(2, GameManager.Ins.AllGridItems[636].gridInfo.CurrentItem.gameItemInfo.Level);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
