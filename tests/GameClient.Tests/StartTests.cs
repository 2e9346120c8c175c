using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// The start path (boot, hot-fix part and bundles; visitor login; save and cloud sync):
    /// ModMenu → ModUpdate → Client.Init → CheckClientUpdate → QuickLogin → TileScene → MainDialog,
    /// against the server stand-in; then the client's 120 s upload sends the save through Storage.*,
    /// and a new install on the same device loads it back from the server; one more with the debug switch
    /// UseLocalData starts from its local files only, never from the server's save.
    /// </summary>
    public class Start_BootTests : IDisposable
    {
        [Fact]
        public void BootsToTheMainScreenAndTheSaveRoundTripsThroughTheServer()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");

            Client client = Client.Ins;
            Assert.Equal("TileScene", SceneManager.GetActiveScene().name);
            Assert.True(client.TileSceneProgress >= 100);
            Assert.NotNull(client.Update.GetAssetBundleFromDic(7));
            Assert.NotNull(Util.GALTAVIOUtil.GetType("UI", "PreviewLock"));
            Assert.Same(HotUpdate.Ins.hotFixAssembly, Util.GALTAVIOUtil.GetType("UI", "PreviewLock").Assembly);
            int id = client.Player.ID;
            Assert.Equal(id, GameServer.Store.S.Logins["udid:" + client.Native.GetDeviceID()]);

            ItemData gold = client.Item.FindItemByType(ItemType.Gold);
            gold.ChangeAmount(123);
            long saved = gold.NowAmount;
            // Tasks (a main task's counter, a circular task given), the book's first-find reward and
            // purchase count, the side island's shop offer and a stage's pickup timer.
            TaskEvent.EventOnCreatPiece.Trigger(1101);
            TaskEvent.EventOnCreatPiece.Trigger(1101);
            client.Tasks.GetCircularTask(1);
            client.Book.SaveHadGoodsID(1101);
            client.Book.HadGoodsItems[1101].IsGetReward = true;
            client.Book.HadGoodsItems[1101].BuyCounts = 2;
            client.SubExShopItem.SubExItemInfos.Add(0, new global::SubItem.SubExItemInfo(
                new System.Collections.Generic.List<System.Collections.Generic.List<int>> { new System.Collections.Generic.List<int> { 101, 5 } },
                new System.Collections.Generic.List<int> { 3001, 1 }, true));
            client.SubChooseLevel.RevivingItemDic[1] = new System.Collections.Generic.SortedDictionary<int, RevivingItemInfoBase>
            {
                [3001] = new MerchantRevivingInfo(3001, 4102444800, false),
            };
            client.SetAndSaveLocalUploadTime(client.SubChooseLevel);
            // Auto-fill turned off (a false the save leaves out).
            client.Game.IsAutoFillX = false;
            Func<string, byte[]> serverSave = kind => { lock (GameServer.Store.Lock) return GameServer.Store.ReadBlob(id, kind) ?? new byte[0]; };
            byte[] before = serverSave("GameData"), beforeRim = serverSave("ViceIsland");
            Assert.True(StartWorld.Wait(() => !System.Linq.Enumerable.SequenceEqual(serverSave("GameData"), before) &&
                                              !System.Linq.Enumerable.SequenceEqual(serverSave("ViceIsland"), beforeRim), 1f), "no save reached the server");

            string device = client.Native.GetDeviceID();
            StartWorld.Quit();

            // A new install on the same device (a fresh data folder with only the device's id) loads the server's save.
            Func<string> newInstall = () =>
            {
                string fresh = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-client");
                System.IO.Directory.CreateDirectory(fresh);
                System.IO.File.WriteAllText(System.IO.Path.Combine(fresh, "native_device_id"), device);
                return fresh;
            };
            StartWorld.Boot(newInstall());
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            client = Client.Ins;
            Assert.Equal(id, client.Player.ID);
            Assert.Equal(saved, (long)client.Item.FindItemByType(ItemType.Gold).NowAmount);
            Assert.Equal("2/3", client.Tasks.GetTaskInfo(1).ProgressStr);
            Assert.Equal(TaskState.Doing, client.Tasks.GetCircularTaskInfo(101).State);
            Assert.True(client.Book.HadGoodsItems[1101].IsGetReward);
            Assert.Equal(2, client.Book.HadGoodsItems[1101].BuyCounts);
            Assert.True(client.SubExShopItem.SubExItemInfos[0].IsExchange);
            Assert.Equal(new[] { 3001, 1 }, client.SubExShopItem.SubExItemInfos[0].ChangeReward);
            Assert.Equal(4102444800, client.SubChooseLevel.RevivingItemDic[1][3001].endTime);
            Assert.False(client.Game.IsAutoFillX);
            StartWorld.Quit();

            // With the switch, another new install keeps the table's first amount, not the server's save.
            StartWorld.Boot(newInstall());
            XPlugin.Security.PlayerPrefsAES.SetBool("UseLocalData", true);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed a third time");
            Assert.Equal(id, Client.Ins.Player.ID);
            ItemData local = Client.Ins.Item.FindItemByType(ItemType.Gold);
            Assert.Equal((long)local.InitAmount, (long)local.NowAmount);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Boot: a second start takes its bundles from its cache; a new HotFix.dll.bytes on the server (another
    /// MD5) is downloaded and loaded.</summary>
    public class Start_HotFixTests : IDisposable
    {
        [Fact]
        public void ASecondStartKeepsItsBundlesAndTakesANewHotFix()
        {
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-hotfix");
            StartWorld.Boot(data);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            string dll = System.IO.Path.Combine(Application.persistentDataPath, "HotFix", "HotFix.dll.bytes");
            string bundle = System.IO.Path.Combine(Application.persistentDataPath, "IOS", "main1");
            byte[] first = System.IO.File.ReadAllBytes(dll);
            DateTime bundleTime = System.IO.File.GetLastWriteTimeUtc(bundle);
            StartWorld.Quit();

            // The server's CDN gets another build of the hot-fix part.
            string cdn = System.IO.Path.Combine(data, "cdn");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(cdn, "HotFix", "IOS"));
            byte[] next = new byte[first.Length + 1];
            first.CopyTo(next, 0);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(cdn, "HotFix", "IOS", "HotFix.dll.bytes"), next);
            GameServer.Program.CdnDir = cdn;
            StartWorld.Boot(data);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.Equal(next, System.IO.File.ReadAllBytes(dll));
            Assert.Same(HotUpdate.Ins.hotFixAssembly, Util.GALTAVIOUtil.GetType("UI", "PreviewLock").Assembly);
            Assert.Equal(bundleTime, System.IO.File.GetLastWriteTimeUtc(bundle));
        }

        public void Dispose()
        {
            GameServer.Program.CdnDir = null;
            StartWorld.Quit();
        }
    }

    /// <summary>The start's commands, as a player types them: the screen shows the main screen's HUD with each
    /// object's path; a tap on its diamond shop button opens the diamond shop over it.</summary>
    public class Start_CommandsTests : IDisposable
    {
        [Fact]
        public void ATapOnTheShopButtonThatTheScreenShowsOpensTheShop()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            const string button = "Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/diamond/Dimonds";
            Assert.Contains(button + "  [button]", Run("screen"));

            Run("tap " + button);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && XUI.SingleUiBehaviour<DiamondShopDialog>.Ins != null), "no shop opened");
            Assert.Contains("\n  Canvas/GameArea/SafeArea/Menu/Group/DiamondShopDialog(Clone)\n", Run("screen Canvas/GameArea/SafeArea/Menu/Group"));
        }

        static string Run(string command)
        {
            var output = new System.IO.StringWriter();
            Start.Commands.Run(command, output);
            return output.ToString();
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
