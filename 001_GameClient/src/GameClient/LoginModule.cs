/*
 * Starts login at startup and offers login, logout and the user center. When the DalnoNorLogin
 * path is on, enabled by config or by a stored username, InitData waits for its auto-login before
 * calling back; otherwise calls go through Client.Ins.Native. The module keeps no save data.
 */
using System;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class LoginModule : BaseModule
    {
        public JObject LoginData;

        /// <summary>
        /// The value is stored on the player module, not here.
        /// </summary>
        public string LoginID
        {
            get
            {
                return Client.Ins.Player.LoginType;
            }
            set
            {
                Client.Ins.Player.LoginType = value;
            }
        }

        #region implement IModule

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // The native logout event is handled by DoLogout, which does nothing.
            Client.Ins.Native.RegisterEvent("User.Logout", (JObject r) => { DoLogout(); });
            if (!Client.Ins.Config.UsePellatia)
            {
                // Can switch the path on but never off: a non-empty stored username turns it on.
                Client.Ins.Config.UsePellatia = !string.IsNullOrEmpty(DalnoNorLogin.Username);
            }
            if (Client.Ins.Config.UsePellatia)
            {
                DalnoNorLogin.SetAppID(Client.Ins.Config.PellatiaAppID);
                // The init callback runs inside the auto-login callback, so module init does not
                // finish until auto-login answers. The login data is stored before the callback
                // runs.
                DalnoNorLogin.AutoLogin((JObject loginData) =>
                {
                    Client.Ins.Login.LoginData = loginData;
                    cb?.Invoke();
                    // The bind-card prompt appears only after a login that returned data, and only
                    // when no card is bound; it waits in the dialog queue for the loading screen to end.
                    if (Client.Ins.Login.LoginData != null)
                        if (!DalnoNorLogin.isBindCard)
                            Client.Ins.DialogQueue.Enqueue(() => UI.DalnoNorUI.Show(Client.Ins.Config.PellatiaAppID, null, UI.DalnoNorUIType.BindCard), DialogType.First, "BindCard");
                });
            }
            else
            {
                cb?.Invoke();
            }
        }

        public void InitJson(JObject json)
        {
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }
        public IMessage ToProtobuf()
        {
            return null;
        }
        public void Clear()
        {
        }
    
        public void Ready()
        {
            //模块在data中全部初始化完成后调用
        }
        public void Destroy()
        {
        }
        #endregion


        /// <summary>
        /// isAuto is used only on the native path, as autoVisitor; the DalnoNorLogin path shows its
        /// login UI and passes cb to it.
        /// </summary>
        public void Login(bool isAuto, Action<JObject> cb)
        {
            if (Client.Ins.Config.UsePellatia)
            {
                UI.DalnoNorUI.Show(Client.Ins.Config.PellatiaAppID, cb, UI.DalnoNorUIType.Login);
            }
            else
            {
                Client.Ins.Native.Login(new JObject {
                    { "autoVisitor", isAuto},
                    { "deviceid", Client.Ins.Native.GetDeviceID()}
                }, (JObject info) =>
                {
                    cb?.Invoke(info);
                });
            }

        }

        public void Logout()
        {
            // Calls the native logout only, on either path.
            Client.Ins.Native.Logout();
        }

        public void OpenUserCenter()
        {
            if (Client.Ins.Config.UsePellatia)
            {
                // The app ID is set again before the user center opens.
                DalnoNorLogin.SetAppID(Client.Ins.Config.PellatiaAppID);
                DalnoNorLogin.OpenUserCenter();
            }
            else
            {
                Client.Ins.Native.OpenUserCenter();
            }
        }

        #region support login
        private void DoLogout()
        {

        }
        #endregion
    }
}
