using System;
using System.IO;
using GameClient;
using UnityEngine;
using XPlugin.Localization;
using XPlugin.Security;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>75 Settings: the music switch stops the music, and a restart keeps it off.</summary>
    public class Start_SettingsTests : IDisposable
    {
        [Fact]
        public void MusicSwitchedOffStaysOffAfterARestart()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.True(Client.Ins.Game.SwitchBGMusic);

            SettingDialog.Show();
            UnityEngine.Object.FindObjectOfType<SettingDialog>().OnClickMusic();
            Assert.False(Client.Ins.Game.SwitchBGMusic);
            Assert.False(UI.AudioManager.Ins.MusicPlayer.Source.isPlaying);

            string install = Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.False(Client.Ins.Game.SwitchBGMusic);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>76 Language: picking a language switches the texts, tells the server and is kept.</summary>
    public class Start_LanguageTests : IDisposable
    {
        [Fact]
        public void PickingALanguageSwitchesAndTellsTheServer()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.Equal(LanguageEnum.en, Localization.Language);

            LanguageDialog.Show();
            var list = UnityEngine.Object.FindObjectOfType<LanguageDialog>().Scroller;
            var cell = list.GetCellViewsHolder(list.Data.IndexOf(LanguageEnum.fr)).root.GetComponentInChildren<UI.LanguageItem>();
            cell.OnBtnChangeLanguageClick();
            Assert.Equal(LanguageEnum.fr, Localization.Language);
            Assert.Equal("fr", PlayerPrefsAES.GetString("lang"));
            Assert.True(StartWorld.Wait(() => GameServer.Store.Get(Client.Ins.Player.ID).Lang == "fr"), "the server never heard of it");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>D5 login modes: the NPC switch logs in through User.superLogin as the device's NPC account.</summary>
    public class Start_LoginModeTests : IDisposable
    {
        [Fact]
        public void TheNpcSwitchLogsInAsTheNpcAccount()
        {
            StartWorld.Boot();
            PlayerPrefsAES.SetBool("IsInNPC", true);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");

            Assert.True(Client.Ins.NewNetWork.IsInNPCModel);
            Assert.Equal("npc:" + Client.Ins.Native.GetDeviceID(), GameServer.Store.Get(Client.Ins.Player.ID).LoginKey);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>D1 GM panels: the GM and report panels show only on a GM build.</summary>
    public class Start_GmPanelTests : IDisposable
    {
        [Fact]
        public void GmPanelsFollowTheGmSetting()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            var node = NodeSingleton<Game.UtilityNode>.Ins;
            Assert.False(node.gm.activeSelf);
            Assert.False(node.report.activeSelf);

            Client.Ins.Config.IsGM = true;
            node.InitGM();
            Assert.True(node.gm.activeSelf);
            Assert.True(node.report.activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>S9 ads: no video is ever ready, so no reward; D2 the GM JumpAD switch skips the ad and rewards.</summary>
    public class Start_AdsTests : IDisposable
    {
        [Fact]
        public void ARewardVideoNeverFinishesUnlessGmSkipsIt()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");

            int rewarded = 0;
            // No video is ready: the tip shows at once and nothing is left to finish later.
            Utility.Ads_ShowVideo(() => rewarded++);
            Assert.Equal(0, rewarded);
            Assert.Equal(LocalizedUtil.T("AD_NOT_READY"), global::CommonTip.Ins.Content.text.Trim());

            GMPlayer.JumpAD = true;
            Utility.Ads_ShowVideo(() => rewarded++);
            Assert.Equal(1, rewarded);
        }

        public void Dispose()
        {
            GMPlayer.JumpAD = false;
            StartWorld.Quit();
        }
    }

    /// <summary>74 Tutorial: a new player's first guide opens with its talk; tapping through it moves the guide on.</summary>
    public class Start_TutorialTests : IDisposable
    {
        [Fact]
        public void ANewPlayerTalksThroughTheFirstGuideStep()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.True(StartWorld.Wait(() => UI.TalkGuideDialog.Ins != null), "no guide talk");
            Assert.True(Client.Ins.Guide.Guide1.IsActive);
            Assert.Equal(0, Client.Ins.Guide.Guide1.Step);

            // A tap a frame: each first completes the typing line, the next one goes on.
            Assert.True(StartWorld.Wait(() =>
            {
                if (Client.Ins.Guide.Guide1.Step != 0) return true;
                StartWorld.Click(UI.TalkGuideDialog.Ins.ClickOnConfirm);
                return false;
            }), "the guide never moved on");
            Assert.Equal(1, Client.Ins.Guide.Guide1.Step);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
