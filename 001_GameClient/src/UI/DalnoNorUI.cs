/*
 * Account overlay that switches one panel at a time between login, register, password recovery,
 * identity binding and an about page, and reports a login result to the caller through OnLogin.
 * Show sets the app ID and opens the overlay. OnUIShowArgs then stores the callback, clears
 * loginData, lets the caller adjust the instance and runs SetData, which fills the fields and
 * shows the chosen panel. Each submit action checks its inputs, shows WaitTip and calls
 * DalnoNorLogin with ReqCallback. ReqCallback stores a non-null result and either closes the
 * overlay or moves to the binding panel. OnLogin is called once per showing: DoClose passes
 * loginData, OnUIClose passes null, and each clears it afterwards.
 */
using System;
using GameClient;
using UnityEngine.UI;
using XPlugin;
using XPlugin.Data.Json;


using UnityEngine;

namespace UI
{
    public class DalnoNorUI:XUI.UIBehaviour
    {
        public const string ITEM_NAME = "UI/DalnoNor";

        /// <summary>
        /// Cleared right after each call, so whichever of DoClose or OnUIClose runs first delivers
        /// the result and the other one skips it.
        /// </summary>
        Action<JObject> OnLogin;

        public GameObject goLogin;
        public GameObject goRegister;
        public GameObject goFindPassword;
        public GameObject goBindCard;
        public GameObject goFindPasswordButton;
        public GameObject goArgeementTip;
        public GameObject goAbout;
        public GameObject goFeedBackBtn;
        public InputField inpLoginUserName;
        public InputField inpLoginPassword;
        public InputField inpRegisterUserName;
        public InputField inpRegisterPassword;
        public InputField inpRegisterCheck;
        public InputField inpCardName;
        public InputField inpCardID;
        public RawImage imgQRCode;
        public Text txtTip;
        public Text txtVersion;
        public Toggle togLoginCheck;
        public Toggle togRegiserCheck;
        public GameObject[] goCNs;
        public GameObject[] goENs;
        /// <summary>
        /// username and password hold the last login attempt. loginData is set only by ReqCallback
        /// on a non-null result and is reset to null every time the overlay is shown.
        /// </summary>
        string username;
        string password;
        JObject loginData;

        /// <summary>
        /// The panel chosen at show time. SetData reads it when it finishes.
        /// </summary>
        DalnoNorUIType uiType;

        /// <summary>
        /// The app ID is set before the overlay opens so that later DalnoNorLogin calls use it. The
        /// arguments after the item name match OnUIShowArgs.
        /// </summary>
        public static void Show(string pellatiaAppID, Action<JObject> onLogin, DalnoNorUIType type = DalnoNorUIType.Login,Action<DalnoNorUI> onCallBack = null)
        {
            GameClient.DalnoNorLogin.SetAppID(pellatiaAppID);
            XUI.UIMod<ModMenu>.Ins.Overlay(new[] { ITEM_NAME }, pellatiaAppID, onLogin, type,onCallBack);
        }
        /// <summary>
        /// Two alternatives: an 18-character form whose last character may be a digit, X or x, or a
        /// 15-digit form. Both start with a non-zero digit and contain a month field from 01 to 12
        /// followed by a day field.
        /// </summary>
        System.Text.RegularExpressions.Regex regCard = new System.Text.RegularExpressions.Regex(@"^[1-9]\d{5}(18|19|([23]\d))\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{3}[0-9Xx]$|^[1-9]\d{5}\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{2}$");
        /// <summary>
        /// The whole name must be 2 to 20 characters, each taken from the character class.
        /// </summary>
        System.Text.RegularExpressions.Regex regName = new System.Text.RegularExpressions.Regex(@"^[\u4E00-\u9FA5\uf900-\ufa2d·s]{2,20}$");
        /// <summary>
        /// The callback runs before SetData, so any change it makes to something SetData also sets
        /// (panel visibility, tip text, login fields) is overwritten. The feedback button, which
        /// HideFeedBackBtn hides, is not touched by SetData.
        /// </summary>
        public void OnUIShowArgs(string pellatiaAppID, Action<JObject> onLogin, DalnoNorUIType type, Action<DalnoNorUI> callback)
        {
            OnLogin = onLogin;
            loginData = null;
            uiType = type;
            if (callback != null)
            {
                callback.Invoke(this);
            }
            SetData();
        }

        /// <summary>
        /// Runs when the overlay closes without DoClose. The caller then gets null, meaning no
        /// login result.
        /// </summary>
        public override void OnUIClose()
        {
            if (OnLogin != null)
            {
                OnLogin.Invoke(null);
                OnLogin = null;
            }
        }

        public void SetData()
        {
            // goBindCard is not hidden here, but ShowUI at the end of SetData sets it from uiType.
            goLogin.SetActive(false);
            goRegister.SetActive(false);
            goFindPassword.SetActive(false);
            goAbout.SetActive(false);
            // The recovery button is shown only when QR support is on and the config type name
            // contains neither "base" nor "google".
            goFindPasswordButton.SetActive(GameClient.Client.Ins.Config.SupportQRCode&&!GameClient.Client.Ins.Config.TypeName.Contains("base") && !GameClient.Client.Ins.Config.TypeName.Contains("google"));

            // The tip text is only visible in TV mode.
            txtTip.gameObject.SetActive(GameClient.Client.Ins.Config.TVMode);
            txtTip.text = GameClient.DalnoNorLogin.LoginTip;


            // Chinese-only objects are active when the language is zh and English-only objects
            // otherwise, so exactly one group is visible.
            foreach (GameObject go in goCNs)
            {
                go.SetActive(XPlugin.Localization.Localization.Language == XPlugin.Localization.LanguageEnum.zh);
            }

            foreach (GameObject go in goENs)
            {
                go.SetActive(XPlugin.Localization.Localization.Language != XPlugin.Localization.LanguageEnum.zh);
            }
            // Prefills both the input fields and the members with the stored credentials.
            username = inpLoginUserName.text = GameClient.DalnoNorLogin.Username;
            password = inpLoginPassword.text = GameClient.DalnoNorLogin.Password;
            // The year in the label is read from the clock each time the overlay is shown.
            txtVersion.text = $"v{GameClient.Client.Ins.Config.Version}\n<size=25>Copyright© 2014-{System.DateTime.Now.Year} IxsaDex. All Rights Reserved</size>";

            ShowUI(uiType);
        }

        public void ShowUI(DalnoNorUIType type)
        {
            // Both agreement toggles are reset to the stored UserAgree on every panel switch, so a
            // tick the player has not yet used in a request is lost when the panel changes.
            togLoginCheck.isOn = togRegiserCheck.isOn = GameClient.DalnoNorLogin.UserAgree;
            // Exactly one panel is active for any listed type.
            goLogin.SetActive(type == DalnoNorUIType.Login);
            goRegister.SetActive(type == DalnoNorUIType.Register);
            goFindPassword.SetActive(type == DalnoNorUIType.FindPassword);
            goBindCard.SetActive(type == DalnoNorUIType.BindCard);
            goAbout.SetActive(type == DalnoNorUIType.About);
        }

        public void ShowLogin()
        {
            ShowUI(DalnoNorUIType.Login);
        }

        public void ShowRegister()
        {
            ShowUI(DalnoNorUIType.Register);
            // The agreement tip uses the same type-name rule as the recovery button but has no QR
            // condition.
            goArgeementTip.SetActive(!GameClient.Client.Ins.Config.TypeName.Contains("base") && !GameClient.Client.Ins.Config.TypeName.Contains("google"));
        }

        public void ShowFindPassword()
        {
            ShowUI(DalnoNorUIType.FindPassword);
            // The QR code encodes whatever string FindPassword returns, so TV players can scan it
            // instead of opening it on the device.
            imgQRCode.texture = XPlugin.QR.QRGenerator.EncodeString(GameClient.DalnoNorLogin.FindPassword(), Color.black, Color.white);
        }

        public void DoQuickLogin()
        {
            // WaitTip stays up until ReqCallback hides it.
            WaitTip.Show(false);
            GameClient.DalnoNorLogin.QuickLogin(ReqCallback);
        }

        public void DoLogin()
        {
            // Checks run in order and stop at the first failure: agreement, then username, then
            // password. An empty field also switches back to the login panel.
            if (!togLoginCheck.isOn)
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOCHECK"),false);
                return;
            }
            

            username = inpLoginUserName.text;
            password = inpLoginPassword.text;

            if (string.IsNullOrEmpty(username))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOLOGIN"),false);
                ShowLogin();
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOLOGIN_1"),false);
                ShowLogin();
                return;
            }

            WaitTip.Show(false);
            GameClient.DalnoNorLogin.Login(username, password, ReqCallback);
        }

        public void DoRegister()
        {
            if (!togRegiserCheck.isOn)
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOCHECK"),false);
                return;
            }
            // These locals hide the username and password fields, so registering does not change
            // the stored login attempt.
            string username = inpRegisterUserName.text;
            string password = inpRegisterPassword.text;
            string passwordCheck = inpRegisterCheck.text;

            if (string.IsNullOrEmpty(username))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOLOGIN"),false);
                return;
            }
            if(string.IsNullOrEmpty(password))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOLOGIN_1"),false);
                return;
            }
            if (string.IsNullOrEmpty(passwordCheck))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOREGISTER"),false);
                return;
            }
            // The username must be 6 to 16 letters, digits or underscores, so "abc12" fails
            // because it has only 5 characters. The password must be 6 to 16 characters from
            // letters, digits and + = - _ . , < > ?. The confirmation is compared only after both
            // checks pass.
            if(!new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9_]{6,16}$").IsMatch(username))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOREGISTER_1"),false);
                return;
            }
            if (!new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9+=\-_.,<>?]{6,16}$").IsMatch(password))
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOREGISTER_2"),false);
                return;
            }
            if (password != passwordCheck)
            {
                CommonTip.Show(LocalizedUtil.T("UI_MYPASSUI_DOREGISTER_3"),false);
                return;
            }

            WaitTip.Show(false);
            GameClient.DalnoNorLogin.Register(username, password, ReqCallback);
        }

        public void DoFindPassword()
        {
            // In TV mode the value is shown as a QR code in the recovery panel. Otherwise the same
            // value is opened as a URL.
            if (GameClient.Client.Ins.Config.TVMode)
            {
                ShowFindPassword();
            }
            else
            {
                Application.OpenURL(GameClient.DalnoNorLogin.FindPassword());
            }
        }

        public void DoBindCard()
        {
            // The name is checked before the ID, and BindCard is called only when all four checks
            // pass. On success the overlay closes and hands over the loginData kept from
            // ReqCallback. On failure nothing is shown here.
            if (string.IsNullOrEmpty(inpCardName.text))
            {
                CommonTip.Show("请输入姓名", false);
                return;
            }
            if (!regName.IsMatch(inpCardName.text))
            {
                CommonTip.Show("您输入的姓名不正确", false);
                return;
            }
            if (string.IsNullOrEmpty(inpCardID.text))
            {
                CommonTip.Show("请输入身份证号", false);
                return;
            }
            if (!regCard.IsMatch(inpCardID.text))
            {
                CommonTip.Show("您输入的身份证号不正确", false);
                return;
            }
            GameClient.DalnoNorLogin.BindCard(inpCardName.text, inpCardID.text, (isSuccess =>
            {
                if (isSuccess)
                {
                    CommonTip.Show("实名注册成功", false);
                    DoClose();
                }
            }));
        }

        public void DoFeedBack()
        {
            GameClient.Client.Ins.Native.OpenNativeView(GameClient.Client.Ins.Config.FeedbackURL);
        }

        public void DoTerms()
        {
            // Opens a fixed page in the native view. DoPrivacy below does the same for its own
            // page.
            GameClient.Client.Ins.Native.OpenNativeView("https://open.example/ucenter/user/license.html");
        }

        public void DoPrivacy()
        {
            GameClient.Client.Ins.Native.OpenNativeView("https://open.example/ucenter/user/privacy.html");
        }

        public void DoClose()
        {
            if (OnLogin != null)
            {
                // loginData is still null if no request has succeeded, so closing early reports no
                // login.
                OnLogin.Invoke(loginData);
                OnLogin = null;
            }
            XUI.UIMod<ModMenu>.Ins.Back(true);
        }

        public void ReqCallback(JObject data)
        {
            // UserAgree is set before the null check, so a request that returns null data also
            // records the agreement.
            WaitTip.Hide();

            GameClient.DalnoNorLogin.UserAgree = true;
            if (data != null)
            {
                loginData = data;
                // When the account is not bound yet, loginData is kept while the binding panel is
                // shown, and a successful BindCard later delivers it through DoClose.
                if (GameClient.DalnoNorLogin.isBindCard)
                {
                    DoClose();
                }
                else
                {
                    ShowUI(DalnoNorUIType.BindCard);
                }
            }

        }
        /// <summary>
        /// Meant to be called from the Show callback. SetData never reactivates the button.
        /// </summary>
        public void HideFeedBackBtn()
        {
            goFeedBackBtn.SetActive(false);
        }

    }
}
