// Stand-in for Unity's UnityEngine.Object (engine host, not rebuilt): instance ids, names, Instantiate
// (a hierarchy cloned, references inside it remapped), Destroy at the end of the frame, DestroyImmediate,
// DontDestroyOnLoad, FindObject(s)OfType, and Unity's rule that a destroyed Object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        internal static readonly HashSet<Object> s_Live = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        readonly int m_InstanceId;
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        string m_Name = "";

        public Object()
        {
            m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
            // Plain assets (placeholders, ScriptableObjects) and components are tracked for FindObjectOfType.
            lock (s_Live) s_Live.Add(this);
        }

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
        /// <summary>
        /// Only stored here, and nothing in this code reads it; in Unity, HideAndDontSave keeps an
        /// object out of the Hierarchy and stops it being saved or unloaded with a scene.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceId; }

        public override int GetHashCode() { return m_InstanceId; }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, Tuple.Create(position, rotation)); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            EngineHost.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
            Forget();
        }

        internal void Forget() { lock (s_Live) s_Live.Remove(this); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            // The whole hierarchy is kept, starting from its root, even when the target sits below
            // that root; Unity only logs a warning that DontDestroyOnLoad works for root
            // GameObjects or their components, and keeps nothing.
            GameObject root = go.transform.root.gameObject;
            root.m_DontDestroy = true;
            SceneManagement.SceneManager.MoveToDontDestroy(root);
        }

        // ---- Find ----
        /// <summary>A live object of the type (active, in a scene; or a ScriptableObject).</summary>
        public static T FindObjectOfType<T>() where T : Object { return (T)FindAll(typeof(T)).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }

        static IEnumerable<Object> FindAll(Type type)
        {
            Object[] all;
            lock (s_Live) all = s_Live.ToArray();
            foreach (Object o in all)
            {
                if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
                if (go != null && (go.IsAsset || !go.activeInHierarchy)) continue;
                if (go == null && !(o is ScriptableObject)) continue;
                yield return o;
            }
        }
    }

    /// <summary>Clones objects for Instantiate: a GameObject's whole hierarchy is copied and the references
    /// inside it that point into the original hierarchy are remapped to the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> placement)
        {
            if (ReferenceEquals(original, null) || !original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var single = new Dictionary<Object, Object> { { original, copy } };
                CopyFields(original, copy, single);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcGo, map);
            foreach (var pair in map.ToList())
                if (!(pair.Key is GameObject) && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            root.name = srcGo.name + "(Clone)";

            Transform rt = root.transform;
            if (placement != null)
            {
                if (parent == null) EngineHost.AddRoot(root); else rt.SetParent(parent, false);
                rt.position = placement.Item1;
                rt.rotation = placement.Item2;
            }
            else if (parent == null) EngineHost.AddRoot(root);
            else
            {
                if (worldPositionStays)
                {
                    // Only the world position and rotation are kept; the local scale is copied
                    // unchanged, whereas Unity also changes it so that the world scale matches the
                    // original's.
                    Vector3 p = srcGo.transform.position; Quaternion r = srcGo.transform.rotation;
                    rt.SetParent(parent, false);
                    rt.position = p; rt.rotation = r;
                }
                else rt.SetParent(parent, false);
            }
            // Components are live from here: Awake/OnEnable on the active part of the copy.
            root.ActivateTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, src.transform is RectTransform, false);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.CopyLocalFrom(src.transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !c) continue;
                Component nc = dst.AddComponentSilently(c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                if (!child) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentSilently(dst.transform);
            }
            return dst;
        }

        static readonly HashSet<Type> s_EngineBases = new HashSet<Type>
        { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform), typeof(RectTransform) };

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map) { CopyFields(src, dst, map, 0); }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
            {
                // The engine's own components keep their serialized state in private fields; any other
                // class is copied the way Unity's serializer sees it (public or [SerializeField] fields of
                // serializable types); the rest keeps the value the new object was constructed with.
                string ns = t.Namespace ?? "";
                bool engineType = t.Assembly == typeof(Object).Assembly && (ns.StartsWith("UnityEngine") || ns == "TMPro");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !IsSerializable(f.FieldType))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, engineType, depth));
                }
            }
        }

        /// <summary>Types Unity's serializer keeps: primitives, strings, enums, structs, Objects, [Serializable]
        /// classes of the project, and arrays/List of those (not dictionaries, delegates, interfaces ...).</summary>
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections such as int[][] or a List of Lists pass this test, though Unity's
            // serializer skips them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            // Any struct passes, with or without [Serializable], while Unity keeps a project's own
            // struct only when it is marked [Serializable].
            if (t.IsValueType) return true;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, bool engineType, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            // An event's copy keeps its persistent calls, not the listeners added at run time.
            if (value is Events.UnityEventBase) return Events.UnityEventBase.WithCalls(Activator.CreateInstance(value.GetType()), ((Events.UnityEventBase)value).m_PersistentCalls);
            Type vt = value.GetType();
            // A project's [Serializable] struct (e.g. a tab and its page) has its references remapped too.
            if (vt.IsValueType && !vt.IsPrimitive && !vt.IsEnum && !engineType && depth < 7 && vt.Assembly != typeof(Object).Assembly && vt.Assembly != typeof(object).Assembly)
            {
                object copy = Activator.CreateInstance(vt);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            if (vt.IsValueType || value is string) return value;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, engineType, depth), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)value) copy.Add(CloneValue(e, map, engineType, depth));
                return copy;
            }
            // The original instance is shared with the copy, not cloned, for class fields of the
            // engine's own components and below a depth of 7, so a change through one shows in the
            // other; Unity gives the clone its own state and stops serializing at a depth of 10
            // with a warning.
            if (engineType || depth >= 7 || !IsSerializable(vt)) return value;
            object inner = Activator.CreateInstance(vt, true);
            CopyFields(value, inner, map, depth + 1);
            return inner;
        }
    }
}
