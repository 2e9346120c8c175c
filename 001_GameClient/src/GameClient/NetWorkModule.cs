/*
 * Keeps one WsClient connection to the game server and runs login over it. InitData creates the
 * WsClient component and hooks its connect, close and server-kill events, and Ready then opens the
 * connection, so InitData must run before Ready, LoginGame or Req, which all use Ws. LoginGame
 * chooses the login data (NPC, social, visitor, test or platform login) and either calls Login at
 * once or only connects, while OnConnected calls Client.Ins.QuickLogin when no login is pending or
 * done. OnLogin stores the session token, which makes Login send a reconnect instead of a fresh
 * login, and isInLogin and IsLogin together stop a second login from starting.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Localization;
using XPlugin.RPC;
using XPlugin.Security;
using XUI;
using Protobuf = Google.Protobuf;

namespace GameClient
{
    public class NetWorkModule : BaseModule
    {
        /// <summary>
        /// Sent as "version" in both the User.Login and User.Reconnect requests built by Login.
        /// </summary>
        public readonly int ProtocolVersion = 4;
        Action onConnect;

        public void OnConnectedCallBack(Action cb)
        {
            // Replaces any earlier callback instead of adding to it.
            onConnect = cb;
        }

        [CanBeNull]
        public TaskCompletionSource<bool> Source = null;

        public long ServerTime = 0;
        public long RefreshServerTime = 0;
        public bool IsLogin { get; private set; }
        public bool IsInNPCModel = false;
        public int UseLocalData = 0;
        public WsClient Ws = null;
        /// <summary>
        /// Session token from a successful OnLogin. While it is non-null, Login sends
        /// User.Reconnect instead of User.Login. OnLogout, OnServerKill and non-network login
        /// failures set it back to null.
        /// </summary>
        public string Token = null;
        /// <summary>
        /// Stays false until the first successful login reply, then stays true, so OnLogin runs
        /// InitInfo only once.
        /// </summary>
        bool ReConnect = false;
        /// <summary>
        /// Set while a login is being started or its reply is awaited. LoginGame, OnConnected and
        /// PreCheck check it so they don't start a second login.
        /// </summary>
        bool isInLogin = false;
        public int LoadDataProgress = 0;
        public static long ForbidSpeak = 0;
        public static bool FirstLogin2 = false;

        public void InitJson(JObject json)
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts with
            // UseLocalData 0.
            UseLocalData = PlayerPrefs.GetInt("UseLocalData");
            // The WsClient is a component on the client's GameObject, which is why Destroy removes
            // it with UnityEngine.Object.Destroy.
            Ws = Client.Ins.gameObject.AddComponent<WsClient>();
            Ws.URL = Client.Ins.Config.ServerURL;
            Ws.AutoReconnect = true;
            Ws.AutoPing = true;
            Ws.WriteLog = Client.Ins.Config.Log;
            // Handlers are attached here, before Ready calls Connect, so the first connect event
            // reaches OnConnected.
            Ws.OnConnected += OnConnected;
            Ws.OnClosed += OnClosed;
            Ws.OnServerKill += OnServerKill;
            cb?.Invoke();
            Debug.Log("ConnectURL =   " + Ws.URL);
        }

        public void Ready()
        {
            Ws.Connect();
        }

        public void Destroy()
        {
            // Unity's bool conversion on Ws is false both when it was never created and when the
            // component is already destroyed.
            if (Ws)
            {
                Debug.Log("断开连接");
                Ws.Close();
                UnityEngine.Object.Destroy(Ws);
            }
        }

        public string ToJsonKey()
        {
            return "netWork";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(Protobuf.ByteString msg)
        {
        }

        public Protobuf.IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Sends one RPC over Ws, and onDone hears back in every case. If not logged in, nothing is
        /// sent: a failed RPCResp with id -1 is built locally, with an error text that depends on
        /// whether the socket is still connected, and it is passed to onDone at once. For server
        /// replies, a network error shows a localized tip only for two known error texts, and any
        /// other failure shows the server's error text as is. When block is true, the wait tip is
        /// hidden before onDone runs.
        /// </summary>
        public void Req(string action, JObject param = null, bool block = true, OnRPCResp onDone = null, bool allowRetry = false, bool autoCloseWaitTip = true)
        {
            if (block)
            {
                WaitTip.Show(autoCloseWaitTip);
            }
            if(!IsLogin)
            {
                var resp = new RPCResp(new RPCReq(-1, action, param, false), Ws.IsConnected? "未登录" : "与服务器断开连接", null, null);
                if (block)
                {
                    WaitTip.Hide();
                }

                onDone?.Invoke(resp);
                return;
            }
            Ws.Req(action, param, resp =>
            {
                if (block)
                {
                    WaitTip.Hide();
                }
                if (!resp.Success)
                {
                    if (resp.IsNetErr)
                    {
                        // Other network error texts show no tip, but onDone still receives the
                        // response.
                        switch (resp.Error)
                        {
                            case "与服务器的连接已断开":
                                CommonTip.Show(LocalizedUtil.T("CommonTip_Offline"));
                                break;
                            case "请求超时":
                                CommonTip.Show(LocalizedUtil.T("CommonTip_Timeout"));
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        CommonTip.Show(resp.Error);
                    }
                }
                onDone?.Invoke(resp);
            }, allowRetry);
        }

        /// <summary>
        /// 发起注册/登录
        /// </summary>
        public void LoginGame(bool autoVisitor = false, JObject snsInfo = null, bool isSns = false)
        {
            // Ignored while isInLogin or IsLogin is set.
            if (isInLogin || IsLogin)
            {
                return;
            }
            // If a token is kept from an earlier session and the socket is down, this only
            // reconnects. The rest is left to OnConnected.
            if (Token != null && !Ws.IsConnected)
            {
                Ws.Connect();
                return;
            }
            isInLogin = true;
            IsInNPCModel = PlayerPrefsAES.GetInt("IsInNPC") == 1;
            // NPC mode skips Login and sends User.superLogin with device data directly. If the
            // socket is down, it only connects and sends nothing.
            if (IsInNPCModel)
            {
                isInLogin = false;
                if (IsLogin)
                {
                    return;
                }
                Client.Ins.Login.LoginData = new JObject
                {
                    ["type"] = "Npc"
                };
                if (!Ws.IsConnected)
                {
                    Ws.Connect();
                    return;
                }
                Ws.ReqNow("User.superLogin", new JObject
                {
                    ["pkgType"] = Client.Ins.Native.GetPkgType(),
                    ["udid"] = Client.Ins.Native.GetDeviceID(),
                    ["data"] = Client.Ins.Login.LoginData,
                    ["lang"] = Localization.Language.ToString(),
                }, OnLogin);
            }
            else
            {
                // Social, visitor and test logins follow the same pattern: store LoginData, then
                // call Login if connected or only Connect otherwise.
                if (isSns)
                {
                    isInLogin = false;
                    if (snsInfo == null)
                    {
                        CommonTip.Show("The connection to the server has been disconnected！");
                        return;
                    }
                    if (IsLogin)
                    {
                        return;
                    }
                    Client.Ins.Login.LoginData = snsInfo;
                    if (Ws.IsConnected)
                    {
                        Login();
                    }
                    else
                    {
                        Ws.Connect();
                    }
                }
                else
                {
                    if (Client.Ins.Login.LoginID == "visitor")
                    {
                        isInLogin = false;
                        if (IsLogin) { return; }
                        Client.Ins.Login.LoginData = new JObject() { ["type"] = "visitor" };
                        if (Ws.IsConnected)
                        {
                            Login();
                        }
                        else
                        {
                            Ws.Connect();
                        }
                        return;
                    }
                    if (Client.Ins.Login.LoginID == "test")
                    {
                        isInLogin = false;
                        if (IsLogin)
                        {
                            return;
                        }
                        Client.Ins.Login.LoginData = new JObject() { ["type"] = "test" };
                        if (Ws.IsConnected)
                        {
                            Login();
                        }
                        else
                        {
                            Ws.Connect();
                        }
                        return;
                    }
                    // Any other LoginID goes through the platform login. Its callback runs later,
                    // so IsLogin is checked again there in case another path logged in meanwhile.
                    Client.Ins.Login.Login(autoVisitor, (info) =>
                    {
                        isInLogin = false;
                        // A null info ends the attempt with a fixed English tip and leaves
                        // LoginData unchanged.
                        if (info == null)
                        {
                            CommonTip.Show("The connection to the server has been disconnected！");
                            return;
                        }
                        if (IsLogin)
                        {
                            return;
                        }
                        Client.Ins.Login.LoginData = info;
                        if (Ws.IsConnected)
                        {
                            Login();
                        }
                        else
                        {
                            Ws.Connect();
                        }
                    });
                }
            }
        }

        void OnConnected()
        {
            // QuickLogin is skipped while a login is pending or already done.
            if (isInLogin || IsLogin) { return; }
            Client.Ins.QuickLogin();
        }

        

        public void OnLogout()
        {
            // The token is cleared first so the next login is a fresh User.Login, not a
            // User.Reconnect. Then the socket closes and the UI returns to the main dialog group.
            Token = null;
            isInLogin = false;
            IsLogin = false;
            Ws.Close();
            ModMenu.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
        }

        /// <summary>
        /// Runs cb at once unless all of these hold: no token, no login data, no pending login, and
        /// the config allows auto-login. In that case it first runs the platform login, stores the
        /// result in LoginData and then calls cb.
        /// </summary>
        void PreCheck(Action cb)
        {
            if (Token == null && Client.Ins.Login.LoginData == null && !isInLogin && Client.Ins.Config.CanAutoLogin)
            {
                isInLogin = true;
                Client.Ins.Login.Login(false, info =>
                {
                    isInLogin = false;
                    Client.Ins.Login.LoginData = info;
                    Debug.LogError("LoginInfo:" + info);
                    cb();
                });
            }
            else
            {
                isInLogin = false;
                cb();
            }
        }




        /// <summary>
        /// Sends a fresh User.Login when there is no token yet, or User.Reconnect with the player
        /// ID and token from an earlier OnLogin. Both go through ReqNow and are answered by
        /// OnLogin. The previous isInLogin value is saved so that, when there is no usable login
        /// data, the flag is restored instead of being left at true, and nothing is sent.
        /// </summary>
        void Login()
        {
            bool old = isInLogin;
            isInLogin = true;
            if (Token == null)
            {
                var ldata = Client.Ins.Login.LoginData;
                if (ldata == null || ldata["type"].IsNull)
                {
                    isInLogin = old;
                    return;
                }
                Ws.ReqNow("User.Login", new JObject
                {
                    ["pkgType"] = Client.Ins.Native.GetPkgType(),
                    ["udid"] = Client.Ins.Native.GetDeviceID(),
                    ["data"] = Client.Ins.Login.LoginData,
                    ["local"] = Client.Ins.HaveLocalData,
                    ["lang"] = Localization.Language.ToString(),
                    ["timezone"] = TimeUtil.LocalZone,
                    ["isNew"] = true,
                    ["version"] = ProtocolVersion
                }, OnLogin);
            }
            else
            {
                Ws.ReqNow("User.Reconnect", new JObject
                {
                    ["pkgType"] = Client.Ins.Native.GetPkgType(),
                    ["id"] = Client.Ins.Player.Me.ID,
                    ["token"] = Token,
                    ["lang"] = Localization.Language.ToString(),
                    ["tv"] = Client.Ins.Config.TVMode,
                    ["timezone"] = TimeUtil.LocalZone,
                    ["isNew"] = true,
                    ["version"] = ProtocolVersion
                }, OnLogin);
            }
        }

        /// <summary>
        /// On failure, a kept token brings up the disconnect dialog. Non-network errors also drop
        /// LoginData and Token so the next attempt is a fresh login. Network errors keep the token
        /// so a reconnect can be tried again.
        /// </summary>
        void OnLogin(RPCResp resp)
        {
            isInLogin = false;
            if (!resp.Success)
            {
                Debug.LogError("resperror:" + resp.Error);

                if (Token != null)
                {
                    WaitTip.Hide();
                    DisConnectDialog.Show();
                }
                if (!resp.IsNetErr)
                {
                    Client.Ins.Login.LoginData = null;
                    Token = null;
                }
                return;
            }
            Client.Ins.Login.LoginData = null;
            // Example: on the first login ReConnect is false, so isFirst is true and InitInfo
            // runs. A later User.Reconnect reply sees ReConnect true and only updates Token and
            // IsLogin.
            bool isFirst = !ReConnect;
            ReConnect = true;

            // A successful reply without a token leaves IsLogin false and keeps the old Token.
            string token = resp.Ret["token"].GetString();
            if (token == null)
            {
                IsLogin = false;
            }
            else
            {
                IsLogin = true;
                Token = token;
            }
            if (isFirst)
            {
                Client.Ins.InitInfo(resp.Ret.OptObject());
            }
        }

        void ReportOnline()
        {
        }

        /// <summary>
        /// Marks the session as logged out but keeps Token, so a later Login can send
        /// User.Reconnect.
        /// </summary>
        void OnClosed()
        {
            IsLogin = false;
            WaitTip.Show(false);
        }

        void OnServerKill(string reason)
        {
            // Dropping the token makes the next Login send a full User.Login instead of a
            // reconnect.
            Token = null;
        }

        public void EnterNPCModel()
        {
            IsInNPCModel = true;
            SaveNPCModel(1);
        }
        public void ExitNPCModel()
        {
            IsInNPCModel = false;
            SaveNPCModel(0);
        }

        /// <summary>
        /// Stores the mode flag and quits the app, so the new mode only takes effect when LoginGame
        /// reads the flag on the next launch.
        /// </summary>
        void SaveNPCModel(int data)
        {
            PlayerPrefsAES.SetInt("IsInNPC", data);
            Application.Quit();
        }

    }
}
