/*
 * Represents one guild chat message, built either from a server JSON object or locally for a
 * message the current player just sent; the local form stamps the player's ID, the Normal type and
 * the current server time.
 */
using XPlugin;
using XPlugin.Data.Json;

namespace GameClient.Guild
{
    public class ChatMsg
    {
        public BaseUserInfo player;
        //--PbGuildMsgsColumn
        public int uid;
        //--PbGuildMsgColumn
        public string msg;
        //--PbGuildMsgColumn
        public ChatMsgType type;
        //--PbGuildMsgsColumn
        public long sendTime;

        public ChatMsg(JObject json)
        {
            uid = json["uid"].AsInt();
            msg = json["msg"].OptString();
            type = json["type"].AsEnum<ChatMsgType>();
            sendTime = json["time"].AsLong();
            player = new BaseUserInfo(json);
        }
        public ChatMsg(string msg)
        {
            this.uid = Client.Ins.Player.Me.ID;
            this.msg = msg;
            this.type = ChatMsgType.Normal;
            this.sendTime = Singleton<Utility>.Ins.ServerTime;
            this.player = Client.Ins.Player.Me;
        }
    }
}
