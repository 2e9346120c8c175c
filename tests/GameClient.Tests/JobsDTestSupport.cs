using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>A live object from its shipped prefab file (found by T's name), else built from T (references
        /// filled with placeholders).</summary>
        public T Build<T>() where T : Component
        {
            var prefab = Resources.Load<GameObject>(typeof(T).Name);
            var go = prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : null;
            if (go != null) _objects.Add(go);
            var component = go != null ? go.GetComponent<T>() : null;
            if (component != null) return component;
            go = EngineHost.Build(typeof(T).Name, typeof(T).FullName);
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
