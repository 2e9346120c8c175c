/*
 * Tests that the VIP bonus divides crop growth time, rounded up. VIP 0 leaves 100 as it is, and
 * VIP 5 turns 100 into 80 and 101 into 81, since 101 / 1.25 = 80.8.
 */
using System;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The VIP growth speed (finishing growth with diamonds: Start_BoardCropTests).</summary>
    [Collection("Engine")]
    public class JobsA_CropTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void CropGrowTime_IsDividedByTheVipBonus_RoundedUp()
        {
            _w.Vip(0);
            Assert.Equal(100, _w.Client.VIP.CalcVIPGrowTime(100));
            _w.Vip(5);
            Assert.Equal(80, _w.Client.VIP.CalcVIPGrowTime(100));
            Assert.Equal(81, _w.Client.VIP.CalcVIPGrowTime(101));
        }
    }
}
