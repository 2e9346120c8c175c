using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;

namespace GameClient.Tests
{
    public class AuthSaveDataTests
    {
        [Fact]
        public void EveryAuthMessage_HasADescriptorThatLoads()
        {
            var types = typeof(Auth.PbData).Assembly.GetTypes()
                .Where(t => t.Namespace == "Auth" && typeof(IMessage).IsAssignableFrom(t)).ToList();
            Assert.NotEmpty(types);
            foreach (var t in types)
            {
                var descriptor = (MessageDescriptor)t.GetProperty("Descriptor").GetValue(null);
                Assert.Same(t, descriptor.ClrType);
            }
        }

        // Messages filled the way TheTreeOfWorldModule and MergeForestGameModule fill them, packed
        // into PbData under their module keys as Client does, then read back as Client and the
        // modules read them.
        [Fact]
        public void ModuleMessages_SurviveThePbDataRoundTrip()
        {
            var tree = new Auth.PbWTTask { CurVer = "1.6.0", CurScore = 12, CurEndTime = 1700000000L, IsOpened = true };
            var progress = new Auth.PbCurrentInfo();
            progress.Infos.Add(new Dictionary<int, int> { { 101, 3 } });
            tree.WT.Add(101, progress);
            tree.ColSta.Add(1);
            tree.RankingDataAfterSettle[2] = 40;

            var board = new Auth.PbMergeForestGame
            {
                Grids = { new Dictionary<int, Auth.PbGrids> { { 5, new Auth.PbGrids { Grid = true, Index = 5, UID = 9 } } } },
                Items =
                {
                    new Auth.PbGameItem
                    {
                        UID = 9, Id = 1001, NowIndex = 5, PosX = -1,
                        GoodsInfo = new Auth.PbGood { ChopTimes = -1, Rewards = { 7, 8 }, GrassTime = 2.5f },
                        OtherUIds = { 10, 11 },
                    },
                },
                HumanOwned = { new[] { 1, 0, 0, 1, 0, 0, 0, 0 } },
                IsHaveWorldTree = true,
            };

            var data = new Auth.PbData();
            data.Datas.Add("WTTask", tree.ToByteString());
            data.Datas.Add("MergeForestGame", board.ToByteString());

            var loaded = new Auth.PbData();
            loaded.MergeFrom(data.ToByteArray());

            Assert.True(loaded.Datas.TryGetValue("WTTask", out var treeBytes));
            var tree2 = new Auth.PbWTTask();
            tree2.MergeFrom(treeBytes);
            Assert.Equal(tree, tree2);
            Assert.Equal(3, tree2.WT[101].Infos[101]);

            Assert.True(loaded.Datas.TryGetValue("MergeForestGame", out var boardBytes));
            var board2 = new Auth.PbMergeForestGame();
            board2.MergeFrom(boardBytes);
            Assert.Equal(board, board2);
            Assert.Equal(-1, board2.Items[0].GoodsInfo.ChopTimes);
            Assert.Equal(new[] { 7, 8 }, board2.Items[0].GoodsInfo.Rewards);
            Assert.Equal(9, board2.Grids[5].UID);
        }
    }
}
