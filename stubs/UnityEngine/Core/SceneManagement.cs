// Stand-in for Unity's UnityEngine.SceneManagement (engine host, not rebuilt): SceneManager, Scene and
// LoadSceneMode. A scene is what the start registered under its name (EngineHost.RegisterScene); loading it
// (at the start of the next frame, as Unity does) destroys the roots of the old scenes except those kept by
// DontDestroyOnLoad, runs the builder and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.SceneData Data { get { return SceneManager.Find(m_Handle); } }

        public string name { get { var d = Data; return d != null ? d.name : null; } }
        public bool isLoaded { get { var d = Data; return d != null && d.loaded; } }
        public bool IsValid() { return Data != null; }
        public GameObject[] GetRootGameObjects() { var d = Data; return d != null ? d.roots.Where(g => g).ToArray() : new GameObject[0]; }

        /// <summary>
        /// Scene has Equals and GetHashCode but no == or != operator, unlike Unity's Scene, so code
        /// that compares two scenes with == does not compile against this stub.
        /// </summary>
        public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public string name; public int handle; public int buildIndex; public bool loaded;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly Dictionary<GameObject, SceneData> s_RootScene = new Dictionary<GameObject, SceneData>();
        static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = -1, buildIndex = -1, loaded = true };
        static readonly List<KeyValuePair<AsyncOperation, Action>> s_Pending = new List<KeyValuePair<AsyncOperation, Action>>();
        static SceneData s_Active;
        internal static List<GameObject> s_Building;   // objects of the scene being built, woken when it is complete
        static int s_NextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action build)
        {
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
            s_Builders[name] = build;
        }

        internal static SceneData Find(int handle)
        {
            if (handle == s_DontDestroy.handle) return s_DontDestroy;
            return s_Loaded.FirstOrDefault(s => s.handle == handle);
        }

        static SceneData Active
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { name = "", handle = s_NextHandle++, buildIndex = -1, loaded = true };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(Active.handle); }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index].handle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (EngineHost.RegisterScene).");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            // Progress is set to 0.9 as soon as the load is queued, whereas in Unity it rises from
            // 0 while the scene loads and only stops at 0.9 when allowSceneActivation is false.
            op.progress = 0.9f;
            s_Pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => LoadNow(sceneName, mode, op)));
            return op;
        }

        /// <summary>Loads what was asked during the last frame (an async load waits for allowSceneActivation).</summary>
        internal static bool Loading { get { return s_Pending.Count > 0; } }

        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0 && s_Pending[0].Key.allowSceneActivation)
            {
                var p = s_Pending[0];
                s_Pending.RemoveAt(0);
                p.Value();
            }
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            Action build;
            if (!s_Builders.TryGetValue(sceneName, out build)) throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Loaded.ToArray()) Unload(old);
            SceneData d = new SceneData { name = sceneName, handle = s_NextHandle++, buildIndex = s_BuildOrder.IndexOf(sceneName), loaded = false };
            s_Loaded.Add(d);
            // The new scene always becomes the active scene here, even in Additive mode, whereas
            // Unity makes it active only for a Single load and leaves the active scene unchanged
            // after an additive one.
            s_Active = d;
            s_Building = new List<GameObject>();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            List<GameObject> built = s_Building;
            s_Building = null;
            // Only the topmost built objects: one's activation wakes its whole subtree, and a second OnEnable
            // would register a listener twice, one left behind after OnDisable.
            var builtSet = new HashSet<GameObject>(built);
            foreach (GameObject go in built) if (go && (go.transform.parent == null || !builtSet.Contains(go.transform.parent.gameObject))) go.ActivateTree();
            d.loaded = true;
            if (op != null) op.Complete();
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                {
                    try { h(new Scene(d.handle), mode); } catch (Exception e) { Debug.LogException(e); }
                }
        }

        static void Unload(SceneData d)
        {
            foreach (GameObject root in d.roots.ToArray()) if (root) root.DestroyNow();
            d.roots.Clear();
            d.loaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d) s_Active = null;
        }

        // ---- roots, for GameObject/Transform ----
        internal static void AddRoot(GameObject go)
        {
            SceneData d = go.m_DontDestroy ? s_DontDestroy : Active;
            d.roots.Add(go);
            s_RootScene[go] = d;
        }
        internal static void RemoveRoot(GameObject go)
        {
            SceneData d;
            if (s_RootScene.TryGetValue(go, out d)) { d.roots.Remove(go); s_RootScene.Remove(go); }
        }
        internal static void MoveToDontDestroy(GameObject root)
        {
            RemoveRoot(root);
            s_DontDestroy.roots.Add(root);
            s_RootScene[root] = s_DontDestroy;
        }
        internal static Scene SceneOf(GameObject go)
        {
            SceneData d;
            GameObject root = go.transform.root.gameObject;
            return s_RootScene.TryGetValue(root, out d) ? new Scene(d.handle) : default(Scene);
        }
        internal static IEnumerable<GameObject> AllRoots()
        {
            return s_Loaded.SelectMany(s => s.roots).Concat(s_DontDestroy.roots).ToArray();
        }
    }
}
