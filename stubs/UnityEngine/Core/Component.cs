// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine host, not rebuilt):
// the life cycle (Awake/OnEnable/Start/OnDisable/OnDestroy, called by reflection like Unity's messages),
// coroutines, Invoke/InvokeRepeating/CancelInvoke/IsInvoking and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject m_GameObject;
        internal bool m_Awoken;

        internal void Attach(GameObject go) { m_GameObject = go; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

        internal virtual bool IsEnabledForLoop { get { return true; } }

        /// <summary>The game object became active in the hierarchy (or this was added to an active one).</summary>
        internal void OnGameObjectActivated()
        {
            if (m_Destroyed) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineHost.Register(this);
                // The editor-wired calls of the events in its fields run from this component up.
                Events.UnityEventBase.SetOwner(this);
                Messages.Call(this, "Awake");
                if (m_Destroyed || !gameObject.activeInHierarchy) return;
            }
            if (IsEnabledForLoop) Messages.Call(this, "OnEnable");
        }

        internal void OnGameObjectDeactivated()
        {
            if (m_Awoken && IsEnabledForLoop) Messages.Call(this, "OnDisable");
            EngineHost.StopCoroutinesOf(this);
        }

        /// <summary>Destroys this component now: OnDisable, OnDestroy (only if it had woken), gone.</summary>
        internal void DestroyComponent(bool single)
        {
            if (m_Destroyed) return;
            if (single && m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken && IsEnabledForLoop)
                Messages.Call(this, "OnDisable");
            EngineHost.StopCoroutinesOf(this);
            EngineHost.CancelInvokesOf(this);
            if (m_Awoken) Messages.Call(this, "OnDestroy");
            m_Destroyed = true;
            Forget();
            EngineHost.Unregister(this);
            if (single && m_GameObject != null) m_GameObject.RemoveComponent(this);
        }

        internal override void DestroyNow() { DestroyComponent(true); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || gameObject == null || !gameObject.activeInHierarchy) return;
                if (!m_Awoken) { OnGameObjectActivated(); return; }
                Messages.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal override bool IsEnabledForLoop { get { return m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator e = Messages.Invoke(this, methodName, null) as IEnumerator;
            return e != null ? StartCoroutine(e) : null;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineHost.StopCoroutine(routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutinesOf(this); }

        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineHost.CancelInvokesOf(this); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Unity's messages: methods found by name (any access) on the component's class chain.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            lock (s_Cache)
            {
                MethodInfo[] found;
                if (s_Cache.TryGetValue((type, name), out found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters) list.Add(m);
                found = list.ToArray();
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls a parameterless message; a message written as a coroutine (IEnumerator) is started as one.</summary>
        internal static void Call(Component target, string name)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                if (m.GetParameters().Length != 0) continue;
                try
                {
                    object r = m.Invoke(target, null);
                    IEnumerator e = r as IEnumerator;
                    MonoBehaviour mb = target as MonoBehaviour;
                    // Any message that returns an IEnumerator becomes a coroutine here, Awake
                    // included; Unity accepts this for Start but reports an error for an Awake
                    // written as a coroutine.
                    if (e != null && mb != null && mb.gameObject.activeInHierarchy) EngineHost.StartCoroutine(mb, e);
                }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target); }
                return;
            }
        }

        /// <summary>Invokes a method by name (with or without the one argument); true when one was found.</summary>
        internal static bool Send(Component target, string name, object value)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target); }
            catch (ArgumentException ex) { Debug.LogException(ex, target); }
            return true;
        }

        internal static object Invoke(Component target, string name, object value)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            if (ms.Length == 0) { Debug.LogError("Method " + name + " not found on " + target.GetType().Name); return null; }
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms[0];
            return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}
