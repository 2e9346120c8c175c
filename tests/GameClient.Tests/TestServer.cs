using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using XPlugin.Data.Json;

namespace GameClient.Tests
{
    /// <summary>
    /// The game server stand-in, started once in-process on a free port of 127.0.0.1, the requests the tests
    /// make to it, and the native plugin stand-in ("__Internal", a device with no store account).
    /// </summary>
    internal static class TestServer
    {
        static int s_Port;
        static bool s_Native;
        static readonly HttpClient s_Http = new HttpClient();

        /// <summary>
        /// The server keeps its state in statics, so there is one server per process: one another test
        /// already started is reused rather than a second one reloading that state.
        /// </summary>
        public static string Url => StartWorld.Server;

        static bool Listening(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>A raw request to the server (e.g. its Admin.* calls, or as another player); returns the whole reply (R, E, C).</summary>
        public static JObject Post(string action, string json = "{}", string token = null)
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, Url + "/" + action.Replace(".", "/"))
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            if (token != null) msg.Headers.Add("token", token);
            return JObject.Parse(s_Http.SendAsync(msg).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A new visitor account on the server: its login reply (id, token, ...).</summary>
        public static JObject NewPlayer(string name)
        {
            var udid = name + Guid.NewGuid().ToString("N");
            return Post("User.Login", "{\"udid\":\"" + udid + "\",\"data\":{\"type\":\"visitor\",\"name\":\"" + name + "\"}}")["R"].AsObject();
        }

        /// <summary>Points the client's config at the server and logs it in as a new visitor (its own module keeps the token).</summary>
        public static JObject Login(Client client, string name)
        {
            client.Config = new ClientConfig { ServerURL = Url };
            client.NewNetWork.InitData(null, new JObject(), null);
            var me = NewPlayer(name);
            client.Player.Me.ID = me["id"].AsInt();
            client.Player.Me.Name = name;
            client.Player.Me.Token = me["token"].AsString();
            return me;
        }

        /// <summary>
        /// The native plugin stand-in behind the client's Native module, and the server's shelf holding these
        /// products: (id, product type, payload) (the test's own shelf; the store never pays).
        /// </summary>
        public static void Sell(Client client, params (int id, string type, string payload)[] products)
        {
            if (!s_Native)
            {
                s_Native = true;
                try
                {
                    NativeLibrary.SetDllImportResolver(typeof(Client).Assembly, (n, a, p) =>
                        n == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "lib__Internal.so")) : IntPtr.Zero);
                }
                catch (InvalidOperationException)
                {
                    // Another test (the start's) set the same resolver already.
                }
            }
            bool inited = false;
            client.Native.InitData(null, new JObject(), () => inited = true);
            TestClient.Pump(() => inited);
            lock (GameServer.Store.Lock)
            {
                var shelf = GameServer.Store.S.Products;
                foreach (var p in products)
                {
                    for (int i = shelf.Count - 1; i >= 0; i--)
                        if ((int)shelf[i]["id"] == p.id) shelf.RemoveAt(i);
                    shelf.Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\":" + p.id + ",\"name\":\"p" + p.id + "\",\"payload\":" + p.payload +
                        ",\"info\":{\"ptype\":\"" + p.type + "\",\"name\":\"p\",\"desc\":\"\",\"img\":\"\"},\"usPrice\":1.99,\"cnPrice\":12,\"appStoreID\":\"p" + p.id + "\",\"order\":" + p.id + "}"));
                }
            }
            bool listed = false;
            client.IAP.UpdateProducts(() => listed = true);
            TestClient.Pump(() => listed);
        }
    }
}
