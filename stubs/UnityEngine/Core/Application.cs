// Stand-in for Unity's UnityEngine.Application, Screen, SystemInfo and PlayerPrefs (engine host, not rebuilt):
// an iPhone player with no display; persistentDataPath and the PlayerPrefs file live in the data folder that
// EngineHost.Init sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { string p = Path.Combine(EngineHost.DataDir, "persistent"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); }
        }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.AssetsDir, "StreamingAssets").Replace('\\', '/'); } }
        /// <summary>
        /// Always the iPhone player, whatever the host runs on; Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;


        /// <summary>Asks the host to stop its loop (it then sends OnApplicationQuit and ends).</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
        /// <summary>No browser here: the URL is only logged.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }


    public static class Screen
    {
        /// <summary>
        /// Settable here; Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// The whole screen; Unity leaves out notches and rounded corners where a device has them.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        static string s_Id;
        /// <summary>A stable id for this data folder (made once, kept beside the PlayerPrefs).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string f = Path.Combine(EngineHost.DataDir, "device-id.txt");
                if (File.Exists(f)) s_Id = File.ReadAllText(f).Trim();
                if (string.IsNullOrEmpty(s_Id)) { s_Id = Guid.NewGuid().ToString("N"); File.WriteAllText(f, s_Id); }
                return s_Id;
            }
        }
        /// <summary>
        /// Every format counts as supported; Unity asks the graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(EngineHost.DataDir, "PlayerPrefs.json"); } }

        internal static void Reload() { s_Values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                try
                {
                    if (File.Exists(FilePath))
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_Values;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                return s_Values;
            }
        }

        /// <summary>
        /// Each change is written to the file at once; Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, string typedValue) { Values[key] = typedValue; Save(); }
        static string Get(string key, char type)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + (value ?? "")); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); int r; return v != null && int.TryParse(v, out r) ? r : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataDir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
