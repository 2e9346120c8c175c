// Stand-in for Unity's player loop (engine host, not rebuilt). The start and the tests drive it:
//   EngineHost.Init(string assetsDir, string dataDir)   assets folder read by Resources/AssetBundle (default
//                                                       "<repo>/Assets"); data folder holding persistentDataPath
//                                                       and PlayerPrefs (default a temp folder); the calling
//                                                       thread becomes the main thread: `await` continuations
//                                                       there resume in the next Tick, as in Unity
//   EngineHost.RegisterScene(string name, Action build) what SceneManager.LoadScene(name) builds
//   EngineHost.LoadFirstScene(string name)              builds that scene now (the first scene)
//   EngineHost.Tick(float dt)                           runs one frame of dt seconds
//   EngineHost.Build(string name, params string[] componentTypes) a live root object built like a prefab file
//                                                       (inside a scene builder, woken once the scene is built)
//   EngineHost.SetPaused(bool) / EngineHost.QuitRequested / EngineHost.Loading / EngineHost.Shutdown()
// One frame: pending scene loads, the touch screen's next step (TouchScreen), FixedUpdate, Start, Update, coroutines, Invoke, LateUpdate, end-of-frame
// coroutines, then the objects Destroy()ed during the frame are destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static string s_AssetsDir;
        internal static string s_DataDir;
        static float s_FixedAccumulator;

        static readonly List<Component> s_Behaviours = new List<Component>();
        static readonly HashSet<Component> s_Started = new HashSet<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_MainThreadQueue = new List<Action>();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float next; public float rate; }

        /// <summary>Sets the assets folder (Resources, AssetBundle) and the data folder (persistentDataPath, PlayerPrefs).</summary>
        public static void Init(string assetsDir, string dataDir)
        {
            s_AssetsDir = Path.GetFullPath(assetsDir ?? DefaultAssetsDir());
            s_DataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "unity-data"));
            Directory.CreateDirectory(s_DataDir);
            PlayerPrefs.Reload();
            AssetStore.Reset();
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(Thread.CurrentThread));
        }

        /// <summary>Unity's main-thread context: posted work runs at the start of the next frame.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Thread m_Thread;
            public MainThreadContext(Thread thread) { m_Thread = thread; }
            public override void Post(SendOrPostCallback d, object state) { EngineHost.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == m_Thread) { d(state); return; }
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    EngineHost.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        internal static string AssetsDir { get { if (s_AssetsDir == null) s_AssetsDir = DefaultAssetsDir(); return s_AssetsDir; } }
        internal static string DataDir
        {
            get
            {
                if (s_DataDir == null) { s_DataDir = Path.Combine(Path.GetTempPath(), "unity-data"); Directory.CreateDirectory(s_DataDir); }
                return s_DataDir;
            }
        }

        /// <summary>"Assets" in the first folder upwards from the program's folder that has one.</summary>
        static string DefaultAssetsDir()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        public static void RegisterScene(string name, Action build) { SceneManagement.SceneManager.Register(name, build); }
        public static void LoadFirstScene(string name) { SceneManagement.SceneManager.LoadNow(name, SceneManagement.LoadSceneMode.Single, null); }

        /// <summary>A live root object with these components (type names as in a prefab file), references filled.</summary>
        public static GameObject Build(string name, params string[] componentTypes) { return Prefabs.Build(name, componentTypes, true); }

        /// <summary>A scene load or a web request is under way.</summary>
        public static bool Loading { get { return SceneManagement.SceneManager.Loading || Networking.UnityWebRequest.s_InFlight > 0; } }

        public static bool QuitRequested { get; internal set; }

        /// <summary>Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to the live components.</summary>

        /// <summary>OnApplicationQuit to the live components, then every object is destroyed, newest first (what
        /// the code written for Unity survives: a dialog opened later goes before the Client, the Client before
        /// the Utility it was made after).</summary>
        public static void Shutdown()
        {
            foreach (Component c in LiveBehaviours()) Messages.Call(c, "OnApplicationQuit");
            foreach (GameObject go in Roots().SelectMany(r => r.Walk(true)).OrderByDescending(g => g.GetInstanceID()).ToArray())
                if (go) Object.DestroyImmediate(go);
        }

        /// <summary>Queues an action for the main thread (run at the start of the next frame).</summary>
        internal static void Post(Action a) { lock (s_MainThreadQueue) s_MainThreadQueue.Add(a); }

        /// <summary>One frame of <paramref name="dt"/> seconds.</summary>
        public static void Tick(float dt)
        {
            if (dt < 0f) dt = 0f;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            // Unity updates the behaviours that are live as its Update begins: one enabled later in the frame (by posted
            // work, a touch, which Unity's input modules deliver in Update, or another's Update) has its first Update
            // in the next frame.
            var updating = new HashSet<Component>(LiveBehaviours());

            Action[] posted;
            lock (s_MainThreadQueue) { posted = s_MainThreadQueue.ToArray(); s_MainThreadQueue.Clear(); }
            foreach (Action a in posted) Guard(a);

            SceneManagement.SceneManager.ProcessPending();
            TouchScreen.NextFrame();

            s_FixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && steps++ < 5)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                foreach (Component c in LiveBehaviours()) if (s_Started.Contains(c)) Messages.Call(c, "FixedUpdate");
                Physics2D.StepTriggers();
            }
            s_FixedAccumulator = Math.Min(s_FixedAccumulator, Time.fixedDeltaTime);

            foreach (Component c in LiveBehaviours())
                if (!s_Started.Contains(c)) { s_Started.Add(c); Messages.Call(c, "Start"); }
            foreach (Component c in LiveBehaviours())
                if (s_Started.Contains(c) && updating.Contains(c)) Messages.Call(c, "Update");

            RunCoroutines(false);
            RunInvokes();
            Animator.RunEvents();

            foreach (Component c in LiveBehaviours())
                if (s_Started.Contains(c)) Messages.Call(c, "LateUpdate");

            RunCoroutines(true);
            ProcessDestroyQueue();
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- live components ----
        internal static void Register(Component c) { if (c is MonoBehaviour) s_Behaviours.Add(c); }
        internal static void Unregister(Component c) { s_Behaviours.Remove(c); s_Started.Remove(c); }

        /// <summary>Awoken, active and enabled MonoBehaviours, snapshot (those destroyed meanwhile are skipped).</summary>
        static IEnumerable<Component> LiveBehaviours()
        {
            foreach (Component c in s_Behaviours.ToArray())
            {
                if (c.m_Destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                if (!((Behaviour)c).enabled) continue;
                yield return c;
            }
        }

        // ---- roots and scenes ----
        internal static void AddRoot(GameObject go) { SceneManagement.SceneManager.AddRoot(go); }
        internal static void RemoveRoot(GameObject go) { SceneManagement.SceneManager.RemoveRoot(go); }
        /// <summary>Roots of every loaded scene, DontDestroyOnLoad ones included.</summary>
        internal static IEnumerable<GameObject> Roots() { return SceneManagement.SceneManager.AllRoots(); }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyPending && delay <= 0f) return;
            if (delay <= 0f) obj.m_DestroyPending = true;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            for (int pass = 0; pass < 10 && s_DestroyQueue.Count > 0; pass++)
            {
                var due = s_DestroyQueue.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due)
                    if (!p.Key.m_Destroyed)
                    {
                        try { p.Key.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
                    }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine until it yields something to wait on, or ends.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    if (top is CustomYieldInstruction) { co.m_Waiting = null; co.m_ResumeFrame = Time.frameCount; }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    if (nested is CustomYieldInstruction && !nested.MoveNext()) continue;
                    co.m_Stack.Push(nested);
                    if (nested is CustomYieldInstruction) { co.m_Waiting = null; co.m_ResumeFrame = Time.frameCount + 1; return; }
                    continue;
                }
                co.m_Waiting = y;
                co.m_ResumeFrame = Time.frameCount + 1;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) co.m_ResumeTime = Time.time + ws.m_Seconds;
                if (y is WaitForEndOfFrame) co.m_ResumeFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= co.m_ResumeFrame;
            if (endOfFrame) return false;
            if (Time.frameCount < co.m_ResumeFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_ResumeTime;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (!Ready(co, endOfFrame)) continue;
                if (co.m_Stack.Peek() is CustomYieldInstruction)
                {
                    if (co.m_Stack.Peek().MoveNext()) { co.m_ResumeFrame = Time.frameCount + 1; continue; }
                    co.m_Stack.Pop();
                }
                Step(co);
            }
        }

        internal static void StopCoroutine(Coroutine routine) { Finish(routine); }
        internal static void StopCoroutinesOf(Component owner)
        {
            if (!(owner is MonoBehaviour)) return;
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, next = Time.time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && e.method == method); }
        internal static void CancelInvokesOf(Component owner) { s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(e => ReferenceEquals(e.owner, owner) && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.next > Time.time) continue;
                if (!e.owner) { s_Invokes.Remove(e); continue; }
                if (e.rate > 0f) e.next += e.rate; else if (e.rate == 0f) e.next = Time.time + 1e-6f; else s_Invokes.Remove(e);
                if (!Messages.Send(e.owner, e.method, null))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }
    }
}
