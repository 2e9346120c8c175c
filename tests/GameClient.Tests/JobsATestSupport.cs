using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Tests
{
    /// <summary>
    /// Section A set-up: the client started as the start does it (TestClient), at its main screen on
    /// TileScene, and the objects a test adds to its scene.
    /// </summary>
    internal sealed class JobsAWorld : System.IDisposable
    {
        public readonly TestClient Test = new TestClient();
        private readonly List<GameObject> _objects = new List<GameObject>();

        public Client Client => Test.Client;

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

        /// <summary>The player past the tutorial, as a returning player starts (IslandStart.PastTutorial).</summary>
        public void EndFirstGuide()
        {
            IslandStart.PastTutorial();
        }

        /// <summary>The VIP level the login reply gives (table VIP must hold it).</summary>
        public void Vip(int level)
        {
            Client.Player.Me.VipLevel = new VIPLevel(level);
        }

        /// <summary>What the dialogs' flying rewards need of the effect prefabs.</summary>
        public void Ui()
        {
            var root = Build("UIRoot");
            // The HUD counters resources fly to are buttons; the flying icon is an image.
            var fx = FX.EffectManager.Ins;
            foreach (var counter in new[] { fx.Coin, fx.Dimond, fx.Key, fx.OrderEndPos, fx.Home })
                if (counter.GetComponent<UnityEngine.UI.Button>() == null) counter.gameObject.AddComponent<UnityEngine.UI.Button>();
            if (fx.UIPool.itemImg.GetComponent<UnityEngine.UI.Image>() == null) fx.UIPool.itemImg.AddComponent<UnityEngine.UI.Image>();
            if (fx.UIPool.itemImg.GetComponent<CanvasGroup>() == null) fx.UIPool.itemImg.AddComponent<CanvasGroup>();
            if (fx.UIPool.GetComponent<Canvas>() == null) fx.UIPool.gameObject.AddComponent<Canvas>();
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
                if (go != null) Object.DestroyImmediate(go);
            Test.Dispose();
        }
    }
}
