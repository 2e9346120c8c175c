/*
 * Talks to the game server with HTTP POST requests and performs login through them. InitData picks
 * the base address once, either the local server or the configured server URL, and stores it in
 * the static HttpUrl. Every request then posts to that address plus the action name with dots
 * turned into slashes. LoginGame builds the login data (NPC, social, visitor, test or platform
 * login) and sends it through Req, and OnLogin marks the session logged in and initialises client
 * data. Req and ReqBytes attach the current player's token when isCheck is set, and turn each
 * reply into an HttpResp for the caller.
 */
using System;
using GameClient;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Http;
using XPlugin.Request;
using XPlugin.Security;
using UI;
using UnityEngine.Networking;
using XPlugin.Localization;

namespace GameClient
{
    public class NewNetWorkModule : BaseModule
    {
        /// <summary>
        /// HTTP 请求地址
        /// </summary>
        static string HttpUrl = "";
        /// <summary>
        /// Sent as "version" in User.Login.
        /// </summary>
        public readonly int ProtocolVersion = 5;

        // The fixed addresses of the local and test servers, unless ClientConfig.json's settings of the same names point them elsewhere.
        public static string LocalServerUrl => Client.Ins.Config["LocalServerUrl"].OptString("http://192.168.9.14:10091");
        public static string TestServerUrl => Client.Ins.Config["TestServerUrl"].OptString("http://203.0.113.10:10051");

        /// <summary>
        /// 发行服URL,使用账号分流
        /// </summary>
        public const string DistributionServerUrl = "https://api.distribution.example";
        public int UseLocalData = 0;
        public int LoadDataProgress = 0;
        /// <summary>
        /// Set from the start of LoginGame until OnLogin or a failure path clears it.
        /// </summary>
        bool isInLogin = false;
        public bool IsLogin { get; private set; }
        /// <summary>
        /// Read from PlayerPrefsAES on each LoginGame. SetNPCModel compares against this cached
        /// value, so it matches the stored flag only after LoginGame has run.
        /// </summary>
        public bool IsInNPCModel { get; private set; }

        public void Destroy()
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            UseLocalData = PlayerPrefs.GetInt("UseLocalData");

            // Chosen once here, so InitData must run before any Req. With an empty HttpUrl a
            // request would go to a bare relative path such as "/User/Login".
            HttpUrl = Client.Ins.Config.UseLocalServer ? LocalServerUrl : Client.Ins.Config.ServerURL;
            Debug.Log("链接地址URL为 " + HttpUrl);
            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {
        }

        public void Ready()
        {
        }

        public string ToJsonKey()
        {
            return "";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        public void InitLoadData(bool useLocal)
        {
        }
        
        /// <summary>
        /// 游戏内登录调用登录接口
        /// </summary>
        public void LoginGame(bool autoVisitor = false, JObject snsInfo = null, bool isSns = false)
        {
            if (isInLogin || IsLogin) { return; }
            isInLogin = true;
            // SetNPCModel writes this flag, and a change only shows up here after the restart that
            // SetNPCModel forces.
            IsInNPCModel = PlayerPrefsAES.GetBool("IsInNPC");


            //由其他界面跳转到游戏里面走的代登录流程
            if (IsInNPCModel)
            {
                Client.Ins.Login.LoginData = new JObject
                {
                    ["type"] = "Npc"
                };
                // NPC mode skips Login and posts User.superLogin with isCheck false, so no player
                // token is attached. OnLogin handles the reply like a normal login.
                Req("User.superLogin", new JObject
                {
                    ["pkgType"] = Client.Ins.Native.GetPkgType(),
                    ["udid"] = Client.Ins.Native.GetDeviceID(),
                    ["data"] = Client.Ins.Login.LoginData,
                    ["lang"] = Localization.Language.ToString(),
                }, false, OnLogin, false);
                return;
            }

            //社交账号的登录方式
            if (isSns)
            {
                // A missing social profile ends the attempt with a localized failure tip and
                // clears isInLogin so the player can try again.
                if (snsInfo == null)
                {
                    CommonTip.Show(LocalizedUtil.T("Server_LOGIN_FAIL"));
                    isInLogin = false;
                    return;
                }
                Client.Ins.Login.LoginData = snsInfo;
                Login();
                return;
            }

            // Visitor and test IDs need no platform step, and only the login type is sent as data.
            if (Client.Ins.Login.LoginID == "visitor")
            {
                Client.Ins.Login.LoginData = new JObject() { ["type"] = "visitor" };
                Login();
                return;
            }
            if (Client.Ins.Login.LoginID == "test")
            {
                Client.Ins.Login.LoginData = new JObject() { ["type"] = "test" };
                Login();
                return;
            }
            // The platform login is asynchronous. isInLogin stays set until its callback fails or
            // the User.Login reply reaches OnLogin.
            Client.Ins.Login.Login(autoVisitor, (info) =>
            {
                if (info == null)
                {
                    CommonTip.Show(LocalizedUtil.T("Server_LOGIN_FAIL"));
                    isInLogin = false;
                    return;
                }
                Client.Ins.Login.LoginData = info;
                Login();
            });
        }

        /// <summary>
        /// 调用登录服
        /// </summary>
        void Login()
        {
            // Without login data or its "type" field nothing is sent, and the attempt fails with a
            // tip and a cleared isInLogin. Otherwise User.Login is posted without a token and
            // without the wait tip.
            var ldata = Client.Ins.Login.LoginData;
            if (ldata == null || ldata["type"].IsNull)
            {
                CommonTip.Show(LocalizedUtil.T("Server_LOGIN_FAIL"));
                isInLogin = false;
                return;
            }

            var param = new JObject
            {
                ["pkgType"] = Client.Ins.Native.GetPkgType(),
                ["udid"] = Client.Ins.Native.GetDeviceID(),
                ["data"] = Client.Ins.Login.LoginData,
                ["local"] = Client.Ins.HaveLocalData,
                ["lang"] = Localization.Language.ToString(),
                ["timezone"] = TimeUtil.LocalZone,
                ["isNew"] = true,
                ["version"] = ProtocolVersion
            };

            Req("User.Login", param, false, OnLogin, false);
        }

        /// <summary>
        /// 网络登录成功之后初始化数据
        /// </summary>
        void OnLogin(HttpResp resp)
        {
            // isInLogin is cleared for every reply. On failure IsLogin stays false, and Req has
            // already shown the error or offline tip. On success InitInfo runs before IAP product
            // setup.
            isInLogin = false;

            if (resp.Success)
            {
                IsLogin = true;
                Client.Ins.InitInfo(resp.Ret.OptObject());
                Client.Ins.IAP.InitProducts();
            }
        }

        /// <summary>
        /// Posts the app version and package type without a token. A true result runs act, and
        /// false opens the version dialog. If the request fails, neither happens.
        /// </summary>
        public void CheckClientUpdate(Action act)
        {
            var param = new JObject
            {
                ["version"] = Client.Ins.Config.Version,
                ["type"] = Client.Ins.Native.GetPkgType()
            };
            Req("User.CheckUpdate", param, false, resp =>
            {
                if (resp.Success)
                {
                    if (resp.Ret.AsBool())
                    {
                        act();
                    }
                    else
                    {
                        CheckVersionDialog.Show();
                    }
                }
            }, false);
        }

        /// <summary>
        /// 发起网络请求
        /// </summary>
        /// <param name="action">方法名</param>
        /// <param name="param">参数</param>
        /// <param name="block">是否显示loading转圈圈</param>
        /// <param name="onDone">请求结束回调</param>
        /// <param name="isCheck">是否需要token校验是否登录</param>
        /// <param name="allowRetry"></param>
        public void Req(string action, JObject param, bool block = true, OnHttpResp onDone = null, bool isCheck = true, bool allowRetry = false)
        {
            // Example: action "User.CheckUpdate" posts to HttpUrl + "/User/CheckUpdate". The token
            // is read from the current player only when isCheck is true. Replies whose
            // Content-Type is application/octet-stream are wrapped as raw bytes, and anything else
            // is parsed as JSON. With isCheck, an ErrorCode of 1 opens the disconnect dialog and
            // onDone is not called. In every other case onDone receives the response.
            if (block)
            {
                WaitTip.Show(false);
            }
            var token = isCheck ? Client.Ins.Player.Me.Token : null;
            string url = HttpUrl + "/" + action.Replace(".", "/");
            HttpManager.SimplePost(url, param, token, (error, www) =>
            {
                if (block)
                {
                    WaitTip.Hide();
                }
                //网络连接失败
                if(!String.IsNullOrEmpty(error))
                {
                    Debug.LogError("网络连接失败 action " + action + " error " + error + " url " + url);
                    CommonTip.Show(LocalizedUtil.T("CommonTip_Offline"));
                    onDone?.Invoke(new HttpResp(error, null));
                    return;
                }
                Debug.Log("网络连接 action " + action + " ");
                HttpResp resp = null;
                if (www.GetResponseHeader("Content-Type") == "application/octet-stream")
                {
                    resp = new HttpResp(www.downloadHandler.data, www.error);
                }
                else
                {
                    resp = new HttpResp(JObject.Parse(www.downloadHandler.text));
                }
                if (!resp.Success)
                {
                    Debug.LogError(string.Format("[HTTP] << action: {0}, P: {1} -> E: {2} R:{3}", action, param, resp.Error, resp.Ret));
                    // The server's error text is used as a localization key here, unlike ReqBytes,
                    // which shows it as is.
                    CommonTip.Show(LocalizedUtil.T(resp.Error)) ;
                }
                else
                {
                    Debug.Log(string.Format("[HTTP] << action: {0}, P: {1} -> E: {2} R:{3}", action, param, resp.Error, resp.Ret));
                }
                // ErrorCode is a string and is parsed before the comparison. Only token-checked
                // requests act on it.
                if (isCheck && (resp.ErrorCode !=null && int.Parse(resp.ErrorCode) == 1))
                {
                   DisConnectDialog.Show();
                    return;
                }

                onDone?.Invoke(resp);
            });
        }

        /// <summary>
        /// 发起网络请求
        /// </summary>
        /// <param name="action">方法名</param>
        /// <param name="bytes">参数</param>
        /// <param name="block">是否显示loading转圈圈</param>
        /// <param name="onDone">请求结束回调</param>
        /// <param name="isCheck">是否需要token校验是否登录</param>
        /// <param name="allowRetry"></param>
        public void ReqBytes(string action, byte[] bytes, bool block = true, OnHttpResp onDone = null, bool isCheck = true, bool allowRetry = false)
        {
            // Same flow as Req, but posts raw bytes and has no ErrorCode check. On a transport
            // error onDone receives null instead of an HttpResp, so callers must handle a null
            // response.
            if (block)
            {
                WaitTip.Show(false);
            }
            string url = HttpUrl + "/" + action.Replace(".", "/");
            var token = isCheck ? Client.Ins.Player.Me.Token : null;
            HttpManager.Post(url, bytes, token, (error, www) =>
            {
                //网络连接失败
                if (!String.IsNullOrEmpty(error))
                {
                    if (block)
                    {
                        WaitTip.Hide();
                    }
                    Debug.LogError("网络连接失败 action " + action + " error " + error + " url " + url);
                    CommonTip.Show(LocalizedUtil.T("CommonTip_Offline"));
                    onDone?.Invoke(null);
                    return;
                }
                if (block)
                {
                    WaitTip.Hide();
                }
                HttpResp resp = null;
                if (www.GetResponseHeader("Content-Type") == "application/octet-stream")
                {
                    resp = new HttpResp(www.downloadHandler.data, www.error);
                }
                else
                {
                    resp = new HttpResp(JObject.Parse(www.downloadHandler.text));
                }
                if (!resp.Success)
                {
                    Debug.LogError(string.Format("[HTTP] << action: {0}, E: {1} R:{2}", action, resp.Error, resp.Ret));
                    CommonTip.Show(resp.Error);
                }
                else
                {
                    Debug.Log(string.Format("[HTTP] << action: {0}, E: {1} R:{2}", action, resp.Error, resp.Ret));
                }

                onDone?.Invoke(resp);
            });
        }

        /// <summary>
        /// 设置是否进入测试服
        /// </summary>
        /// <param name="value"></param>
        public void SetNPCModel(bool value)
        {
            // Does nothing when the value matches the mode read at the last LoginGame. Otherwise
            // it stores the flag and quits, so the new mode applies on the next launch.
            if (IsInNPCModel == value) { return; }
            PlayerPrefsAES.SetBool("IsInNPC", value);
            Application.Quit();
        }
    }
}
