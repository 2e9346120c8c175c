using System;
using System.Collections.Generic;

namespace XPlugin.RPC
{
    /// <summary>
    /// Maps the action names of requests the server sends to their handlers. A later handler for
    /// the same action replaces the earlier one.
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
    }

    /// <summary>
    /// Marks a method that handles a server request (added to an RPCRouter under its action).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RPCInvokeAttribute : Attribute
    {
    }
}
