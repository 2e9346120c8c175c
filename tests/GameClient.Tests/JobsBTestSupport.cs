using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    /// <summary>
    /// Shared by the JobsB tests: the home tables, a player's home on the server, and the client logged in
    /// there with the scene objects its requests use.
    /// </summary>
    internal static class JobsB
    {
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
                TestClient.Tab("VIP", VipCols, "0;0;0;0;0;0;0;0;0;50;0"),
                TestClient.Tab("SpecialValue", "Key,Value", "\"VIPDailyFree\";1"),
                TestClient.Tab("Room", "ID,Wall,UnlockLevel,DecoratePosID", "1;\"11|12\";1;\"101|102\""),
                TestClient.Tab("DecoratePos", "ID,DefaultItem,UnlockLevel,UnlockStrength,UnlockWall", "101;1;1;0;\"11|0\"", "102;2;1;0;\"\""),
                TestClient.Tab("DecorateItem", DecorateCols, "1;0;0;10;3;0;1;0;-1", "2;0;0;20;4;0;1;0;-1",
                    "3;0;0;30;5;0;2;0;5101;0;0;10", "4;0;0;40;5;0;1;0;5101;0;0;10", "5;0;0;50;5;0;1;0;5101;0;0;10",
                    "6;0;0;10;0;0;1;0;-1;0;0;0;0;\"100|50\";\"1|0\""),
                TestClient.Tab("TrimItem", TrimCols, "1100001;1;1;0;0;0;5;2;1;0;-1"),
                TestClient.Tab("HomeLevel", LevelCols, "1;100;0;0;0;0;3", "2;200;0;0;0;0;4"));
            Client.Ins.VIP.InitData(db, new JObject(), null);
            Client.Ins.Player.Me.VipLevel = new VIPLevel(0);
            Client.Ins.Home.InitData(db, new JObject(), null);
            Client.Ins.Home.InitJson(JObject.Parse("{\"NewCoverOldHomeExp\":false}"));
        }

        /// <summary>The home and VIP modules read from the shipped config DB (Data.json), the player at VIP 0.</summary>
        public static void InitShippedHome()
        {
            var db = TestClient.Db(System.IO.File.ReadAllText(ShippedData()));
            Client.Ins.VIP.InitData(db, new JObject(), null);
            Client.Ins.Player.Me.VipLevel = new VIPLevel(0);
            Client.Ins.Home.InitData(db, new JObject(), null);
            Client.Ins.Home.InitJson(JObject.Parse("{\"NewCoverOldHomeExp\":false}"));
        }

        public static JsonLiteDB ShippedDb()
        {
            return TestClient.Db(System.IO.File.ReadAllText(ShippedData()));
        }

        static string ShippedData([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), "..", "..", "Assets", "_Client", "sources", "Data.json");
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
            return TestServer.Login(Client.Ins, name);
        }

        static readonly List<GameObject> s_SceneObjects = new List<GameObject>();

        /// <summary>Removes the scene objects LoginClient made.</summary>
        public static void Logout()
        {
            foreach (var go in s_SceneObjects) UnityEngine.Object.DestroyImmediate(go);
            s_SceneObjects.Clear();
        }
    }
}
