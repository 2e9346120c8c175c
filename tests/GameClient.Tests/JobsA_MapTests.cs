/*
 * Drives two map unlock paths through the client's own hooks: a tap on a locked area that is
 * refused with a tip, and a VIP area opened through its lock dialog. Each class builds a
 * JobsAWorld in a field initializer and disposes it, so every test starts from a fresh world.
 */
using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The map's error path: an area stays locked until the fog of the area before is lifted (the opening by
    /// level and keys: Start_AreaTests).</summary>
    [Collection("Engine")]
    public class JobsA_MapTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly MergeForestGameModule _forest;

        public JobsA_MapTests()
        {
            _forest = _w.Client.MergeForest;
            // Area 1 goes into the unlocked areas but not into allUnlockFogArea, so its fog is
            // still on when area 2 is tapped.
            _forest.allUnlockArea.Add(GridArea.Area1);
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private static void TapLock(GridArea area)
        {
            MapLockCondModule.ClickAreaMapEvent.Trigger((int)area, true, false);
        }

        [Fact]
        public void Area_StaysLockedUntilTheFogOfTheAreaBeforeIsCleared()
        {
            // Level 9 keeps the level from being what blocks the tap. The refusal then has to come
            // from area 1's fog, and it shows as the lock-state tip in CommonTip.
            _w.Client.Experience.NowLevel = 9;
            TapLock(GridArea.Area2);
            Assert.DoesNotContain(GridArea.Area2, _forest.allUnlockArea);
            Assert.Equal(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT"), CommonTip.Ins.Content.text.Trim());
        }
    }

    /// <summary>A VIP area is free from VIP 6 (bought with diamonds: Start_VipAreaTests).</summary>
    [Collection("Engine")]
    public class JobsA_VipAreaTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly MapVipLandClick _map;

        public JobsA_VipAreaTests()
        {
            // Field initializers run before this body, so the world and its scene already exist
            // when FindObjectOfType looks for the map handler.
            _map = Object.FindObjectOfType<MapVipLandClick>();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void VipArea_IsFreeFromVipSix()
        {
            _w.Vip(6);
            long diamonds = _w.Diamond;
            _map.OnTapVipArea(990);
            Assert.True(VipAreaLockDialog.Ins._btnVip.activeSelf);
            VipAreaLockDialog.Ins.BuyClick(990);
            Assert.Contains(GridArea.Area990, _w.Client.MergeForest.allUnlockFogArea);
            // Diamonds read before the tap must match afterwards: at VIP 6 the area opens at no
            // cost.
            Assert.Equal(diamonds, _w.Diamond);
        }
    }
}
