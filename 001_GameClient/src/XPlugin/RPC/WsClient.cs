/*
 * Keeps one WebSocket connection to an RPC server and turns it into request/response calls with
 * timeouts, retries, heartbeats and automatic reconnection. Socket event handlers only enqueue
 * closures, which Update runs on Unity's main thread, so the state below is changed from that
 * thread. Outgoing calls go through Req or Push into reqQueue, CheckToSend lets one reply-awaiting
 * request be in flight at a time, and Send records it in sendingReq until a reply, a timeout in
 * Update or a disconnect hands it to InvokeResp. Frames are JSON, AES-encrypted when a key and IV
 * are set, and zlib-compressed when longer than 100 characters.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using WebSocket4Net;
using XPlugin.Data.Json;
using XPlugin.Security;

#endregion

namespace XPlugin.RPC
{
    public class WsClient : MonoBehaviour
    {
        public const string ERR_OFFLINE = "与服务器的连接已断开";
        public const string ERR_TIMEOUT = "请求超时";

        /// <summary>
        /// Read on each Update and on each disconnect, so changes take effect without reconnecting.
        /// </summary>
        [NonSerialized] public WsConfig Config = new WsConfig();


        /// <summary>
        /// Closures posted by socket event handlers; guarded by its own lock because the handlers
        /// may enqueue from a different thread than the one running Update.
        /// </summary>
        private readonly Queue<Action> actionQueue = new Queue<Action>();
        public bool AutoPing;
        public bool AutoReconnect;

        /// <summary>
        /// Encryption is used in both directions only when both EncryptIV and EncryptKey are
        /// non-empty.
        /// </summary>
        public string EncryptIV;

        public string EncryptKey;

        /// <summary>
        /// Requests waiting to be sent; retried requests are put back at the front so they go out
        /// before newer ones.
        /// </summary>
        private readonly LinkedList<RPCReq> reqQueue = new LinkedList<RPCReq>();

        /// <summary>
        /// Requests sent and awaiting a reply, keyed by ID; while this is non-empty CheckToSend
        /// holds back reqQueue.
        /// </summary>
        private readonly Dictionary<int, RPCReq> sendingReq = new Dictionary<int, RPCReq>();
        public string URL;

        /// <summary>
        /// Each event starts with a no-op handler, so raising it needs no null check.
        /// </summary>
        public event Action OnConnected = () => { };
        public event Action OnClosed = () => { };
        public event Action<string> OnServerKill = a => { };

        public readonly RPCRouter Router = new RPCRouter();

        private WebSocket socket;
        /// <summary>
        /// Pre-incremented, so the first ID is 1; shared by all four send methods.
        /// </summary>
        private int nowReqID;
        private Coroutine connectCheck; // 当前的连接检查协程

        /// <summary>
        /// Counts connect attempts since the last successful open and picks the reconnect interval
        /// in OnWsClosed.
        /// </summary>
        private int connTry; // 重连接次数
        private float lastPing; // 上次ping的时间
        private float lastRecv; // 上次收到数据的时间
        /// <summary>
        /// Millisecond timestamp of the unanswered ping, 0 when none; while it is non-zero, Update
        /// shows the time waited so far as Ping.
        /// </summary>
        private int pendingPing; // 未收到的ping请求发送时间
        /// <summary>
        /// Round trip in milliseconds, set to 0 on open and -1 after a disconnect.
        /// </summary>
        [NonSerialized] public int Ping;
        public bool IsConnected => socket != null && socket.State == WebSocketState.Open;
        public bool IsConnectSuccess = false;
        public bool WriteLog;

        public static WsClient Create()
        {
            var go = new GameObject("WsClient");
            return go.AddComponent<WsClient>();
        }

        public void Connect()
        {
            // An existing socket, open or still connecting, makes this a no-op, so calls from Send
            // or the reconnect timer don't open a second one.
            if (socket != null) return;

            // Drops a reconnect scheduled by OnWsClosed so it won't fire after this attempt.
            if (IsInvoking("Connect")) CancelInvoke("Connect");

            // Clearing enabled also runs OnDisable and makes OnWsClosed skip reconnecting until a
            // later Connect with a valid URL sets it back.
            if (string.IsNullOrEmpty(URL) || !(URL.StartsWith("ws://", StringComparison.Ordinal) || URL.StartsWith("wss://", StringComparison.Ordinal)) || !Uri.IsWellFormedUriString(URL, UriKind.Absolute))
            {
                Debug.LogError("[WS] URL错误:" + URL);
                // 错误直接禁止重连
                enabled = false;
                return;
            }

            ++connTry;

            if (!enabled)
                enabled = true;

            // Handlers are attached before Open so no event raised after opening is missed.
            socket = new WebSocket(URL);
            socket.Opened += OnWsOpen;
            socket.DataReceived += OnWsData;
            socket.MessageReceived += OnWsMessage;
            socket.Closed += OnWsClose;
            socket.Open();
            // Restarts the 3-second open check for this new socket.
            if (connectCheck != null) StopCoroutine(connectCheck);
            connectCheck = StartCoroutine(ConnectWS());
        }

        /// <summary>
        /// Gives the socket 3 seconds to reach Open, otherwise Closed tears it down with reconnect
        /// requested; since Closed leaves socket null, the check is started again and repeats every
        /// 3 seconds until a later Connect replaces it.
        /// </summary>
        private IEnumerator ConnectWS()
        {
            yield return new WaitForSeconds(3);
            if (socket == null || socket.State != WebSocketState.Open)
            {
                Closed();
                if (socket == null)
                    connectCheck = StartCoroutine(ConnectWS());
            }
        }

        /// <summary>
        /// Detaches handlers first so the socket's own Closed event does not queue a second
        /// OnWsClosed, then passes reconnect false so no reconnect is scheduled.
        /// </summary>
        public void Close()
        {
            if (socket != null)
            {
                socket.Opened -= OnWsOpen;
                socket.MessageReceived -= OnWsMessage;
                socket.DataReceived -= OnWsData;
                socket.Closed -= OnWsClose;
                socket.Close();
                socket = null;

                OnWsClosed(false);
            }
        }

        /// <summary>
        /// Same teardown as Close but passes reconnect true, so AutoReconnect may schedule a new
        /// Connect.
        /// </summary>
        public void Closed()
        {
            if (socket != null)
            {
                socket.Opened -= OnWsOpen;
                socket.MessageReceived -= OnWsMessage;
                socket.DataReceived -= OnWsData;
                socket.Closed -= OnWsClose;
                socket.Close();
                socket = null;

                OnWsClosed(true);
            }
        }

        /// <summary>
        ///     请求RPC
        ///     <para>
        ///         <paramref name="param" />
        ///     </para>
        /// </summary>
        /// <param name="action">请求路由到的方法</param>
        /// <param name="param">请求参数，json格式</param>
        /// <param name="allowRetry">
        ///     如果发送过程失去连接，重新尝试发送，最多尝试Config.ReqMaxRetry次
        ///     <para>如果未设为true，发送过程出现错误，会收到Resp回复，根据Error判断</para>
        /// </param>
        public void Req(string action, JObject param, OnRPCResp cb, bool allowRetry = false)
        {
            var req = new RPCReq(++nowReqID, action, param)
            {
                OnResp = cb,
                AllowRetry = allowRetry
            };
            // Queued rather than sent directly: it waits behind earlier queued requests and any
            // request still awaiting its reply.
            reqQueue.AddLast(req);
            CheckToSend();
        }

        /// <summary>
        ///     请求RPC
        ///     <para>
        ///         <paramref name="param" />
        ///     </para>
        /// </summary>
        /// <param name="action">请求路由到的方法</param>
        /// <param name="param">请求参数，json格式</param>
        public void ReqNow(string action, JObject param, OnRPCResp cb)
        {
            // Bypasses reqQueue and the one-at-a-time rule, so it can go out while another request
            // still awaits a reply; AllowRetry is not set here.
            var req = new RPCReq(++nowReqID, action, param)
            {
                OnResp = cb
            };
            Send(req);
        }

        /// <summary>
        /// Queued like Req but with no callback attached.
        /// </summary>
        public void Push(string action, JObject param)
        {
            var req = new RPCReq(++nowReqID, action, param);
            reqQueue.AddLast(req);
            CheckToSend();
        }

        public void PushNow(string action, JObject param)
        {
            // Sent at once, skipping reqQueue.
            var req = new RPCReq(++nowReqID, action, param);
            Send(req);
        }


        /// <summary>
        /// Sends nothing while offline or while a reply is outstanding; otherwise it drains the
        /// queue in order and stops right after the first request needing a reply, so a queue of
        /// push, push, req, push sends three and leaves the last push until the reply arrives.
        /// </summary>
        private void CheckToSend()
        {
            if (!IsConnected || sendingReq.Count > 0 || reqQueue.Count == 0) return;
            while (reqQueue.Count > 0)
            {
                var first = reqQueue.First.Value;
                reqQueue.RemoveFirst();
                Send(first);
                if (first.NeedResp) break;
            }
        }

        private void Send(RPCReq req)
        {
            // Registered before sending so a reply, a timeout or the offline branch below can find
            // it; SendTimes counts attempts for the retry limit.
            if (req.NeedResp)
            {
                req.StartTime = Time.realtimeSinceStartup;
                ++req.SendTimes;
                sendingReq[req.ID] = req;
            }

            if (IsConnected)
            {
                if (WriteLog && !req.NeedResp) Debug.Log($"[WS] >> {req.Action} P:{req.Param}");
                SendJson(req.ToJson());
            }
            else
            {
                // Fails this attempt at once as a network error, which may put it back in
                // reqQueue, and starts connecting; OnWsOpen then runs CheckToSend to resend.
                InvokeResp(req, ERR_OFFLINE);
                Connect();
            }
        }

        private void SendJson(JObject data)
        {
            if (IsConnected)
            {
                var str = data.ToString();

                // Encryption comes before compression; the receive path decompresses first and
                // then decrypts, in reverse order.
                if (!string.IsNullOrEmpty(EncryptKey) && !string.IsNullOrEmpty(EncryptIV))
                    str = AESUtil.Encrypt(str, EncryptKey, EncryptIV);

                // Payloads over 100 characters go as binary zlib frames handled on the other side
                // like OnWsData, shorter ones as text frames like OnWsMessage.
                if (str.Length > 100)
                {
                    var bt = Compress(str);
                    socket.Send(bt, 0, bt.Length);
                }
                else
                {
                    socket.Send(str);
                }
            }
        }

        private void SendByte(byte[] buffer)
        {
            if (IsConnected)
                socket.Send(buffer, 0, buffer.Length);
        }

        void Awake()
        {
            // Keeps the connection, queues and handlers alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Cancels any scheduled reconnect and resets the attempt counter, so re-enabling starts
        /// again with short reconnect intervals.
        /// </summary>
        void OnDisable()
        {
            if (IsInvoking("Connect")) CancelInvoke("Connect");
            connTry = 0;
        }

        void Update()
        {
            // Runs every closure posted by socket handlers; the lock is held only for the dequeue,
            // so a closure runs while handlers can keep enqueuing.
            while (true)
            {
                Action act;
                lock (actionQueue)
                {
                    if (actionQueue.Count == 0) break;
                    act = actionQueue.Dequeue();
                }
                act();
            }

            if (!IsConnected)
                return;

            float now = Time.realtimeSinceStartup;

            if (pendingPing > 0)
                // Ping显示未收到的Ping
                Ping = (int)(now * 1000 - pendingPing);

            // lastRecv is 0 before open and after close, so this fires only on a live connection
            // that has received nothing for PingTimeout seconds, 15 by default.
            if (lastRecv > 0 && now - lastRecv >= Config.PingTimeout)
            {
                Debug.LogError("[WS] 心跳超时，连接断开");
                // Ping超时，断开服务器
                Close();
                // Close schedules no reconnect, so Connect is called directly to reconnect at
                // once.
                Connect();
                return;
            }

            // With AutoPing on, a ping goes out every PingInterval seconds, 2 by default.
            if (AutoPing && now - lastPing >= Config.PingInterval)
            {
                lastPing = now;
                SendPing();
            }

            // Collected first because InvokeResp removes entries from sendingReq, which must not
            // change during the foreach.
            List<RPCReq> overtime = null;
            foreach (var req in sendingReq.Values)
                if (now - req.StartTime >= Config.ReqTimeout)
                {
                    if (overtime == null)
                        overtime = new List<RPCReq>();
                    overtime.Add(req);
                }

            if (overtime != null)
                foreach (var req in overtime)
                    InvokeResp(req, ERR_TIMEOUT);
        }

        private void OnWsOpen(object sender, EventArgs e)
        {
            // Resets the attempt counter and heartbeat state before raising OnConnected.
            lock (actionQueue) actionQueue.Enqueue(() =>
            {
                if (WriteLog)
                    Debug.Log("[WS] 已连接到服务器");
                IsConnectSuccess = true;
                connTry = 0;

                // Starting lastRecv now arms the heartbeat timeout from the moment of opening.
                lastRecv = Time.realtimeSinceStartup;
                lastPing = 0;
                pendingPing = 0;
                Ping = 0;

                OnConnected();
                // After OnConnected, so a login it sends at once goes out before the queued requests.
                CheckToSend();
            });
        }

        /// <summary>
        /// Text frames carry JSON that is not compressed, possibly encrypted.
        /// </summary>
        private void OnWsMessage(object sender, MessageReceivedEventArgs e)
        {
            lock (actionQueue) actionQueue.Enqueue(() =>
            {
                lastRecv = Time.realtimeSinceStartup;

                string source = e.Message;

                try
                {
                    if (!string.IsNullOrEmpty(EncryptKey)
                        && !string.IsNullOrEmpty(EncryptIV))
                        source = AESUtil.Decrypt(source, EncryptKey, EncryptIV);

                    JObject root = JObject.Parse(source);
                    // Dispatches on the T field; any other type is ignored.
                    switch (root["T"].AsString())
                    {
                        case "Ping":
                            OnWsPing(root);
                            break;
                        case "Pong":
                            OnWsPong(root);
                            break;
                        case "Req":
                        case "Push":
                            OnWsReq(root);
                            break;
                        case "Resp":
                            OnWsResp(root);
                            break;
                        case "Kill":
                            OnWsKill(root);
                            break;
                    }
                }
                catch (JsonException ex)
                {
                    // 数据格式异常
                    Debug.LogError("[WS] 收到数据格式异常：" + source);
                    Debug.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Binary frames are zlib streams: decompressed first, then decrypted.
        /// </summary>
        private void OnWsData(object sender, DataReceivedEventArgs e)
        {
            lock (actionQueue) actionQueue.Enqueue(() =>
            {
                lastRecv = Time.realtimeSinceStartup;

                string source = DeflateDecompress(e.Data);

                try
                {
                    if (!string.IsNullOrEmpty(EncryptKey)
                        && !string.IsNullOrEmpty(EncryptIV))
                        source = AESUtil.Decrypt(source, EncryptKey, EncryptIV);

                    JObject root = JObject.Parse(source);
                    switch (root["T"].AsString())
                    {
                        case "Ping":
                            OnWsPing(root);
                            break;
                        case "Pong":
                            OnWsPong(root);
                            break;
                        case "Req":
                        case "Push":
                            OnWsReq(root);
                            break;
                        case "Resp":
                            OnWsResp(root);
                            break;
                        case "Kill":
                            OnWsKill(root);
                            break;
                    }
                }
                catch (JsonException ex)
                {
                    // 数据格式异常
                    Debug.LogError("[WS] 收到数据格式异常：" + source);
                    Debug.LogException(ex);
                }
            });
        }
        /// <summary>
        /// DeflateStream解压
        /// </summary>
        public string DeflateDecompress(byte[] buffer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                // Position 2 skips the header so DeflateStream, which reads raw deflate, starts at
                // the compressed blocks.
                ms.Position = 2;
                using (DeflateStream decompressed = new DeflateStream(ms, CompressionMode.Decompress))
                {
                    decompressed.Flush();
                    int targetLen = 524544;
                    byte[] decompressedBuffer = new byte[targetLen];
                    var num = decompressed.Read(decompressedBuffer, 0, targetLen);//读取流并返回实际读取的字节数
                    using (MemoryStream output = new MemoryStream())
                    {
                        while (num > 0)
                        {
                            output.Write(decompressedBuffer, 0, num);
                            num = decompressed.Read(decompressedBuffer, 0, targetLen);
                        }
                        decompressed.Close();

                        return Encoding.UTF8.GetString(output.ToArray());
                    }

                }
            }
        }

        /// <summary>
        /// Setting Position to 2 on an empty MemoryStream makes the first write zero-fill two
        /// leading bytes, so the result is two zero bytes followed by raw deflate data with no
        /// checksum.
        /// </summary>
        public byte[] DeflateCompress(string strSource)
        {
            //将字符串转换为源字节组
            byte[] bytSource = Encoding.UTF8.GetBytes(strSource);
            using (MemoryStream outMemoryStream = new MemoryStream())
            {
                outMemoryStream.Position = 2;
                // leaveOpen keeps the MemoryStream readable after Close, which flushes the final
                // deflate block.
                using (DeflateStream outZStream = new DeflateStream(outMemoryStream, CompressionMode.Compress, true))
                {
                    outZStream.Write(bytSource, 0, bytSource.Length);
                    outZStream.Close();
                }

                byte[] bytcompressdByte = outMemoryStream.ToArray();
                outMemoryStream.Close();
                return bytcompressdByte;
            }
        }

        /// <summary>
        /// Builds a zlib stream by hand: 0x78 plus a level byte, the raw deflate body, then the
        /// Adler-32 checksum of the uncompressed bytes, high byte first.
        /// </summary>
        public byte[] Compress(string strSource, CompressionLevel? compressionLevel = null)
        {
            using (MemoryStream compressedStream = new MemoryStream())
            {
                #region 写入ZLIB标记头

                compressedStream.WriteByte(0x78);

                // SendJson passes no level, so its frames always carry 0x9C here.
                if (compressionLevel.HasValue)
                    switch (compressionLevel)
                    {
                        case CompressionLevel.Optimal:
                            compressedStream.WriteByte(0xDA);
                            break;
                        case CompressionLevel.Fastest:
                        case CompressionLevel.NoCompression:
                            compressedStream.WriteByte(0x01);
                            break;
                        default:
                            compressedStream.WriteByte(0x9C);
                            break;
                    }
                else
                    compressedStream.WriteByte(0x9C);

                #endregion

                byte[] bytSource = Encoding.UTF8.GetBytes(strSource);
                // leaveOpen keeps compressedStream usable after Close, which flushes the last
                // block before the checksum is appended.
                using (DeflateStream memoryStream = new DeflateStream(compressedStream, CompressionMode.Compress, true))
                {
                    memoryStream.Write(bytSource, 0, bytSource.Length);
                    memoryStream.Close();
                }

                // For the single byte 'a' (97), a becomes 98 and b becomes 98, so the trailer is
                // 00 62 00 62.
                const uint largePrime = 65521;
                uint a = 1;
                uint b = 0;
                foreach (uint @byte in bytSource)
                {
                    a = (a + @byte) % largePrime;
                    b = (b + a) % largePrime;
                }

                compressedStream.WriteByte((byte)(b >> 8));
                compressedStream.WriteByte((byte)b);
                compressedStream.WriteByte((byte)(a >> 8));
                compressedStream.WriteByte((byte)a);

                byte[] bytes = compressedStream.ToArray();
                compressedStream.Close();
                return bytes;
            }
        }

        private void SendPing()
        {
            // Milliseconds since startup, truncated to Int32; the server echoes it back in its
            // Pong.
            Int32 t = (Int32)(Time.realtimeSinceStartup * 1000);
            pendingPing = t;
            SendJson(new JObject { ["T"] = "Ping", ["P"] = t });
        }

        private void OnWsPing(JObject root)
        {
            // Echoes the server's own P value so it can measure its round trip.
            SendJson(new JObject
            {
                ["T"] = "Pong",
                ["P"] = root["P"]
            });
        }

        private void OnWsPong(JObject root)
        {
            pendingPing = 0;
            // Round trip from our own echoed timestamp: sent at 12000 ms and answered at 12045 ms
            // gives Ping 45.
            Ping = (Int32)(Time.realtimeSinceStartup * 1000) - root["P"].AsInt();
        }

        /// <summary>
        /// Handles calls started by the server: only type Req gets an OnResp that logs the result
        /// and sends it back unless resp.Req.Type is true, while Push gets no reply.
        /// </summary>
        private void OnWsReq(JObject root)
        {
            var req = new RPCReq(root);

            if (root["T"].AsString() == "Req")
                req.OnResp = resp =>
                {
                    if (WriteLog)
                        if (resp.Success)
                            Debug.Log($"[WS] << {resp.Req.Action} P:{resp.Req.Param} -> E:{resp.Error} R:{resp.Ret}");
                        else
                            Debug.LogError($"[WS] << {resp.Req.Action} P:{resp.Req.Param} -> E:{resp.Error} R:{resp.Ret}");

                    if (!resp.Req.Type)
                        SendJson(resp.ToJson());
                };
            else if (WriteLog)
                Debug.Log($"[WS] << {req.Action} P:{req.Param}");
            // An action with no registered handler gets req.RetError instead of a handler call.
            var cb = Router.Get(req.Action);
            if (cb == null)
            {
                req.RetError("RPC请求不支持");
                return;
            }

            // Handler exceptions are logged and swallowed so the rest of actionQueue keeps
            // running.
            try
            {
                cb(req);
            }
            catch (Exception ex)
            {
                Debug.LogError("RPC处理发生异常");
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// A reply whose ID is not in sendingReq, such as one arriving after its request timed out
        /// or was failed by a disconnect, is only logged.
        /// </summary>
        private void OnWsResp(JObject root)
        {
            var ID = root["ID"].AsInt();

            sendingReq.TryGetValue(ID, out var req);
            if (req == null)
            {
                Debug.LogError($"收到未知请求ID {ID} 的回复");
                return;
            }

            InvokeResp(req, root);
        }

        private void InvokeResp(RPCReq req, JObject root)
        {
            var resp = new RPCResp(req, root);
            InvokeResp(resp);
        }

        private void InvokeResp(RPCReq req, string error)
        {
            var resp = new RPCResp(req, error)
            {
                // 如果没得到回复，表示在发送过程中出现异常
                IsNetErr = true
            };
            InvokeResp(resp);
        }


        /// <summary>
        /// Single completion point for requests: removes it from sendingReq, then retries, calls
        /// back or does neither, and ends with CheckToSend to release the next queued request.
        /// </summary>
        private void InvokeResp(RPCResp resp)
        {
            sendingReq.Remove(resp.Req.ID);

            // Requests that need no reply or have no callback only free the slot.
            if (!resp.Req.NeedResp || resp.Req.OnResp == null)
            {
                CheckToSend();
                return;
            }

            if (WriteLog && !resp.Success)
                Debug.LogError($"[WS] >> {resp.Req.Action} P:{resp.Req.Param} -> E:{resp.Error} R:{resp.Ret}");

            // 如果允许重试，并且是网络错误，重发请求，否则回调
            if (resp.IsNetErr && resp.Req.AllowRetry && resp.Req.SendTimes < Config.ReqMaxRetry)
            {
                // 队列最前头重新发送
                resp.Req.StartTime = 0;
                // With ReqMaxRetry 3, a retriable request that keeps failing is sent three times;
                // after the third failure SendTimes is 3 and the error reaches OnResp.
                reqQueue.AddFirst(resp.Req);
            }
            else
            {
                // Callback exceptions are logged so CheckToSend below still runs.
                try
                {
                    resp.Req.OnResp(resp);
                }
                catch (Exception ex)
                {
                    Debug.LogError("RPC回调发生异常");
                    Debug.LogException(ex);
                }
            }

            CheckToSend();
        }

        private void OnWsKill(JObject root)
        {
            // 服务器因为被顶替的原因被踢下线，不要重连
            var reason = root["R"].GetString();
            if (WriteLog)
                Debug.Log("服务器要求断开连接：" + reason);
            // Listeners get the reason before Close raises OnClosed.
            OnServerKill(reason);
            Close();
        }

        /// <summary>
        /// Shared teardown for every disconnect path, whether deliberate, timed out or dropped by
        /// the socket.
        /// </summary>
        private void OnWsClosed(bool reconnect)
        {
            if (WriteLog)
                Debug.Log(lastRecv > 0 ? "[WS] 连接已断开" : "[WS] 连接失败");

            lastRecv = 0;
            lastPing = 0;
            Ping = -1;

            socket = null;

            if (sendingReq.Count > 0)
            {
                // Copied because InvokeResp removes entries; each in-flight request fails as
                // offline, and retriable ones go back to the front of reqQueue.
                var cloneReq = new List<RPCReq>(sendingReq.Values);
                foreach (var req in cloneReq) InvokeResp(req, ERR_OFFLINE);
            }

            OnClosed();

            // With defaults, failures with connTry 1 to 89 retry after 1 s; once connTry reaches
            // 90 the wait becomes 30 s.
            if (enabled && AutoReconnect && reconnect)
                Invoke("Connect", connTry < Config.ReconTry ? Config.ReconInterval : Config.ReconInterval2);
        }

        private void OnWsClose(object sender, EventArgs e)
        {
            // The socket closed on its own, so reconnect is requested; the teardown runs later in
            // Update like the other handlers.
            lock (actionQueue) actionQueue.Enqueue(() => { OnWsClosed(true); });
        }

        #region WS配置

        /// <summary>
        /// ReqMaxRetry counts total sends including the first, since it is compared with SendTimes.
        /// </summary>
        public class WsConfig
        {
            public int PingInterval = 2; // 自动Ping服务器的间隔(s)
            public int PingTimeout = 15; // 超过多久没理我就Timeout
            public int ReconInterval = 1; // 断开连接后，重连的间隔(s)
            public int ReconInterval2 = 30; // 前面重试次数过后，重连的间隔(s)

            public int ReconTry = 90; // 按ReconInterval重连的次数
            public int ReqMaxRetry = 3; // 简单请求最多尝试3次
            public int ReqTimeout = 20; // 请求超时(s)
        }

        #endregion
    }
}
