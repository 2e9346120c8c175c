using System;
using System.IO;
using System.Reflection;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 77: the rate-us dialog waits in the dialog queue; five stars (preset) open the store page and close it.</summary>
    [Collection("Engine")]
    public class JobsG_RateUsTests : IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void RateUs_WaitsForTheGuideTalk_ThenCommitClosesIt()
        {
            RateUsDialog.Show();
            Assert.Null(UnityEngine.Object.FindObjectOfType<RateUsDialog>());

            _w.EndFirstGuide();
            _w.Client.DialogQueue.TryDequeue();
            var dialog = UnityEngine.Object.FindObjectOfType<RateUsDialog>();
            Assert.NotNull(dialog);
            Assert.True(dialog.BtnLike.enabled);

            dialog.OnClickCommit();
            TestClient.Pump(() => UnityEngine.Object.FindObjectOfType<RateUsDialog>() == null);
            Assert.Equal(1, System.Linq.Enumerable.Sum(ModMenu.Ins.Pages, p => p.Count));
        }
    }

    /// <summary>D2: the GM switches GMPlayer.OpenMonthCardTrial and GMSubIsland.LogMerchantInfo, as the GM panel calls them.</summary>
    [Collection("Engine")]
    public class JobsD2_GmSwitchTests : IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            GMPlayer.OpenMonthCardTrial = false;
            _w.Dispose();
        }

        private static void Call(object panel, string switchName)
        {
            panel.GetType().GetMethod(switchName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);
        }

        [Fact]
        public void OpenMonthCardTrial_OffersTheTrialBeforeTheFourthLoginDay()
        {
            _w.EndFirstGuide();
            // The first 15 minutes' taste of the month card are over, no trial taken yet.
            var shop = _w.Client.Shop;
            shop.isOpenMonthCard = true;
            shop.BMonthCardTrialEnd15Min = SUtility.Stamp_NowDateTime - 60;
            MainDialog.Ins.ShowMonthCardUsed72();
            Assert.True(MonthCardLimitDialog.Ins == null);

            GMPlayer.OpenMonthCardTrial = true;
            MainDialog.Ins.ShowMonthCardUsed72();
            Assert.True(MonthCardLimitDialog.Ins != null);
        }

        [Fact]
        public void LogMerchantInfo_LogsTheIslandsMerchants()
        {
            var log = new StringWriter();
            TextWriter console = Console.Error;
            Console.SetError(log);
            try
            {
                Call(new GMSubIsland(), "LogMerchantInfo");
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.StartsWith("Error: MerchantInfo->", log.ToString());
        }
    }
}
