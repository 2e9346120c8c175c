// Stand-in for Unity's UnityEngine.ScriptableObject (engine host, not rebuilt): a plain data object;
// CreateInstance calls Awake and OnEnable like Unity.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.SendLifeCycle("Awake");
            so.SendLifeCycle("OnEnable");
            return so;
        }

        internal void SendLifeCycle(string message)
        {
            var m = GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(this, null); } catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }
}
