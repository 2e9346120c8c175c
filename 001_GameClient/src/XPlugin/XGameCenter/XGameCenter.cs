/*
 * Records session and login events as JSON batch files under the app's persistent data folder,
 * uploads those batches to a server, and keeps session liveness across launches. Init loads stored
 * state on its first call while AppConfig is unset, decides whether to continue or restart the
 * session, and creates a persistent component whose Update uploads batches, sends heartbeats and
 * stamps the session as alive. AddLog appends to the current batch file, but while an upload is in
 * flight new events go to a pending file that is merged once the upload ends. Upload responses may
 * change the heartbeat interval and the config, which are saved and passed to OnConfigInited.
 * RequestAPI is the shared POST helper used by every server call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using XPlugin.Data.Json;
using System.IO;

namespace XPlugin.XGameCenter {
    public class XGameCenter : MonoBehaviour { 

        // The service address is a setting of the client config ("XGameURL", else the game server).
        private static string BASE_URL => GameClient.Client.Ins.Config["XGameURL"].OptString(GameClient.Client.Ins.Config.ServerURL);

        /// <summary>
        /// Invoked from Init with the stored config, and after every upload whose response is an
        /// object, with the new or unchanged config.
        /// </summary>
        public static Action<JObject> OnConfigInited;
        /// <summary>
        /// Relative to Application.persistentDataPath; batch files in the event folder are named by
        /// a numeric id, so the non-numeric "pending" file is never listed as a batch.
        /// </summary>
        private const string PATH_XGAME          = "xgame";
        private const string PATH_XGAME_EVENT    = "xgame/event";
        private const string PATH_XGAME_EVENT_PENDING = "xgame/event/pending";

        private const string PATH_CONFIG         = "xgame/config";

        private const string PATH_PARAM          = "xgame/param";
        private const string PATH_SESSION        = "xgame/session";
        /// <summary>
        /// These PlayerPrefs keys are read only by UpgradeFromOldVersion, which moves their values
        /// into files and deletes them; X_ALIVE is also written on pause, quit and destroy.
        /// </summary>
        private const string PREF_SE_LOG         = "X_SESSION_LOG";
        private const string PREF_SE_NOW         = "X_SESSION_NOW";
        private const string PREF_SE_ALIVE       = "X_ALIVE";
        private const string PREF_HB_INTERVAL    = "X_HB_INTERVAL";
        private const string PREF_CONFIG         = "X_CONFIG";
        /// <summary>
        /// Seconds since the last alive stamp after which Init closes the stored session and opens
        /// a new one.
        /// </summary>
        private const int SESSION_INTERVAL       = 30;
        /// <summary>
        /// Maximum number of events per batch file and per upload.
        /// </summary>
        private const int LOG_BATCH_LIMIT        = 50;
        /// <summary>
        /// Minimum gap in seconds between upload attempts; the check in Update uses a strict
        /// greater-than, so the real gap is at least 6 seconds.
        /// </summary>
        private const int LOG_SEND_INTERVAL      = 5;

        //-- Feedback URL --

        public static string CheckUpdateURL => BASE_URL + "/api/update/check";

        /// <summary>
        /// Without an AppConfig (before Init) only the uid is sent.
        /// </summary>
        public static string FeedBackURL {
            get {
                if (AppConfig == null)
                    return BASE_URL + "/feedback?uid=" + CurUid;
                return BASE_URL + "/feedback?appId=" + AppConfig.AppID + "&udid=" + AppConfig.UDID + "&uid=" + CurUid;
            }
        }

        //-- Values --

        public static XGameConfig AppConfig { get; private set; }

        /// <summary>
        /// Last config received from the server, loaded from xgame/config and replaced when an
        /// upload response contains a "config" object.
        /// </summary>
        private static JObject Config            = new JObject();

        // state
        private static bool isValid;
        private static string sessionID;
        public static string CurUid { get; private set; }

        // long
        private static long sessionStart;

        // int
        private static int hbInterval;

        // bool
        private static bool isSendingLog;

        // list
        private static JArray pendingList        = new JArray();

        // log cache
        private static JArray logList    = new JArray();
        /// <summary>
        /// Full path of the batch file AddLog writes to; logList holds that file's contents in
        /// memory and is written out whole on every change.
        /// </summary>
        private static string curLogFile;

        //-- Responsible --

        private static long nowTime =>
            DateTimeOffset.Now.ToUnixTimeMilliseconds() / 1000;

        /// <summary>
        /// The directories must exist first, because UpgradeFromOldVersion and GetNextLogFileName
        /// write into them.
        /// </summary>
        private static void ReadValues() {
            string path = Application.persistentDataPath + "/";

            // Check base directories
            if (!Directory.Exists(path + PATH_XGAME))
                Directory.CreateDirectory(path + PATH_XGAME);
            if (!Directory.Exists(path + PATH_XGAME_EVENT))
                Directory.CreateDirectory(path + PATH_XGAME_EVENT);

            UpgradeFromOldVersion();

            if (File.Exists(path + PATH_PARAM)) {
                JObject param = JObject.OptParse(File.ReadAllText(path + PATH_PARAM));
                hbInterval = param["hbInterval"].OptInt(0);
            }

            if (File.Exists(path + PATH_CONFIG))
                Config = JObject.OptParse(File.ReadAllText(path + PATH_CONFIG));
            else
                Config = new JObject();

            // The newest batch is reused if it holds fewer than 50 events; for example a file with
            // 12 events becomes logList, while one with 50 makes a fresh file name and leaves
            // logList empty.
            List<long> logFileList = GetLogFileIdList();
            if (logFileList.Count == 0) {
                curLogFile = GetNextLogFileName();
            } else {
                long fileId = logFileList[logFileList.Count - 1];
                string filePath = path + "xgame/event/" + fileId;
                JArray logData = JArray.OptParse(File.ReadAllText(filePath));
                if (logData.Count >= LOG_BATCH_LIMIT) {
                    curLogFile = GetNextLogFileName();
                } else {
                    logList = logData;
                    curLogFile = filePath;
                }
            }

            // A pending file left by an upload that never finished is loaded and folded into the
            // current batch.
            string pendingPath = path + PATH_XGAME_EVENT_PENDING;
            if (System.IO.File.Exists(pendingPath)) {
                pendingList = JArray.OptParse(File.ReadAllText(pendingPath)) ?? new JArray();
                MergePendingLog();
            }
        }

        /// <summary>
        /// Each value is copied to its file and its PlayerPrefs key deleted, so the move happens
        /// once.
        /// </summary>
        private static void UpgradeFromOldVersion() {
            // save params
            var saveFolder = Application.persistentDataPath + "/";
            if (PlayerPrefs.HasKey(PREF_HB_INTERVAL)) {
                int oldParam = PlayerPrefs.GetInt(PREF_HB_INTERVAL);
                File.WriteAllText(saveFolder + PATH_PARAM, new JObject { { "hbInterval", oldParam } }.ToString());
                PlayerPrefs.DeleteKey(PREF_HB_INTERVAL);
            }

            // last config
            if (PlayerPrefs.HasKey(PREF_CONFIG)) {
                File.WriteAllText(saveFolder + PATH_CONFIG, PlayerPrefs.GetString(PREF_CONFIG));
                PlayerPrefs.DeleteKey(PREF_CONFIG);
            }

            // session last alive and value_now
            long lastAlive = 0;
            if (PlayerPrefs.HasKey(PREF_SE_ALIVE)) {
                // On a parse failure lastAlive stays 0, which blocks writing a session file below.
                long.TryParse(PlayerPrefs.GetString(PREF_SE_ALIVE, null), out lastAlive);
                PlayerPrefs.DeleteKey(PREF_SE_ALIVE);
            }

            string lastSessionSE = null;
            long lastSessionTs = 0;
            if (PlayerPrefs.HasKey(PREF_SE_NOW)) {
                string saved = PlayerPrefs.GetString(PREF_SE_NOW);
                if (!string.IsNullOrEmpty(saved)) {
                    // The stored value is expected as "id,timestamp"; long.Parse throws if the
                    // second part is not a number.
                    var values = saved.Split(',');
                    lastSessionSE = values[0];
                    lastSessionTs = long.Parse(values[1]);
                }
                PlayerPrefs.DeleteKey(PREF_SE_NOW);
            }

            // A session file is written only when the alive stamp is not earlier than the session
            // start.
            if (lastSessionSE != null && lastSessionTs > 0 && lastAlive >= lastSessionTs) {
                File.WriteAllText(saveFolder + PATH_SESSION, new JObject { { "se", lastSessionSE }, { "start", lastSessionTs }, { "last", lastAlive } }.ToString());
            }

            // merge log to cache
            if (PlayerPrefs.HasKey(PREF_SE_LOG)) {
                // The stored log string becomes a new batch file as is, named by the current
                // second.
                File.WriteAllText(GetNextLogFileName(), PlayerPrefs.GetString(PREF_SE_LOG));
                PlayerPrefs.DeleteKey(PREF_SE_LOG);
            }
        }

        /// <summary>
        /// Ids are sorted ascending, so index 0 is the oldest batch and the last index the newest.
        /// </summary>
        private static List<long> GetLogFileIdList() {
            List<long> fileIdList = new List<long>();
            string path = Application.persistentDataPath + "/xgame/event";
            string[] filePathArr = Directory.GetFiles(path);
            foreach (var filePath in filePathArr) {
                var info = new FileInfo(filePath);
                if (long.TryParse(info.Name, out long id)) {
                    fileIdList.Add(id);
                }
            }
            if (fileIdList.Count > 0)
                fileIdList.Sort();
            return fileIdList;
        }

        /// <summary>
        /// Starts at the current Unix second and counts up to the first free name; with files 1000
        /// and 1001 present at second 1000 it returns ".../1002". The file itself is not created
        /// here.
        /// </summary>
        private static string GetNextLogFileName() {
            string path = Application.persistentDataPath + "/xgame/event/";
            var id = nowTime;
            while (true) {
                string newPath = path + id;
                if (File.Exists(newPath)) {
                    id ++;
                    continue;
                }
                return newPath;
            }
        }

        /// <summary>
        /// Called again on every resume from pause; stored values are reread only while AppConfig
        /// is still null.
        /// </summary>
        public static void Init(XGameConfig config) {

            if (AppConfig == null)
                ReadValues();

            AppConfig = config;

            // Check if need new session
            long lastAlive  = 0;

            string path = Application.persistentDataPath + "/xgame/session";
            // If the session file is missing, sessionID keeps whatever value it held in memory.
            if (File.Exists(path)) {
                JObject session = JObject.OptParse(File.ReadAllText(path));
                sessionID     = session["se"].GetString();
                sessionStart  = session["start"].OptLong(0);
                lastAlive     = session["last"].OptLong(0);
            }

            // No session opens a new one; inconsistent stamps (last before start, or last in the
            // future) open a new one without a close event; a gap over 30 seconds logs a close
            // stamped at lastAlive and opens a new session. For example last=1000 and now=1040
            // gives a close at 1000 and an open at 1040; otherwise the session continues.
            if (sessionID == null) {
                NewSession();
            } else if (lastAlive < sessionStart || nowTime < lastAlive) {
                NewSession();
            } else if (nowTime - lastAlive > SESSION_INTERVAL) {
                AddLog(new JObject() { ["type"] = "close", ["sid"] = sessionID, ["time"] = lastAlive });
                NewSession();
            }

            // Only one component instance is created and it survives scene loads, so Update runs
            // for the rest of the app's life.
            if (FindObjectOfType<XGameCenter>() == null) {
                var go = new GameObject("XGameCenter");
                go.AddComponent<XGameCenter>();
                DontDestroyOnLoad(go);
            }

            OnConfigInited?.Invoke(Config);
        }

        /// <summary>
        /// Repeating the same uid does nothing. Switching from one non-empty uid closes the session
        /// and opens a new one before CurUid changes, so that open event carries the previous uid
        /// and the login event that follows carries the new one.
        /// </summary>
        public static void SetAccount(string uid, string name) {

            if (CurUid == uid)
                return;

            // Check if need new session
            if (! string.IsNullOrEmpty(CurUid)) {
                AddLog(new JObject() { ["type"] = "close", ["sid"] = sessionID, ["time"] = nowTime });
                NewSession();
            }

            CurUid = uid;
            AddLog(new JObject() { ["type"] = "login", ["time"] = nowTime, ["sid"] = sessionID, ["uid"] = CurUid, ["name"] = name });
        }

        public static void SetValid() {

        }

        /// <summary>
        /// The callback gets false on any network or server error and whenever the payload is null.
        /// </summary>
        public static void CheckFeedbackRedPoint(string uid, Action<bool> cb) {
            RequestAPI("Feedback.RedPoint", new JObject() { ["appId"] = AppConfig.AppID, ["udid"] = AppConfig.UDID, ["uid"] = CurUid }, (netErr, err, ret) => {
                bool has = false;
                if (ret != null)
                    has = ret.OptBool();
                cb(has);
            });
        }

        /// <summary>
        /// The method name is lowercased with dots turned into slashes, so "Report.Upload" posts to
        /// BASE_URL + "/api/report/upload". The body is {"P": p}, deflate-compressed.
        /// </summary>
        public static void RequestAPI(string a, JObject p, Action<string, string, JToken> cb) {
            UnityWebRequest req = new UnityWebRequest($"{BASE_URL}/api/{a.ToLower().Replace('.', '/')}", "POST");
            req.SetRequestHeader("Content-Type", "application/json");

            string data = new JObject() { { "P", p } }.ToString();
            byte[] datas = Encoding.UTF8.GetBytes(data);

            req.SetRequestHeader("Content-Encoding", "deflate");
            using (var ms = new System.IO.MemoryStream()) {
                // leaveOpen is true so the MemoryStream is still readable after Close flushes the
                // compressed bytes.
                using (var ds = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Compress, true)) {
                    ds.Write(datas, 0, datas.Length);
                    ds.Close();
                    datas = ms.ToArray();
                }
            }

            req.uploadHandler = new UploadHandlerRaw(datas);
            req.downloadHandler = new DownloadHandlerBuffer();
            req.chunkedTransfer = false;

            // The callback gets (network error, null, null), (null, server error, null) when the
            // response has a non-null "E", or (null, null, "P" payload); any exception thrown
            // inside is swallowed and the request is always disposed.
            req.SendWebRequest().completed += (op) => {
                try {
                    if (req.error == null) {
                        var ret = JObject.OptParse(req.downloadHandler.text);
                        if (ret == null)
                            cb(null, "Response format error!", null);
                        else {
                            if (ret["E"].GetString() != null)
                                cb(null, ret["E"].AsString(), null);
                            else
                                cb(null, null, ret["P"]);
                        }
                    }
                    else
                        cb(req.error, null, null);
                } catch(Exception) {
                } finally {
                    req.Dispose();
                }
            };
        }

        //-- Session Functions --

        private static void NewSession() {
            // The "N" format gives 32 hex digits with no hyphens.
            sessionID = Guid.NewGuid().ToString("N");
            sessionStart = nowTime;

            string path = Application.persistentDataPath + "/xgame/session";
            // The session file starts with last equal to start and is refreshed by Update every 5
            // seconds.
            File.WriteAllText(path, new JObject { { "se", sessionID }, { "start", sessionStart }, { "last", sessionStart } }.ToString());

            JObject jObject = new JObject() { ["type"] = "open", ["sid"] = sessionID, ["time"] = sessionStart };

            // The uid is included only once an account has been set.
            if (!string.IsNullOrEmpty(CurUid))
                jObject["uid"] = CurUid;
            AddLog(jObject);
        }

        /// <summary>
        /// While an upload is in flight the batch being sent may be rewritten by its callback, so
        /// new events are kept apart in the pending list and file.
        /// </summary>
        private static void AddLog(JObject log) {
            if (isSendingLog) {
                pendingList.Add(log);
                File.WriteAllText(Application.persistentDataPath + "/xgame/event/pending", pendingList.ToString());
                return;
            }

            CheckLogFull();
            logList.Add(log);
            File.WriteAllText(curLogFile, logList.ToString());
        }

        /// <summary>
        /// When the batch is full, batch files at least 14 days old (1209600 seconds, since a
        /// file's id is its creation second) are deleted, scanning oldest first and stopping at the
        /// current file, and then a new file is started.
        /// </summary>
        private static void CheckLogFull() {
            if (logList.Count >= LOG_BATCH_LIMIT) {
                List<long> eventIdList = GetLogFileIdList();
                long now = nowTime;
                foreach (var fileId in eventIdList) {
                    string filePath = Application.persistentDataPath + "/xgame/event/" + fileId;
                    if (filePath == curLogFile)
                        break;
                    // 14d = 60 * 60 * 24 * 14s
                    if (now - fileId >= 60 * 60 * 24 * 14L)
                        File.Delete(filePath);
                }
                curLogFile = GetNextLogFileName();
                logList.Clear();
            }
        }

        /// <summary>
        /// Pending events are appended in one go, which can push the batch past 50; the second
        /// CheckLogFull then rolls to a new file, and SendLogs cuts oversized files when uploading.
        /// </summary>
        private static void MergePendingLog() {
            if (pendingList.Count == 0)
                return;
            CheckLogFull();
            logList.AddRange(pendingList);
            pendingList.Clear();
            File.WriteAllText(curLogFile, logList.ToString());
            if (File.Exists(Application.persistentDataPath + "/xgame/event/pending"))
                File.Delete(Application.persistentDataPath + "/xgame/event/pending");
            CheckLogFull();
        }

        //-- Update Functions --

        float heartbeatTimer;
        long lastSendLog;

        /// <summary>
        /// Both timers start at 100 so their checks run on the first Update.
        /// </summary>
        float checkSendLogTimer = 100;
        float setAliveTimer = 100;

        void Update() {

            // Uploads and heartbeats need network reachability; the alive stamp below is written
            // regardless.
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                checkSendLogTimer += Time.unscaledDeltaTime;
                if (checkSendLogTimer >= 1) {
                    checkSendLogTimer = 0;
                    long now = nowTime;
                    // lastSendLog moves only when SendLogs actually started a request, so a
                    // skipped attempt is retried on the next one-second check.
                    if (now - lastSendLog > LOG_SEND_INTERVAL) {
                        if (SendLogs())
                            lastSendLog = now;
                    }
                }

                // Heartbeat
                if (hbInterval > 0) {
                    heartbeatTimer += Time.unscaledDeltaTime;
                    // hbInterval is in seconds and comes from the server's "hbTime"; 0 turns
                    // heartbeats off.
                    if (heartbeatTimer >= hbInterval) {
                        heartbeatTimer = 0;
                        XGameCenter.RequestAPI("Report.Alive", new JObject() { ["sessionId"] = sessionID }, (netErr, err, ret) => { });
                    }
                }
            }
            setAliveTimer += Time.unscaledDeltaTime;
            if (setAliveTimer >= 5) {
                setAliveTimer = 0;
                // This "last" value is what Init compares against SESSION_INTERVAL to decide
                // whether the session ended.
                File.WriteAllText(Application.persistentDataPath + "/xgame/session", new JObject { { "se", sessionID }, { "start", sessionStart }, { "last", nowTime } }.ToString());
            }
        }

        /// <summary>
        /// Uploads the oldest batch file and returns true only when a request was sent;
        /// isSendingLog stays set until the callback runs.
        /// </summary>
        bool SendLogs() {
            if (isSendingLog)
                return false;

            var fileIdList = GetLogFileIdList();
            if (fileIdList.Count == 0)
                return false;

            isSendingLog = true;

            string sendingFile = Application.persistentDataPath + "/xgame/event/" + fileIdList[0];
            var currentLogData = JArray.OptParse(File.ReadAllText(sendingFile));
            JArray rest = null;
            // A file over 50 events is split; for example 73 events send the first 50 and keep the
            // other 23 in rest.
            if (currentLogData.Count > LOG_BATCH_LIMIT) {
                // Cut data
                rest = new JArray();
                var newLogData = new JArray();
                for (int i = 0; i < LOG_BATCH_LIMIT ; i ++) {
                    newLogData.Add(currentLogData[i]);
                }
                for (int i = LOG_BATCH_LIMIT; i < currentLogData.Count; i ++) {
                    rest.Add(currentLogData[i]);
                }
                currentLogData = newLogData;
            }

            // A batch with an "open" event also carries app and device fields; without an AppID
            // the upload is skipped and the file stays for a later try.
            bool boot = false;
            foreach (var log in currentLogData) {
                if (log["type"].AsString() == "open") {
                    boot = true;
                    break;
                }
            }
            var data = new JObject() { ["logs"] = currentLogData, ["time"]= nowTime };
            if (boot) {
                if (AppConfig.AppID == null || AppConfig.AppID == "") {
                    isSendingLog = false;
                    return false;
                }
                data["appId"] = AppConfig.AppID;
                data["pkgType"] = AppConfig.PkgType;
                data["pkgVersion"] = AppConfig.PkgVersion;
                data["udid"] = AppConfig.UDID;
                data["info"] = AppConfig.DeviceInfo;
            }

            // A network error keeps the file untouched for a retry; a server error is logged but
            // the batch is still treated as delivered.
            RequestAPI("Report.Upload", data, (netErr, err, ret) => {
                if (netErr != null) {
                    UnityEngine.Debug.LogError($"[XGameCenter] Report failed: {netErr}");
                    if (pendingList.Count != 0)
                        MergePendingLog();
                    isSendingLog = false;
                    return;
                }
                if (err != null)
                    UnityEngine.Debug.LogError($"[XGameCenter] Report error: {err}");
                // A fully sent file is deleted, and if it was the current batch, logging moves to
                // a new file name.
                if (rest == null) {
                    File.Delete(sendingFile);
                    if (sendingFile == curLogFile) {
                        logList.Clear();
                        curLogFile = GetNextLogFileName();
                    }
                } else {
                    // The unsent remainder is written back under the same name, so it stays the
                    // oldest file and is sent next.
                    File.WriteAllText(sendingFile, rest.ToString());
                    if (sendingFile == curLogFile)
                        logList = rest;
                }

                // Pending events are merged only after the sent file is updated, so they land in
                // the current batch rather than the one just uploaded.
                MergePendingLog();
                isSendingLog = false;

                if (ret == null || ! ret.IsObject)
                    return;

                // A missing "hbTime" reads as 0 and disables heartbeats; the value is saved only
                // when it changes.
                int newHbInterval = ret["hbTime"].OptInt(0);
                if (hbInterval != newHbInterval) {
                    hbInterval = newHbInterval;
                    SaveParam();
                }

                // The config is replaced only when the response has a "config" object, but
                // OnConfigInited fires either way.
                var newConfig = ret["config"].GetObject();
                if (newConfig != null) {
                    Config = newConfig;
                    string path = Application.persistentDataPath + "/xgame/config";
                    File.WriteAllText(path, Config.ToString());
                }
                OnConfigInited?.Invoke(Config);
            });
            return true;
        }

        //-- Save Params --

        private static void SaveParam() {
            // Read back by ReadValues as "hbInterval" on the next start.
            JObject json = new JObject();
            json["hbInterval"] = hbInterval;
            File.WriteAllText(Application.persistentDataPath + "/xgame/param", json.ToString());
        }

        /// <summary>
        /// Pausing stores an alive stamp in PlayerPrefs; resuming reruns Init, which judges the
        /// session gap from the session file written by Update.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus) {
                PlayerPrefs.SetString(PREF_SE_ALIVE, nowTime.ToString());
            } else {
                Init(AppConfig);
            }
        }

        private void OnApplicationQuit() {
            PlayerPrefs.SetString(PREF_SE_ALIVE, nowTime.ToString());
        }

        private void OnDestroy() {
            PlayerPrefs.SetString(PREF_SE_ALIVE, nowTime.ToString());
        }
    }
}
