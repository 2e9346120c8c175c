using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    /// <summary>
    /// Section A set-up: the first scene's singletons and a TestClient whose named modules are fed one
    /// config DB as Client.StartInit does (InitData, then Ready); NewSave gives them an empty save.
    /// </summary>
    internal sealed class JobsAWorld : System.IDisposable
    {
        public const string ItemTable = @"""Item"": [[""ItemType"", ""ID"", ""ItemID"", ""InitAmount"", ""MaxAmount"", ""DPrice"", ""Name""],
            [1, 1, 1, 0, 9999999, 0, ""Gold""], [2, 2, 2, 0, 9999999, 0, ""Diamond""], [3, 3, 3, 0, 9999999, 0, ""Key""],
            [6, 6, 6, 0, 9999999, 0, ""Wood""], [7, 7, 7, 0, 9999999, 0, ""Stone""], [5, 5, 5, 0, 9999999, 0, ""Exp""], [8, 601, 601, 0, 9999999, 0, ""Candy""]]";

        /// <summary>Table VIP: rows give Level, Exp, VitalityBagADD, VitalityUpLimitADD, BuildSpeedUp,
        /// ProcessingSpeedUp, FruitFinishSpeedUp, OrderSpeedUp, ExtraBuyVitalityNum, ManorProsperityBoost,
        /// FriendUpLimitADD, ProcessingSlot.</summary>
        public static string VipTable(params string[] rows)
        {
            return @"""VIP"": [[""Level"", ""Exp"", ""VitalityBagADD"", ""VitalityUpLimitADD"", ""BuildSpeedUp"", ""ProcessingSpeedUp"",
                ""FruitFinishSpeedUp"", ""OrderSpeedUp"", ""ExtraBuyVitalityNum"", ""ManorProsperityBoost"", ""FriendUpLimitADD"", ""ProcessingSlot""], ["
                + string.Join("], [", rows) + "]]";
        }

        /// <summary>Table MergeItem: rows give "ItemType", ID, "Name", Level, MaxLevel, Times, Shape, BuildTime,
        /// IsEradicate, GrowTime, CoinNum, Exp, Coins, XOffset, YOffset.</summary>
        public static string MergeItemTable(params string[] rows)
        {
            return @"""MergeItem"": [[""ItemType"", ""ID"", ""Name"", ""Level"", ""MaxLevel"", ""Times"", ""Shape"", ""BuildTime"",
                ""IsEradicate"", ""GrowTime"", ""CoinNum"", ""Exp"", ""Coins"", ""XOffset"", ""YOffset""], ["
                + string.Join("], [", rows) + "]]";
        }

        public readonly TestClient Test;
        public readonly JsonLiteDB Db;
        private readonly List<GameObject> _objects = new List<GameObject>();

        public JobsAWorld(string tables, params string[] modules)
        {
            EngineHost.Init(AssetsDir(), null);
            Test = new TestClient();
            Build("EffectManager", "FX.EffectManager");
            Build("EffectManager3D", "FX.EffectManager3D");
            Build("AudioManager", "UI.AudioManager");
            // The camera follow only holds its IsCanMove switch here; its frame updates need the scene's camera.
            Build("SmoothFollow", "Game.SmoothFollow").GetComponent<Game.SmoothFollow>().enabled = false;
            Build("Utility", "GameClient.Utility");
            Db = TestClient.Db("{" + ItemTable + (string.IsNullOrEmpty(tables) ? "" : "," + tables) + "}");
            var list = new List<string> { "Item" };
            list.AddRange(modules);
            var mods = new List<BaseModule>();
            foreach (var name in list)
            {
                var mod = (BaseModule)typeof(Client).GetField(name).GetValue(Test.Client);
                mod.InitData(Db, new JObject(), null);
                mods.Add(mod);
            }
            foreach (var mod in mods) mod.Ready();
        }

        public Client Client => Test.Client;

        private static string AssetsDir([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", "Assets");
        }

        public long Gold => Client.Item.FindItemByType(ItemType.Gold).NowAmount;
        public long Diamond => Client.Item.FindItemByType(ItemType.Diamond).NowAmount;

        public void Give(ItemType type, int amount)
        {
            Client.Item.FindItemByType(type).ChangeAmount(amount);
        }

        /// <summary>A live object built the way a prefab file is (references filled with placeholders).</summary>
        public GameObject Build(string name, params string[] components)
        {
            var go = EngineHost.Build(name, components);
            _objects.Add(go);
            return go;
        }

        /// <summary>The VIP level the login reply gives (table VIP must hold it).</summary>
        public void Vip(int level)
        {
            Client.Player.Me.VipLevel = new VIPLevel(level);
        }

        /// <summary>An empty save given to these modules, as a first login does.</summary>
        public void NewSave(params string[] modules)
        {
            foreach (var name in modules)
                ((BaseModule)typeof(Client).GetField(name).GetValue(Client)).InitJson(new JObject());
        }

        /// <summary>The UI stacks of the first scene (UI.ModMenu, ModTask, ModTip), for dialogs.</summary>
        public UI.ModMenu Ui()
        {
            var root = Build("UIRoot");
            var menu = new GameObject("ModMenu");
            menu.transform.SetParent(root.transform, false);
            var mod = menu.AddComponent<UI.ModMenu>();
            // Its stack only: its Start (the whole game start) must not run when frames are pumped.
            mod.enabled = false;
            var task = new GameObject("ModTask");
            task.transform.SetParent(root.transform, false);
            task.AddComponent<ModTask>();
            var tip = new GameObject("ModTip");
            tip.transform.SetParent(root.transform, false);
            tip.AddComponent<UI.ModTip>();
            // The main screen's page, under which dialogs open (its board itself is not built).
            var main = new GameObject("MainScreen");
            main.transform.SetParent(root.transform, false);
            mod.Cover(new List<GameObject> { main });
            // The HUD counters resources fly to are buttons; the flying icon is an image.
            var fx = FX.EffectManager.Ins;
            foreach (var counter in new[] { fx.Coin, fx.Dimond, fx.Key, fx.OrderEndPos, fx.Home })
                counter.gameObject.AddComponent<UnityEngine.UI.Button>();
            fx.UIPool.itemImg.AddComponent<UnityEngine.UI.Image>();
            fx.UIPool.itemImg.AddComponent<CanvasGroup>();
            if (fx.UIPool.GetComponent<Canvas>() == null) fx.UIPool.gameObject.AddComponent<Canvas>();
            return mod;
        }

        /// <summary>A piece of the board (inactive, so none of its engine messages run) carrying goods T.</summary>
        public T Piece<T>(int id, MergeForestItemType type, int level) where T : Game.BaseGoods
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            _objects.Add(go);
            var item = go.AddComponent<Game.Item11>();
            item.gameItemInfo = new Game.GameItemInfo { ID = id, Type = type, Level = level };
            item.goSprite = new GameObject("Sprite");
            item.goSprite.transform.SetParent(go.transform, false);
            item._spriteRenderer = item.goSprite.AddComponent<SpriteRenderer>();
            var goods = go.AddComponent<T>();
            goods.item = item;
            item.goods = goods;
            goods.goodsInfo = new Game.GoodsInfo(id);
            return goods;
        }

        /// <summary>A board cell holding the piece.</summary>
        public Game.GridItem Cell(int index, Game.BaseGoods piece)
        {
            var grid = Inactive<Game.GridItem>();
            grid.gridInfo = new Game.GridInfo(index) { CurrentItem = piece.item, IsEmpty = false };
            piece.item.gameItemInfo.CurrentGridItem = grid;
            return grid;
        }

        /// <summary>The board's manager (Game.GameManager.Ins) with this many free cells.</summary>
        public Game.GameManager Board(int emptyCells)
        {
            var board = Instance(Inactive<Game.GameManager>());
            for (int i = 0; i < emptyCells; i++) board.EmptyGrids[1000 + i] = 1000 + i;
            board.ObjectPool = Inactive<PelveLor.Pool>();
            board.gameCamera = new GameObject("GameCamera").AddComponent<Camera>();
            board.gameCamera.transform.SetParent(board.transform, false);
            return board;
        }

        /// <summary>Makes an inactive scene object its singleton's Ins (as its Awake would in the scene).</summary>
        public static T Instance<T>(T obj) where T : Singleton<T>
        {
            typeof(Singleton<T>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, obj);
            return obj;
        }

        /// <summary>An inactive scene object with component T, kept until disposal.</summary>
        public T Inactive<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            _objects.Add(go);
            return go.AddComponent<T>();
        }

        /// <summary>The main screen's board as MainDialog.Ins (references placeholders; its own show is not run).</summary>
        public UI.MainDialog MainBoard()
        {
            return Open<UI.MainDialog>();
        }

        /// <summary>A window already open under the one tested, as its Ins: its shipped prefab file (found by the
        /// dialog's name), else one built from its type (its show not run).</summary>
        public T Open<T>() where T : XUI.SingleUiBehaviour<T>
        {
            var prefab = Resources.Load<GameObject>(typeof(T).Name);
            var go = prefab != null ? (GameObject)Object.Instantiate(prefab) : null;
            if (go != null) _objects.Add(go);
            var window = go != null ? go.GetComponent<T>() : null;
            if (window == null) window = Build(typeof(T).Name, typeof(T).FullName).GetComponent<T>();
            typeof(XUI.SingleUiBehaviour<T>).GetProperty("Ins").GetSetMethod(true).Invoke(null, new object[] { window });
            return window;
        }

        public void Dispose()
        {
            _objects.Reverse();
            foreach (var go in _objects)
                if (go != null) Object.DestroyImmediate(go);
            Test.Dispose();
        }
    }
}
