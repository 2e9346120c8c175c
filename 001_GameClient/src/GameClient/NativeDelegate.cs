/*
 * Routes messages from native code into Unity handlers in two ways. Named events can have any
 * number of persistent listeners. One-shot callbacks are identified by an integer id that is
 * passed to native code and returned with the result. Both paths parse the incoming content with
 * JObject.OptParse before calling the handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 通过该类处理原生向Unity发来的事件和回调
    /// </summary>
    public class NativeDelegate
    {
        /// <summary>
        /// 事件监听
        /// </summary>
        /// <param name="evt">Key</param>
        /// <param name="cb">Value</param>
        public void RegisterEvent(string evt, Action<JObject> cb)
        {
            // The first listener is stored directly, and later ones are combined into the same
            // multicast delegate.
            if (!evtList.ContainsKey(evt))
                evtList[evt] = cb;
            else
                evtList[evt] += cb;
        }

        /// <summary>
        /// 取消事件监听
        /// </summary>
        /// <param name="evt">Key</param>
        /// <param name="cb">Value</param>
        public void RemoveEvent(string evt, Action<JObject> cb)
        {
            // Removing the last listener leaves a null delegate under the key. OnEvent skips that
            // null, and RegisterEvent can combine new listeners onto it.
            if (evtList.ContainsKey(evt))
                evtList[evt] -= cb;
        }

        private Dictionary<string, Action<JObject>> evtList = new Dictionary<string, Action<JObject>>();
        private Dictionary<int, Action<JObject>> cbList = new Dictionary<int, Action<JObject>>();
        private int cbID;

        /// <summary>
        /// 注册原生回调
        /// </summary>
        /// <param name="cb"></param>
        /// <returns>返回回调ID 传给原生</returns>
        public int WrapCallback(Action<JObject> cb)
        {
            if (cb == null)
                return -1;
            // Ids start at 1 and increase with each call, so -1 never names a registered callback.
            var id = ++cbID;
            cbList[id] = cb;
            return id;
        }

        /// <summary>
        /// 原生返回的数据会调回调
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        public void OnCallback(int id, string content)
        {
            Action<JObject> cb;
            cbList.TryGetValue(id, out cb);
            if (cb != null)
            {
                // The entry is removed before invoking, so each callback fires at most once and an
                // unknown or repeated id does nothing.
                cbList.Remove(id);
                cb(JObject.OptParse(content));
            }
        }

        public void OnEvent(string evt, string content)
        {
            Action<JObject> cb;
            evtList.TryGetValue(evt, out cb);
            if (cb != null)
            {
                cb(JObject.OptParse(content));
            }
        }
    }
}
