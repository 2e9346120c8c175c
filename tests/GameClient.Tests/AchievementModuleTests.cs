/*
 * Checks that a finished achievement and its progress count survive both save routes, protobuf
 * bytes and JSON. Made builds a module from a one-row table; one copy is changed and saved, and
 * two fresh copies each load that save.
 */
using Xunit;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    public class AchievementModuleTests
    {
        // One achievement: five hints used.
        static AchievementModule Made()
        {
            // The first row names the columns and the second is the only achievement: ID 1, group
            // 1, goal UseHint with goal 5.
            var db = new JsonLiteDB().Load(JObject.Parse("{\"Achievement\":[[\"ID\",\"GroupID\",\"GoalType\",\"Goal\"],[1,1,\"UseHint\",5]]}"));
            var module = new AchievementModule();
            module.InitData(db, new JObject(), null);
            return module;
        }

        [Fact]
        public void AFinishedAchievementAndItsCount_ComeBackFromTheSave()
        {
            var saved = Made();
            saved.GetAchievementInfo(1).IsFinished = true;
            // The key joins goal type and goal; the count is stored encoded and read back through
            // Value.
            saved.AchievementProgress["UseHint_5"] = XPlugin.Security.AntiCheatValue.clong.Encode(5);

            var fromServer = Made();
            fromServer.InitProtobuf(Google.Protobuf.MessageExtensions.ToByteString(saved.ToProtobuf()));
            var fromFile = Made();
            fromFile.InitJson(saved.ToJsonValue());
            // Both load routes must give the same result.
            foreach (var loaded in new[] { fromServer, fromFile })
            {
                Assert.True(loaded.GetAchievementInfo(1).IsFinished);
                Assert.Equal(5L, loaded.AchievementProgress["UseHint_5"].Value);
            }
        }
    }
}
