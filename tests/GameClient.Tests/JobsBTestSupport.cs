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
    /// Shared by the JobsB tests: config tables whose rows may omit trailing columns (read as 0),
    /// the home tables, and the game server stand-in started once in-process on a free port.
    /// </summary>
    internal static class JobsB
    {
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

        public static JsonLiteDB Db(params string[] tables)
        {
            return TestClient.Db("{" + string.Join(",", tables) + "}");
        }

        public const string VipCols = "Level,Exp,VitalityBagADD,VitalityUpLimitADD,BuildSpeedUp,ProcessingSpeedUp,FruitFinishSpeedUp,OrderSpeedUp,ExtraBuyVitalityNum,ManorProsperityBoost,FriendUpLimitADD";
        public const string DecorateCols = "ID,IsBigMap,Thumbnail,Exp,SellPrice,SecondLabel,UnlockLevel,IsVIP,BelongsBox,BuyWithPoints,BuyWithDiamonds,BoxProbability,ShopProbability,BaseScore,Style";
        public const string TrimCols = "ID,SizeX,SizeY,Height,ImageUI,CanRotate,Exp,SellPrice,UnlockLevel,IsVIP,BelongsBox,BuyWithPoints,BuyWithDiamonds,BoxProbability,ShopProbability";
        public const string LevelCols = "ID,MaxExp,Stone,Wood,Flower,IslandLevel,MaxCake,CakeStrength,ShopDiamondItemNum,ShopPointItemNum,UnlockRoom,CakeRewardNumMin,CakeRewardNumMax,LikeRewardNum";

        /// <summary>
        /// VIP 0 with a 50% home-exp boost; room 1 (spots 101, 102; walls 11, 12) from level 1;
        /// furniture 1 (exp 10) and 2 (exp 20); blind-box (5101) furniture 3 (from home level 2), 4 and 5;
        /// furniture 6 scoring 100 (style 1) + 50 (style 0) in design contests; trim 1100001 (exp 5); home levels of 100 and 200 exp with 3 and 4 cakes.
        /// </summary>
        public static void InitHome()
        {
            var db = Db(
                Tab("VIP", VipCols, "0;0;0;0;0;0;0;0;0;50;0"),
                Tab("SpecialValue", "Key,Value", "\"VIPDailyFree\";1"),
                Tab("Room", "ID,Wall,UnlockLevel,DecoratePosID", "1;\"11|12\";1;\"101|102\""),
                Tab("DecoratePos", "ID,DefaultItem,UnlockLevel,UnlockStrength,UnlockWall", "101;1;1;0;\"11|0\"", "102;2;1;0;\"\""),
                Tab("DecorateItem", DecorateCols, "1;0;0;10;3;0;1;0;-1", "2;0;0;20;4;0;1;0;-1",
                    "3;0;0;30;5;0;2;0;5101;0;0;10", "4;0;0;40;5;0;1;0;5101;0;0;10", "5;0;0;50;5;0;1;0;5101;0;0;10",
                    "6;0;0;10;0;0;1;0;-1;0;0;0;0;\"100|50\";\"1|0\""),
                Tab("TrimItem", TrimCols, "1100001;1;1;0;0;0;5;2;1;0;-1"),
                Tab("HomeLevel", LevelCols, "1;100;0;0;0;0;3", "2;200;0;0;0;0;4"));
            Client.Ins.VIP.InitData(db, new JObject(), null);
            Client.Ins.Player.Me.VipLevel = new VIPLevel(0);
            Client.Ins.Home.InitData(db, new JObject(), null);
            Client.Ins.Home.InitJson(JObject.Parse("{\"NewCoverOldHomeExp\":false}"));
        }

        // ---- game server stand-in ----

        static int s_Port;
        static readonly HttpClient s_Http = new HttpClient();

        public static string ServerUrl { get { StartServer(); return "http://127.0.0.1:" + s_Port; } }

        static bool Listening(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// The server keeps its state in statics, so a server another test already started in this
        /// process is reused rather than a second one reloading that state.
        /// </summary>
        static void StartServer()
        {
            if (s_Port != 0) return;
            if (GameServer.Program.Port != 8080 && Listening(GameServer.Program.Port))
            {
                s_Port = GameServer.Program.Port;
                return;
            }
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jobsB-server-" + port);
            new Thread(() => GameServer.Program.Main(new[] { "--port", port.ToString(), "--data", data })) { IsBackground = true }.Start();
            for (int i = 0; i < 200 && !Listening(port); i++) Thread.Sleep(25);
            s_Port = port;
        }

        /// <summary>A raw request to the server as another player; returns the whole reply (R, E, C).</summary>
        public static JObject Post(string action, string token, string json = "{}")
        {
            var msg = new HttpRequestMessage(HttpMethod.Post, ServerUrl + "/" + action.Replace(".", "/"))
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            if (token != null) msg.Headers.Add("token", token);
            var text = s_Http.SendAsync(msg).Result.Content.ReadAsStringAsync().Result;
            return JObject.Parse(text);
        }

        /// <summary>A new visitor account on the server: its login reply (id, token, ...).</summary>
        public static JObject NewPlayer(string name)
        {
            var udid = name + Guid.NewGuid().ToString("N");
            return Post("User.Login", null, "{\"udid\":\"" + udid + "\",\"data\":{\"type\":\"visitor\",\"name\":\"" + name + "\"}}")["R"].AsObject();
        }

        /// <summary>Stores a player's home on the server as the client's upload would leave it.</summary>
        public static void SaveHome(int uid, Auth.PbHome home)
        {
            var map = new GameServer.PbMap();
            map.Entries["Home"] = GameServer.Zip.Deflate(Google.Protobuf.MessageExtensions.ToByteArray(home));
            lock (GameServer.Store.Lock) GameServer.Store.WriteBlob(uid, "HomeData", map.ToBytes());
        }

        /// <summary>Points the client at the server and gives it a new account there (id and token, as a login leaves them).</summary>
        public static JObject LoginClient(string name)
        {
            // The spinner a blocking request shows, wired as its prefab would be, and the
            // scene's Utility (server clock).
            var tip = new GameObject("WaitTip");
            tip.SetActive(false);
            tip.AddComponent<UI.WaitTip>().CanvasGroup = tip.AddComponent<CanvasGroup>();
            tip.SetActive(true);
            s_SceneObjects.Add(tip);
            s_SceneObjects.Add(new GameObject("Utility"));
            s_SceneObjects[s_SceneObjects.Count - 1].AddComponent<Utility>();
            Client.Ins.Config = new ClientConfig { ServerURL = ServerUrl };
            Client.Ins.NewNetWork.InitData(null, new JObject(), null);
            var me = NewPlayer(name);
            Client.Ins.Player.Me.ID = me["id"].AsInt();
            Client.Ins.Player.Me.Name = name;
            Client.Ins.Player.Me.Token = me["token"].AsString();
            return me;
        }

        static readonly List<GameObject> s_SceneObjects = new List<GameObject>();

        /// <summary>Removes the scene objects LoginClient made.</summary>
        public static void Logout()
        {
            foreach (var go in s_SceneObjects) UnityEngine.Object.DestroyImmediate(go);
            s_SceneObjects.Clear();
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
