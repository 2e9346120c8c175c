// Stand-in for the game's server and CDN (a host that is not rebuilt): a local HTTP program that
// listens on 127.0.0.1 only (a minimal HTTP/1.1 loop over TcpListener) and answers what the client
// asks (POST <server>/<Area>/<action>, e.g. /User/Login) from state it keeps in memory and in a data
// folder, and serves the CDN files (GET .../HotFix/IOS/..., .../IOS/...).
// Start: dotnet run --project stubs/GameServer -- [--port 8080] [--data DIR] [--cdn DIR]
//        [--hotfix HotFix.dll] [--config Data.json] [--min-version V]   (data defaults to a temp folder;
// hotfix and config to the newest 002_UI/bin/**/HotFix.dll and Assets/_Client/sources/Data.json of the
// repo it runs in; a client older than V is told to update, by default none).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Port = 8080;
        public static string DataDir = Path.Combine(Path.GetTempPath(), "GameServerData");
        public static string CdnDir;
        public static string HotFixFile;
        public static string ConfigFile;

        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": Port = int.Parse(args[i + 1]); break;
                    case "--data": DataDir = args[i + 1]; break;
                    case "--cdn": CdnDir = args[i + 1]; break;
                    case "--hotfix": HotFixFile = args[i + 1]; break;
                    case "--config": ConfigFile = args[i + 1]; break;
                    case "--min-version": Rules.MinClientVersion = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }
            Directory.CreateDirectory(DataDir);
            Store.Load(DataDir);
            GameConfig.Load(ConfigFile);
            var listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + Port + "/ data=" + Path.GetFullPath(DataDir));
            while (true)
            {
                var client = listener.AcceptTcpClient();
                // A thread a connection: a keep-alive connection waits on its socket, which holds no pool thread.
                new Thread(() => Connection(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>A minimal HTTP/1.1 loop: Content-Length or chunked bodies, keep-alive.</summary>
        static void Connection(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    HttpReq req;
                    while ((req = HttpReq.Read(stream)) != null)
                    {
                        var reply = Serve(req);
                        var head = new StringBuilder();
                        head.Append("HTTP/1.1 ").Append(reply.Status).Append(reply.Status == 200 ? " OK" : " Error").Append("\r\n");
                        head.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
                        head.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
                        head.Append("Connection: ").Append(req.KeepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
                        var hb = Encoding.ASCII.GetBytes(head.ToString());
                        stream.Write(hb, 0, hb.Length);
                        if (req.Method != "HEAD") stream.Write(reply.Body, 0, reply.Body.Length);
                        stream.Flush();
                        if (!req.KeepAlive) break;
                    }
                }
                catch (IOException) { }
                catch (Exception e) { Console.Error.WriteLine("[server] " + e); }
            }
        }

        static Reply Serve(HttpReq req)
        {
            try
            {
                var enc = req.Header("Content-Encoding");
                if (enc == "deflate") req.Body = Zip.Inflate(req.Body, true);
                else if (enc == "gzip")
                {
                    using (var gz = new GZipStream(new MemoryStream(req.Body), CompressionMode.Decompress))
                    {
                        var o = new MemoryStream();
                        gz.CopyTo(o);
                        req.Body = o.ToArray();
                    }
                }
                if (req.Method == "GET" || req.Method == "HEAD")
                    return Cdn.Get(req.Path);
                lock (Store.Lock)
                {
                    var reply = Api.Handle(req);
                    Store.Save();
                    return reply;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[server] " + e);
                return new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("error") };
            }
        }
    }

    /// <summary>One parsed HTTP request.</summary>
    public class HttpReq
    {
        public string Method, Path, ContentType;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public byte[] Body = new byte[0];
        public bool KeepAlive = true;

        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;

        public static HttpReq Read(Stream s)
        {
            var line = ReadLine(s);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            if (parts.Length < 2) return null;
            var r = new HttpReq { Method = parts[0].ToUpperInvariant() };
            var target = parts[1];
            int q = target.IndexOf('?');
            r.Path = q >= 0 ? target.Substring(0, q) : target;
            if (target.StartsWith("http://") || target.StartsWith("https://")) r.Path = new Uri(target).AbsolutePath;
            if (q >= 0)
                foreach (var kv in target.Substring(q + 1).Split('&'))
                {
                    var p = kv.Split('=', 2);
                    r.Query[WebUtility.UrlDecode(p[0])] = p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "";
                }
            string h;
            while (!string.IsNullOrEmpty(h = ReadLine(s)))
            {
                int c = h.IndexOf(':');
                if (c > 0) r.Headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
            }
            r.ContentType = r.Header("Content-Type");
            r.KeepAlive = !(r.Header("Connection") ?? "").Equals("close", StringComparison.OrdinalIgnoreCase) && !parts[parts.Length - 1].EndsWith("1.0");
            var body = new MemoryStream();
            if ((r.Header("Transfer-Encoding") ?? "").Contains("chunked"))
            {
                while (true)
                {
                    var size = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16);
                    if (size == 0) { while (!string.IsNullOrEmpty(ReadLine(s))) { } break; }
                    Copy(s, body, size);
                    ReadLine(s);
                }
            }
            else if (long.TryParse(r.Header("Content-Length"), out var len) && len > 0)
                Copy(s, body, (int)len);
            r.Body = body.ToArray();
            return r;
        }

        static void Copy(Stream s, Stream to, int n)
        {
            var buf = new byte[8192];
            while (n > 0)
            {
                int k = s.Read(buf, 0, Math.Min(buf.Length, n));
                if (k <= 0) throw new IOException("connection closed");
                to.Write(buf, 0, k);
                n -= k;
            }
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }
    }

    /// <summary>One HTTP answer.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        /// <summary>
        /// The JSON envelope that XPlugin.Request.HttpResp(JObject) reads: "R" is the answer
        /// (HttpResp.Ret), "E" a localization key when the action failed, "C" the error code
        /// (1 = not logged in, which opens the client's disconnect dialog).
        /// </summary>
        public static Reply Ok(JsonNode ret)
        {
            return Json(new JsonObject { ["R"] = ret });
        }

        public static Reply Fail(string error, int code = 2)
        {
            return Json(new JsonObject { ["E"] = error, ["C"] = code });
        }

        public static Reply Json(JsonNode o)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(o.ToJsonString()) };
        }

        public static Reply Bytes(byte[] data)
        {
            return new Reply { ContentType = "application/octet-stream", Body = data };
        }

        public static Reply File(byte[] data, string type)
        {
            return new Reply { ContentType = type, Body = data };
        }

        public static Reply NotFound()
        {
            return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") };
        }
    }

    /// <summary>An action's failure, turned into Reply.Fail.</summary>
    public class GameError : Exception
    {
        public int Code;
        public GameError(string key, int code = 2) : base(key) { Code = code; }
    }

    public static class Zip
    {
        /// <summary>zlib (or raw deflate when raw) to bytes; tolerant of a missing trailer.</summary>
        public static byte[] Inflate(byte[] data, bool raw = false)
        {
            if (data == null || data.Length == 0) return new byte[0];
            var input = new MemoryStream(data);
            if (!raw || (data.Length > 2 && data[0] == 0x78)) input.Seek(2, SeekOrigin.Begin);
            var o = new MemoryStream();
            using (var ds = new DeflateStream(input, CompressionMode.Decompress)) ds.CopyTo(o);
            return o.ToArray();
        }

        public static byte[] Deflate(byte[] data)
        {
            var o = new MemoryStream();
            using (var z = new ZLibStream(o, CompressionLevel.Optimal, true)) z.Write(data, 0, data.Length);
            return o.ToArray();
        }
    }
}
