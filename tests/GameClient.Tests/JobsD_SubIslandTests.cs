using System;
using System.Collections.Generic;
using UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The bag's rules past the bar (Start_SubIslandTests puts the pickaxe on it from the start): a first pickup is
    /// marked new; consuming refuses what the bag lacks.</summary>
    [Collection("Engine")]
    public class JobsD_BagTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Bag_FirstPickupMarksNew_ConsumeRefusesWhatIsMissing()
        {
            var bag = _w.Client.SubBag;
            bag.AddItem(3001);
            Assert.True(bag[3001].redHot);
            Assert.Contains(3001, bag.historyItemGet);
            bag.AddItem(3001);
            Assert.Equal(2, bag.GetSubitemCount(3001));

            var need = new List<SubItemAmount> { new SubItemAmount(3001, 3) };
            Assert.False(bag.HasEnoughSubMeterial(need));
            bag.ConsumeItem(need);
            Assert.Equal(2, bag.GetSubitemCount(3001));
            need[0].Amount = 2;
            Assert.True(bag.HasEnoughSubMeterial(need));
            bag.ConsumeItem(need);
            Assert.Equal(0, bag.GetSubitemCount(3001));
        }
    }

    /// <summary>The fishing rules past a catch (Start_SubIslandTests lands one from the start): a cast that can no longer
    /// reach the goal spends its worm and lands nothing; every fifth catch is the carp (Fish 4101, Guaranteed_Times 5),
    /// which the worm (Bait 5001) otherwise gives only 7 times in 10.</summary>
    [Collection("Engine")]
    public class JobsD_FishingTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        private SubFishingModule Fishing => _w.Client.SubFishing;

        /// <summary>Casts, then pulls the given number of times on the float (ten make the goal); the catch or null.</summary>
        private Fish.SubFishData Cast(int pulls)
        {
            Assert.True(Fishing.PreStartFish());
            Fishing.StartFish();
            for (int i = 0; i < pulls; i++)
            {
                Fishing.FishingHit();
            }
            Fish.SubFishData caught = null;
            Fishing.EndFish((fish, first) => caught = fish);
            return caught;
        }

        [Fact]
        public void ACastShortOfPullsLandsNothing_EveryFifthCatchIsTheGuaranteedFish()
        {
            var bag = _w.Client.SubBag;
            Fishing.currentBaitId = 5001;
            bag.AddItem(5001, 51 - bag.GetSubitemCount(5001));

            Assert.True(Fishing.PreStartFish());
            Fishing.StartFish();
            Fishing.FishingHit();
            Assert.True(Fishing.CheckFishFailed(Fishing.maxCheckCount - 1));
            Fish.SubFishData caught = null;
            Fishing.EndFish((fish, first) => caught = fish);
            Assert.Null(caught);
            Assert.Equal(50, bag.GetSubitemCount(5001));

            for (int round = 0; round < 10; round++)
            {
                for (int i = 0; i < 4; i++)
                {
                    Assert.Contains(Cast(10).Id, new[] { 4101, 4102 });
                }
                Assert.Equal(4101, Cast(10).Id);
            }
            Assert.Equal(0, bag.GetSubitemCount(5001));
        }
    }
}
