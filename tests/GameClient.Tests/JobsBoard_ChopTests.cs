using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 2 on a built board: a tree piece's own tap, the chop button, the worker's round, the drops.</summary>
    [Collection("Engine")]
    public class JobsBoard_ChopTests : System.IDisposable
    {
        private const string Tables = @"
            ""CutAct"": [[""Type"", ""CutTimes"", ""Actpoint"", ""ClearTime"", ""ClearReward"", ""Exp"", ""NumMin"", ""NumMax"", ""CutReward""],
                [8201, 1, 2, 0, 500, 0, ""2"", ""2"", ""400""], [8201, 2, 2, 0, 500, 0, ""1"", ""1"", ""400""]],
            ""Rewards"": [[""RewardID"", ""Probability"", ""ItemID"", ""ItemAmount"", ""UnlockLevel""], [400, 100, 7001, 1, 1]],";

        private readonly JobsBoardWorld _b = new JobsBoardWorld(Tables +
            HandBuiltAWorld.MergeItemTable(@"""TreeMine"", 820101, ""Tree"", 1, 1, 2, 11, 0, 0, 0, 0, 0, 0, 0, 0",
                @"""MaterialWood"", 7001, ""Wood1"", 1, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0") + "," + JobsBoardWorld.Sprites(820101, 7001),
            new (int, int, int, int, string)[] { (102, (int)MergeForestItemType.TreeMine, 820101, 1, @"{""CollectTimes"":2,""ChopTimes"":2}") },
            "Player", "Shop", "VIP", "MergeForest", "Book", "Guide", "Tasks", "Experience", "Reward", "Worker", "Physical");

        public void Dispose()
        {
            _b.Dispose();
        }

        [Fact]
        public void Tree_TappedAndChopped_SpendsEnergyAndAWorker_ThenDropsItsRewardsOnTheBoard()
        {
            var player = _b.Client.Player;
            player._strength = new Strength(true, 100, 60);
            player._strength.SetValue(8);
            _b.Client.Worker.InitWokers();
            var tree = _b.At(102);

            _b.Tap(102);
            // The chop bar the tap showed (its prefab "TipsPrefab/ChopTips"), under the tree.
            tree.GetComponentInChildren<ChopTips>().OnClickChop();
            // A tree's first rounds (one star) cost 5 energy, whatever its CutAct row says.
            Assert.Equal(3, (int)player.GetStamina());
            Assert.Equal(1, _b.Client.Worker.worksQuene.Count);

            TestClient.Pump(() => _b.Client.Worker.worksQuene.Count == 2);
            _b.Tap(102);
            int wood = 0;
            foreach (var grid in _b.Board.AllGridItems)
                if (grid.gridInfo.CurrentItem != null && grid.gridInfo.CurrentItem.gameItemInfo.ID == 7001) wood++;
            Assert.Equal(2, wood);
            Assert.Equal(1, tree.goods.goodsInfo.LeftChopTimes);
        }
    }
}
