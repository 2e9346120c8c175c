using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    /// <summary>
    /// Sections D-F set-up: a TestClient whose named modules are fed one config DB as Client.StartInit
    /// does (InitData, then Ready), then each given an empty save through InitJson.
    /// </summary>
    internal sealed class JobsDWorld : IDisposable
    {
        public const string ItemTable = @"""Item"": [[""ItemType"", ""ID"", ""ItemID"", ""InitAmount"", ""MaxAmount"", ""DPrice"", ""Name""],
            [1, 1, 1, 0, 9999999, 0, ""Gold""], [2, 2, 2, 0, 9999999, 0, ""Diamond""], [5, 5, 5, 0, 9999999, 0, ""Exp""]]";

        public const string VipCols = "Level,Exp,VitalityBagADD,VitalityUpLimitADD,BuildSpeedUp,ProcessingSpeedUp,FruitFinishSpeedUp,OrderSpeedUp,ExtraBuyVitalityNum,ManorProsperityBoost,FriendUpLimitADD";

        public readonly TestClient Test;
        public readonly JsonLiteDB Db;
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly System.Threading.SynchronizationContext _context;

        public JobsDWorld(string tables, params string[] modules) : this(tables, null, modules)
        {
        }

        /// <summary>before: what the start gives the modules ahead of their InitData (e.g. SpecialValue keys).</summary>
        public JobsDWorld(string tables, Action<Client> before, params string[] modules)
        {
            _context = System.Threading.SynchronizationContext.Current;
            EngineHost.Init(System.IO.Path.Combine(RepoDir(), "Assets"), null);
            ActivityModule.RemoverAllActivity();
            Test = new TestClient();
            before?.Invoke(Test.Client);
            Db = TestClient.Db("{" + ItemTable + (string.IsNullOrEmpty(tables) ? "" : "," + tables) + "}");
            var mods = new List<BaseModule>();
            foreach (var name in new[] { "Item" }.Concat(modules))
            {
                var mod = (BaseModule)typeof(Client).GetField(name).GetValue(Test.Client);
                mod.InitData(Db, new JObject(), () => { });
                mods.Add(mod);
            }
            foreach (var mod in mods) mod.Ready();
        }

        public Client Client => Test.Client;

        private static string RepoDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), "..", ".."));
        }

        /// <summary>The first scene's singletons the dialogs and modules call (Utility, AudioManager, EffectManager, ModTip, ModTask, ModMenu).</summary>
        public void Managers()
        {
            foreach (var type in new[] { "GameClient.Utility", "UI.AudioManager", "FX.EffectManager", "UI.ModTip", "ModTask" })
                _objects.Add(EngineHost.Build(type, type));
            // The dialog stack only: its Start (the whole game start) never runs.
            var menu = EngineHost.Build("ModMenu", "UI.ModMenu");
            menu.GetComponent<UI.ModMenu>().enabled = false;
            _objects.Add(menu);
            // The flying reward icon of the effect pool, as its prefab holds it.
            var icon = FX.EffectManager.Ins.UIPool.itemImg;
            if (icon.GetComponent<UnityEngine.UI.Image>() == null) icon.AddComponent<UnityEngine.UI.Image>();
            if (icon.GetComponent<CanvasGroup>() == null) icon.AddComponent<CanvasGroup>();
        }

        public long Diamond => Client.Item.FindItemByType(ItemType.Diamond).NowAmount;
        public long Gold => Client.Item.FindItemByType(ItemType.Gold).NowAmount;

        public void Give(ItemType type, int amount)
        {
            Client.Item.FindItemByType(type).ChangeAmount(amount);
        }

        /// <summary>A live object built the way a prefab file is (references filled with placeholders).</summary>
        public T Build<T>() where T : Component
        {
            var go = EngineHost.Build(typeof(T).Name, typeof(T).FullName);
            _objects.Add(go);
            return go.GetComponent<T>();
        }

        public void Dispose()
        {
            foreach (var go in _objects)
                if (go != null) UnityEngine.Object.DestroyImmediate(go);
            ActivityModule.RemoverAllActivity();
            Test.Dispose();
            // Modules' waits for an initialised client (e.g. discount products) end on this frame.
            EngineHost.Tick(0f);
            // The test runner's own context comes back for what runs after the test.
            System.Threading.SynchronizationContext.SetSynchronizationContext(_context);
        }

        /// <summary>"Name":[[cols],[row]...]; a row shorter than the header is padded with 0.</summary>
        public static string Tab(string name, string cols, params string[] rows)
        {
            var names = cols.Split(',');
            var sb = new StringBuilder("\"" + name + "\":[[" + string.Join(",", names.Select(c => "\"" + c + "\"")) + "]");
            foreach (var row in rows)
            {
                var cells = row.Length == 0 ? new List<string>() : row.Split(';').ToList();
                while (cells.Count < names.Length) cells.Add("0");
                sb.Append(",[" + string.Join(",", cells) + "]");
            }
            return sb.Append("]").ToString();
        }

        // ---- game server stand-in, started once in-process on a free port ----

        static int s_Port;

        public static string ServerUrl
        {
            get
            {
                if (s_Port == 0)
                {
                    var l = new TcpListener(IPAddress.Loopback, 0);
                    l.Start();
                    int port = ((IPEndPoint)l.LocalEndpoint).Port;
                    l.Stop();
                    var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jobsD-server-" + port);
                    new Thread(() => GameServer.Program.Main(new[] { "--port", port.ToString(), "--data", data })) { IsBackground = true }.Start();
                    for (int i = 0; i < 200 && s_Port == 0; i++)
                    {
                        try { using (new TcpClient("127.0.0.1", port)) s_Port = port; }
                        catch (SocketException) { Thread.Sleep(25); }
                    }
                }
                return "http://127.0.0.1:" + s_Port;
            }
        }

        static readonly HttpClient s_Http = new HttpClient();

        /// <summary>A raw request to the server (e.g. its Admin.* calls); returns the whole reply (R, E, C).</summary>
        public static JObject Post(string action, string json = "{}", string token = null)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, ServerUrl + "/" + action.Replace(".", "/"))
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            if (token != null) msg.Headers.Add("token", token);
            return JObject.Parse(s_Http.SendAsync(msg).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Points the client at the server and logs it in as a new visitor (its own module keeps the token).</summary>
        public void Login(string name)
        {
            Client.Config = new ClientConfig { ServerURL = ServerUrl };
            Client.NewNetWork.InitData(null, new JObject(), null);
            var udid = name + Guid.NewGuid().ToString("N");
            var me = Post("User.Login", "{\"udid\":\"" + udid + "\",\"data\":{\"type\":\"visitor\",\"name\":\"" + name + "\"}}")["R"];
            Client.Player.Me.ID = me["id"].AsInt();
            Client.Player.Me.Name = name;
            Client.Player.Me.Token = me["token"].AsString();
        }

        static bool s_Native;

        /// <summary>
        /// The native plugin stand-in (a device with no store account) behind the client's Native module,
        /// and the server selling one product of the given type (the test's own shelf; the store never pays).
        /// </summary>
        public void Sell(int id, string productType, string payload = "[[2,100]]")
        {
            if (!s_Native)
            {
                s_Native = true;
                try
                {
                    System.Runtime.InteropServices.NativeLibrary.SetDllImportResolver(typeof(Client).Assembly, (n, a, p) =>
                        n == "__Internal" ? System.Runtime.InteropServices.NativeLibrary.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "lib__Internal.so")) : IntPtr.Zero);
                }
                catch (InvalidOperationException)
                {
                    // Another test set the same resolver already.
                }
            }
            bool inited = false;
            Client.Native.InitData(null, new JObject(), () => inited = true);
            Pump(() => inited);
            lock (GameServer.Store.Lock)
            {
                var products = GameServer.Store.S.Products;
                for (int i = products.Count - 1; i >= 0; i--)
                    if ((int)products[i]["id"] == id) products.RemoveAt(i);
                products.Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\":" + id + ",\"name\":\"p" + id + "\",\"payload\":" + payload +
                    ",\"info\":{\"ptype\":\"" + productType + "\",\"name\":\"p\",\"desc\":\"\",\"img\":\"\"},\"usPrice\":1.99,\"cnPrice\":12,\"appStoreID\":\"p" + id + "\",\"order\":" + id + "}"));
            }
            bool listed = false;
            Client.IAP.UpdateProducts(() => listed = true);
            Pump(() => listed);
        }

        /// <summary>Runs frames until done() or 10 s.</summary>
        public static void Pump(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("no answer");
                EngineHost.Tick(0.02f);
                Thread.Sleep(2);
            }
        }
    }
}
