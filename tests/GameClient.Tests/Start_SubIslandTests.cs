using System;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 63-73 from the start: the side island of a player past the tutorial.</summary>
    public class Start_SubIslandTests : IDisposable
    {
        const string Menu = "CanvasNode/ModMenu/";

        static void BootPastTutorial()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
        }

        /// <summary>The player's finger on the object at path (as the start's `tap`), played to its end.</summary>
        static void Tap(string path)
        {
            GameObject go = TouchScreen.Find(path);
            Assert.True(go != null, "nothing to tap at " + path);
            TouchScreen.Tap(go);
            StartWorld.Pump(() => !TouchScreen.Busy);
            StartWorld.Pump(() => false, 2);
        }

        static void GoToIsland()
        {
            Assert.True(StartWorld.Pump(() => TouchScreen.Find(Menu + "MainDialog(Clone)/SubIsland") != null), "no way to the island");
            Tap(Menu + "MainDialog(Clone)/SubIsland");
            Assert.True(StartWorld.Pump(() => SubisLandMainDialog.Ins != null && Client.Ins.SubIsland.loadMapDone, 3000, 1f / 30, 30), "the island never showed");
        }

        /// <summary>Taps through the island's talks (each tap ends the line's typing, then goes on) until none shows.</summary>
        static void TalkThrough()
        {
            const string talk = Menu + "TalkGuideDialog(Clone)/BtnConfirm";
            for (int i = 0; i < 40 && StartWorld.Pump(() => TouchScreen.Find(talk) != null, 100); i++)
            {
                Tap(talk);
            }
        }

        /// <summary>The side island part of the player's save on the server (Storage.setViceIslandData).</summary>
        static Auth.PbSubPlayer ServerSubPlayer()
        {
            lock (GameServer.Store.Lock)
            {
                var map = GameServer.PbMap.Load(Client.Ins.Player.ID, "ViceIsland");
                return map.Entries.TryGetValue("SubPlayer", out var bytes) ? Auth.PbSubPlayer.Parser.ParseFrom(GameServer.Zip.Inflate(bytes)) : null;
            }
        }

        static void BackToMainIsland(string button)
        {
            Tap(button);
            Assert.True(StartWorld.Pump(() => MainDialog.Ins != null && GameManager.Ins != null, 3000, 1f / 30, 30), "the main island never showed again");
        }

        // Job 63: the main screen's island button takes the player to the side island's last stage; its first
        // story passes stage 1, the stage map refuses a stage not reached yet, opens stage 2 and travels
        // there; the way home leaves, and the stage is kept on the server and after a restart.
        [Fact]
        public void Job63_TravelChooseAStageAndReturn()
        {
            BootPastTutorial();
            GoToIsland();
            Assert.Equal("SubIslandScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(1, Client.Ins.SubIsland.CurrentStage);
            // The stage's first story: its talk, the items it gives, the task it opens.
            TalkThrough();
            Assert.True(StartWorld.Pump(() => TouchScreen.Find(Menu + "GetItemDialog(Clone)/BtnTake") != null, 300), "the story gave nothing");
            Tap(Menu + "GetItemDialog(Clone)/BtnTake");
            Assert.True(StartWorld.Pump(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)/btnClose") != null, 300), "the story opened no task");
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "AddTaskDialog(Clone)/btnClose");
            Assert.True(StartWorld.Pump(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)") == null), "the new task never flew to the list");
            Assert.True(Client.Ins.SubStory.GetStory(1).HasDone);
            Assert.Equal(1, Client.Ins.SubPlayer.PassedStage);

            Tap(Menu + "SubisLandMainDialog(Clone)/ChooseLevelBtn");
            Tap(Menu + "SubLevelDialog(Clone)/Tags#2");
            Assert.Null(SubStageDetailDialog.Ins);
            Assert.Contains("SubMap_Unlock", TouchScreen.Describe(GameObject.Find("CanvasNode/ModTip")));
            Tap(Menu + "SubLevelDialog(Clone)/Tags#1");
            Assert.True(SubStageDetailDialog.Ins != null, "stage 2 showed no detail");
            Tap(Menu + "SubStageDetailDialog(Clone)/BtnEnter");
            Assert.True(StartWorld.Pump(() => SubisLandMainDialog.Ins != null && Client.Ins.SubIsland.loadMapDone && Client.Ins.SubIsland.CurrentStage == 2, 3000, 1f / 30, 30), "stage 2 never showed");
            Assert.Equal(2, Client.Ins.SubPlayer.LastEnterStage);
            Assert.True(Client.Ins.SubIsland.ObstacleBaseDic.ContainsKey("tree1"));

            BackToMainIsland(Menu + "SubisLandMainDialog(Clone)/Top/BtnHome");
            Assert.True(StartWorld.Pump(() => ServerSubPlayer()?.LastEnterStage == 2, 300, 1f), "the stage never reached the server");
            Assert.Equal(1, ServerSubPlayer().PassedStage);

            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            GoToIsland();
            Assert.Equal(2, Client.Ins.SubIsland.CurrentStage);
            Assert.Equal(1, Client.Ins.SubPlayer.PassedStage);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
