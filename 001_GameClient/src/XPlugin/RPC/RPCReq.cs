using XPlugin.Data.Json;

namespace XPlugin.RPC
{
    /// <summary>
    /// One RPC message, sent or received over WsClient. On the wire:
    /// <code>{"T": "Req" | "Push", "ID": 12, "A": "Friend.OnRequest", "P": {...}}</code>
    /// A "Req" expects a "Resp" with the same ID (see RPCResp); a "Push" expects none. A request
    /// made here is sent as a Req when it has a callback (OnResp) and as a Push otherwise.
    /// </summary>
    public class RPCReq
    {
        public readonly int ID;
        public readonly string Action;
        public readonly JToken Param;

        /// <summary>
        /// True for a push: a message that is never answered.
        /// </summary>
        public readonly bool Type;

        public OnRPCResp OnResp;

        /// <summary>
        /// Whether a lost connection may resend this request (WsClient, up to ReqMaxRetry sends).
        /// </summary>
        public bool AllowRetry;

        /// <summary>
        /// Time.realtimeSinceStartup at the last send, for the timeout.
        /// </summary>
        public float StartTime;

        public int SendTimes;

        public RPCReq(int id, string action, JObject param) : this(id, action, param, false)
        {
        }

        public RPCReq(int id, string action, JObject param, bool isPush)
        {
            ID = id;
            Action = action;
            Param = (JToken)param ?? new JObject();
            Type = isPush;
        }

        /// <summary>
        /// A request received from the server.
        /// </summary>
        public RPCReq(JObject root)
        {
            ID = root["ID"].OptInt(0);
            Action = root["A"].OptString();
            Param = root["P"];
            Type = root["T"].OptString() == "Push";
        }

        public bool NeedResp => !Type && OnResp != null;

        /// <summary>
        /// Answers a received request with an error.
        /// </summary>
        public void RetError(string error)
        {
            OnResp?.Invoke(new RPCResp(this, error));
        }

        public JObject ToJson()
        {
            var json = new JObject
            {
                ["T"] = NeedResp ? "Req" : "Push",
                ["A"] = Action,
                ["P"] = Param
            };
            if (NeedResp)
                json["ID"] = ID;
            return json;
        }

        public override string ToString()
        {
            return ToJson().ToString();
        }
    }
}
