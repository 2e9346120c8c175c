using System;
using System.Linq;
using UnityEngine;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Version gate: a client older than the server lets in gets the update prompt and no login.</summary>
    public class Start_VersionGateTests : IDisposable
    {
        [Fact]
        public void AnOutdatedClientIsSentToTheStoreAndNotLoggedIn()
        {
            GameServer.Rules.MinClientVersion = "99.0";
            StartWorld.Boot();
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI.CheckVersionDialog>() != null), "no update prompt");
            // The prompt comes from the version check's answer, where a good answer would have logged in.
            Assert.True(string.IsNullOrEmpty(Client.Ins.Player.Me.Token));
            Assert.True(Client.Ins.TileSceneProgress < 100);
        }

        public void Dispose()
        {
            GameServer.Rules.MinClientVersion = "0.0";
            StartWorld.Quit();
        }
    }

    /// <summary>Session errors: a request whose session the server no longer knows opens the disconnect
    /// dialog, whose re-login restarts the game into a new session.</summary>
    public class Start_SessionTests : IDisposable
    {
        [Fact]
        public void ALostSessionOpensTheDisconnectDialogAndStopsSaving()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            lock (GameServer.Store.Lock) GameServer.Store.Get(Client.Ins.Player.ID).Token = "another-device";

            bool answered = false;
            Client.Ins.NewNetWork.Req("User.getServerTime", new XPlugin.Data.Json.JObject(), false, r => answered = true);
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI.DisConnectDialog>() != null), "no disconnect dialog");
            Assert.False(answered);
            Assert.True(Client.Ins.NotSave);

            // Its re-login button restarts the game, which logs in again.
            Client before = Client.Ins;
            TouchScreen.Tap(UnityEngine.Object.FindObjectOfType<UI.DisConnectDialog>().transform.Find("BtnReLogin").gameObject);
            Assert.True(StartWorld.Wait(() => Client.Ins != null && Client.Ins != before && UI.MainDialog.Ins != null), "the game never came back");
            lock (GameServer.Store.Lock) Assert.Equal(GameServer.Store.Get(Client.Ins.Player.ID).Token, Client.Ins.Player.Me.Token);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Account service: its sign-in view (as LoginModule.Login opens it) by touch against the sign-in
    /// stand-in: a log in without the agreement is refused; a name registered is handed to the game as its login.</summary>
    public class Start_AccountServiceTests : IDisposable
    {
        [Fact]
        public void ANameIsRegisteredAndLoggedInThroughTheSignInView()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            JObject signedIn = null;
            UI.DalnoNorUI.Show(Client.Ins.Config.PellatiaAppID, data => signedIn = data, UI.DalnoNorUIType.Login);
            var view = UnityEngine.Object.FindObjectOfType<UI.DalnoNorUI>();
            Action<string> tap = path =>
            {
                TouchScreen.Tap(view.transform.Find(path).gameObject);
                Assert.True(StartWorld.Wait(() => !TouchScreen.Busy), "the tap never ended");
            };
            tap("goLogin/BtnLogin");
            Assert.Null(signedIn);
            Assert.True(view.goLogin.activeSelf);

            tap("goLogin/BtnToRegister");
            tap("togRegiserCheck");
            Assert.True(view.togRegiserCheck.isOn);
            TouchScreen.Type(view.inpRegisterUserName, "player_one");
            TouchScreen.Type(view.inpRegisterPassword, "secret12");
            TouchScreen.Type(view.inpRegisterCheck, "secret12");
            tap("goRegister/BtnRegister");
            Assert.True(StartWorld.Wait(() => view.goBindCard.activeSelf), "the registration never answered");
            Assert.Equal("player_one", GameClient.DalnoNorLogin.Username);
            string openId = GameServer.Store.S.SignIn["player_one"].OpenId;

            tap("goBindCard/BtnClose");
            Assert.Equal("pellatia", signedIn["type"].AsString());
            Assert.Equal(openId, signedIn["openid"].AsString());

            // After a restart the stored name signs in while the game loads and asks again for the card once the
            // loading screen has gone, over the main screen: its feedback page is reached by touch, and its close
            // leaves the main screen.
            Start_BoardTests.Restart();
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI.LoadingDialog>() == null), "the loading screen stayed");
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI.DalnoNorUI>() != null), "no bind-card prompt");
            view = UnityEngine.Object.FindObjectOfType<UI.DalnoNorUI>();
            Assert.True(view.goBindCard.activeSelf);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UI.LoadingDialog>());
            tap("FeedBackButton");
            Assert.True(view.goBindCard.activeSelf);
            tap("goBindCard/BtnClose");
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI.DalnoNorUI>() == null), "the prompt stayed");
            Assert.NotNull(UI.MainDialog.Ins);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>GM Restart: the GM panel's restart logs out, wipes the local save and starts the game again, which
    /// logs the same device in and shows the main screen.</summary>
    public class Start_RestartTests : IDisposable
    {
        [Fact]
        public void TheGmRestartComesBackToTheMainScreen()
        {
            StartWorld.Boot(null, true);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            long id = Client.Ins.Player.ID;
            Client before = Client.Ins;
            Start_GmPanelTests.Tap("GMPlayer/Restart");
            Assert.True(StartWorld.Wait(() => Client.Ins != null && Client.Ins != before && UI.MainDialog.Ins != null), "the game never came back");
            Assert.Equal(id, Client.Ins.Player.ID);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Account binding: the settings' Google offer by touch; the device (native stand-in) has no store
    /// account, so the sign-in fails with its tip, nothing is bound and the offers stay.</summary>
    public class Start_AccountBindingTests : IDisposable
    {
        [Fact]
        public void TheGoogleOfferOnADeviceWithoutAnAccountBindsNothing()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            TouchScreen.Tap(UI.MainDialog.Ins.transform.Find("TopRight/BtnSetting").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && UnityEngine.Object.FindObjectOfType<SettingDialog>() != null), "no settings");
            var settings = UnityEngine.Object.FindObjectOfType<SettingDialog>();
            TouchScreen.Tap(settings.ObjGoogleLogin);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && global::CommonTip.Ins != null && global::CommonTip.Ins.gameObject.activeSelf), "no answer shown");
            Assert.Equal("Sign-in failed.", global::CommonTip.Ins.Content.text.Trim());
            lock (GameServer.Store.Lock) Assert.Empty(GameServer.Store.Get(Client.Ins.Player.ID).Binds);
            Assert.True(settings.ObjGoogleLogin.activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
