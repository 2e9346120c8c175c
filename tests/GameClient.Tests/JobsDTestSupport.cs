using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Tests
{
    /// <summary>
    /// Sections D-F set-up: the client started as the start does it (TestClient), at its main screen,
    /// and the objects a test adds to its scene.
    /// </summary>
    internal sealed class JobsDWorld : IDisposable
    {
        public readonly TestClient Test = new TestClient();
        private readonly List<GameObject> _objects = new List<GameObject>();

        public Client Client => Test.Client;

        /// <summary>The flying reward icon of the effect pool, as its prefab holds it.</summary>
        public void Managers()
        {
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
            Test.Dispose();
        }
    }
}
