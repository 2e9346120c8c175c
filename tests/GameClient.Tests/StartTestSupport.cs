using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient.Tests
{
    /// <summary>
    /// The program's own start inside a test: the server stand-in on a free port of 127.0.0.1, the
    /// native stand-in for "__Internal", an assets folder that is the repo's Assets/ with its own
    /// ClientConfig.json pointing at that server, and the scenes of stubs/Start (StartScenes.cs
    /// links stubs/Start/Scenes.cs), driven frame by frame.
    /// </summary>
    internal static class StartWorld
    {
        static int s_Port;
        static string s_Assets;
        static SynchronizationContext s_Runner;

        public static string Server
        {
            get
            {
                if (s_Port == 0)
                {
                    var l = new TcpListener(IPAddress.Loopback, 0);
                    l.Start();
                    int port = ((IPEndPoint)l.LocalEndpoint).Port;
                    l.Stop();
                    string data = Temp("server");
                    string hotfix = Path.Combine(AppContext.BaseDirectory, "HotFix.dll");
                    new Thread(() => GameServer.Program.Main(new[] { "--port", port.ToString(), "--data", data, "--hotfix", hotfix, "--config", Path.Combine(RepoAssets(), "_Client", "sources", "Data.json") })) { IsBackground = true }.Start();
                    // A loaded machine may take a while to read the tables before it listens.
                    for (int i = 0; i < 2400 && s_Port == 0; i++)
                    {
                        try { using (new TcpClient("127.0.0.1", port)) s_Port = port; }
                        catch (SocketException) { Thread.Sleep(25); }
                    }
                }
                return "http://127.0.0.1:" + s_Port;
            }
        }

        /// <summary>Starts the program on a fresh data folder: the first scene, as the player starts it (a GM build:
        /// its ClientConfig.json's IsGM on).</summary>
        public static void Boot(string data = null, bool gm = false)
        {
            // Nothing of an earlier test's world lives on in a new process.
            EngineHost.Shutdown();
            string server = Server;
            // A new install is a new device (the program keeps its device id for the process), so a player of its own.
            if (data == null) typeof(NativeModule).GetField("_deviceID", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            data = data ?? Temp("client");
            setenv("GAME_DATA_DIR", data, 1);
            try
            {
                NativeLibrary.SetDllImportResolver(typeof(Client).Assembly, (n, a, p) =>
                    n == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "lib__Internal.so")) : IntPtr.Zero);
            }
            catch (InvalidOperationException)
            {
                // Another test set the same resolver already.
            }
            // A new process for what the program keeps per process: the analytics centre's folders, the
            // hot-fix part loaded.
            typeof(XPlugin.XGameCenter.XGameCenter).GetProperty("AppConfig").SetValue(null, null);
            // ... nor the requests the earlier world had under way (their answers would land in this one).
            ((System.Collections.IList)typeof(XPlugin.Http.HttpManager).GetField("requests", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
            HotUpdate.IsHotFixLoaded = false;
            // ... nor a reload that a trip home set (a reload skips loading the language tables).
            Client.IsReload = false;
            // ... nor the home's camera rig it found (the board has none: a new process finds none there).
            typeof(global::Singleton<Game.CameraManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // The engine makes this thread its main thread (its context runs posted work only in
            // frames); Quit gives the test runner's context back.
            s_Runner = SynchronizationContext.Current;
            EngineHost.Init(Assets(server, gm), data);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Time.timeScale = 1f;
            Start.Scenes.Register();
            EngineHost.LoadFirstScene(Start.Scenes.First);
        }

        /// <summary>A limit no boot or answer reaches even on a loaded machine; only a broken job waits it out.</summary>
        static readonly TimeSpan Limit = TimeSpan.FromMinutes(3);

        /// <summary>Runs frames (of 1/30 s unless told) until the condition holds; false once the generous real-time
        /// limit has passed (the network's answers come in real time).</summary>
        public static bool Wait(Func<bool> until, float frame = 1f / 30)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed < Limit)
            {
                if (until()) return true;
                EngineHost.Tick(frame);
                Thread.Sleep(1);
            }
            return until();
        }

        /// <summary>Runs frames until the condition holds; false after maxFrames and at least minSeconds of real
        /// time. A count can run out on a loaded machine: a test waits for its condition with Wait.</summary>
        public static bool Pump(Func<bool> until, int maxFrames = 3000, float frame = 1f / 30, double minSeconds = 0)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < maxFrames || clock.Elapsed.TotalSeconds < minSeconds; i++)
            {
                if (until()) return true;
                EngineHost.Tick(frame);
                Thread.Sleep(1);
            }
            return until();
        }

        /// <summary>Runs the program until its main screen shows.</summary>
        public static bool ShowsMain()
        {
            return Wait(() => UI.MainDialog.Ins != null);
        }

        /// <summary>Runs the action inside the next frame's Update, where the event system delivers a click.</summary>
        public static void Click(Action click)
        {
            var go = new GameObject("Click");
            go.AddComponent<ClickInFrame>().Click = click;
            EngineHost.Tick(1f / 30);
            UnityEngine.Object.Destroy(go);
        }

        class ClickInFrame : MonoBehaviour
        {
            public Action Click;

            void Update()
            {
                Action click = Click;
                Click = null;
                click?.Invoke();
            }
        }

        /// <summary>Quits the program (OnApplicationQuit, then every object destroyed).</summary>
        public static void Quit()
        {
            EngineHost.Shutdown();
            if (SynchronizationContext.Current != s_Runner) SynchronizationContext.SetSynchronizationContext(s_Runner);
        }

        /// <summary>The repo's Assets/ (linked) with a ClientConfig.json whose addresses are the test server's.</summary>
        static string Assets(string server, bool gm)
        {
            string repo = RepoAssets();
            string dir = s_Assets ?? Temp("assets");
            foreach (string entry in s_Assets == null ? Directory.GetFileSystemEntries(repo) : new string[0])
            {
                string name = Path.GetFileName(entry);
                if (name == "ClientConfig.json") continue;
                if (Directory.Exists(entry)) Directory.CreateSymbolicLink(Path.Combine(dir, name), entry);
                else File.CreateSymbolicLink(Path.Combine(dir, name), entry);
            }
            JObject config = JObject.Parse(File.ReadAllText(Path.Combine(repo, "ClientConfig.json")));
            config["ServerURL"] = server;
            config["MinIORoot"] = server + "/cdn/";
            config["CheckUpdateURL"] = server + "/CheckUpdate";
            config["LocalServerUrl"] = server;
            config["TestServerUrl"] = server;
            config["AccountServiceUrl"] = server;
            if (gm) config["IsGM"] = true;
            File.WriteAllText(Path.Combine(dir, "ClientConfig.json"), config.ToString());
            return s_Assets = dir;
        }

        static string RepoAssets([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "Assets"));
        }

        static string Temp(string what)
        {
            string dir = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + what);
            Directory.CreateDirectory(dir);
            return dir;
        }

        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);
    }
}
