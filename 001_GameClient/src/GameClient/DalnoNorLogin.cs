/*
 * Handles the account service's HTTP calls for visitor login, username login, registration and ID
 * card binding. Each request is built as a form whose fields include the device ID. The three
 * login paths share RequestCallback, which saves the returned session values and gives the caller
 * either a small login payload or null. The username, password and agreement flag are kept in
 * PlayerPrefsAES, so AutoLogin can reuse them on a later run. SetAppID must be called before any
 * request, and BindCard and OpenUserCenter depend on the Token and OpenID that a successful login
 * leaves behind.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using XPlugin.Security;
using XPlugin.Data.Json;
using XPlugin.Http;
using UI;

namespace GameClient
{
    public class DalnoNorLogin : MonoBehaviour
    {
        /// <summary>
        /// Null until SetAppID is called. Quick login, login, register and the user center all send
        /// it.
        /// </summary>
        public static string AppID;	
        /// <summary>
        /// Filled only by a successful RequestCallback. If the server leaves "open_id" out, it
        /// becomes an empty string.
        /// </summary>
        private static string OpenID;
        
        /// <summary>
        /// Set from the login response and sent by BindCard and OpenUserCenter, so it needs a prior
        /// successful login.
        /// </summary>
        public static string Token;
        /// <summary>
        /// Starts from the login response's "id_card" flag and is then overwritten by each BindCard
        /// result.
        /// </summary>
        public static bool isBindCard;

        private static string DALNONOR_NAME = "pellatia";
        private static string DALNONOR_APPID = "DalnoNor_AppID";
        private static string DALNONOR_VERSION = "1000000";
        /// <summary>
        /// These three keys name the PlayerPrefsAES entries behind the Username, Password and
        /// UserAgree properties.
        /// </summary>
        private static string DALNONOR_USERNAME = "DalnoNor_Username";
        private static string DALNONOR_PASSWORD = "DalnoNor_Password";
        private static string DALNONOR_USERAGREE = "DalnoNor_UserAgree";

        // The account service's address, unless ClientConfig.json's "AccountServiceUrl" points it elsewhere.
        static string ServiceUrl => Client.Ins.Config["AccountServiceUrl"].OptString("https://open.ixsadex.com");
        public const string TERMS_URL = "https://open.ixsadex.com/ucenter/user/license.html";
        public const string PRIVACY_URL = "https://open.ixsadex.com/ucenter/user/privacy.html";

        public static string LoginTip = "本游戏适合年满6周岁以上的用户使用，请合理控制游戏时间";

        /// <summary>
        /// Reads false until a value has been stored.
        /// </summary>
        public static bool UserAgree
        {
            get =>
                PlayerPrefsAES.GetBool(DALNONOR_USERAGREE, false);
            set =>
                PlayerPrefsAES.SetBool(DALNONOR_USERAGREE, value);
        }
        /// <summary>
        /// Each set writes straight to PlayerPrefsAES, and RequestCallback sets it after every
        /// successful login.
        /// </summary>
        public static string Username
        {
            get =>
                PlayerPrefsAES.GetString(DALNONOR_USERNAME, "");
            set =>
                PlayerPrefsAES.SetString(DALNONOR_USERNAME, value);
        }
        public static string Password
        {
            get =>
                PlayerPrefsAES.GetString(DALNONOR_PASSWORD, "");
            set =>
                PlayerPrefsAES.SetString(DALNONOR_PASSWORD, value);
        }

        public static void SetAppID(string appID)
        {
            AppID = appID;
        }

        /// <summary>
        /// Visitor login that sends only the app ID, device ID and version. The wait tip is shown
        /// here and is not hidden in this class.
        /// </summary>
        public static void QuickLogin(Action<JObject> cb)
        {
            WWWForm form = new WWWForm();
            form.AddField("appid", AppID);
            form.AddField("device", Client.Ins.Native.GetDeviceID());
            form.AddField("version", DALNONOR_VERSION);
            if (Client.Ins.Config.Log)
                Debug.Log($"[DalnoNor] QuickLogin: AppID={AppID} Device={Client.Ins.Native.GetDeviceID()} Version={DALNONOR_VERSION}");
            WaitTip.Show(false);
            HttpManager.SimplePost(ServiceUrl + "/ucenter/user/login_with_visitor", form, (e, www) =>
            {
                cb(RequestCallback(e, www));
            });
        }

        /// <summary>
        /// Sends no request when either stored credential is empty. It calls cb(null) at once,
        /// which callers see the same way as a failed login.
        /// </summary>
        public static void AutoLogin(Action<JObject> cb)
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                cb(null);
            }
            else
            {
                Login(Username, Password, cb);
            }
        }

        /// <summary>
        /// Unlike QuickLogin and Register, this does not show the wait tip.
        /// </summary>
        public static void Login(string username, string password, Action<JObject> cb)
        {
            WWWForm form = new WWWForm();
            form.AddField("username", username);
            form.AddField("pwd", password);
            form.AddField("appid", AppID);
            form.AddField("device", Client.Ins.Native.GetDeviceID());
            form.AddField("version", DALNONOR_VERSION);
            if (Client.Ins.Config.Log)
                Debug.Log($"[DalnoNor] Login: AppID={AppID} Device={Client.Ins.Native.GetDeviceID()} Version={DALNONOR_VERSION} Username={username}");
            HttpManager.SimplePost(ServiceUrl + "/ucenter/user/login_with_username", form, (e, www) =>
            {
                cb(RequestCallback(e, www));
            });
        }

        public static void Register(string username, string password, Action<JObject> cb)
        {
            WWWForm form = new WWWForm();
            form.AddField("username", username);
            form.AddField("pwd", password);
            form.AddField("appid", AppID);
            form.AddField("device", Client.Ins.Native.GetDeviceID());
            form.AddField("version", DALNONOR_VERSION);
            if (Client.Ins.Config.Log)
                Debug.Log($"[DalnoNor] Register: AppID={AppID} Device={Client.Ins.Native.GetDeviceID()} Version={DALNONOR_VERSION} Username={username}");
            WaitTip.Show(false);
            HttpManager.SimplePost(ServiceUrl + "/ucenter/user/register_with_username", form, (e, www) =>
            {
                cb(RequestCallback(e, www));
            });
        }

        /// <summary>
        /// Reports whether the service accepted the card. The result is also left in isBindCard.
        /// </summary>
        public static void BindCard(string cardName, string cardID, Action<bool> cb)
        {
            WWWForm form = new WWWForm();
            form.AddField("cardname", cardName);
            form.AddField("cardid", cardID);
            form.AddField("token", Token);
            if (Client.Ins.Config.Log)
                Debug.Log($"[DalnoNor] BindCard: CardName={cardName} CardID={cardID}");
            WaitTip.Show(false);
            HttpManager.SimplePost(ServiceUrl + "/ucenter/user/bind_card", form, (e, www) =>
            {
                WaitTip.Hide();
                // The flag is reset before the response is read, so a transport error or a nonzero
                // code leaves it false.
                isBindCard = false;
                // 成功
                if (string.IsNullOrEmpty(e))
                {
                    if (Client.Ins.Config.Log)
                        Debug.Log("[DalnoNor] BindCard: " + www.downloadHandler.text);
                    JObject json = JObject.OptParse(www.downloadHandler.text);
                    // For example, {"code":0} gives true, while {"code":3,"msg":"x"} gives false
                    // and shows "x". A missing code reads as -1 and also gives false.
                    isBindCard = json["code"].OptInt(-1) == 0;
                    if (isBindCard is false)
                        CommonTip.Show(json["msg"].OptString("实名认证失败"), false);
                }
                else
                {
                    if (Client.Ins.Config.Log)
                        Debug.Log("[DalnoNor] BindCard Error: " + e);
                    CommonTip.Show(e, false);
                }
                cb(isBindCard);
            });
        }

        /// <summary>
        /// Only returns the password reset page address and does not open it.
        /// </summary>
        public static string FindPassword()
        {
            return "https://open.ixsadex.com/ucenter/user/reset_password.html";
        }

        public static string UserAgreement()
        {
            return TERMS_URL;
        }

        /// <summary>
        /// Puts the session fields into a JSON object and appends its text unencoded to the query
        /// string. In TV mode the address is shown as a QR code instead of being opened.
        /// </summary>
        public static void OpenUserCenter()
        {
            JObject json = new JObject();
            json["appid"] = AppID;
            json["device"] = Client.Ins.Native.GetDeviceID();
            json["openid"] = OpenID;
            json["token"] = Token;
            json["username"] = Username;
            json["redirect"] = false;
            string url = "https://h5.ixsadex.com/user/my.html?data=" + json.ToString();
            if (Client.Ins.Config.Log)
                Debug.Log($"[DalnoNor] OpenUserCenter: Url={url}");
            if (Client.Ins.Config.TVMode)
                QRCodeDialog.Show(url);
            else
                Application.OpenURL(url);
        }

        /// <summary>
        /// Turns a service response into the login payload that the callbacks receive, or null on
        /// any failure.
        /// </summary>
        private static JObject RequestCallback(string error, UnityWebRequest www)
        {
            if (string.IsNullOrEmpty(error))
            {
                if (Client.Ins.Config.Log)
                    Debug.Log("[DalnoNor] OnLogin: " + www.downloadHandler.text);
                JObject json = JObject.OptParse(www.downloadHandler.text);
                // A missing or non-numeric code reads as -1 and takes the failure branch.
                if (json["code"].OptInt(-1) == 0)
                {
                    JObject d = json["data"].OptObject();
                    // When the response has no username or password, the stored values are kept,
                    // so an earlier account's credentials survive a response that omits them.
                    Username = d["username"].OptString(Username);
                    Password = d["password"].OptString(Password);
                    OpenID = d["open_id"].OptString("");
                    Token = d["token"].OptString("");
                    isBindCard = d["id_card"].OptBool(false);


                    // The "type" value is the same string held in DALNONOR_NAME. Changing one
                    // without the other makes the payload differ from that constant.
                    return new JObject
                    {
                        ["type"] = "pellatia",
                        ["appid"] = AppID,
                        ["openid"] = OpenID,
                        ["token"] = Token,
                    };
                }
                else
                {
                    // Shows the server's "msg" or, if it is absent, a localized default, then
                    // returns null so the caller treats the login as failed.
                    CommonTip.Show(json["msg"].OptString(LocalizedUtil.T("GAMECLIENT_MYPASSLOGIN_REQUESTCALLBACK")), false);
                    return null;
                }
            }
            else
            {
                if (Client.Ins.Config.Log)
                    Debug.Log("[DalnoNor] RequestCallback: " + error);
                // Transport errors show a fixed localized message rather than the error text,
                // which is logged only when logging is on.
                CommonTip.Show(LocalizedUtil.T("GAMECLIENT_MYPASSLOGIN_REQUESTCALLBACK_1"), false);
                return null;
            }
        }
    }
}
