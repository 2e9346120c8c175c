// Stand-in for Unity's UnityEngine.Events (engine host, not rebuilt): UnityAction and UnityEvent of 0-4
// arguments; Invoke calls the persistent calls (wired in the editor; a prefab file writes them as
// `button/m_OnClick = Method`), then the listeners added at run time, in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        /// <summary>The editor-wired calls: "Method" or "Method(argument)" (or "Type.Method"), ';' between them,
        /// each run on the nearest component up from the event's owner that has the method; an object argument
        /// names an object of the owner's hierarchy.</summary>
        [UnityEngine.SerializeField] internal string m_PersistentCalls = "";
        [NonSerialized] UnityEngine.Component m_Owner;
        protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void RemoveCall(Delegate d) { int i = m_Calls.LastIndexOf(d); if (i >= 0) m_Calls.RemoveAt(i); }
        protected Delegate[] Calls { get { return m_Calls.ToArray(); } }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        /// <summary>The event with these persistent calls (a prefab file's `button/m_OnClick = Method`).</summary>
        internal static object WithCalls(object e, string calls)
        {
            ((UnityEventBase)e).m_PersistentCalls = calls;
            return e;
        }

        /// <summary>Gives the events held in the component's fields their owner (the component wakes).</summary>
        internal static void SetOwner(UnityEngine.Component owner)
        {
            for (Type t = owner.GetType(); t != null && t != typeof(UnityEngine.Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var e = typeof(UnityEventBase).IsAssignableFrom(f.FieldType) ? f.GetValue(owner) as UnityEventBase : null;
                    if (e != null) e.m_Owner = owner;
                }
        }

        /// <summary>Gives an event held inside a component's serialized data (not one of its own fields) its owner.</summary>
        internal static void SetOwner(UnityEventBase e, UnityEngine.Component owner)
        {
            e.m_Owner = owner;
        }

        /// <summary>Runs the persistent calls with the event's arguments (or each call's own argument).</summary>
        protected void InvokePersistent(params object[] args)
        {
            if (string.IsNullOrEmpty(m_PersistentCalls)) return;
            foreach (string raw in m_PersistentCalls.Split(';'))
            {
                string call = raw.Trim(), argument = null;
                if (call.Length == 0) continue;
                int paren = call.IndexOf('(');
                if (paren > 0) { argument = call.Substring(paren + 1).TrimEnd(')', ' '); call = call.Substring(0, paren).Trim(); }
                int dot = call.LastIndexOf('.');
                string type = dot > 0 ? call.Substring(0, dot) : null, method = call.Substring(dot + 1);
                MethodInfo m;
                UnityEngine.Component target = Target(type, method, args.Length, out m);
                if (target == null) { UnityEngine.Debug.LogError("No method " + call + " up from " + (m_Owner != null ? m_Owner.name : "an unowned event")); continue; }
                ParameterInfo[] ps = m.GetParameters();
                object[] values = ps.Length == 0 ? new object[0]
                    : argument == null && ps.Length == args.Length ? args
                    : argument != null && typeof(UnityEngine.Object).IsAssignableFrom(ps[0].ParameterType) ? new object[] { Named(argument, ps[0].ParameterType) }
                    : argument != null ? new[] { Convert.ChangeType(argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) }
                    : args.Length == 1 ? args : new object[] { null };
                try { m.Invoke(target, values); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        /// <summary>An object argument: the object of that name in the owner's hierarchy (or its component of the type).</summary>
        object Named(string name, Type type)
        {
            UnityEngine.Transform root = m_Owner.transform;
            while (root.parent != null) root = root.parent;
            foreach (UnityEngine.Transform t in root.GetComponentsInChildren<UnityEngine.Transform>(true))
            {
                if (t.name != name) continue;
                return type == typeof(UnityEngine.GameObject) ? (object)t.gameObject : t.GetComponent(type);
            }
            return null;
        }

        UnityEngine.Component Target(string type, string method, int argc, out MethodInfo found)
        {
            found = null;
            for (UnityEngine.Transform t = m_Owner != null ? m_Owner.transform : null; t != null; t = t.parent)
                foreach (UnityEngine.Component c in t.GetComponents<UnityEngine.Component>())
                {
                    if (c == null || type != null && c.GetType().Name != type && c.GetType().FullName != type) continue;
                    // Of overloads, the editor's choice is the one with no parameter, else with one (or, a dynamic
                    // call, with the event's own arguments).
                    found = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(x => x.Name == method && (x.GetParameters().Length <= 1 || x.GetParameters().Length == argc)).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (found != null) return c;
                }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Calls) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> a in Calls) a(arg0, arg1); }
    }

}
