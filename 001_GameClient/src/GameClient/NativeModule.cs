using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using UI;
using AOT;

namespace GameClient
{
    public class NativeModule : BaseModule
    {
        private NativeDelegate nativeDelegate;
        private static string _deviceID = null;

        #region [--- Native APIs ---]
        // .NET marshals no generic delegate to native code; these are kept alive for the plugin's whole life.
        private delegate void NativeCallback(int id, string content);
        private delegate void NativeEvent(string evt, string content);
        private static readonly NativeCallback _onCallback = doCallback;
        private static readonly NativeEvent _onEvent = doEvent;

        [DllImport("__Internal")]
        private static extern void _SetCallback(NativeCallback onCallback, NativeEvent onEvent);

        [DllImport("__Internal")]
        private static extern void _Init(int cb);

        [DllImport("__Internal")]
        private static extern string _GetDeviceID();

        [DllImport("__Internal")]
        private static extern string _GetChannelName();

        [DllImport("__Internal")]
        private static extern string _GetPkgType();

        [DllImport("__Internal")]
        private static extern string _GetDeviceInfo();

        [DllImport("__Internal")]
        private static extern void _Login(string ext, int cb);

        [DllImport("__Internal")]
        private static extern void _Logout();

        [DllImport("__Internal")]
        private static extern void _Order(string info, int cb);

        [DllImport("__Internal")]
        private static extern void _Restore(string info, int cb);

        [DllImport("__Internal")]
        private static extern void _CheckSubscription(string info, int cb);

        [DllImport("__Internal")]
        private static extern void _UpdatePrice(string info);

        [DllImport("__Internal")]
        private static extern void _OpenUserCenter();

        [DllImport("__Internal")]
        private static extern void _Quit();

        [DllImport("__Internal")]
        private static extern void _OpenNativeView(string url);

        [DllImport("__Internal")]
        private static extern void _Review();

        [DllImport("__Internal")]
        private static extern void _MoreGame();

        [DllImport("__Internal")]
        private static extern void _ReportEvent(string platform, string eventId, string args);

        [DllImport("__Internal")]
        private static extern void _InitAds();

        [DllImport("__Internal")]
        private static extern void _UpdateAdsConfig(string info);

        [DllImport("__Internal")]
        private static extern bool _IsVideoAdsReady(string placement);

        [DllImport("__Internal")]
        private static extern void _ShowVideoAds(string placement, int start, int end);

        [DllImport("__Internal")]
        private static extern void _ShowInterAds(string placement, int start, int end);

        [DllImport("__Internal")]
        private static extern void _ShowBannerAds(string placement, int start, int end, bool isTop);

        [DllImport("__Internal")]
        private static extern void _HideBannerAds();

        [DllImport("__Internal")]
        private static extern void _ShowNativeAds(string placement, string info);

        [DllImport("__Internal")]
        private static extern void _HideNativeAds();

        [DllImport("__Internal")]
        private static extern void _ShowFloatAds(string placement, string info);

        [DllImport("__Internal")]
        private static extern void _HideFloatAds();

        [DllImport("__Internal")]
        private static extern void _ShowBoxAds(string placement, string info);

        [DllImport("__Internal")]
        private static extern void _HideBoxAds();

        [DllImport("__Internal")]
        private static extern void _InitLeaderboard();

        [DllImport("__Internal")]
        private static extern void _ShowLeaderboard(string id);

        [DllImport("__Internal")]
        private static extern void _ReportLeaderboard(string id, string score);

        [DllImport("__Internal")]
        private static extern void _Share(string text, string imagePath, string url);

        [DllImport("__Internal")]
        private static extern void _Vibrator(int duration, int amplitude);

        [DllImport("__Internal")]
        private static extern void _ConnectSNS(string snsName, int cb);

        //苹果专属授权弹框
        [DllImport("__Internal")]
        private static extern void _RequestTracking(int cb);

        [DllImport("__Internal")]
        private static extern void _SavePhoto(int cb, string fileName, byte[] image, int size);
        
        [DllImport("__Internal")]
        private static extern void _CheckCloudArchive(string fileName, int cb);

        [DllImport("__Internal")]
        private static extern void _UploadCloudArchive(string fileName, int cb);

        [DllImport("__Internal")]
        private static extern void _DownloadCloudArchive(string fileName, int cb);

        [DllImport("__Internal")]
        private static extern void _RemoveCloudArchive(string fileName, int cb);

        [DllImport("__Internal")]
        private static extern void _OpenOtherApp(string appName,string pagePath);

        [DllImport("__Internal")]
        private static extern void _OpenStore();

        //iOS隐私弹窗--GDPR
        [DllImport("__Internal")]
        private static extern bool _IsCanShowCMP();

        [DllImport("__Internal")]
        private static extern void _ShowCMP();

        #endregion
        /// <summary>
        /// 进入对象池调用
        /// </summary>
        public void Ready()
        {

        }

        /// <summary>
        /// 释放对象模块时调用
        /// </summary>
        public void Destroy()
        {

        }

        public string ToJsonKey()
        {
            return null;
        }

        /// <summary>
        /// 将数据序列化为Json
        /// </summary>
        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        public Google.Protobuf.IMessage ToProtobuf()
        {
            return null;
        }

        /// <summary>
        /// 清除模块数据，JsonDB不良缓存
        /// </summary>
        public void Clear()
        {

        }

        /// <summary>
        /// 从Json初始化数据，注意initLocal不要对DB对象造成影响，后果自负
        /// </summary>
        public void InitJson(JObject json)
        {
        }

        #region [--- Native API Implement ---]
        #region [--- BASE ---]
        [MonoPInvokeCallback(typeof(Action<int, string>))]
        static void doCallback(int id, string content)
        {
            Client.Ins.Native.nativeDelegate.OnCallback(id, content);
        }

        [MonoPInvokeCallback(typeof(Action<int, string>))]
        static void doEvent(string evt, string content)
        {
            Client.Ins.Native.nativeDelegate.OnEvent(evt, content);
        }

        public void RegisterEvent(string evt, Action<JObject> cb)
        {
            this.nativeDelegate.RegisterEvent(evt, cb);
        }

        public void RemoveEvent(string evt, Action<JObject> cb)
        {
            this.nativeDelegate.RemoveEvent(evt, cb);
        }

        public void OnEvent(string evt, string content)
        {
            this.nativeDelegate.OnEvent(evt, content);
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            this.nativeDelegate = new NativeDelegate();
            this.RegisterEvent("Config.Update", (config) => { Client.Ins.Config.UpdateThirdConfig(config); });
            _SetCallback(_onCallback, _onEvent);
            _Init(this.nativeDelegate.WrapCallback((ret) =>
            {
                Client.Ins.Config.UpdateNativeConfig(ret["Config"].OptObject());
                Client.Ins.Login.LoginData = ret["LoginData"].OptObject();
                cb?.Invoke();
            }));
        }
        #endregion

        #region [--- REQ ---]
        public string GetDeviceID()
        {
            if (!string.IsNullOrEmpty(_deviceID))
                return _deviceID;
            _deviceID = PlayerPrefsAES.GetString("UDID");
            if (!string.IsNullOrEmpty(_deviceID))
                return _deviceID;
            _deviceID = SystemInfo.deviceUniqueIdentifier;//程序启动后，保证UNITY自己的UDID是不会变的
            _deviceID = _GetDeviceID();
            _deviceID = _deviceID?.Replace(" ", "");
            if (string.IsNullOrEmpty(_deviceID) || _deviceID.Equals("00000000-0000-0000-0000-000000000000"))
            {
                _deviceID = SystemInfo.deviceUniqueIdentifier; //for fix 00000000-0000-0000-0000-000000000000
            }
            PlayerPrefsAES.SetString("UDID", _deviceID);
            return _deviceID;
        }

        public string GetChannelName()
        {
            return _GetChannelName();
        }	

        public string GetPkgType()
        {
            return _GetPkgType();
        }
        public JObject GetDeviceInfo()
        {
            return JObject.OptParse(_GetDeviceInfo());
        }

        public void Login(JObject ext, Action<JObject> cb)
        {
            _Login(ext != null ? ext.ToString() : "{}", this.nativeDelegate.WrapCallback(cb));
        }

        public void Logout()
        {
            _Logout();
        }

        public void Order(JObject info, Action<JObject> cb)
        {
            _Order(info != null ? info.ToString() : "{}", this.nativeDelegate.WrapCallback(cb));
        }

        public void Restore(JObject info, Action<JObject> cb)
        {
            _Restore(info != null ? info.ToString() : "{}", this.nativeDelegate.WrapCallback(cb));
        }

        public void CheckSubscription(JObject info, Action<JObject> cb)
        {
            _CheckSubscription(info != null ? info.ToString() : "{}", this.nativeDelegate.WrapCallback(cb));
        }

        public void UpdatePrice(JObject info)
        {
            _UpdatePrice(info != null ? info.ToString() : "{}");
        }

        public void OpenUserCenter()
        {
            _OpenUserCenter();
        }

        public void Quit()
        {
#if UNITY_EDITOR
            UnityEditor.EditorApplication.isPlaying = false;
#else
            _Quit();
#endif
        }

        public void Home()
        {
        }

        public void ReportEvent(string platform, string actionId, Dictionary<string, object> parameters)
        {
            var jsonObj = new JObject();
            if (parameters != null && parameters.Count > 0)
            {
                var max_count = parameters.Count;
                string[] parameterKeys = new string[max_count];
                string[] parameterValues = new string[max_count];
                double[] parametervalue_double = new double[max_count];
                foreach (KeyValuePair<string, object> kvs in parameters)
                {
                    jsonObj[kvs.Key] = JToken.Create(kvs.Value);
                }
            }
            _ReportEvent(platform, actionId, jsonObj.ToString());
        }

        public void OpenNativeView(string url)
        {
            _OpenNativeView(url);
        }

        public void Review()
        {
            _Review();
        }

        public void MoreGame()
        {
            _MoreGame();
        }
        #endregion

        #region [--- ADS ---]
        public void InitAds()
        {
            _InitAds();
        }

        public void UpdateAdsConfig(JObject info)
        {
            _UpdateAdsConfig(info != null ? info.ToString() : "{}");
        }

        public bool IsVideoAdsReady(string placement)
        {
            return _IsVideoAdsReady(placement);
        }

        public void ShowVideoAds(string placement, Action<JObject> start, Action<JObject> finish)
        {
            _ShowVideoAds(placement, this.nativeDelegate.WrapCallback(start), this.nativeDelegate.WrapCallback(finish));
        }

        public void ShowInterAds(string placement, Action<JObject> start, Action<JObject> finish)
        {
            _ShowInterAds(placement, this.nativeDelegate.WrapCallback(start), this.nativeDelegate.WrapCallback(finish));
        }

        public void ShowBannerAds(string placement, Action<JObject> start, Action<JObject> finish, bool isTop)
        {
            _ShowBannerAds(placement, this.nativeDelegate.WrapCallback(start), this.nativeDelegate.WrapCallback(finish), isTop);
        }

        public void HideBannerAds()
        {
            _HideBannerAds();
        }

        public void ShowNativeAds(string placement, string info)
        {
            _ShowNativeAds(placement, info);
        }

        public void HideNativeAds()
        {
            _HideNativeAds();
        }

        public void ShowFloatAds(string placement, string info)
        {
            _ShowFloatAds(placement, info);
        }

        public void HideFloatAds()
        {
            _HideFloatAds();
        }

        public void ShowBoxAds(string placement, string info)
        {
            _ShowBoxAds(placement, info);
        }

        public void HideBoxAds()
        {
            _HideBoxAds();
        }

        public void FetchAppLinkData(Action<JObject> onDone)
        {
            onDone.Invoke(new JObject());
        }

        public void InitLeaderboard()
        {
            _InitLeaderboard();
        }

        public void ShowLeaderboard(string id = "")
        {
            _ShowLeaderboard(id);
        }

        public void ReportLeaderboard(string id, string score)
        {
            _ReportLeaderboard(id, score);
        }
        #endregion

        #region [--- SHARE ---]
        public void Share(string text, string imagePath = "", string url = "")
        {
            _Share(text, imagePath, url);
        }

        public void Vibrator(int duration, int amplitude)
        {
            _Vibrator(duration, amplitude);
        }

        public void LocalNotification(string title, string message, long time, bool isRepeatDay)
        {
        }

        public void CleanNotification()
        {
        }

        public void ConnectSNS(string snsName, Action<JObject> cb)
        {
            _ConnectSNS(snsName, this.nativeDelegate.WrapCallback(cb));
        }

        public void RequestTracking(Action<JObject> cb)
        {
            _RequestTracking(this.nativeDelegate.WrapCallback(cb));
        }


        public void CameraScan(Action<JObject> cb)
        {
            cb?.Invoke(new JObject { ["Status"] = true });
        }

        public void SavePhoto(Action<JObject> cb, string fileName, byte[] image)
        {
            _SavePhoto(this.nativeDelegate.WrapCallback(cb), fileName, image, image == null ? 0 : image.Length);

        }

        public void CheckCloudArchive(string fileName, Action<JObject> cb)
        {
            _CheckCloudArchive(fileName, this.nativeDelegate.WrapCallback(cb));

        }

        public void UploadCloudArchive(string fileName, Action<JObject> cb)
        {
            _UploadCloudArchive(fileName, this.nativeDelegate.WrapCallback(cb));
        }

        public bool CheckSNSData(JObject info)
        {
            string uid = "";
            if (info != null)
            {
                uid = info["UID"].OptString();
            }
            if (string.IsNullOrEmpty(uid) || uid == "")
            {
                CommonTip.Show(LocalizedUtil.T("LOGIN_FAIL"));
                return false;
            }
            return true;
        }

        public void LoginCallBack(JObject info)
        {
            if (CheckSNSData(info))
            {
                Client.Ins.Config.IsConnectSNS = true;
                Client.Ins.NewNetWork.LoginGame(false, info, true);
            }
        }

        public void DownloadCloudArchive(string fileName, Action<JObject> cb)
        {
            _DownloadCloudArchive(fileName, this.nativeDelegate.WrapCallback(cb));
        }

        public void RemoveCloudArchive(string fileName, Action<JObject> cb)
        {
            _RemoveCloudArchive(fileName, this.nativeDelegate.WrapCallback(cb));
        }

        public void CheckGoogleOrder(Action<JObject> cb)
        {
            cb?.Invoke(new JObject { ["type"] = "test" });
        }

        public void ClearGoogleAccount()
        {
        }
        public void QueryAuthInfo(string bizId, string uid)
        {
        }

        public void OpenOtherApp(string appName, string pagePath)
        {
            _OpenOtherApp(appName,pagePath);
        }

        public void OpenStore()
        {
            _OpenStore();
        }

        public bool isCanShowCMP(bool isFirst = false, bool isLoading = false)
        {
            return _IsCanShowCMP();
        }
        public void ShowCMP(Action<JObject> cb = null)
        {
            _ShowCMP();
        }

        #endregion

        #endregion
    }

}
