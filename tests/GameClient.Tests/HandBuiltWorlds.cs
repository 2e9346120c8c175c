using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    // The board and side-island tests (JobsBoard_*, JobsF_*, JobsD_SubIslandTests) still replay the start's set-up by hand
    // on tables, a board and island maps of their own: the shipped files do not hold what they need
    // yet (the Item atlas the board's pieces are drawn from, the pieces' prefab children, the island's
    // map files and prefabs). These worlds go once they do and those tests start the client as
    // TestClient does.

    internal sealed class HandBuiltClient : System.IDisposable
    {
        public readonly Client Client;

        public HandBuiltClient()
        {
            var go = new GameObject("Client");
            go.SetActive(false);
            Client = go.AddComponent<Client>();
            typeof(Client).GetMethod("AddModules", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Client, null);
            typeof(Client).GetProperty("Ins").GetSetMethod(true).Invoke(null, new object[] { Client });
        }

        /// <summary>
        /// A config DB from table name → rows, the first row being the header.
        /// </summary>
        public static JsonLiteDB Db(string json)
        {
            return new JsonLiteDB().Load(JObject.Parse(json));
        }

        /// <summary>"Name":[[cols],[row]...]; a row shorter than the header is padded with 0.</summary>
        public static string Tab(string name, string cols, params string[] rows)
        {
            var names = cols.Split(',');
            var sb = new System.Text.StringBuilder("\"" + name + "\":[[" + string.Join(",", names.Select(c => "\"" + c + "\"")) + "]");
            foreach (var row in rows)
            {
                var cells = row.Length == 0 ? new List<string>() : row.Split(';').ToList();
                while (cells.Count < names.Length) cells.Add("0");
                sb.Append(",[" + string.Join(",", cells) + "]");
            }
            return sb.Append("]").ToString();
        }

        /// <summary>Runs frames until done() (10 s at most).</summary>
        public static void Pump(System.Func<bool> done)
        {
            var end = System.DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                if (System.DateTime.UtcNow > end) throw new System.TimeoutException("no answer");
                EngineHost.Tick(0.02f);
                System.Threading.Thread.Sleep(2);
            }
        }

        public void Dispose()
        {
            typeof(Client).GetProperty("Ins").GetSetMethod(true).Invoke(null, new object[] { null });
            UnityEngine.Object.DestroyImmediate(Client.gameObject);
        }
    }

    internal sealed class HandBuiltAWorld : System.IDisposable
    {
        public const string ItemTable = @"""Item"": [[""ItemType"", ""ID"", ""ItemID"", ""InitAmount"", ""MaxAmount"", ""DPrice"", ""Name""],
            [1, 1, 1, 0, 9999999, 0, ""Gold""], [2, 2, 2, 0, 9999999, 0, ""Diamond""], [3, 3, 3, 0, 9999999, 0, ""Key""],
            [6, 6, 6, 0, 9999999, 0, ""Wood""], [7, 7, 7, 0, 9999999, 0, ""Stone""], [5, 5, 5, 0, 9999999, 0, ""Exp""], [8, 601, 601, 0, 9999999, 0, ""Candy""]]";

        /// <summary>Table MergeItem: rows give "ItemType", ID, "Name", Level, MaxLevel, Times, Shape, BuildTime,
        /// IsEradicate, GrowTime, CoinNum, Exp, Coins, XOffset, YOffset.</summary>
        public static string MergeItemTable(params string[] rows)
        {
            return @"""MergeItem"": [[""ItemType"", ""ID"", ""Name"", ""Level"", ""MaxLevel"", ""Times"", ""Shape"", ""BuildTime"",
                ""IsEradicate"", ""GrowTime"", ""CoinNum"", ""Exp"", ""Coins"", ""XOffset"", ""YOffset""], ["
                + string.Join("], [", rows) + "]]";
        }

        public readonly HandBuiltClient Test;
        public readonly JsonLiteDB Db;
        private readonly List<GameObject> _objects = new List<GameObject>();

        public HandBuiltAWorld(string tables, params string[] modules)
        {
            EngineHost.Init(AssetsDir(), null);
            Test = new HandBuiltClient();
            Build("EffectManager", "FX.EffectManager");
            Build("EffectManager3D", "FX.EffectManager3D");
            Build("AudioManager", "UI.AudioManager");
            // The camera follow only holds its IsCanMove switch here; its frame updates need the scene's camera.
            Build("SmoothFollow", "Game.SmoothFollow").GetComponent<Game.SmoothFollow>().enabled = false;
            Build("Utility", "GameClient.Utility");
            Db = HandBuiltClient.Db("{" + ItemTable + (string.IsNullOrEmpty(tables) ? "" : "," + tables) + "}");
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

        public long Diamond => Client.Item.FindItemByType(ItemType.Diamond).NowAmount;

        public void Give(ItemType type, int amount)
        {
            Client.Item.FindItemByType(type).ChangeAmount(amount);
        }

        private static string AssetsDir([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", "Assets");
        }

        /// <summary>A live object built the way a prefab file is (references filled with placeholders).</summary>
        public GameObject Build(string name, params string[] components)
        {
            var go = EngineHost.Build(name, components);
            _objects.Add(go);
            return go;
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

        public void Dispose()
        {
            _objects.Reverse();
            foreach (var go in _objects)
                if (go != null) UnityEngine.Object.DestroyImmediate(go);
            Test.Dispose();
        }
    }

    internal sealed class HandBuiltDWorld : IDisposable
    {
        public const string VipCols = "Level,Exp,VitalityBagADD,VitalityUpLimitADD,BuildSpeedUp,ProcessingSpeedUp,FruitFinishSpeedUp,OrderSpeedUp,ExtraBuyVitalityNum,ManorProsperityBoost,FriendUpLimitADD";

        public const string ItemTable = @"""Item"": [[""ItemType"", ""ID"", ""ItemID"", ""InitAmount"", ""MaxAmount"", ""DPrice"", ""Name""],
            [1, 1, 1, 0, 9999999, 0, ""Gold""], [2, 2, 2, 0, 9999999, 0, ""Diamond""], [5, 5, 5, 0, 9999999, 0, ""Exp""]]";

        public readonly HandBuiltClient Test;
        public readonly JsonLiteDB Db;
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly System.Threading.SynchronizationContext _context;

        public HandBuiltDWorld(string tables, params string[] modules) : this(tables, null, modules)
        {
        }

        /// <summary>before: what the start gives the modules ahead of their InitData (e.g. SpecialValue keys).</summary>
        public HandBuiltDWorld(string tables, Action<Client> before, params string[] modules)
        {
            _context = System.Threading.SynchronizationContext.Current;
            EngineHost.Init(System.IO.Path.Combine(RepoDir(), "Assets"), null);
            ActivityModule.RemoverAllActivity();
            Test = new HandBuiltClient();
            before?.Invoke(Test.Client);
            Db = HandBuiltClient.Db("{" + ItemTable + (string.IsNullOrEmpty(tables) ? "" : "," + tables) + "}");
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
    }
}
