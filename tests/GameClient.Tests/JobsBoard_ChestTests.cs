using Game;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 5 on a built board: a chest piece's own tap opens its reward list; confirming drops the pieces.</summary>
    [Collection("Engine")]
    public class JobsBoard_ChestTests : System.IDisposable
    {
        private const string Tables = @"
            ""Box"": [[""BoxID"", ""RewardID"", ""NumMin"", ""NumMax""], [5002, 400, 2, 2]],
            ""Rewards"": [[""RewardID"", ""Probability"", ""ItemID"", ""ItemAmount"", ""UnlockLevel""], [400, 100, 7001, 1, 1]],";

        private readonly JobsBoardWorld _b = new JobsBoardWorld(Tables +
            HandBuiltAWorld.MergeItemTable(@"""BoxTreasure"", 5002, ""Box"", 2, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0",
                @"""MaterialWood"", 7001, ""Wood1"", 1, 3, 0, 11, 0, 0, 0, 0, 0, 0, 0, 0") + "," + JobsBoardWorld.Sprites(5002, 7001),
            new (int, int, int, int, string)[] { (102, (int)MergeForestItemType.BoxTreasure, 5002, 2, null) },
            "Player", "Shop", "VIP", "MergeForest", "Book", "Guide", "Tasks", "Experience", "Reward", "Box", "PassCardModule");

        public void Dispose()
        {
            _b.Dispose();
        }

        [Fact]
        public void Chest_TappedAndConfirmed_LeavesTheBoardForItsRewardPieces()
        {
            // The dialog prefab's reward row (its stand-in holds a blank object there): an icon.
            var dialog = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/BoxRewardDialog").GetComponent<UI.BoxRewardDialog>();
            dialog.ItemPrefab.AddComponent<UI.RewardItem>().Icon = dialog.ItemPrefab.AddComponent<UnityEngine.UI.Image>();

            _b.Tap(102);
            Assert.NotNull(UI.BoxRewardDialog.Ins);

            UI.BoxRewardDialog.Ins.ClickOnConfirm();
            TestClient.Pump(() => _b.At(102) == null || _b.At(102).gameItemInfo.ID != 5002);
            int wood = 0, chests = 0;
            foreach (var grid in _b.Board.AllGridItems)
            {
                var piece = grid.gridInfo.CurrentItem;
                if (piece != null && piece.gameItemInfo.ID == 7001) wood++;
                if (piece != null && piece.gameItemInfo.ID == 5002) chests++;
            }
            Assert.Equal(2, wood);
            Assert.Equal(0, chests);
        }
    }
}
