/*
 * Provides a small publish/subscribe system keyed by integer event IDs. Each ClientEvent instance
 * takes a unique ID when constructed and forwards Register, Remove, RemoveAll and Trigger to the
 * EventModule held by Client.Ins. It does nothing when Client.Ins is null. EventModule stores one
 * multicast delegate per ID and invokes it with the event and its arguments. Listeners stay
 * registered until they are removed or the whole map is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 通用事件系统
    /// </summary>
    public class ClientEvent
    {
        /// <summary>
        /// A counter shared by all instances; the first event constructed gets ID 1, the next gets
        /// 2, and so on in construction order.
        /// </summary>
        private static int EvtID;

        /// <summary>
        /// 事件id
        /// </summary>
        public readonly int ID = ++EvtID;

        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="listener"></param>
        public void Register(Action<ClientEvent, object[]> listener)
        {
            // A registration made while Client.Ins is null is lost, not kept for later.
            if (Client.Ins != null)
            {
                Client.Ins.Event.Register(this, listener);
            }
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        /// <param name="listener"></param>
        public void Remove(Action<ClientEvent, object[]> listener)
        {
            if (Client.Ins != null)
            {
                Client.Ins.Event.Remove(this, listener);
            }
        }

        /// <summary>
        /// 移除当前事件
        /// </summary>
        public void RemoveAll()
        {
            if (Client.Ins != null)
            {
                Client.Ins.Event.RemoveAll(this);
            }
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="args">触发参数</param>
        public void Trigger(params object[] args)
        {
            if (Client.Ins != null)
            {
                Client.Ins.Event.Trigger(this, args);
            }
        }
    }

    public class EventModule : BaseModule
    {
        /// <summary>
        /// 事件id => 回调
        /// </summary>
        private Dictionary<int, Action<ClientEvent, object[]>> evtMap = new Dictionary<int, Action<ClientEvent, object[]>>();

        //事件
        //=================================================================
        /// <summary>
        /// 监听事件
        /// </summary>
        /// <param name="evt">事件，必须是静态变量</param>
        /// <param name="listener">回调</param>
        public void Register(ClientEvent evt, Action<ClientEvent, object[]> listener)
        {
            // The first listener is stored directly and later ones are chained with
            // Delegate.Combine. They run in registration order, and a listener registered twice
            // runs twice.
            if (!evtMap.ContainsKey(evt.ID))
            {
                evtMap[evt.ID] = listener;
            }
            else
            {
                evtMap[evt.ID] = (Action<ClientEvent, object[]>)Delegate.Combine(evtMap[evt.ID], listener);
            }
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="listener"></param>
        public void Remove(ClientEvent evt, Action<ClientEvent, object[]> listener)
        {
            if (evtMap.ContainsKey(evt.ID))
            {
                // Removes the last matching registration. When no listener remains,
                // Delegate.Remove yields null and the key stays with a null value; Trigger skips a
                // null value and Register's Combine replaces it with the new listener.
                evtMap[evt.ID] = (Action<ClientEvent, object[]>)Delegate.Remove(evtMap[evt.ID], listener);
            }
        }

        /// <summary>
        /// 移除指定事件的所有监听
        /// </summary>
        /// <param name="evt"></param>
        public void RemoveAll(ClientEvent evt)
        {
            evtMap.Remove(evt.ID);
        }

        /// <summary>
        /// 全部事件清空，切账号用
        /// </summary>
        public void RemoveAll()
        {
            evtMap.Clear();
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="evt">事件</param>
        /// <param name="args">触发参数，需与回调参数一致</param>
        public void Trigger(ClientEvent evt, params object[] args)
        {
            Action<ClientEvent, object[]> calls;
            // An ID with no listeners leaves calls null, so triggering it does nothing.
            evtMap.TryGetValue(evt.ID, out calls);
            // If a listener throws, the exception is logged and the listeners after it in the
            // chain do not run for this trigger.
            try
            {
                calls?.Invoke(evt, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }





        //模块基类
        //=============================================

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="json"></param>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // Only invokes the callback; this module has no table data to load.
            cb?.Invoke();
        }

        /// <summary>
        /// 准备过程
        /// </summary>
        public void Ready()
        {
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public void Destroy()
        {
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public void InitJson(JObject json)
        {
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public string ToJsonKey()
        {
            return null;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public JObject ToJsonValue()
        {
            return null;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public IMessage ToProtobuf()
        {
            return null;
        }

        /// <summary>
        /// 返回到登录页时的清空操作
        /// </summary>
        public void Clear()
        {
        }
    }
}
