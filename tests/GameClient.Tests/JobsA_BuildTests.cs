/*
 * Tests the diamond price of speeding up a build, and when the speed-up window offers an ad
 * instead, using the wood piece in cell 784 of the shipped board. SpeedBuildWindow.Show opens the
 * window for a given finish time. Each check closes it with ModMenu.Ins.Back before the next Show.
 */
using System;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The speed-up price and its ad offer (the speed-up for diamonds: Start_BoardBuildTests).</summary>
    [Collection("Engine")]
    public class JobsA_BuildTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly WoodBuild _build;

        public JobsA_BuildTests()
        {
            // The shipped board's wood piece.
            _build = (WoodBuild)GameManager.Ins.AllGridItems[784].gridInfo.CurrentItem.goods;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void SpeedUpPrice_GrowsWithTheTimeLeft_FirstHalfMinuteFree()
        {
            // The price grows in steps: up to 30 seconds is free, 31 to 74 costs 1, 75 costs 2,
            // 132 costs 3, and an hour costs more than ten minutes.
            Assert.Equal(0, SUtility.DiamonedByLeftTime(30f));
            Assert.Equal(1, SUtility.DiamonedByLeftTime(31f));
            Assert.Equal(1, SUtility.DiamonedByLeftTime(74f));
            Assert.Equal(2, SUtility.DiamonedByLeftTime(75f));
            Assert.Equal(3, SUtility.DiamonedByLeftTime(132f));
            Assert.True(SUtility.DiamonedByLeftTime(3600f) > SUtility.DiamonedByLeftTime(600f));
        }

        [Fact]
        public void SpeedUp_OffersAnAdOnlyWhenNoWorkerIsFreeAndMoreThanTwoMinutesLeft()
        {
            _w.Client.Worker.InitWokers();
            SpeedBuildWindow.Show(_build, DateTime.Now.ToTimeStamp() + 600);
            Assert.True(SpeedBuildWindow.Ins.NormalSpeedUp.gameObject.activeSelf);
            Assert.False(SpeedBuildWindow.Ins.VideoSpeedUp.gameObject.activeSelf);
            ModMenu.Ins.Back();

            // With worksQuene emptied no worker is free, so ten minutes left brings the ad button.
            // With 100 seconds left, under two minutes, the normal button shows.
            _w.Client.Worker.worksQuene.Clear();
            SpeedBuildWindow.Show(_build, DateTime.Now.ToTimeStamp() + 600);
            Assert.True(SpeedBuildWindow.Ins.VideoSpeedUp.gameObject.activeSelf);
            ModMenu.Ins.Back();

            SpeedBuildWindow.Show(_build, DateTime.Now.ToTimeStamp() + 100);
            Assert.True(SpeedBuildWindow.Ins.NormalSpeedUp.gameObject.activeSelf);
        }
    }
}
