using XPlugin.Data.Json;

namespace XPlugin.Request
{
    /// <summary>
    /// The game server's answer to one request. A JSON answer is an object
    /// <code>{"R": result, "E": "error text", "C": error code}</code>
    /// where "E" is absent or null on success (then Success is true and Ret holds "R", any JSON
    /// value), and on failure holds the error text, which the client looks up as a localization
    /// key before showing it; "C" is the error code (a number or numeric text), 1 meaning the
    /// token is missing or expired. A binary answer (Content-Type application/octet-stream) is
    /// the raw bytes, in Data. A request that fails on the network has its error text and no Ret.
    /// </summary>
    public class HttpResp
    {
        public bool Success { get; private set; }

        /// <summary>
        /// The result; a None token when there is none (never C# null).
        /// </summary>
        public JToken Ret { get; private set; }

        public string Error { get; private set; }

        /// <summary>
        /// The error code's text, or null when the answer has none.
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// The body of a binary answer; null for JSON answers.
        /// </summary>
        public byte[] Data { get; private set; }

        public HttpResp(JObject json)
        {
            json = json ?? new JObject();
            var error = json["E"];
            Error = error.IsNull ? null : error.OptString();
            var code = json["C"];
            ErrorCode = code.IsNull ? null : code.OptString();
            Ret = json["R"];
            Success = string.IsNullOrEmpty(Error);
        }

        public HttpResp(byte[] data, string error)
        {
            Data = data;
            Error = string.IsNullOrEmpty(error) ? null : error;
            Ret = new JToken();
            Success = Error == null;
        }

        public HttpResp(string error, JToken ret)
        {
            Error = error;
            Ret = ret ?? new JToken();
            Success = string.IsNullOrEmpty(error);
        }

        public override string ToString()
        {
            return Success ? "R:" + Ret : "E:" + Error + " C:" + ErrorCode;
        }
    }
}
