using System;
using System.Collections.Generic;
using UI;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 70: props fill the five prop slots.</summary>
    [Collection("Engine")]
    public class JobsD_BagTests : IDisposable
    {
        private const string ItemCols = "ID,Name,Item_type,Desc,Img";
        private readonly HandBuiltDWorld _w = new HandBuiltDWorld(string.Join(",",
                HandBuiltClient.Tab("Land2Item", ItemCols, "2001;\"Wood\";2;\"\"", "3001;\"P1\";3;\"\"", "3002;\"P2\";3;\"\"",
                    "3003;\"P3\";3;\"\"", "3004;\"P4\";3;\"\"", "3005;\"P5\";3;\"\"", "3006;\"P6\";3;\"\""),
                HandBuiltClient.Tab("Land2Task", "ID,Task_class,Map_id,Reward,Conditions", "1;1;1;\"1,2001,5\";\"11\"", "2;2;1;\"1,2001,1\";\"12\""),
                HandBuiltClient.Tab("Land2Conditions", "ID,Con_type,Con_max,Record,Task_id,Type_par",
                    "11;3;3;0;1;\"2001\"", "12;3;4;1;2;\"2001\"")),
            "SubItem", "SubBag", "SubTask");

        public JobsD_BagTests()
        {
            _w.Managers();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Bag_FirstPickupMarksNew_PropsTakeFiveSlotsOnce_ConsumeRefusesWhatIsMissing()
        {
            var bag = _w.Client.SubBag;
            bag.AddItem(3001);
            Assert.True(bag[3001].redHot);
            Assert.Contains(3001, bag.historyItemGet);
            bag.AddItem(3001);
            for (int id = 3002; id <= 3006; id++) bag.AddItem(id);

            var slots = _w.Client.SubIsland.CurPropList;
            Assert.Equal(5, slots.Count);
            Assert.Equal(3001, slots[0].Data.Id);
            Assert.Equal(3005, slots[4].Data.Id);
            Assert.False(_w.Client.SubIsland.CheckPropList(3006));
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

    /// <summary>Job 68: fishing spends bait, lands a fish after enough pulls, and gives the guaranteed fish on its catch.</summary>
    [Collection("Engine")]
    public class JobsD_FishingTests : IDisposable
    {
        private readonly HandBuiltDWorld _w = new HandBuiltDWorld(string.Join(",",
                HandBuiltClient.Tab("Land2Item", "ID,Name,Item_type,Desc,Img", "5001;\"Bait\";5;\"\"", "4101;\"Gold fish\";6;\"\"", "4102;\"Carp\";6;\"\""),
                HandBuiltClient.Tab("Fish", "ID,Fish_GameAreaInit,Star,Weight,Length,Guaranteed_Times",
                    "4101;3000;3;\"1,2\";\"1,2\";\"3\"", "4102;3000;1;\"1,2\";\"1,2\";\"\""),
                HandBuiltClient.Tab("Bait", "ItemID,Fish_pro", "5001;\"4102,10000\"")),
            c =>
            {
                var special = c.SubIsland.SpecialValueDic;
                special["FishStrainMoveTimeRange"] = "1,2";
                special["FishDetection"] = "10|1";
                special["FishAddPoints"] = "25";
                special["FishStrainMinLength"] = "10";
                special["FishStrainMaxLength"] = "40";
                special["Land2FinishEnergyPoint"] = "5";
            },
            "SubItem", "SubBag", "SubFishing");

        public JobsD_FishingTests()
        {
            _w.Managers();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private SubFishingModule Fishing => _w.Client.SubFishing;

        /// <summary>Casts, then pulls the given number of times on the float; the catch or null.</summary>
        private Fish.SubFishData Cast(int pulls)
        {
            Assert.True(Fishing.PreStartFish());
            Fishing.StartFish();
            for (int i = 0; i < pulls; i++) Fishing.FishingHit();
            Fish.SubFishData caught = null;
            Fishing.EndFish((fish, first) => caught = fish);
            return caught;
        }

        [Fact]
        public void Fishing_NeedsBait_LandsAfterFourPulls_ThirdCatchIsTheGuaranteedFish()
        {
            Assert.False(Fishing.PreStartFish());
            Fishing.currentBaitId = 5001;
            Assert.False(Fishing.PreStartFish());

            _w.Client.SubBag.AddItem(5001, 4);
            bool first = false;
            Assert.True(Fishing.PreStartFish());
            Assert.Equal(3, _w.Client.SubBag.GetSubitemCount(5001));
            Fishing.StartFish();
            Assert.False(Fishing.CheckFishFailed(0));
            for (int i = 0; i < 4; i++) Fishing.FishingHit();
            Fish.SubFishData caught = null;
            Fishing.EndFish((fish, isFirst) => { caught = fish; first = isFirst; });
            Assert.Equal(4102, caught.Id);
            Assert.True(first);
            Assert.Equal(1, _w.Client.SubBag.GetSubitemCount(4102));

            Assert.True(Fishing.PreStartFish());
            Fishing.StartFish();
            Fishing.FishingHit();
            Assert.True(Fishing.CheckFishFailed(9));
            Fishing.EndFish((fish, isFirst) => caught = fish);
            Assert.Null(caught);
            Assert.Equal(1, _w.Client.SubBag.GetSubitemCount(4102));

            Assert.Equal(4102, Cast(4).Id);
            Assert.Equal(4101, Cast(4).Id);
            Assert.Equal(0, _w.Client.SubBag.GetSubitemCount(5001));
        }
    }

    /// <summary>Job 66: the bonfire workshop queue: two products at once, only the first cooks, a finished one waits to be collected.</summary>
    [Collection("Engine")]
    public class JobsD_BonfireTests : IDisposable
    {
        private readonly HandBuiltDWorld _w = new HandBuiltDWorld(
            HandBuiltClient.Tab("Land2Item", "ID,Name,Item_type,Desc,Img,Time", "6001;\"Bread\";2;\"\";0;60", "6002;\"Soup\";2;\"\";0;120"),
            "SubItem");

        public JobsD_BonfireTests()
        {
            _w.Managers();
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void TwoSlots_OnlyTheFirstCooks_FinishingItStartsTheNextAndWaitsForCollection()
        {
            var island = _w.Client.SubIsland;
            Assert.Equal(0, island.GetValidProduceSlotIndex());
            var bread = new ProduceInfo(0, "fire", new SubItemAmount(6001, 1));
            island.AddProduce(bread);
            Assert.InRange(bread.EndTime - UI.TimeUtil.Timestamp, 59, 60);

            Assert.Equal(1, island.GetValidProduceSlotIndex());
            var soup = new ProduceInfo(1, "fire", new SubItemAmount(6002, 1));
            island.AddProduce(soup);
            Assert.Equal(0, soup.EndTime);
            Assert.Equal(-1, island.GetValidProduceSlotIndex());

            bread.ForceProduceDone();
            Assert.Contains(bread, island.NotRewardedProducts);
            Assert.True(island.firstProduceDone);
            Assert.InRange(soup.EndTime - UI.TimeUtil.Timestamp, 119, 120);
            Assert.Same(soup, island.GetCurrentProduceInfo(1));
            Assert.Equal(0, island.GetValidProduceSlotIndex());
        }
    }

    /// <summary>Job 67: giving an NPC an item from the bag raises its satisfaction; a full NPC or an empty bag refuses.</summary>
    [Collection("Engine")]
    public class JobsD_NpcSatisfactionTests : IDisposable
    {
        private readonly HandBuiltDWorld _w = new HandBuiltDWorld(
            HandBuiltClient.Tab("Land2Item", "ID,Name,Item_type,Desc,Img,Satisfaction", "7001;\"Cake\";2;\"\";0;15"),
            "SubItem", "SubBag", "SubTask");

        public JobsD_NpcSatisfactionTests()
        {
            _w.Managers();
            _w.Build<Game.UtilityNode>();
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
            _w.Client.SubBag.AddItem(7001, 1);

            // The dialog lists the bag's gifts from its row prefab, whose flying icon is an image.
            var dialog = _w.Build<BuildSatisfyDialog>();
            var rowPrefab = _w.Build<SubSatisfactionItem>();
            rowPrefab.flyIconPrefab.AddComponent<UnityEngine.UI.Image>();
            dialog.itemPrefab = rowPrefab.gameObject;
            dialog.OnUIShow(7);
            var gift = dialog.content.GetComponentInChildren<SubSatisfactionItem>();
            gift.OnClick();
            Assert.Equal(65, npc.Satisfaction);
            Assert.Equal(0, _w.Client.SubBag.GetSubitemCount(7001));

            gift.OnClick();
            Assert.Equal(65, npc.Satisfaction);

            npc.Satisfaction = 100;
            _w.Client.SubBag.AddItem(7001, 1);
            gift.OnClick();
            Assert.Equal(1, _w.Client.SubBag.GetSubitemCount(7001));
            Assert.Equal(100, npc.Satisfaction);
        }
    }
}
