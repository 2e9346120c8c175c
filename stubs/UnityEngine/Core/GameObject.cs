// Stand-in for Unity's UnityEngine.GameObject (engine host, not rebuilt): components (AddComponent,
// GetComponent(s)(InChildren/InParent)), SetActive with OnEnable/OnDisable down the tree, Find, tag, layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        internal bool m_IsAsset;      // built from a prefab file and not yet instantiated: never live
        Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)), true)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool live) : base()
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            if (live) EngineHost.AddRoot(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool CompareTag(string t) { return m_Tag == t; }
        /// <summary>Part of an asset (a loaded prefab or placeholder), never live in a scene.</summary>
        internal bool IsAsset { get { for (Transform t = m_Transform; t != null; t = t.parent) if (t.gameObject.m_IsAsset) return true; return false; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf || t.gameObject.m_IsAsset) return false;
                return true;
            }
        }
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.SceneOf(this); } }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) ActivateTree();
            else if (wasActive && !nowActive) DeactivateTree();
        }

        /// <summary>Awake (once) and OnEnable on every component of the active part of this subtree.</summary>
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray())
                if (c && c.gameObject == this) c.OnGameObjectActivated();
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child && child.gameObject.m_ActiveSelf) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (Component c in m_Components.ToArray())
                if (c) c.OnGameObjectDeactivated();
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child && child.gameObject.m_ActiveSelf) child.gameObject.DeactivateTree();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentSilently(componentType);
            if (c != null && activeInHierarchy) c.OnGameObjectActivated();
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) return ToRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !typeof(Transform).IsAssignableFrom(rt)) AddComponentSilently(rt);
            // DisallowMultipleComponent is never checked here, so a second copy of such a type is
            // always added, whereas Unity refuses it with an error and returns null.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            if (type.Assembly != typeof(Object).Assembly) Prefabs.InitSerialized(c);
            m_Components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) { m_Components.Remove(c); }

        /// <summary>Adding a RectTransform replaces the plain Transform, keeping place, parent and children.</summary>
        RectTransform ToRectTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.Attach(this);
            rt.CopyLocalFrom(old);
            rt.TakeLinksFrom(old);
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            old.Forget();
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (c && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return m_Components.Where(c => c && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Walk(includeInactive).SelectMany(g => g.m_Components).Where(c => c && c is T).Cast<T>().ToArray();
        }

        /// <summary>The first T on this object or an ancestor (active ones only, as Unity).</summary>
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>This object and its descendants, depth first (inactive ones only when asked).</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (!child) continue;
                foreach (GameObject g in child.gameObject.Walk(includeInactive)) yield return g;
            }
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// Each MonoBehaviour is tried whether or not this object is active, while Unity does not
        /// send messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour && c && Messages.Send(c, methodName, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject root in EngineHost.Roots())
            {
                if (!root.activeInHierarchy) continue;
                string[] parts = path.Split('/');
                if (root.name == parts[0])
                {
                    if (parts.Length == 1) return root;
                    Transform t = root.transform.Find(path.Substring(parts[0].Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (rooted) continue;
                foreach (GameObject g in root.Walk(false))
                {
                    if (parts.Length == 1) { if (g.name == name) return g; continue; }
                    Transform t = g.transform.Find(path);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// Any tag string is accepted here, and an unknown one simply matches nothing; Unity throws
        /// a UnityException for a tag not defined in the Tag Manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.Roots().SelectMany(r => r.Walk(false)).FirstOrDefault(g => g.m_Tag == tag);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            DestroyTree();
            Transform p = m_Transform.parent;
            if (p != null) p.m_Children.Remove(m_Transform);
            EngineHost.RemoveRoot(this);
        }

        void DestroyTree()
        {
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child) child.gameObject.DestroyTree();
            foreach (Component c in m_Components.ToArray())
                if (!c.m_Destroyed) c.DestroyComponent(false);
            m_Destroyed = true;
            Forget();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
