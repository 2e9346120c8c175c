using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// The start path (S1 boot, hot-fix part and bundles; S3 visitor login; S6 save and cloud sync):
    /// ModMenu → ModUpdate → Client.Init → CheckClientUpdate → QuickLogin → TileScene → MainDialog,
    /// against the server stand-in; then the client's 120 s upload sends the save through Storage.*,
    /// and the same install, its local save gone, loads it back from the server; a third start with the
    /// debug switch UseLocalData (D6) starts from its local files only, never from the server's save.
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
            Func<byte[]> serverSave = () => { lock (GameServer.Store.Lock) return GameServer.Store.ReadBlob(id, "GameData") ?? new byte[0]; };
            byte[] before = serverSave();
            Assert.True(StartWorld.Wait(() => !System.Linq.Enumerable.SequenceEqual(serverSave(), before), 1f), "no save reached the server");

            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();

            // The same install without its local save (the cache folder) loads the server's.
            System.IO.Directory.Delete(CacheFile.RootDir, true);
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.Equal(id, Client.Ins.Player.ID);
            Assert.Equal(saved, (long)Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount);
            StartWorld.Quit();

            // With the switch and no local files: the table's first amount, not the server's save.
            System.IO.Directory.Delete(CacheFile.RootDir, true);
            StartWorld.Boot(install);
            XPlugin.Security.PlayerPrefsAES.SetBool("UseLocalData", true);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed a third time");
            ItemData local = Client.Ins.Item.FindItemByType(ItemType.Gold);
            Assert.Equal((long)local.InitAmount, (long)local.NowAmount);
        }

        public void Dispose()
        {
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
            const string button = "CanvasNode/ModMenu/MainDialog(Clone)/diamond/Dimond_add";
            Assert.Contains(button + "  [button]", Run("screen"));

            Run("tap " + button);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && XUI.SingleUiBehaviour<DiamondShopDialog>.Ins != null), "no shop opened");
            Assert.Contains("\n  CanvasNode/ModMenu/DiamondShopDialog(Clone)\n", Run("screen CanvasNode/ModMenu"));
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
