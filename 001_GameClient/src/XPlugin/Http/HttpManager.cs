using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using XPlugin.Data.Json;

namespace XPlugin.Http
{
    /// <summary>
    /// Sends HTTP requests over the engine's UnityWebRequest and calls back on the main thread,
    /// from a hidden object's Update, once the request ends: onDone(null, www) on success,
    /// onDone(error, www) when the connection fails, the server answers an HTTP error status, or
    /// no answer comes within TimeOut seconds ("Request timeout"). The request is disposed after
    /// the callback returns, so read it inside the callback.
    /// JSON requests send the object's text (an absent object as {}) with Content-Type
    /// application/json; byte requests send application/octet-stream. A token, when given, goes in
    /// the "token" header.
    /// </summary>
    public static class HttpManager
    {
        public const string TokenHeader = "token";

        /// <summary>
        /// Seconds a request may take before it fails with "Request timeout".
        /// </summary>
        public static float TimeOut = 30f;

        private static readonly List<HttpRequest> requests = new List<HttpRequest>();
        private static HttpRunner runner;

        public static void SimplePost(string url, JObject json, string token, OnHttpResponse onDone)
        {
            var body = Encoding.UTF8.GetBytes(json == null ? "{}" : json.ToString());
            Send(MakePost(url, body, "application/json", token), onDone, null);
        }

        public static void SimplePost(string url, WWWForm form, OnHttpResponse onDone)
        {
            Send(UnityWebRequest.Post(url, form), onDone, null);
        }

        public static void Post(string url, byte[] data, string token, OnHttpResponse onDone)
        {
            Send(MakePost(url, data ?? new byte[0], "application/octet-stream", token), onDone, null);
        }

        public static void Get(string url, OnHttpResponse onDone, OnProgress onProgress = null)
        {
            Send(UnityWebRequest.Get(url), onDone, onProgress);
        }

        private static UnityWebRequest MakePost(string url, byte[] body, string contentType, string token)
        {
            var www = new UnityWebRequest(url, "POST");
            www.uploadHandler = new UploadHandlerRaw(body);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", contentType);
            if (!string.IsNullOrEmpty(token))
                www.SetRequestHeader(TokenHeader, token);
            return www;
        }

        /// <summary>
        /// The hidden object that drives the requests; other XPlugin loaders run coroutines on it.
        /// </summary>
        internal static MonoBehaviour Runner
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("HttpManager");
                    Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<HttpRunner>();
                }

                return runner;
            }
        }

        private static void Send(UnityWebRequest www, OnHttpResponse onDone, OnProgress onProgress)
        {
            if (runner == null)
                runner = (HttpRunner)Runner;
            www.SendWebRequest();
            requests.Add(new HttpRequest
            {
                www = www,
                onDone = onDone,
                onProgress = onProgress,
                AddTime = Time.realtimeSinceStartup,
                TimeOut = TimeOut
            });
        }

        /// <summary>
        /// Reports progress and finishes ended requests; called once a frame.
        /// </summary>
        internal static void Tick()
        {
            if (requests.Count == 0)
                return;
            float now = Time.realtimeSinceStartup;
            foreach (var req in requests.ToArray())
            {
                string error;
                if (req.www.isDone)
                {
                    error = req.www.result == UnityWebRequest.Result.Success
                        ? null
                        : string.IsNullOrEmpty(req.www.error) ? "HTTP request failed" : req.www.error;
                }
                else if (now - req.AddTime >= req.TimeOut)
                {
                    error = "Request timeout";
                }
                else
                {
                    req.CallOnProgress();
                    continue;
                }

                requests.Remove(req);
                try
                {
                    req.CallOnProgress();
                    req.CallOnDone(error);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    req.www.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Drives HttpManager from the engine's frame loop.
    /// </summary>
    internal class HttpRunner : MonoBehaviour
    {
        private void Update()
        {
            HttpManager.Tick();
        }
    }
}
