using System;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Job 64: exploring the side island: only obstacles bordering the hero's open ground can be cut; breaking one opens the way to the next.</summary>
    [Collection("Engine")]
    public class JobsF_ExploreTests : IDisposable
    {
        // A bush (1: needs destroying) in front at x 1 and another behind it at x 3.
        private readonly JobsFIsland _map = new JobsFIsland(
            new[] { "101;\"Bush\";1;0;5;0;0;0;1;\"0,0,0\";\"\";\"\"" }, new[] { "o1;101;1", "o2;101;3" });

        public void Dispose()
        {
            _map.Dispose();
        }

        [Fact]
        public void FrontObstacleIsCuttable_TheOneBehindHidden_BreakingTheFrontOpensTheNext()
        {
            var island = _map.Island;
            Assert.Equal(ObstacleState.CanCut, island.GetObstacleInfo("o1").CurrentState);
            Assert.True(island.ObstacleBaseDic["o1"].gameObject.activeSelf);
            Assert.Equal(ObstacleState.Hide, island.GetObstacleInfo("o2").CurrentState);
            Assert.False(island.ObstacleBaseDic["o2"].gameObject.activeSelf);

            // The hero's labour ends on the front bush.
            island.ObstacleBaseDic["o1"].Break();

            Assert.Null(island.GetActiveObstacleInfo("o1"));
            Assert.Contains("o1", island.RemovedObstacleInfos.Keys);
            Assert.False(island.upMap.HasTile(new Vector3Int(1, 0, 0)));
            Assert.False(island.CellHasObstacle(new Vector3Int(1, 0, 0)));
            Assert.Equal(ObstacleState.CanCut, island.GetObstacleInfo("o2").CurrentState);
            Assert.True(island.ObstacleBaseDic["o2"].gameObject.activeSelf);
            Assert.False(island.CellHasCloud(new Vector3Int(3, 0, 0)));
        }

        [Fact]
        public void Taps_HiddenIgnored_FirstShowsTheCost_SecondSendsTheHeroToDig_ThenStaminaIsSpent()
        {
            _map.Hero();
            var island = _map.Island;
            var player = _map.W.Client.SubPlayer;
            int stamina = player.GetStamina();

            island.ClickBuild("o2");
            Assert.Equal("-1", island.lastClick);
            Assert.Null(island.oldTips);

            island.ClickBuild("o1");
            Assert.Equal("o1", island.lastClick);
            Assert.NotNull(island.oldTips);
            Assert.Equal(stamina, player.GetStamina());

            island.ClickBuild("o1");
            Assert.True(island.lockAction);
            TestClient.Pump(() => island.GetActiveObstacleInfo("o1") == null);
            Assert.Equal(stamina - 5, player.GetStamina());
            Assert.False(island.lockAction);
            Assert.Equal(ObstacleState.CanCut, island.GetObstacleInfo("o2").CurrentState);
        }
    }

    /// <summary>Job 65: repairing a half-broken building spends its materials and turns it into the next building; short materials refuse.</summary>
    [Collection("Engine")]
    public class JobsF_RepairTests : IDisposable
    {
        // A broken hut (2: half build) needing 2 wood becomes the hut 202.
        private readonly JobsFIsland _map = new JobsFIsland(
            new[] { "201;\"Broken hut\";2;0;0;202;0;0;1;\"0,0,0\";\"\";\"2001,2\"", "202;\"Hut\";0;0;0;0;0;0;1;\"0,0,0\";\"\";\"\"" },
            new[] { "h1;201;1" });

        public void Dispose()
        {
            _map.Dispose();
        }

        [Fact]
        public void Repair_NeedsEveryMaterial_ThenSpendsThemAndBecomesTheNextBuilding()
        {
            var island = _map.Island;
            var bag = _map.W.Client.SubBag;
            bag.AddItem(2001, 1);

            var dialog = _map.W.Build<BuildRepairDialog>();
            // The build button's two looks (short, ready) as its prefab holds them.
            new GameObject("short").transform.SetParent(dialog.buildBtnState.transform, false);
            new GameObject("ready").transform.SetParent(dialog.buildBtnState.transform, false);
            dialog.OnUIShow("h1", 1f);
            Assert.Equal(0, dialog.buildBtnState.nowState);

            dialog.OnTouchUpgrade();
            Assert.Equal(1, bag.GetSubitemCount(2001));
            Assert.Equal(201, island.GetObstacleInfo("h1").Data.ID);

            bag.AddItem(2001, 1);
            dialog.Fresh();
            Assert.Equal(1, dialog.buildBtnState.nowState);
            dialog.OnTouchUpgrade();

            Assert.Equal(0, bag.GetSubitemCount(2001));
            Assert.Equal(202, island.GetObstacleInfo("h1").Data.ID);
            Assert.Equal(202, island.UpgradedBuild["h1"]);
            Assert.Same(island.ObstacleBaseDic["h1"].gameObject, island.GetCell("h1"));
            Assert.Equal(ObstacleState.CanCut, island.GetObstacleInfo("h1").CurrentState);
        }
    }
}
