/*
 * Tests landmark 5 of the shipped tables and the crafting queue and delivery orders at landmark 2.
 * Landmark 5 must be unlocked, given its materials and rebuilt, in that order, before its star
 * asks for a material or its character's orders can run. Every class builds its world through
 * JobsALandmark.World.
 */
using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// Landmarks and the orders of the characters living in them, on the shipped landmark 5: character
    /// 8904 lives there; its stars ask for wood 830102, 830103, 830104; it opens orders 5-8.
    /// </summary>
    internal static class JobsALandmark
    {
        public static JobsAWorld World()
        {
            var w = new JobsAWorld();
            // Starting at VIP 0 makes the VIP-dependent limits begin at their base values.
            w.Vip(0);
            return w;
        }
    }

    /// <summary>Rebuilding and upgrading a landmark.</summary>
    [Collection("Engine")]
    public class JobsA_LandmarkTests : System.IDisposable
    {
        private readonly JobsAWorld _w = JobsALandmark.World();

        public JobsA_LandmarkTests()
        {
            // The landmark guide was played on an earlier landmark.
            _w.Client.Guide.Guide29.IsEnd = true;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void Landmark_TakesOnlyTheMaterialOfItsCurrentStar_OnceEach()
        {
            var buildings = _w.Client.TerrainBuilding;
            var landmark = buildings.GetTerrainBuildingInfo(5);
            // A locked landmark asks for no material.
            Assert.False(landmark.IsCurrentNeedMaterial(0));

            buildings.UnlockBuilding(5);
            buildings.AddRawMaterialNum(landmark);
            buildings.RebuildBuilding(5);
            // After unlocking, adding materials and rebuilding, the current star asks for its
            // first material, 830102, and not for its second.
            Assert.True(landmark.IsCurrentNeedMaterial(0));
            Assert.False(landmark.IsCurrentNeedMaterial(1));
            // After a second AddRawMaterialNum, slot 0 is no longer wanted, and 830102 is not left
            // in PutInWoodID.
            buildings.AddRawMaterialNum(landmark);
            Assert.False(landmark.IsCurrentNeedMaterial(0));
            Assert.DoesNotContain(830102, buildings.PutInWoodID);
        }
    }

    /// <summary>A character's order: deliver, cook, eat.</summary>
    [Collection("Engine")]
    public class JobsA_OrderTests : System.IDisposable
    {
        private readonly JobsAWorld _w = JobsALandmark.World();
        private readonly OrderCharacterInfo _cook;

        public JobsA_OrderTests()
        {
            var buildings = _w.Client.TerrainBuilding;
            buildings.UnlockBuilding(5);
            buildings.AddRawMaterialNum(buildings.GetTerrainBuildingInfo(5));
            buildings.RebuildBuilding(5);
            _cook = _w.Client.Order.GetOrederCharacterInfo(8904);
            // Order 5 is the first of the orders that landmark 5 opens.
            _cook.OrderID = 5;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        [Fact]
        public void OrderTime_MonthCardThenVipCutIt()
        {
            // With the month card the order takes 420 seconds and is marked as sped up by VIP. The
            // times are compared to three decimal places.
            _w.Client.Shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime + 3600;
            _cook.StartMakeOrder();
            Assert.Equal(420f, _cook.OrderTime, 3);
            Assert.True(_cook.HasSpeedUpByVIP);

            // VIP 5 cuts the order time to 336 seconds, which is 420 / 1.25.
            _w.Vip(5);
            _cook.StartMakeOrder();
            Assert.Equal(336f, _cook.OrderTime, 3);
        }
    }

    /// <summary>Crafting queues and delivery orders at a landmark.</summary>
    [Collection("Engine")]
    public class JobsA_LandmarkProcessTests : System.IDisposable
    {
        private readonly JobsAWorld _w = JobsALandmark.World();

        public void Dispose()
        {
            _w.Dispose();
        }

        /// <summary>
        /// Returns false once landmark 2's queue is full.
        /// </summary>
        private bool Queue()
        {
            // A wood piece as the GM panel puts one on the board.
            return _w.Client.TerrainBuilding.AddMaterial(2, GameManager.Ins.SpawnItemForGMConsole(830101));
        }

        [Fact]
        public void Processing_QueuedItemsAreCraftedOneAtATime_AndSpeedUpFinishesTheFirst()
        {
            var buildings = _w.Client.TerrainBuilding;
            // With nothing queued there is nothing to speed up.
            Assert.False(buildings.CheckCanSpeedUp(2));
            Assert.True(Queue());
            Assert.True(Queue());
            Assert.True(buildings.CheckCanSpeedUp(2));
            // Both queued items sit under one ProcessInfos entry, and the refreshed finish time
            // lies in the future.
            Assert.Equal(2, buildings.ProcessInfos[2].ProcessID.Count);
            Assert.True(buildings.RefreshTimeData(2) > System.DateTime.Now.ToTimeStamp());

            // Without a time argument, FinishProcess completes the first item. That puts two
            // pieces 19 into CollectID and leaves one item queued.
            buildings.FinishProcess(2);
            Assert.Equal(new[] { 19, 19 }, buildings.CollectID);
            Assert.Single(buildings.ProcessInfos[2].ProcessID);

            long start = buildings.ProcessInfos[2].StartProcessTime;
            // With seconds given, FinishProcess moves StartProcessTime back by that amount. 3600
            // outlasts the last item, so it finishes, its entry is removed, and CollectID holds 4.
            buildings.FinishProcess(2, 120);
            Assert.Equal(start - 120, buildings.ProcessInfos[2].StartProcessTime);
            buildings.FinishProcess(2, 3600);
            Assert.False(buildings.ProcessInfos.ContainsKey(2));
            Assert.Equal(4, buildings.CollectID.Count);
        }

        [Fact]
        public void Processing_HoldsThreeItems_FourFromVipFive_FiveFromVipSeven()
        {
            // The base capacity is 3, and VIP 5 and VIP 7 each add exactly one more place.
            for (int i = 0; i < 3; i++) Assert.True(Queue());
            Assert.False(Queue());
            _w.Vip(5);
            Assert.True(Queue());
            Assert.False(Queue());
            _w.Vip(7);
            Assert.True(Queue());
            Assert.False(Queue());
        }

        [Fact]
        public void Deliveries_ThreeOrders_TheirStarsCappedByVip_RefreshDealsNewOnes()
        {
            var buildings = _w.Client.TerrainBuilding;
            // There are three delivery orders, and a later call returns the same list object.
            var orders = buildings.GetOrderInfos();
            Assert.Equal(3, orders.Count);
            Assert.Same(orders, buildings.GetOrderInfos());

            int maxStar = 0;
            // In a hundred refreshes at VIP 0, no order goes above 3 stars.
            for (int i = 0; i < 100; i++)
                foreach (var o in buildings.GetRefreshOrderInfos()) maxStar = System.Math.Max(maxStar, o.OrderID);
            Assert.Equal(3, maxStar);

            // At VIP 7 the highest order seen reaches 5 stars.
            _w.Vip(7);
            for (int i = 0; i < 100; i++)
                foreach (var o in buildings.GetRefreshOrderInfos()) maxStar = System.Math.Max(maxStar, o.OrderID);
            Assert.Equal(5, maxStar);
        }
    }
}
