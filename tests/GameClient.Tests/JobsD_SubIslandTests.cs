using System;
using System.Collections.Generic;
using UI;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 70's rules past the bar (Start_SubIslandTests puts the pickaxe on it from the start): a first pickup is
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

    /// <summary>Job 68's rules past a catch (Start_SubIslandTests lands one from the start): a cast that can no longer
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
            Assert.True(Fishing.CheckFishFailed(9));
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

    /// <summary>Job 66: the bonfire workshop queue: two charcoals (30 s each) at once, only the first burns, a finished one waits to be collected.</summary>
    [Collection("Engine")]
    public class JobsD_BonfireTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TwoSlots_OnlyTheFirstBurns_FinishingItStartsTheNextAndWaitsForCollection()
        {
            var island = _w.Client.SubIsland;
            Assert.Equal(0, island.GetValidProduceSlotIndex());
            var first = new ProduceInfo(0, "fire", new SubItemAmount(201, 1));
            island.AddProduce(first);
            Assert.InRange(first.EndTime - UI.TimeUtil.Timestamp, 29, 30);

            Assert.Equal(1, island.GetValidProduceSlotIndex());
            var second = new ProduceInfo(1, "fire", new SubItemAmount(201, 1));
            island.AddProduce(second);
            Assert.Equal(0, second.EndTime);
            Assert.Equal(-1, island.GetValidProduceSlotIndex());

            first.ForceProduceDone();
            Assert.Contains(first, island.NotRewardedProducts);
            Assert.True(island.firstProduceDone);
            Assert.InRange(second.EndTime - UI.TimeUtil.Timestamp, 29, 30);
            Assert.Same(second, island.GetCurrentProduceInfo(1));
            Assert.Equal(0, island.GetValidProduceSlotIndex());
        }
    }

    /// <summary>Job 67: giving an NPC grass (shipped satisfaction 5) from the bag raises its satisfaction; a full NPC or an empty bag refuses.</summary>
    [Collection("Engine")]
    public class JobsD_NpcSatisfactionTests : IDisposable
    {
        private readonly JobsDWorld _w = new JobsDWorld();

        public JobsD_NpcSatisfactionTests()
        {
            // The island scene's camera, which the dialog stops while it shows.
            _w.Build<SubIslandCamera>();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void GiftRaisesSatisfactionByTheItemsPoints_EmptyBagOrFullNpcRefuses()
        {
            var npc = new Game.NpcInfo(JObject.Parse("{\"Id\":7,\"Rotation\":\"0,0,0,1\",\"Angry\":0,\"Pos\":\"0,0,0\",\"Satisfaction\":50}"));
            _w.Client.SubIsland.NpcInfoList.Add(7, npc);
            var bag = _w.Client.SubBag;
            // One grass, nothing else an NPC takes: the grass is the first row (rows go by amount).
            foreach (var id in _w.Client.SubItem.GetSatisfyItemIdList())
            {
                bag.AddItem(id, -bag.GetSubitemCount(id));
            }
            bag.AddItem(101, 1);

            BuildSatisfyDialog.Show(7);
            SubSatisfactionItem gift = null;
            TestClient.Pump(() => BuildSatisfyDialog.Ins != null && (gift = BuildSatisfyDialog.Ins.content.GetComponentInChildren<SubSatisfactionItem>()) != null);
            gift.OnClick();
            Assert.Equal(55, npc.Satisfaction);
            Assert.Equal(0, bag.GetSubitemCount(101));

            gift.OnClick();
            Assert.Equal(55, npc.Satisfaction);

            npc.Satisfaction = 100;
            bag.AddItem(101, 1);
            gift.OnClick();
            Assert.Equal(1, bag.GetSubitemCount(101));
            Assert.Equal(100, npc.Satisfaction);
        }
    }
}
