/*
 * Keeps a local cache of guild chat messages synced through two network requests: GetMsg replaces
 * the cache with the server's list, and SendMsg appends a locally built message once the server
 * confirms the send. Callbacks run only on success; a failed request invokes nothing.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;

namespace GameClient.Guild
{
    public class GuildChat
    {
        private List<ChatMsg> msgList = new List<ChatMsg>();

        public void GetMsg(Action<List<ChatMsg>> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.GetMsg",null,true,ret =>
            {
                if (ret.Success)
                {
                    msgList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        msgList.Add(new ChatMsg(item));
                    }
                    
                    // The callback receives the cache list itself, so later SendMsg calls append
                    // to the same list the caller holds.
                    cb?.Invoke(msgList);
                }
            },true,false);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendMsg(string msg,Action<ChatMsg> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.SendMsg",new JObject
            {
                ["msg"] = msg
            },true,ret =>
            {
                if (ret.Success)
                {
                    var chatMsg = new ChatMsg(msg);
                    msgList.Add(chatMsg);
                    cb?.Invoke(chatMsg);
                }
            },true,false);
        }
    }
}
