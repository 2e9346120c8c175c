using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

// The engine stand-in and Client.Ins are static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameClient.Tests
{
    /// <summary>
    /// The client started as the start does it (StartWorld: the server stand-in, the first scene, the
    /// client's own config DB from the shipped Data.json), run until its main screen shows. Client.Ins
    /// until disposed, which quits the program.
    /// </summary>
    internal sealed class TestClient : System.IDisposable
    {
        public readonly Client Client;

        public TestClient()
        {
            StartWorld.Boot();
            if (!StartWorld.ShowsMain()) throw new System.TimeoutException("the main screen never showed");
            Client = Client.Ins;
        }

        /// <summary>The shipped config DB (Data.json), for a module made anew as a later start makes it.</summary>
        public static JsonLiteDB ShippedDb([System.Runtime.CompilerServices.CallerFilePath] string file = "")
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), "..", "..", "Assets", "_Client", "sources", "Data.json");
            return new JsonLiteDB().Load(JObject.Parse(System.IO.File.ReadAllText(path)));
        }

        /// <summary>Runs frames until done() (StartWorld.Wait's generous limit); a timeout when it never holds.</summary>
        public static void Pump(System.Func<bool> done)
        {
            if (!StartWorld.Wait(done, 0.02f)) throw new System.TimeoutException("no answer");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
