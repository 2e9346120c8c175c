using System;
using System.IO;
using System.Linq;
using GameClient;
using UnityEngine;
using XPlugin.Localization;
using XPlugin.Security;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Settings: the music switch stops the music, and a restart keeps it off; a bound account's sign-out
    /// comes back to the same account, kept on the server with its binds; "delete your save" with its code deletes it.</summary>
    public class Start_SettingsTests : IDisposable
    {
        [Fact]
        public void MusicSwitchedOffStaysOffAfterARestart()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.True(Client.Ins.Game.SwitchBGMusic);

            // The main screen's settings button, then the music switch, by touch.
            TouchScreen.Tap(UI.MainDialog.Ins.transform.Find("TopRight/BtnSetting").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && UnityEngine.Object.FindObjectOfType<SettingDialog>() != null), "no settings");
            TouchScreen.Tap(UnityEngine.Object.FindObjectOfType<SettingDialog>().Btn_Music);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy), "the tap never ended");
            Assert.False(Client.Ins.Game.SwitchBGMusic);
            Assert.False(UI.AudioManager.Ins.MusicPlayer.Source.isPlaying);

            // The account bound on the server (set-up: the device has no store account to bind by touch).
            long id = Client.Ins.Player.ID;
            lock (GameServer.Store.Lock)
            {
                GameServer.Store.Get((int)id).Binds.Add(new System.Text.Json.Nodes.JsonObject { ["type"] = "Google", ["UID"] = "g-75" });
                GameServer.Store.S.Logins["Google:g-75"] = (int)id;
            }

            string install = Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.False(Client.Ins.Game.SwitchBGMusic);

            // Sign out of the bound account, by touch: the game starts again on the same account, kept with its binds.
            Client before = Client.Ins;
            Func<GameObject, bool> tap = go => { TouchScreen.Tap(go); return StartWorld.Wait(() => !TouchScreen.Busy); };
            Assert.True(tap(UI.MainDialog.Ins.transform.Find("TopRight/BtnSetting").gameObject));
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<SettingDialog>() != null), "no settings");
            Assert.True(tap(UnityEngine.Object.FindObjectOfType<SettingDialog>().Btn_Out_Login));
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<SignOutDialog>() != null), "no sign-out");
            Assert.True(tap(UnityEngine.Object.FindObjectOfType<SignOutDialog>().transform.Find("Main/BtnConfirm").gameObject));
            Assert.True(StartWorld.Wait(() => Client.Ins != null && Client.Ins != before && UI.MainDialog.Ins != null), "the game never came back");
            Assert.Equal(id, Client.Ins.Player.ID);
            Assert.True(Client.Ins.Player.Me.CheckBind());
            lock (GameServer.Store.Lock) Assert.Equal((int)id, GameServer.Store.S.Logins["Google:g-75"]);

            // Delete the save with the code the dialog shows: the game starts again as a new player; the account and
            // its binds are gone from the server.
            before = Client.Ins;
            Assert.True(tap(UI.MainDialog.Ins.transform.Find("TopRight/BtnSetting").gameObject));
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<SettingDialog>() != null), "no settings");
            Assert.True(tap(UnityEngine.Object.FindObjectOfType<SettingDialog>().Btn_Logout));
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<LogoutDialog>() != null), "no deletion");
            var deletion = UnityEngine.Object.FindObjectOfType<LogoutDialog>();
            TouchScreen.Type(deletion.Input_Password, System.Text.RegularExpressions.Regex.Match(deletion.Txt_Password_Tip.text, @"\d{6}").Value);
            Assert.True(tap(deletion.transform.Find("Main/BtnConfirm").gameObject));
            Assert.True(StartWorld.Wait(() => Client.Ins != null && Client.Ins != before && UI.MainDialog.Ins != null), "the game never came back");
            Assert.NotEqual(id, Client.Ins.Player.ID);
            Assert.False(Client.Ins.Player.Me.CheckBind());
            lock (GameServer.Store.Lock)
            {
                Assert.Null(GameServer.Store.Get((int)id));
                Assert.False(GameServer.Store.S.Logins.ContainsKey("Google:g-75"));
            }
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Language: picking a language switches the texts, tells the server and is kept.</summary>
    public class Start_LanguageTests : IDisposable
    {
        [Fact]
        public void PickingALanguageSwitchesAndTellsTheServer()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.Equal(LanguageEnum.en, Localization.Language);

            // Settings, its language button, then the French cell, by touch.
            SettingDialog.Show();
            TouchScreen.Tap(UnityEngine.Object.FindObjectOfType<SettingDialog>().transform.Find("Main/BtnLanguage").gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && UnityEngine.Object.FindObjectOfType<LanguageDialog>() != null), "no language list");
            var list = UnityEngine.Object.FindObjectOfType<LanguageDialog>().Scroller;
            var cell = list.GetCellViewsHolder(list.Data.IndexOf(LanguageEnum.fr)).root.GetComponentInChildren<UI.LanguageItem>();
            TouchScreen.Tap(cell.gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy), "the tap never ended");
            Assert.Equal(LanguageEnum.fr, Localization.Language);
            Assert.Equal("fr", PlayerPrefsAES.GetString("lang"));
            Assert.True(StartWorld.Wait(() => GameServer.Store.Get(Client.Ins.Player.ID).Lang == "fr"), "the server never heard of it");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Login modes: the NPC switch logs in through User.superLogin as the device's NPC account.</summary>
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

    /// <summary>GM panels: a GM build shows the GM and report panels, and the GM panel's touches run the GM switches
    /// and commands: JumpAD skips the ad and rewards; OpenMonthCardTrial offers the month card's trial on the next
    /// start before the fourth login day; LogMerchantInfo logs the side island's merchants.</summary>
    public class Start_GmPanelTests : IDisposable
    {
        const string Group = "Canvas/GameArea/SafeArea/Menu/Group/";

        internal static void Tap(string path)
        {
            TouchScreen.Tap(TouchScreen.Find("UtilityNode/gm/" + path));
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        [Fact]
        public void AGmBuildShowsThePanelsWhoseTouchesRunTheGmSwitches()
        {
            Start_BoardTests.BootPastTutorial(true);
            Assert.NotNull(TouchScreen.Find("UtilityNode/report"));

            int rewarded = 0;
            Tap("GMPlayer/JumpAD");
            Utility.Ads_ShowVideo(() => rewarded++);
            Assert.Equal(1, rewarded);

            // The first 15 minutes' taste of the month card are over and their end shown, no trial taken yet.
            Tap("GMPlayer/OpenMonthCardTrial");
            Client.Ins.Shop.isOpenMonthCard = Client.Ins.Shop.MonthCardUsingEnd = true;
            Client.Ins.Shop.BMonthCardTrialEnd15Min = SUtility.Stamp_NowDateTime - 60;
            Start_BoardTests.Restart(true);
            // The month card's own page shows first on the main screen; closed, the trial follows.
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Group + "MonthCardDialog(Clone)/closeBtn") != null), "no month card page");
            TouchScreen.Tap(TouchScreen.Find(Group + "MonthCardDialog(Clone)/closeBtn"));
            Assert.True(StartWorld.Wait(() => UI.MonthCardLimitDialog.Ins != null), "no month card trial");

            var log = new StringWriter();
            TextWriter console = Console.Error;
            Console.SetError(log);
            try
            {
                Tap("GMSubIsland/LogMerchantInfo");
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.Contains("Error: MerchantInfo->", log.ToString());
        }

        public void Dispose()
        {
            GMPlayer.JumpAD = GMPlayer.OpenMonthCardTrial = false;
            StartWorld.Quit();
        }
    }

    /// <summary>Ads: no video is ever ready, so no reward.</summary>
    public class Start_AdsTests : IDisposable
    {
        [Fact]
        public void ARewardVideoNeverFinishes()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");

            int rewarded = 0;
            // No video is ready: the tip shows at once and nothing is left to finish later.
            Utility.Ads_ShowVideo(() => rewarded++);
            Assert.Equal(0, rewarded);
            Assert.Equal(LocalizedUtil.T("AD_NOT_READY"), global::CommonTip.Ins.Content.text.Trim());
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Tutorial: a new player's first guide taken by touch from its talk, through the merge the hand points
    /// at (a drop on another cell refused) and Snow White into her broken home, to GuideSuccessDialog, then the way home
    /// and the floor spot there; back on the board the first task's notice, the crop merges, the harvest and its fruit;
    /// the special character's order made, sped up free and handed in between the tasks' done dialogs and notices; the
    /// key it gives lifts area 1's fog, and the guide ends; then the landmark's guide and the friend guide (the cake's
    /// spot, the friend dialog, the NPC's home and its cake, the cake's reward, the visitors) to its end on the board,
    /// kept on a restart.</summary>
    public class Start_TutorialTests : IDisposable
    {
        static void Touch(Action touch, Func<bool> until, string what)
        {
            touch();
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && until()), what);
        }

        /// <summary>Taps the talk where it shows until the guide has moved past the step.</summary>
        static void TalkThrough(int step)
        {
            Assert.True(StartWorld.Wait(() =>
            {
                if (Client.Ins.Guide.Guide1.Step > step) return true;
                if (!TouchScreen.Busy && UI.TalkGuideDialog.Ins != null) TouchScreen.Tap(UI.TalkGuideDialog.Ins.transform.Find("BtnConfirm").gameObject);
                return false;
            }), "the talk of step " + step + " never ended");
        }

        [Fact]
        public void ANewPlayerTakesTheFirstGuideByTouchToItsSuccess()
        {
            string data = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-tutorial");
            StartWorld.Boot(data);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            Assert.True(StartWorld.Wait(() => UI.TalkGuideDialog.Ins != null), "no guide talk");
            Assert.Equal(0, Client.Ins.Guide.Guide1.Step);
            TalkThrough(0);

            // The hand points from cell 786 to 837; a drop on 836 goes back.
            Assert.True(StartWorld.Wait(() => GuideHand.Ins != null), "no guide hand");
            var board = Game.GameManager.Ins.AllGridItems;
            var token = board[786].gridInfo.CurrentItem;
            Touch(() => TouchScreen.Drag(token.gameObject, board[836].gameObject), () => board[786].gridInfo.CurrentItem == token, "the refused drop never went back");
            Assert.Equal(1, Client.Ins.Guide.Guide1.Step);
            Touch(() => TouchScreen.Drag(token.gameObject, board[837].gameObject), () => GameClient.BubbleTipDialog.Ins != null, "the merge gave no bubble");
            Touch(() => TouchScreen.Tap(GameClient.BubbleTipDialog.Ins.transform.Find("Main/BtnSure").gameObject), () => UI.TalkGuideDialog.Ins != null, "no talk after the bubble");
            TalkThrough(2);

            // Snow White dragged onto the special building the hand points at once the camera is there.
            Assert.True(StartWorld.Wait(() => GuideHand.Ins != null), "no guide hand to the building");
            var snowWhite = Client.Ins.Book.GetFromMap(MergeForestItemType.SnowWhite, 2, false, false);
            Assert.NotNull(snowWhite);
            var special = Game.TerrainBuildingManager.Ins.SpecialBuilding;
            Touch(() => TouchScreen.Drag(snowWhite.item.gameObject, special.gameObject), () => GuideSuccessDialog.Ins != null, "no GuideSuccessDialog");
            Assert.True(Client.Ins.TerrainBuilding.IsSpecialCharacterPutIntoBuilding);
            Touch(() => TouchScreen.Tap(GuideSuccessDialog.Ins.transform.Find("Main/BtnClose").gameObject), () => GuideSuccessDialog.Ins == null, "GuideSuccessDialog never closed");

            // The talks and the cartoon's ending, then the mask over the way home: its tap goes home, where the
            // mask is over the floor spot; its tap restores the floor.
            TalkThrough(9);
            Assert.True(StartWorld.Wait(() => BlackTipMask.Ins != null), "no mask over the way home");
            Touch(() => TouchScreen.Tap(Game.HomeTileManager.Ins.home.obj_GoHome), () => UI.HomeMainBoard.Ins != null && BlackTipMask.Ins != null, "the way home led nowhere");
            Touch(() => TouchScreen.Tap(Game.HomeManager.Ins.GetDecoratePos(1801001).obj_BtnUnlock), () => Client.Ins.Guide.Guide1.Step >= 13, "the floor spot's tap never took the guide on");
            Assert.Equal(10001, Client.Ins.Home.GetDecoratePosInfo(1801001).DecorateItemID);
            // The manor's talk, its way back; back on the board the first task's notice flies in, and its end
            // points the hand at the crops.
            TalkThrough(13);
            Touch(() => TouchScreen.Tap(UI.HomeMainBoard.Ins.btnBackMain), () => UI.NewTaskDialog.Ins != null && Game.GameManager.Ins != null, "no new task's notice back on the board");
            CloseNotice();
            Assert.True(StartWorld.Wait(() => GuideHand.Ins != null && Client.Ins.Guide.Guide1.Step == 16), "no hand over the crops");
            board = Game.GameManager.Ins.AllGridItems;
            var guide = Client.Ins.Guide.Guide1;
            Touch(() => TouchScreen.Drag(board[736].gridInfo.CurrentItem.gameObject, board[836].gameObject), () => guide.Step >= 17, "the first crop merge");
            Touch(() => TouchScreen.Drag(board[guide.MergeItemIndex].gridInfo.CurrentItem.gameObject, board[838].gameObject), () => guide.Step >= 18, "the second crop merge");
            Touch(() => TouchScreen.Drag(board[guide.MergeItemIndex].gridInfo.CurrentItem.gameObject, board[787].gameObject), () => guide.Step >= 19, "the third crop merge");
            // The harvest, then each fruit it gave taken to the bag (the order's candy).
            var crop = Client.Ins.Book.GetFromMap(MergeForestItemType.CropCandy, 4, false, false);
            Touch(() => TouchScreen.Tap(crop.item.gameObject), () => guide.Step >= 20, "the harvest never took the guide on");
            long candy = (long)Client.Ins.Bag.AcquireItemInfo(8).Amount;
            Assert.True(StartWorld.Wait(() =>
            {
                if (guide.Step > 20) return true;
                if (TouchScreen.Busy) return false;
                var fruit = Client.Ins.Book.GetFromMap(MergeForestItemType.FruitCandy, 1, false, false);
                // Each once it has landed on its cell.
                if (fruit != null && fruit.item.gameItemInfo.CurrentGridItem != null && !fruit.item.gameItemInfo.CurrentGridItem.isItemFlyToGrid) TouchScreen.Tap(fruit.item.gameObject);
                return false;
            }), "the fruit never took the guide on\n" + TouchScreen.Describe());
            Assert.True((long)Client.Ins.Bag.AcquireItemInfo(8).Amount > candy, "no candy in the bag");
            TalkThrough(21);

            // The crop task's done dialog (its exp brings a level), then the order task's notice; its end masks the
            // order bubble.
            TaskDone();
            CloseNotice();
            Assert.True(StartWorld.Wait(() => guide.Step == 23 && BlackTipMask.Ins != null && !guide.MoveCameraCantClickSnow), "no mask over the order bubble");

            // The special character's order: made with the harvested fruit, sped up free, found, handed in.
            Touch(() => TouchScreen.Tap(Game.OrderManager.Ins.OrderCharacterArr[0].gameObject), () => UI.OrderDialog.Ins != null && guide.Step == 24, "the order bubble opened no order");
            Touch(() => TouchScreen.Tap(UI.OrderDialog.Ins.obj_BtnMake), () => guide.Step == 25, "the order was never made\n" + TouchScreen.Describe());
            Touch(() => TouchScreen.Tap(UI.OrderDialog.Ins.obj_BtnFreeSpeedUp), () => guide.Step == 26, "the free speed-up\n" + TouchScreen.Describe());
            Touch(() => TouchScreen.Tap(UI.OrderDialog.Ins.obj_BtnFindAlice), () => guide.Step == 27 && BlackTipMask.Ins != null, "the way to the main character\n" + TouchScreen.Describe());
            Touch(() => TouchScreen.Tap(Game.OrderManager.Ins.mainCharacter.FinishTips[0].gameObject), () => guide.Step >= 28, "the order was never handed in\n" + TouchScreen.Describe());
            TalkThrough(28);

            // The order task's done dialog, then the next task's notice; its end points at the key the order gave.
            TaskDone();
            CloseNotice();
            Assert.True(StartWorld.Wait(() => guide.Step == 30 && Client.Ins.Guide.canClickKey), "no arrow on the key\n" + TouchScreen.Describe());
            // The player waits for the screen to settle: the key's arrow stays, no other guide starts meanwhile.
            StartWorld.Pump(() => false, 150);
            Assert.True(guide.Step == 30 && Client.Ins.Guide.canClickKey && UI.TalkGuideDialog.Ins == null && !Client.Ins.Guide.Guide14.IsActive && !Client.Ins.Guide.Guide21.IsActive, "the key's step left\n" + TouchScreen.Describe());
            Assert.Equal(1, Client.Ins.Experience.NowLevel);
            var key = Client.Ins.Book.GetFromMap(MergeForestItemType.RemainsCoin, 1, false, false);
            Assert.NotNull(key);
            long relic = Client.Ins.Player.Relic;
            Touch(() => TouchScreen.Tap(key.item.gameObject), () => key.item.GetComponentInChildren<Game.CollectCurrencyTips>() != null, "the key showed nothing to collect");
            Touch(() => TouchScreen.Tap(key.item.GetComponentInChildren<Game.CollectCurrencyTips>().gameObject), () => Client.Ins.Player.Relic > relic, "the key was never taken");

            // Area 1's marker: its level's lock opens the area, then its key count takes the key and lifts the fog,
            // which takes the guide to its last talks.
            var marker = Game.MapTopTipManager.Ins.mapIndex[0].transform;
            var keys = marker.Find("TagCount").gameObject;
            Assert.True(StartWorld.Wait(() =>
            {
                if (guide.Step > 30) return true;
                if (!TouchScreen.Busy) TouchScreen.Tap(keys.activeInHierarchy ? keys : marker.Find("TagLevel").gameObject);
                return false;
            }), "the fog of area 1 never lifted");
            Assert.True(StartWorld.Wait(() =>
            {
                if (guide.IsEnd) return true;
                Assert.False(Client.Ins.Guide.Guide14.IsActive, "the landmark guide started before the tutorial's end");
                if (!TouchScreen.Busy) TapShown();
                return false;
            }), "the guide never ended\n" + TouchScreen.Describe());
            // The game goes on to the guides it queued meanwhile: the first landmark's (Guide14, queued as area 1's fog
            // lifted), played through, then the friend guide (Guide21, queued at level 2), whose mask waits over the way home.
            Assert.False(Client.Ins.Guide.Guide14.IsEnd);
            Shown(() => Client.Ins.Guide.Guide14.IsEnd, "the landmark guide never ended\n" + TouchScreen.Describe(), () => GameClient.BubbleTipDialog.Ins?.transform.Find("Main/BtnSure").gameObject);
            var friend = Client.Ins.Guide.Guide21;
            Shown(() => friend.Step >= 1 && BlackTipMask.Ins != null, "no mask over the way home");

            // The friend guide by touch: home and the cake's spot, the friend dialog's requests (Mia's accepted) and
            // friends, the NPC's home and its cake, home again for the cake's reward, the visitors; it ends on the board.
            Touch(() => TouchScreen.Tap(Game.HomeTileManager.Ins.home.obj_GoHome), () => friend.Step == 2 && BlackTipMask.Ins != null, "the way home");
            Touch(() => TouchScreen.Tap(Game.HomeManager.Ins.GetDecoratePos(1801004).obj_BtnUnlock), () => friend.Step >= 3, "the cake's spot");
            Shown(() => friend.Step == 5 && BlackTipMask.Ins != null, "no mask over the friend button");
            Touch(() => TouchScreen.Tap(UI.HomeMainBoard.Ins.btnFriend), () => friend.Step == 6, "the friend button");
            Touch(() => TouchScreen.Tap(UI.FriendDialog.Ins.TogApply.gameObject), () => friend.Step == 7, "the requests");
            Touch(() => TouchScreen.Tap(Cell("Mia").TransApply.GetChild(1).gameObject), () => friend.Step >= 8, "the request never taken");
            Shown(() => friend.Step == 9, "the talk after the request");
            Touch(() => TouchScreen.Tap(UI.FriendDialog.Ins.TogFriend.gameObject), () => friend.Step == 10, "the friends");
            Touch(() => TouchScreen.Tap(Cell("NPC").ObjBtnGoFriendHome.gameObject), () => friend.Step >= 11 && Client.Ins.Home.IsInNPCHome && UI.HomeMainBoard.Ins != null, "the NPC's home");
            Shown(() => friend.Step == 12 && BlackTipMask.Ins != null, "no mask over the cake");
            var cake = Game.HomeManager.Ins.cake;
            Touch(() => TouchScreen.Tap(new[] { cake.obj_CakeFull, cake.obj_CakeMiddle, cake.obj_CakeEmpty }.First(o => o.activeInHierarchy)), () => friend.Step == 13, "the cake");
            Touch(() => TouchScreen.Tap(cake.eatCakeBubble.obj_EatBtnNormal), () => friend.Step >= 14, "the cake never eaten");
            // The board counts the day's eats left (3 a day): one eaten, two left.
            Assert.True(StartWorld.Wait(() => UI.HomeMainBoard.Ins.FriendHome_Txt_EatCakeNum.text == "2/3"), "eats left: " + UI.HomeMainBoard.Ins.FriendHome_Txt_EatCakeNum.text);
            Shown(() => friend.Step == 16 && BlackTipMask.Ins != null, "no mask over the way back");
            Touch(() => TouchScreen.Tap(UI.HomeMainBoard.Ins.btnBackSelfHome), () => friend.Step == 17 && !Client.Ins.Home.Vo.isNoMyHome && Game.HomeManager.Ins.cake.obj_CakeReward.activeInHierarchy, "no cake's reward at home");
            // The home's cake asks for its info as the home loads, and step 17 for the friend list (its fake reward) just after;
            // the two under way at once may be answered the other way round (as on any network): the cake's info then empties
            // the list and hides the reward under the mask. A player stuck so restarts, which ends the friend guide.
            Func<bool> hidden = () => friend.Step == 17 && Client.Ins.Home.IsFakeReward && Client.Ins.Home.Vo.eatCakeRewardInfoList.Count == 0 && !Game.HomeManager.Ins.cake.obj_CakeReward.activeInHierarchy;
            // A tap while the camera still moves onto it and the mask closes in misses: tapped again, as a player does.
            Shown(() => UnityEngine.Object.FindObjectOfType<UI.HomeCakeRewardDialog>() != null || hidden(), "the reward", () => Game.HomeManager.Ins.cake.obj_CakeReward.activeInHierarchy ? Game.HomeManager.Ins.cake.obj_CakeReward : null);
            if (!hidden())
            {
                Shown(() => friend.Step >= 18, "the reward never closed", () => UnityEngine.Object.FindObjectOfType<UI.HomeCakeRewardDialog>()?.transform.Find("BtnContinue").gameObject);
                Shown(() => friend.Step == 19 && BlackTipMask.Ins != null, "no mask over the friend button again");
                Touch(() => TouchScreen.Tap(UI.HomeMainBoard.Ins.btnFriend), () => friend.Step == 20, "the friend button again");
                Touch(() => TouchScreen.Tap(UI.FriendDialog.Ins.TogRecord.gameObject), () => friend.Step == 21, "the visitors");
                Shown(() => friend.IsEnd && Game.GameManager.Ins != null, "the friend guide never ended\n" + TouchScreen.Describe(), () => GuideTalkTip.Ins?.node);
            }

            // Kept after a restart: the guides' end, the opened area and the tutorial's tasks; the main screen shows
            // the level, with no mask left.
            StartWorld.Quit();
            StartWorld.Boot(data);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
            Assert.True(StartWorld.Wait(() => Client.Ins.Guide.Guide21.IsEnd && BlackTipMask.Ins == null && Start_BoardTests.Hud("text_Level") == "2"), "no level shown");
            Assert.True(Client.Ins.Guide.Guide1.IsEnd);
            Assert.Contains(GridArea.Area1, Client.Ins.MergeForest.allUnlockFogArea);
            Assert.Equal(TaskState.Rewarded, Client.Ins.Tasks.GetTaskInfo(12).State);
            Assert.Equal(TaskState.Rewarded, Client.Ins.Tasks.GetTaskInfo(13).State);
        }

        /// <summary>Taps what shows (first what other finds, if anything) until the guide gets there.</summary>
        static void Shown(Func<bool> until, string what, Func<GameObject> other = null)
        {
            Assert.True(StartWorld.Wait(() =>
            {
                if (until()) return true;
                if (TouchScreen.Busy) return false;
                GameObject o = other?.Invoke();
                if (o != null) TouchScreen.Tap(o);
                else TapShown();
                return false;
            }), what);
        }

        /// <summary>The friend dialog's cell of a player, once its list shows it.</summary>
        static UI.FriendItem Cell(string name)
        {
            Func<UI.FriendItem> cell = () => UnityEngine.Object.FindObjectsOfType<UI.FriendItem>().FirstOrDefault(c => c.Text_Name.text == name);
            Assert.True(StartWorld.Wait(() => cell() != null), "no cell of " + name);
            return cell();
        }

        /// <summary>Taps on what the game shows over the board: a talk, a done dialog, a new task's notice, a level's
        /// dialog.</summary>
        static void TapShown()
        {
            if (UI.TalkGuideDialog.Ins != null)
            {
                TouchScreen.Tap(UI.TalkGuideDialog.Ins.transform.Find("BtnConfirm").gameObject);
            }
            else if (UI.TaskDoneDialog.Ins != null && UI.TaskDoneDialog.Ins.MaskBtn.enabled)
            {
                TouchScreen.Tap(UI.TaskDoneDialog.Ins.btnContinue.gameObject);
            }
            else if (UI.NewTaskDialog.Ins != null && UI.NewTaskDialog.Ins.Mask.enabled)
            {
                TouchScreen.Tap(UI.NewTaskDialog.Ins.Mask.gameObject);
            }
            else if (GameClient.BubbleTipDialog.Ins != null)
            {
                TouchScreen.Tap(GameClient.BubbleTipDialog.Ins.transform.Find("Main/BtnSure").gameObject);
            }
            else if (LevelUpgradeDialog.Ins != null)
            {
                TouchScreen.Tap(LevelUpgradeDialog.Ins.transform.Find("BtnContinue").gameObject);
            }
        }

        /// <summary>Taps the continue of a task's done dialog once its show lets it, then of each level's dialog the
        /// rewards bring, until a new task's notice comes.</summary>
        static void TaskDone()
        {
            Assert.True(StartWorld.Wait(() => UI.TaskDoneDialog.Ins != null && UI.TaskDoneDialog.Ins.MaskBtn.enabled), "no done dialog\n" + TouchScreen.Describe());
            TouchScreen.Tap(UI.TaskDoneDialog.Ins.btnContinue.gameObject);
            Assert.True(StartWorld.Wait(() =>
            {
                if (TouchScreen.Busy) return false;
                if (UI.NewTaskDialog.Ins != null) return true;
                if (LevelUpgradeDialog.Ins != null) TouchScreen.Tap(LevelUpgradeDialog.Ins.transform.Find("BtnContinue").gameObject);
                return false;
            }), "no new task's notice\n" + TouchScreen.Describe());
        }

        /// <summary>Taps a new task's notice once its fly-in lets it, and waits until the task has flown to the bar.</summary>
        static void CloseNotice()
        {
            Assert.True(StartWorld.Wait(() => UI.NewTaskDialog.Ins != null && UI.NewTaskDialog.Ins.Mask.enabled), "the notice never took a tap");
            Touch(() => TouchScreen.Tap(UI.NewTaskDialog.Ins.Mask.gameObject), () => UI.NewTaskDialog.Ins == null, "the notice never flew off");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>Rate us: the stump guide (Guide10, which the tool room's or wild area's stump queues at its last chop)
    /// talks, then ends on its bubble; closed, the rate-us dialog follows, and its button (five stars preset) opens the
    /// store and closes it. The guide stays ended after a restart.</summary>
    public class Start_RateUsTests : IDisposable
    {
        [Fact]
        public void TheStumpGuidesBubbleLeadsToRateUs()
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            var guides = Client.Ins.Guide;
            foreach (var guide in guides.guides)
            {
                if (guide != guides.Guide10) guide.StopGuide();
            }
            Start_BoardTests.Restart();
            // The tool room's stump chopped by touch to its last chop, each round's rewards taken (they end the first
            // task and the level: the done dialog, the next task's notice and the level-up are tapped away).
            Func<bool> tasksAway = () =>
            {
                if (!TouchScreen.Busy && UI.TaskDoneDialog.Ins != null && UI.TaskDoneDialog.Ins.MaskBtn.enabled) TouchScreen.Tap(UI.TaskDoneDialog.Ins.btnContinue.gameObject);
                else if (!TouchScreen.Busy && UI.NewTaskDialog.Ins != null && UI.NewTaskDialog.Ins.Mask.enabled) TouchScreen.Tap(UI.NewTaskDialog.Ins.Mask.gameObject);
                else if (!TouchScreen.Busy && LevelUpgradeDialog.Ins != null) TouchScreen.Tap(LevelUpgradeDialog.Ins.transform.Find("BtnContinue").gameObject);
                return UI.TaskDoneDialog.Ins == null && UI.NewTaskDialog.Ins == null && !Game.GameManager.Ins.GetClick();
            };
            var stump = Start_BoardTests.At(530);
            while (stump.goods.goodsInfo.LeftChopTimes > 0)
            {
                Assert.True(StartWorld.Wait(tasksAway), "the task's dialogs stayed");
                var bar = Start_BoardTests.ChopBar(stump);
                Start_BoardTests.Tap(TouchScreen.PathOf((bar.NoTime.gameObject.activeSelf ? bar.NoTime : bar.Short).gameObject));
                Assert.True(StartWorld.Wait(() => stump.goods.goodsInfo.IsCanGetReward), "the worker's round never ended");
                Start_BoardTests.Tap(TouchScreen.PathOf(stump.gameObject));
            }
            Assert.True(StartWorld.Wait(() =>
            {
                if (!TouchScreen.Busy && UI.TalkGuideDialog.Ins != null) TouchScreen.Tap(UI.TalkGuideDialog.Ins.transform.Find("BtnConfirm").gameObject);
                return BubbleTipDialog.Ins != null;
            }), "no bubble after the talk");
            Start_BoardTests.Tap(TouchScreen.PathOf(BubbleTipDialog.Ins.transform.Find("Main/BtnSure").gameObject));
            const string rate = "Canvas/GameArea/SafeArea/Menu/Group/RateUsDialog(Clone)";
            Assert.True(StartWorld.Wait(() => { tasksAway(); return TouchScreen.Find(rate + "/BtnLike") != null; }), "no rate-us dialog");
            Assert.True(Client.Ins.Guide.Guide10.IsEnd);
            Start_BoardTests.Tap(rate + "/BtnLike");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(rate) == null), "the rate-us dialog never closed");

            Start_BoardTests.Restart();
            Assert.True(Client.Ins.Guide.Guide10.IsEnd);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
