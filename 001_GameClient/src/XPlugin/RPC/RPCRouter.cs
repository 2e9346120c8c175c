using System;
using System.Collections.Generic;
using System.Reflection;

namespace XPlugin.RPC
{
    /// <summary>
    /// Maps the action names of requests the server sends to their handlers. Register(target)
    /// adds every method of target marked [RPCInvoke] that takes one RPCReq, under the
    /// attribute's action name or, without one, "&lt;prefix&gt;.&lt;MethodName&gt;" (just the method name
    /// when there is no prefix). A later handler for the same action replaces the earlier one.
    /// </summary>
    public class RPCRouter
    {
        private readonly Dictionary<string, OnRPCReq> routes = new Dictionary<string, OnRPCReq>();

        public OnRPCReq Get(string action)
        {
            return action != null && routes.TryGetValue(action, out var cb) ? cb : null;
        }

        public void Add(string action, OnRPCReq cb)
        {
            routes[action] = cb;
        }

        public bool Remove(string action)
        {
            return routes.Remove(action);
        }

        public void Register(object target, string prefix = null)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var method in target.GetType().GetMethods(flags))
            {
                var attr = method.GetCustomAttribute<RPCInvokeAttribute>();
                if (attr == null)
                    continue;
                string action = attr.Action ?? (string.IsNullOrEmpty(prefix) ? method.Name : prefix + "." + method.Name);
                var cb = method.IsStatic
                    ? (OnRPCReq)Delegate.CreateDelegate(typeof(OnRPCReq), method)
                    : (OnRPCReq)Delegate.CreateDelegate(typeof(OnRPCReq), target, method);
                Add(action, cb);
            }
        }
    }

    /// <summary>
    /// Marks a method that handles a server request; see RPCRouter.Register.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RPCInvokeAttribute : Attribute
    {
        public readonly string Action;

        public RPCInvokeAttribute()
        {
        }

        public RPCInvokeAttribute(string action)
        {
            Action = action;
        }
    }
}
