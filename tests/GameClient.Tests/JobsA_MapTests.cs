using Game;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 6: unlocking areas by level (tap on an area's lock icon, TileScene's MapLockCondManager and
    /// markers); the shipped MapLockCond opens area 1 from level 3 for one key and area 2 from level 5 for two.</summary>
    [Collection("Engine")]
    public class JobsA_MapTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly MergeForestGameModule _forest;

        public JobsA_MapTests()
        {
            _forest = _w.Client.MergeForest;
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
        public void Area_UnlocksOnTapOnceThePlayerHasItsLevel()
        {
            _forest.allUnlockFogArea.Add(GridArea.Area1);
            _w.Client.Experience.NowLevel = 4;
            TapLock(GridArea.Area2);
            Assert.DoesNotContain(GridArea.Area2, _forest.allUnlockArea);

            _w.Client.Experience.NowLevel = 5;
            TapLock(GridArea.Area2);
            Assert.Contains(GridArea.Area2, _forest.allUnlockArea);
            Assert.DoesNotContain(GridArea.Area2, _forest.allUnlockFogArea);
        }

        [Fact]
        public void Fog_OfAnUnlockedAreaLiftsForItsKeys()
        {
            _forest.allUnlockFogArea.Add(GridArea.Area1);
            _w.Client.Experience.NowLevel = 9;
            TapLock(GridArea.Area2);
            Assert.Contains(GridArea.Area2, _forest.allUnlockArea);

            _w.Give(ItemType.CurrencyKey, 1);
            TapLock(GridArea.Area2);
            Assert.DoesNotContain(GridArea.Area2, _forest.allUnlockFogArea);

            _w.Give(ItemType.CurrencyKey, 2);
            TapLock(GridArea.Area2);
            Assert.Contains(GridArea.Area2, _forest.allUnlockFogArea);
            TestClient.Pump(() => _w.Client.Player.Relic == 1);
        }

        [Fact]
        public void Area_StaysLockedUntilTheFogOfTheAreaBeforeIsCleared()
        {
            _w.Client.Experience.NowLevel = 9;
            TapLock(GridArea.Area2);
            Assert.DoesNotContain(GridArea.Area2, _forest.allUnlockArea);
            Assert.Equal(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT"), CommonTip.Ins.Content.text.Trim());
        }
    }

    /// <summary>Job 7: VIP areas (bought with diamonds, free from VIP 6).</summary>
    [Collection("Engine")]
    public class JobsA_VipAreaTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly MapVipLandClick _map;

        public JobsA_VipAreaTests()
        {
            _map = Object.FindObjectOfType<MapVipLandClick>();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void VipArea_BoughtWithDiamonds_LiftsItsFog()
        {
            _w.Vip(2);
            _w.Give(ItemType.Diamond, 800);
            long diamonds = _w.Diamond;
            _map.OnTapVipArea(990);
            Assert.True(VipAreaLockDialog.Ins._btnDiamond.activeSelf);

            VipAreaLockDialog.Ins.BuyClick(990);
            Assert.Equal(diamonds - 768, _w.Diamond);
            Assert.Contains(GridArea.Area990, _w.Client.MergeForest.allUnlockFogArea);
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
            Assert.Equal(diamonds, _w.Diamond);
        }
    }
}
