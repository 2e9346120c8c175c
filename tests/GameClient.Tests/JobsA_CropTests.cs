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
        private readonly JobsAWorld _w = new JobsAWorld(JobsAWorld.VipTable("0,0,0,0,0,0,0,0,0,0,0,0", "1,100,0,0,0,0,25,0,0,0,0,0"), "Player", "Shop", "VIP");

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Crop_FinishedWithDiamonds_IsReadyNow()
        {
            _w.Ui();
            var go = new GameObject("Crop");
            go.SetActive(false);
            var crop = go.AddComponent<CropCorn>();
            crop.goodsInfo = new GoodsInfo { NextFinishTime = DateTime.Now.ToTimeStamp() + 100 };
            _w.Give(ItemType.Diamond, 5);

            SpeedCropWindow.Show(crop, 100f);
            SpeedCropWindow.Ins.ClickOnConfirm();
            Assert.Equal(3, _w.Diamond);
            Assert.True(crop.goodsInfo.NextFinishTime <= DateTime.Now.ToTimeStamp());
            UnityEngine.Object.DestroyImmediate(go);
        }

        [Fact]
        public void CropGrowTime_IsDividedByTheVipBonus_RoundedUp()
        {
            _w.Vip(0);
            Assert.Equal(100, _w.Client.VIP.CalcVIPGrowTime(100));
            _w.Vip(1);
            Assert.Equal(80, _w.Client.VIP.CalcVIPGrowTime(100));
            Assert.Equal(81, _w.Client.VIP.CalcVIPGrowTime(101));
        }
    }
}
