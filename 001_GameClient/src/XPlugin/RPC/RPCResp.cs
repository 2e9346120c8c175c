using XPlugin.Data.Json;

namespace XPlugin.RPC
{
    /// <summary>
    /// The answer to an RPCReq. On the wire:
    /// <code>{"T": "Resp", "ID": 12, "R": result, "E": "error text", "C": error code}</code>
    /// "E" is absent or null on success. A request that failed before any answer came (offline,
    /// timeout) gets an RPCResp with the error text and IsNetErr set.
    /// </summary>
    public class RPCResp
    {
        public readonly RPCReq Req;
        public readonly string Error;
        public readonly string ErrorCode;

        /// <summary>
        /// The result; a None token when there is none (never C# null).
        /// </summary>
        public readonly JToken Ret;

        /// <summary>
        /// True when the request never got an answer (connection lost or timed out).
        /// </summary>
        public bool IsNetErr;

        public bool Success => string.IsNullOrEmpty(Error);

        public RPCResp(RPCReq req, JObject root)
        {
            Req = req;
            var error = root["E"];
            Error = error.IsNull ? null : error.OptString();
            var code = root["C"];
            ErrorCode = code.IsNull ? null : code.OptString();
            Ret = root["R"];
        }

        public RPCResp(RPCReq req, string error) : this(req, error, null, null)
        {
        }

        public RPCResp(RPCReq req, string error, JToken ret, string errorCode)
        {
            Req = req;
            Error = error;
            Ret = ret ?? new JToken();
            ErrorCode = errorCode;
        }

        public JObject ToJson()
        {
            var json = new JObject
            {
                ["T"] = "Resp",
                ["ID"] = Req.ID
            };
            if (Ret.Type != JType.None)
                json["R"] = Ret;
            if (!string.IsNullOrEmpty(Error))
                json["E"] = Error;
            if (ErrorCode != null)
                json["C"] = ErrorCode;
            return json;
        }
    }
}
