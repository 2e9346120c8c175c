/*
 * Tests the ad odds of floating bubbles and the daily limit on colourful stars, each on a fresh
 * JobsAWorld.
 */
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Floating bubbles (which carry an ad) and colourful stars.</summary>
    [Collection("Engine")]
    public class JobsA_FloaterTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Bubbles_FirstOfTheDayCarriesAnAd_ThenAtLeastEveryFourth()
        {
            var floaters = _w.Client.Flotage;
            // FirstCreate set makes the next bubble the day's first, which always carries an ad.
            floaters.FirstCreate = true;
            Assert.True(floaters.GetVideoGoodsBubble());
            Assert.False(floaters.GetVideoGoodsBubble());

            // Over twenty rounds, an ad bubble never needs more than three misses before it, so at
            // the latest every fourth bubble carries one.
            for (int round = 0; round < 20; round++)
            {
                int misses = 0;
                while (!floaters.GetVideoGoodsBubble()) misses++;
                Assert.True(misses <= 3, "misses " + misses);
                // Right after an ad bubble the chance is back to nothing.
                Assert.False(floaters.GetVideoGoodsBubble());
            }
        }

        [Fact]
        public void ColorfulStars_AtMostThreeTapsADay()
        {
            var floaters = _w.Client.Flotage;
            // Only today's count changes between the two checks: two taken today still allow a
            // star, and three stop it.
            floaters.ColorfulStarGotCount = 2;
            floaters.TodayColorfulStarGotCount = 2;
            Assert.True(floaters.CanCreateColorfulStar());
            floaters.TodayColorfulStarGotCount = 3;
            Assert.False(floaters.CanCreateColorfulStar());
        }
    }
}
