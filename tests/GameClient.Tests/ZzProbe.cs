using Xunit;
using Xunit.Abstractions;
namespace GameClient.Tests
{
    public class ZzProbe
    {
        private readonly ITestOutputHelper _o;
        public ZzProbe(ITestOutputHelper o) { _o = o; }
        [Fact]
        public void Probe()
        {
            using (var w = new JobsAWorld())
            {
                var f = w.Client.MergeForest;
                System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + "unlock " + string.Join(",", f.allUnlockArea) + " fog " + string.Join(",", f.allUnlockFogArea));
                System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + "level " + w.Client.Experience.NowLevel + " gold " + w.Gold + " dia " + w.Diamond + " vip " + w.Client.Player.Me.VipLevel.Level);
                System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + "MapLockCondManager " + (Game.MapLockCondManager.Ins != null) + " GameManager " + (Game.GameManager.Ins != null) + " empty " + Game.GameManager.Ins.EmptyGrids.Count);
                System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + "guide " + w.Client.Guide.Guide1.IsActive + " talk " + (UI.TalkGuideDialog.Ins != null) + " menu " + UI.ModMenu.Ins.Count);
                System.IO.File.AppendAllText("/tmp/i25/probe.txt", "\n" + "stamina " + w.Client.Player.GetStamina() + "/" + w.Client.Player.GetMaxStamina());
            }
        }
    }
}
