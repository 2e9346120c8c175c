using System;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 4: crops (finishing growth with diamonds, VIP growth speed).</summary>
    [Collection("Engine")]
    public class JobsA_CropTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Crop_FinishedWithDiamonds_IsReadyNow()
        {
            // The shipped board's candy crop, growing for 100 s more.
            var crop = GameManager.Ins.AllGridItems[736].gridInfo.CurrentItem.goods;
            crop.goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + 100;
            long diamonds = _w.Diamond;

            SpeedCropWindow.Show(crop, 100f);
            SpeedCropWindow.Ins.ClickOnConfirm();
            Assert.Equal(diamonds - 2, _w.Diamond);
            Assert.True(crop.goodsInfo.NextFinishTime <= DateTime.Now.ToTimeStamp());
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
