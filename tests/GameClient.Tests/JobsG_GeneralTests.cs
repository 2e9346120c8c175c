using System;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 77: the rate-us dialog waits in the dialog queue; five stars (preset) and a tap on its button open the store page and close it.</summary>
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

            TouchScreen.Tap(dialog.BtnLike.gameObject);
            TestClient.Pump(() => UnityEngine.Object.FindObjectOfType<RateUsDialog>() == null);
            Assert.Equal(1, System.Linq.Enumerable.Sum(ModMenu.Ins.Pages, p => p.Count));
        }
    }
}
