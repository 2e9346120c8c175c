using System.Reflection;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

// The engine stand-in and Client.Ins are static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameClient.Tests
{
    /// <summary>
    /// A Client with every module registered by its own AddModules, on an inactive object so no
    /// engine message (Awake, timers, loading) runs. It is Client.Ins until disposed.
    /// </summary>
    internal sealed class TestClient : System.IDisposable
    {
        public readonly Client Client;

        public TestClient()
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

        public void Dispose()
        {
            typeof(Client).GetProperty("Ins").GetSetMethod(true).Invoke(null, new object[] { null });
            Object.DestroyImmediate(Client.gameObject);
        }
    }
}
