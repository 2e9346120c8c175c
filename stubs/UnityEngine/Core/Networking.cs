// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, its upload/download handlers and
// UnityWebRequestAssetBundle), WWW and WWWForm (engine host, not rebuilt). Requests really run: http(s)
// through HttpClient, file:// (or a bare path) through the file system, on a worker thread. The request's
// isDone/result/data are set when it ends; the AsyncOperation that SendWebRequest returns completes (and
// raises `completed`) on the main thread, in the next EngineHost.Tick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal volatile byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        /// <summary>The body as UTF-8 text; "" while nothing was received (as Unity).</summary>
        public string text { get { byte[] d = m_Data; return d == null ? "" : Encoding.UTF8.GetString(d); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string m_Url;
        AssetBundle m_Bundle;
        /// <summary>
        /// The crc is ignored: Unity checks a nonzero crc against the downloaded bundle and fails
        /// the request when they differ, but here no check is made.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Url = url; }

        /// <summary>After a good download: the bundle named after the file (its assets come from the assets folder).</summary>
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || www.result != UnityWebRequest.Result.Success) return null;
            if (h.m_Bundle == null)
            {
                Uri uri;
                string name = Path.GetFileNameWithoutExtension(Uri.TryCreate(h.m_Url, UriKind.Absolute, out uri) ? uri.AbsolutePath : h.m_Url);
                h.m_Bundle = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == name) ?? AssetBundle.Open(name);
            }
            return h.m_Bundle;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>Requests sent whose end the main thread has not yet seen (EngineHost.Loading).</summary>
        internal static int s_InFlight;

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        const string kHttpVerbGET = "GET";
        const string kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        volatile bool m_IsDone;
        volatile bool m_Aborted;
        volatile float m_DownloadProgress;
        bool m_Sent;
        CancellationTokenSource m_Cancel;
        UnityWebRequestAsyncOperation m_Op;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Stored only: no request reads it, while Unity uses it to choose chunked transfer
        /// encoding for the upload.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return m_IsDone; } }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Progress stays 0 until SetBody stores the whole body, then jumps to 1, because the body
        /// is read in one piece; Unity reports values in between while the bytes arrive.
        /// </summary>
        public float downloadProgress { get { return m_IsDone ? 1f : m_DownloadProgress; } }

        public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }
        string GetRequestHeader(string name) { string v; return m_RequestHeaders.TryGetValue(name, out v) ? v : null; }
        public string GetResponseHeader(string name) { string v; return m_ResponseHeaders.TryGetValue(name, out v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Sent = true;
            Interlocked.Increment(ref s_InFlight);
            result = Result.InProgress;
            m_Op = new UnityWebRequestAsyncOperation();
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            Task.Run(() => Run(m_Cancel.Token));
            return m_Op;
        }

        public void Abort() { if (m_Cancel != null && !m_IsDone) { m_Aborted = true; m_Cancel.Cancel(); } }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }

        async Task Run(CancellationToken token)
        {
            try
            {
                Uri uri;
                bool isFile = !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile;
                if (isFile) ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url);
                else await Http(uri, token);
            }
            catch (OperationCanceledException)
            {
                Fail(Result.ConnectionError, !m_Aborted ? "Request timeout" : "Request aborted");
            }
            catch (HttpRequestException e) { Fail(Result.ConnectionError, "Cannot connect to destination host (" + e.Message + ")"); }
            catch (Exception e) { Fail(Result.ConnectionError, e.Message); }
            finally
            {
                if (downloadHandler != null)
                {
                    if (downloadHandler.m_Data == null) downloadHandler.m_Data = new byte[0];
                    downloadHandler.isDone = true;
                }
                m_IsDone = true;
                UnityWebRequestAsyncOperation op = m_Op;
                EngineHost.Post(() => { Interlocked.Decrement(ref s_InFlight); op.Complete(); });
            }
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
            byte[] bytes = File.ReadAllBytes(path);
            m_ResponseHeaders["Content-Length"] = bytes.Length.ToString();
            SetBody(bytes);
            responseCode = 200;
            result = Result.Success;
        }

        async Task Http(Uri uri, CancellationToken token)
        {
            using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), uri))
            {
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    string ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                foreach (var h in m_RequestHeaders)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content == null || h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage resp = await s_Client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, token))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync(token);
                    m_ResponseHeaders = headers;
                    responseCode = (long)resp.StatusCode;
                    SetBody(body);
                    if ((int)resp.StatusCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                    else result = Result.Success;
                }
            }
        }

        void SetBody(byte[] bytes)
        {
            m_DownloadProgress = 1f;
            if (downloadHandler != null) downloadHandler.m_Data = bytes;
        }

        void Fail(Result r, string message)
        {
            result = r;
            error = message;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields sent url-encoded, as Unity's WWWForm without files does.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    /// <summary>The old download class: starts a GET at once; isDone turns true when it ends.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;
        Texture2D m_Texture;

        public WWW(string url)
        {
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url { get { return m_Request.url; } }
        public bool isDone { get { return m_Request.isDone; } }
        public string error { get { return m_Request.isDone ? m_Request.error : null; } }
        public byte[] bytes { get { return m_Request.isDone && m_Request.downloadHandler.data != null ? m_Request.downloadHandler.data : new byte[0]; } }
        /// <summary>A blank placeholder texture once the download has ended well (images aren't decoded).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && isDone && string.IsNullOrEmpty(error))
                    m_Texture = (Texture2D)Prefabs.Placeholder(typeof(Texture2D), Path.GetFileNameWithoutExtension(url));
                return m_Texture;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { m_Request.Dispose(); }
    }
}
