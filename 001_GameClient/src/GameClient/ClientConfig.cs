using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// Client settings. Load() reads the JSON object of the text asset at Resources path
    /// "ClientConfig" (in the repo: Assets/ClientConfig.json), whose keys are the field names
    /// below; a key left out keeps the default written here. That file points the game server
    /// (ServerURL) and the CDN root (MinIORoot) at this machine, and so do its "LocalServerUrl" and
    /// "TestServerUrl" (read by NewNetWorkModule in place of its fixed addresses) and "AccountServiceUrl" (DalnoNorLogin).
    /// CDN layout read by ModUpdate and HotUpdate (MinIO): bundles and their MD5 list at
    /// MinIORoot + Version + "/IOS/" + file, the hot-fix files at MinIORoot + Version +
    /// "HotFix/IOS/" + file (no slash after the version).
    /// The native plugin (UpdateNativeConfig) and the remote config (UpdateThirdConfig) may
    /// change the values later; every value stays readable through the indexer.
    /// </summary>
    public class ClientConfig
    {
        public const string ResourcePath = "ClientConfig";

        public enum ABServerType
        {
            MinIO,
            AliyunOSS,
        }

        /// <summary>
        /// Where bundles and the hot-fix part are downloaded from (file key "ABServer").
        /// </summary>
        public static ABServerType currenrServer = ABServerType.MinIO;

        /// <summary>
        /// CDN root URL, ending with '/'.
        /// </summary>
        public static string MinIORoot = "http://127.0.0.1:8080/cdn/";

        public string Version = "1.0.0";
        public int VersionCode = 1;
        public string ServerURL = "http://127.0.0.1:8080";
        public bool UseLocalServer;
        public string CheckUpdateURL = "http://127.0.0.1:8080/CheckUpdate";
        public string FeedbackURL = "";
        public string XGameAppID = "";
        public string TypeName = "";
        public bool IsGM;
        public bool Log;
        public bool TVMode;
        public bool SupportQRCode;
        public bool CanAutoLogin = true;
        public bool UsePellatia;
        public string PellatiaAppID = "";
        public bool IsConnectSNS;

        #region Timers and counts (seconds unless named otherwise)

        /// <summary>
        /// Least time between two interstitial ads.
        /// </summary>
        public int is_time = 180;

        /// <summary>
        /// Levels played before interstitial ads may show regardless of is_time.
        /// </summary>
        public int is_level = 3;

        public int is_safe_time = 300;
        public int is_safe_level = 3;
        public int Reward_IS_Switch;
        public int VideoSpeedUpTime = 1800;
        public int IntControlVideoTimes = 5;

        /// <summary>
        /// Magnet try-out length in minutes, and the ads that can extend it.
        /// </summary>
        public int MagnetTryOutTime = 5;

        public int MagnetTryOutAdCount = 3;
        public int FlotageInterTime = 60;
        public int CreateNewItemTime = 300;

        /// <summary>
        /// Seconds to restore one point of strength.
        /// </summary>
        public int get_diamonds_count = 600;

        /// <summary>
        /// [[startDay, endDay], [startHour, endHour]] in which the Pellatia ad is hidden; None when
        /// not set.
        /// </summary>
        public JArray AdHideTime;

        #endregion

        private readonly JObject _json = new JObject();

        /// <summary>
        /// The raw value of a key from the file or a later update; None when absent.
        /// </summary>
        public JToken this[string key]
        {
            get { return _json[key]; }
        }

        public static ClientConfig Load()
        {
            var config = new ClientConfig();
            var asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == null)
            {
                Debug.LogWarning("ClientConfig: no settings file at Resources/" + ResourcePath + ", defaults used");
                return config;
            }
            var json = JObject.OptParse(asset.text);
            if (json == null)
            {
                Debug.LogError("ClientConfig: " + ResourcePath + " is not a JSON object, defaults used");
                return config;
            }
            config.Apply(json, true);
            return config;
        }

        /// <summary>
        /// Settings the native side hands over at start (and IAP prices): every key is taken.
        /// </summary>
        public void UpdateNativeConfig(JObject config)
        {
            Apply(config, true);
        }

        /// <summary>
        /// Remote config: only the timers and counts are taken, never addresses or ids.
        /// </summary>
        public void UpdateThirdConfig(JObject config)
        {
            Apply(config, false);
        }

        private void Apply(JObject json, bool all)
        {
            if (json == null)
            {
                return;
            }
            if (all)
            {
                _json.Merge(json);
                if (json["ABServer"].IsValid)
                {
                    currenrServer = json["ABServer"].OptEnum(currenrServer);
                }
                MinIORoot = json["MinIORoot"].OptString(MinIORoot);
                Version = json["Version"].OptString(Version);
                VersionCode = json["VersionCode"].OptInt(VersionCode);
                ServerURL = json["ServerURL"].OptString(ServerURL);
                UseLocalServer = json["UseLocalServer"].OptBool(UseLocalServer);
                CheckUpdateURL = json["CheckUpdateURL"].OptString(CheckUpdateURL);
                FeedbackURL = json["FeedbackURL"].OptString(FeedbackURL);
                XGameAppID = json["XGameAppID"].OptString(XGameAppID);
                TypeName = json["TypeName"].OptString(TypeName);
                IsGM = json["IsGM"].OptBool(IsGM);
                Log = json["Log"].OptBool(Log);
                TVMode = json["TVMode"].OptBool(TVMode);
                SupportQRCode = json["SupportQRCode"].OptBool(SupportQRCode);
                CanAutoLogin = json["CanAutoLogin"].OptBool(CanAutoLogin);
                UsePellatia = json["UsePellatia"].OptBool(UsePellatia);
                PellatiaAppID = json["PellatiaAppID"].OptString(PellatiaAppID);
                IsConnectSNS = json["IsConnectSNS"].OptBool(IsConnectSNS);
            }
            else
            {
                foreach (var key in TimerKeys)
                {
                    if (json[key].IsValid)
                    {
                        _json[key] = json[key].Clone();
                    }
                }
            }
            is_time = json["is_time"].OptInt(is_time);
            is_level = json["is_level"].OptInt(is_level);
            is_safe_time = json["is_safe_time"].OptInt(is_safe_time);
            is_safe_level = json["is_safe_level"].OptInt(is_safe_level);
            Reward_IS_Switch = json["Reward_IS_Switch"].OptInt(Reward_IS_Switch);
            VideoSpeedUpTime = json["VideoSpeedUpTime"].OptInt(VideoSpeedUpTime);
            IntControlVideoTimes = json["IntControlVideoTimes"].OptInt(IntControlVideoTimes);
            MagnetTryOutTime = json["MagnetTryOutTime"].OptInt(MagnetTryOutTime);
            MagnetTryOutAdCount = json["MagnetTryOutAdCount"].OptInt(MagnetTryOutAdCount);
            FlotageInterTime = json["FlotageInterTime"].OptInt(FlotageInterTime);
            CreateNewItemTime = json["CreateNewItemTime"].OptInt(CreateNewItemTime);
            get_diamonds_count = json["get_diamonds_count"].OptInt(get_diamonds_count);
            AdHideTime = json["AdHideTime"].OptArray(AdHideTime);
        }

        private static readonly string[] TimerKeys =
        {
            "is_time", "is_level", "is_safe_time", "is_safe_level", "Reward_IS_Switch", "VideoSpeedUpTime",
            "IntControlVideoTimes", "MagnetTryOutTime", "MagnetTryOutAdCount", "FlotageInterTime",
            "CreateNewItemTime", "get_diamonds_count", "AdHideTime",
        };
    }
}
