using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Tests
{
    /// <summary>
    /// Sections D-F set-up: the client started as the start does it (TestClient), at its main screen,
    /// and the shipped prefabs a test opens.
    /// </summary>
    internal sealed class JobsDWorld : IDisposable
    {
        public readonly TestClient Test = new TestClient();
        private readonly List<GameObject> _objects = new List<GameObject>();

        public Client Client => Test.Client;

        public long Diamond => Client.Item.FindItemByType(ItemType.Diamond).NowAmount;
        public long Gold => Client.Item.FindItemByType(ItemType.Gold).NowAmount;

        public void Give(ItemType type, int amount)
        {
            Client.Item.FindItemByType(type).ChangeAmount(amount);
        }

        /// <summary>A live object from its shipped prefab file (found by T's name).</summary>
        public T Build<T>() where T : Component
        {
            var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name));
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
