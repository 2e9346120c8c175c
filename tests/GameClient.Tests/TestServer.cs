using System;
using System.Net.Http;
using System.Text;
using XPlugin.Data.Json;

namespace GameClient.Tests
{
    /// <summary>
    /// The game server stand-in the start tests run (StartWorld.Server) and the requests the tests make to it.
    /// </summary>
    internal static class TestServer
    {
        static readonly HttpClient s_Http = new HttpClient();

        public static string Url => StartWorld.Server;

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

        /// <summary>
        /// The server's shelf with these products added: (id, product type, payload) (the test's own shelf;
        /// the store never pays), and the client's product list refreshed from it.
        /// </summary>
        public static void Sell(Client client, params (int id, string type, string payload)[] products)
        {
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
