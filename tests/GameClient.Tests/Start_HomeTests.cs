using System;
using System.Linq;
using GameClient;
using Game;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the manor of a player past the tutorial. The class's tests run in one
    /// process and meet the same player on the server (one device a process), in xunit's fixed order.</summary>
    public class Start_HomeTests : IDisposable
    {
        /// <summary>Boots to the main screen with the tutorial behind the player (as its last step leaves
        /// it: every guide ended, the way home open).</summary>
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
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            HomeTileManager.Ins.home.RefreshState();
        }

        /// <summary>A player's tap on the object, run until the touch is played.</summary>
        static void Tap(GameObject go)
        {
            Assert.True(go.activeInHierarchy, go.name + " is not on screen\n" + TouchScreen.Describe());
            TouchScreen.Tap(go);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        static GameObject Board(string button)
        {
            return HomeMainBoard.Ins.transform.Find(button).gameObject;
        }

        static void GoHome()
        {
            Assert.True(HomeTileManager.Ins.home.obj_GoHome.activeInHierarchy);
            StartWorld.Click(HomeTileManager.Ins.home.OnBtnGoHomeClick);
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins != null && HomeManager.HasInit), "home never showed");
        }

        /// <summary>Boots past the tutorial and goes home by the island's home tile.</summary>
        static void BootAtHome()
        {
            BootPastTutorial();
            GoHome();
        }

        /// <summary>The board's back button to the island, then a restart of the start with the same data folder.</summary>
        static void LeaveHomeAndRestart()
        {
            Tap(Board("btnBackMain"));
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null && GameManager.Ins != null), "the island never showed again");
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        // The tile takes the player home, the board's back button back to the island.
        [Fact]
        public void EnterAndLeaveHome()
        {
            BootAtHome();
            Assert.Equal("HomeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(2, HomeManager.Ins.roomList.Count);

            StartWorld.Click(HomeMainBoard.Ins.OnBtnBackClick);
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null && GameManager.Ins != null), "the island never showed again");
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            GoHome();
        }

        // Restoring a broken spot places its default furniture and brings its exp; a spot whose
        // level is not reached shows the requirement, not the button. Kept after a restart.
        [Fact]
        public void RestoreADecorationSpot()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            DecoratePos floor = HomeManager.Ins.GetDecoratePos(1801001);
            DecoratePos terrace = HomeManager.Ins.GetDecoratePos(1801004);
            Assert.True(floor.obj_BtnUnlock.activeSelf);
            Assert.True(floor.Obj_Broken.activeSelf);
            Assert.False(terrace.obj_BtnUnlock.activeSelf);
            Assert.True(terrace.UnlockUnlock.activeSelf);
            int exp = home.Vo.Exp;

            StartWorld.Click(floor.OnBtnUnlockClick);
            StartWorld.Click(HomeManager.Ins.GetDecoratePos(1801002).OnBtnUnlockClick);
            Assert.True(floor.Obj_Unlock.activeSelf);
            Assert.True(StartWorld.Wait(() => !floor.Obj_Broken.activeSelf), "the broken look stayed beside the new piece");
            Assert.False(floor.obj_BtnUnlock.activeSelf);
            Assert.Equal(10001, home.GetDecoratePosInfo(1801001).DecorateItemID);
            Assert.Equal(10002, home.GetDecoratePosInfo(1801002).DecorateItemID);
            Assert.True(home.GetWallInfo(3).IsUnlock);
            Assert.Equal(1, home.GetDecorateItemBagInfo(10001).TotalNum);
            Assert.Equal(exp + 5 + 10, home.Vo.Exp);

            // Back on the island, as a player leaves home, then a restart.
            LeaveHomeAndRestart();
            Assert.True(Client.Ins.Home.GetDecoratePosInfo(1801001).IsUnlock);
            Assert.Equal(10002, Client.Ins.Home.GetDecoratePosInfo(1801002).DecorateItemID);
            Assert.Equal(exp + 15, Client.Ins.Home.Vo.Exp);
        }

        // The shop (the board's shop button) sells level-1 goods for diamonds and points, each once; the
        // video refresh waits on an ad that never finishes; the diamond refresh (once the day's videos are
        // watched) asks 99 diamonds: refused short of them, then new goods. Kept after a restart.
        [Fact]
        public void DecorationShop()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            Tap(Board("btnShop"));
            Assert.True(StartWorld.Wait(() => HomeShopDialog.Ins != null && HomeShopDialog.Ins.CreatePos.childCount == 5), "no goods");
            int diamonds = Client.Ins.Player.Diamond, points = home.Vo.ExchangePoint;
            foreach (var item in HomeShopDialog.Ins.CreatePos.GetComponentsInChildren<HomeShopGoodItem>())
            {
                Assert.DoesNotContain("DECORATE_", item.Text_Name.text);
                Tap(item.BtnBuy);
                Assert.True(StartWorld.Wait(() => item.BtnBuyGray.activeSelf && !HomeShopDialog.Ins.ClickMask.activeSelf), "not sold out after a buy");
            }
            Assert.Equal(diamonds - 10 - 15, Client.Ins.Player.Diamond);
            Assert.Equal(points - 12 - 20 - 10, home.Vo.ExchangePoint);
            Assert.Equal("" + (points - 42), HomeShopDialog.Ins.Text_DecoratePoint.text);
            Assert.Equal(1, home.GetTrimBagInfo(1100004).TotalNum);
            Assert.Equal(1, home.GetDecorateItemBagInfo(10010).TotalNum);
            Assert.Equal(1, home.GetDecorateItemBagInfo(10009).TotalNum);
            Assert.Equal(4 + 12 + 5 + 8 + 3, home.Vo.Exp);

            // The video refresh: the ad stand-in never finishes one, nothing changes.
            Tap(HomeShopDialog.Ins.videoRefresh);
            Assert.Equal(0, Client.Ins.Shop.HomeShopWatchTimes);
            Assert.True(HomeShopDialog.Ins.CreatePos.GetChild(0).GetComponent<HomeShopGoodItem>().BtnBuyGray.activeSelf);

            // With the day's videos watched the shop offers the diamond refresh.
            Client.Ins.Shop.HomeShopWatchTimes = Client.Ins.Config.IntControlVideoTimes;
            Tap(HomeShopDialog.Ins.closeBtn);
            Assert.True(StartWorld.Wait(() => HomeShopDialog.Ins == null));
            Tap(Board("btnShop"));
            Assert.True(StartWorld.Wait(() => HomeShopDialog.Ins != null));
            Tap(HomeShopDialog.Ins.diamondRefresh);
            Assert.True(StartWorld.Wait(() => HomeShopRefreshDialog.Ins != null));
            Tap(HomeShopRefreshDialog.Ins.transform.Find("BtnRefresh").gameObject);
            Assert.True(StartWorld.Wait(() => DiamondShopDialog.Ins != null), "too few diamonds: no diamond shop");
            Assert.Equal(diamonds - 25, Client.Ins.Player.Diamond);
            DiamondShopDialog.Ins.OnClickBack();
            Assert.True(StartWorld.Wait(() => DiamondShopDialog.Ins == null));
            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(100);
            Tap(HomeShopRefreshDialog.Ins.transform.Find("BtnRefresh").gameObject);
            Assert.True(StartWorld.Wait(() => HomeShopRefreshDialog.Ins == null));
            Assert.Equal(diamonds - 25 + 100 - 99, Client.Ins.Player.Diamond);
            Assert.True(StartWorld.Wait(() => HomeShopDialog.Ins.CreatePos.childCount == 5 &&
                HomeShopDialog.Ins.CreatePos.GetComponentsInChildren<HomeShopGoodItem>().All(i => i.BtnBuy.activeSelf)), "no new goods");

            Tap(HomeShopDialog.Ins.closeBtn);
            Assert.True(StartWorld.Wait(() => HomeShopDialog.Ins == null));
            LeaveHomeAndRestart();
            Assert.Equal(1, Client.Ins.Home.GetTrimBagInfo(1100004).TotalNum);
            Assert.Equal(1, Client.Ins.Home.GetDecorateItemBagInfo(10010).TotalNum);
            Assert.Equal(points - 42, Client.Ins.Home.Vo.ExchangePoint);
            Assert.Equal(diamonds - 24, Client.Ins.Player.Diamond);
        }

        static DecorateSellItem SellCell(int id)
        {
            return HomeDecorateSellBoard.Ins.OSA_DecorateScroll.GetComponentsInChildren<DecorateSellItem>()
                .First(c => (c.SellInfo.isTrim ? c.SellInfo.TrimData.ID : c.SellInfo.DecorateData.ID) == id);
        }

        static void ChooseToSell(int id, int adds)
        {
            Tap(SellCell(id).gameObject);
            Assert.True(StartWorld.Wait(() => HomeChangeSellNumDialog.Ins != null), "no amount dialog");
            for (int i = 0; i < adds; i++)
            {
                Tap(HomeChangeSellNumDialog.Ins.obj_Add);
            }
            Tap(HomeChangeSellNumDialog.Ins.btn_Confirm);
            Assert.True(StartWorld.Wait(() => HomeChangeSellNumDialog.Ins == null));
        }

        // The sell board (the board's sell button) lists the bag; an item with no spare piece only
        // shows a tip; amounts chosen for two items, up to the spare pieces; the sale turns them into
        // exchange points. Kept after a restart.
        [Fact]
        public void SellDecorations()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            // Pieces the player got before (as the shop or a blind box gives them).
            for (int i = 0; i < 3; i++)
            {
                home.AddOneDecorate(10003);
            }
            home.AddOneTrim(1100002);
            home.AddOneTrim(1100002);
            home.AddOneTrim(1100003);
            int points = home.Vo.ExchangePoint;

            Tap(Board("btnReplacement"));
            Assert.True(StartWorld.Wait(() => HomeDecorateSellBoard.Ins != null));
            // The only piece of a kind is kept back.
            Tap(SellCell(1100003).gameObject);
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy), "no tip");
            Assert.Null(HomeChangeSellNumDialog.Ins);

            ChooseToSell(10003, 2);
            ChooseToSell(1100002, 1);
            Assert.Equal("14", HomeDecorateSellBoard.Ins.SellNum.text);
            Tap(HomeDecorateSellBoard.Ins.btnConfirm);
            Assert.Equal(points + 2 * 6 + 2, home.Vo.ExchangePoint);
            Assert.Equal(1, home.GetDecorateItemBagInfo(10003).TotalNum);
            Assert.Equal(1, home.GetTrimBagInfo(1100002).TotalNum);
            Assert.Equal("0/1", SellCell(10003).txt_BagNum.text);
            Tap(HomeDecorateSellBoard.Ins.btnClose);
            Assert.True(StartWorld.Wait(() => HomeDecorateSellBoard.Ins == null && HomeMainBoard.Ins != null));

            LeaveHomeAndRestart();
            Assert.Equal(points + 14, Client.Ins.Home.Vo.ExchangePoint);
            Assert.Equal(1, Client.Ins.Home.GetDecorateItemBagInfo(10003).TotalNum);
            Assert.Equal(1, Client.Ins.Home.GetTrimBagInfo(1100002).TotalNum);
        }

        // The upgrade dialog (the board's level button) shows the next level's needs; short of them
        // only the greyed button, which tips; the preview lists what the next level unlocks; with the exp and
        // materials the upgrade pays them, raises the level and shows the success board. Kept after a restart.
        [Fact]
        public void ManorUpgrade()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            Tap(Board("btnLevel"));
            Assert.True(StartWorld.Wait(() => HomeUpgradeDialog.Ins != null));
            var dialog = HomeUpgradeDialog.Ins;
            Assert.Equal("/100", dialog.ExpTextNum[0].text);
            Assert.Equal("/5", dialog.StoneTextNum[0].text);
            Assert.False(dialog.obj_BtnUpgrade.activeSelf);
            Tap(dialog.obj_BtnUpgradeGray);
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy), "no tip");
            Assert.Equal(1, home.Vo.Level);

            Tap(dialog.transform.Find("BtnPreview").gameObject);
            Assert.True(StartWorld.Wait(() => DecoratePreviewDialog.Ins != null));
            Assert.Equal(3, DecoratePreviewDialog.Ins.ScrollContent.childCount);
            Tap(DecoratePreviewDialog.Ins.transform.Find("BtnClose").gameObject);
            Assert.True(StartWorld.Wait(() => DecoratePreviewDialog.Ins == null));
            Tap(dialog.btnClose);
            Assert.True(StartWorld.Wait(() => HomeUpgradeDialog.Ins == null));

            // The exp and materials the player gathers on the island and at home (the trims' job may have brought some).
            int exp = home.Vo.Exp;
            home.Vo.Exp += 110;
            Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).ChangeAmount(6);
            Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).ChangeAmount(5);
            int points = home.Vo.ExchangePoint;
            Tap(Board("btnLevel"));
            Assert.True(StartWorld.Wait(() => HomeUpgradeDialog.Ins != null));
            Tap(HomeUpgradeDialog.Ins.obj_BtnUpgrade);
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>() != null), "no success board");
            Assert.Equal(2, home.Vo.Level);
            Assert.Equal(exp + 10, home.Vo.Exp);
            Assert.Equal(1, (int)Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).Amount);
            Assert.Equal(0, (int)Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).Amount);
            Assert.Equal(points - 2, home.Vo.ExchangePoint);
            Assert.Equal("LV.2", HomeMainBoard.Ins.txt_Level.text);
            Tap(UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>().transform.Find("BtnContinue").gameObject);
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeUpgradeSuccessBoard>() == null));

            LeaveHomeAndRestart();
            Assert.Equal(2, Client.Ins.Home.Vo.Level);
            Assert.Equal(points - 2, Client.Ins.Home.Vo.ExchangePoint);
        }

        // Photo mode (the board's photo button): the zoom slider dragged zooms the camera; the shot is a blank image of the screen's size, kept
        // while the board is open; the save hands it to the device's album (the data folder's Photos); closing
        // drops the shot's file and brings the board back.
        [Fact]
        public void PhotoMode()
        {
            BootAtHome();
            Tap(Board("btnPhoto"));
            Assert.True(StartWorld.Wait(() => HomePhotoBoard.Ins != null));
            var board = HomePhotoBoard.Ins;
            // The zoom slider dragged to 0.3 of its length zooms the camera there.
            TouchScreen.Drag(board.Slider_CameraSize.gameObject, 0.3f);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
            Assert.Equal(0.3f, board.Slider_CameraSize.value, 3);
            Assert.Equal(0.3f, CameraManager.Ins.GetPhotoCameraSizeRatio(), 3);
            Tap(board.transform.Find("Content_Photo/BtnPhoto").gameObject);
            Assert.True(board.Content_Save.activeSelf);
            string shot = System.IO.Directory.GetFiles(Application.persistentDataPath, "MergeForest*.png").Single();
            byte[] png = System.IO.File.ReadAllBytes(shot);
            Assert.Equal(0x89, png[0]);
            Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            Assert.Equal(Screen.height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

            Assert.True(StartWorld.Wait(() => board.SaveContentButtons.activeSelf));
            Tap(board.transform.Find("SaveContentButtons/BtnSave").gameObject);
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy), "no saved tip");
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            string photo = System.IO.Path.Combine(install, "Photos", System.IO.Path.GetFileNameWithoutExtension(shot) + ".jpg");
            byte[] jpg = System.IO.File.ReadAllBytes(photo);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpg.Skip(jpg.Length - 2));

            Tap(board.transform.Find("SaveContentButtons/BtnClose").gameObject);
            Assert.True(StartWorld.Wait(() => HomePhotoBoard.Ins == null && HomeMainBoard.Ins != null));
            Assert.False(System.IO.File.Exists(shot));
            Assert.True(System.IO.File.Exists(photo));
        }

        static GameObject DecorateCell(int id)
        {
            return HomeDecorateBoard.Ins.OSA_DecorateScroller.GetComponentsInChildren<DecorateItemCell>()
                .First(c => c.img_Decorate.sprite != null && c.img_Decorate.sprite.name == "decorate_" + id).gameObject;
        }

        // The decorate board (the board's decorate button) lists the floor spot's furniture; nothing
        // to save yet only tips; a piece from the bag swaps the placed one and is saved; a second swap left
        // unsaved asks on closing (HomeDecorateExitDialog), and giving it up restores the saved piece. Kept
        // after a restart.
        [Fact]
        public void DecorateRooms()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            StartWorld.Click(HomeManager.Ins.GetDecoratePos(1801001).OnBtnUnlockClick);
            // Pieces the player got before (as the shop or a blind box gives them).
            // The class's boots meet the same player on the server (the shop's job may have sold a 10009).
            int spare = home.Vo.DecorateItemBagInfoDict.ContainsKey(10009) ? home.Vo.DecorateItemBagInfoDict[10009].LeftNum : 0;
            home.AddOneDecorate(10006);
            home.AddOneDecorate(10009);

            Tap(Board("btnDecorate"));
            Assert.True(StartWorld.Wait(() => HomeDecorateBoard.Ins != null));
            var board = HomeDecorateBoard.Ins;
            Assert.True(StartWorld.Wait(() => board.OSA_DecorateScroller.GetComponentsInChildren<DecorateItemCell>().Length == 3), "the floor's furniture never listed");
            Assert.Equal("Living room", board.Txt_RoomName.text);
            Tap(board.obj_SaveGray);
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy), "no tip");

            Tap(DecorateCell(10006));
            Assert.Equal(10006, home.GetDecoratePosInfo(1801001).DecorateItemID);
            Assert.True(StartWorld.Wait(() => HomeManager.Ins.GetDecoratePos(1801001).Imgs_Unlock[0].sprite.name == "decorate_10006"), "the spot kept the old piece's look");
            Assert.Equal(1, home.GetDecorateItemBagInfo(10001).LeftNum);
            Assert.Equal(0, home.GetDecorateItemBagInfo(10006).LeftNum);
            Assert.True(board.obj_Save.activeSelf);
            Tap(board.obj_Save);
            Assert.True(StartWorld.Wait(() => board.obj_SaveGray.activeSelf));

            Tap(DecorateCell(10009));
            Assert.Equal(10009, home.GetDecoratePosInfo(1801001).DecorateItemID);
            Tap(board.Btn_Close);
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeDecorateExitDialog>() != null), "no exit dialog");
            Tap(UnityEngine.Object.FindObjectOfType<HomeDecorateExitDialog>().transform.Find("BtnGiveUp").gameObject);
            Assert.True(StartWorld.Wait(() => HomeDecorateBoard.Ins == null && HomeMainBoard.Ins != null));
            Assert.Equal(10006, home.GetDecoratePosInfo(1801001).DecorateItemID);
            Assert.Equal(spare + 1, home.GetDecorateItemBagInfo(10009).LeftNum);

            LeaveHomeAndRestart();
            Assert.Equal(10006, Client.Ins.Home.GetDecoratePosInfo(1801001).DecorateItemID);
            Assert.Equal(1, Client.Ins.Home.GetDecorateItemBagInfo(10001).LeftNum);
        }

        // The trims: the wall tab puts a wall trim out on a wall's cell, confirmed; a second tap on it (none
        // left) only tips; the floor tab's trim is turned and goes on the floor. Saved, kept after a restart, where
        // the walls load them again.
        [Fact]
        public void TrimsOnTheWallAndFloor()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            // The floor and the walls open with the first two spots.
            foreach (int spot in new[] { 1801001, 1801002 })
            {
                if (!home.GetDecoratePosInfo(spot).IsUnlock) StartWorld.Click(HomeManager.Ins.GetDecoratePos(spot).OnBtnUnlockClick);
            }
            // Trims the player got before (as the shop gives them).
            home.AddOneTrim(1110001);
            home.AddOneTrim(1100001);
            int walls = home.GetWallInfo(2).TrimInfoList.Count + home.GetWallInfo(3).TrimInfoList.Count;
            int floor = home.GetWallInfo(1).TrimInfoList.Count;

            Tap(Board("btnDecorate"));
            Assert.True(StartWorld.Wait(() => HomeDecorateBoard.Ins != null));
            var board = HomeDecorateBoard.Ins;
            Tap(board.FirstTabArr[1].gameObject);
            Tap(TrimCell(1110001));
            TrimWall trim = null;
            Assert.True(StartWorld.Wait(() => (trim = UnityEngine.Object.FindObjectsOfType<TrimWall>().FirstOrDefault(t => t.EditorButtons.gameObject.activeInHierarchy)) != null), "no wall trim to edit");
            Assert.False(trim.EditorButtons.btnRotate.activeSelf);
            Tap(trim.EditorButtons.btnComfirm);
            Assert.Contains(trim.curTrimInfo, home.GetWallInfo(trim.curWall.WallID).TrimInfoList);
            Assert.Equal(0, home.GetTrimBagInfo(1110001).LeftNum);
            Tap(TrimCell(1110001));
            Assert.True(StartWorld.Wait(() => CommonTip.Ins != null && CommonTip.Ins.gameObject.activeInHierarchy), "no tip");

            Tap(board.FirstTabArr[2].gameObject);
            Tap(TrimCell(1100001));
            TrimFloor rug = null;
            Assert.True(StartWorld.Wait(() => (rug = UnityEngine.Object.FindObjectsOfType<TrimFloor>().FirstOrDefault(t => t.EditorButtons.gameObject.activeInHierarchy)) != null), "no floor trim to edit");
            Tap(rug.EditorButtons.btnRotate);
            Tap(rug.EditorButtons.btnComfirm);
            Assert.False(rug.EditorButtons.gameObject.activeInHierarchy);
            Assert.True(rug.curTrimInfo.IsRotate);
            Assert.Equal(floor + 1, home.GetWallInfo(1).TrimInfoList.Count);
            Tap(board.obj_Save);
            Assert.True(StartWorld.Wait(() => board.obj_SaveGray.activeSelf));

            LeaveHomeAndRestart();
            home = Client.Ins.Home;
            Assert.Equal(walls + 1, home.GetWallInfo(2).TrimInfoList.Count + home.GetWallInfo(3).TrimInfoList.Count);
            Assert.Contains(home.GetWallInfo(1).TrimInfoList, t => t.TrimID == 1100001 && t.IsRotate);
            Assert.True(StartWorld.Wait(() => HomeTileManager.Ins != null));
            HomeTileManager.Ins.home.RefreshState();
            GoHome();
            Assert.Equal(walls + 1, UnityEngine.Object.FindObjectsOfType<TrimWall>().Length);
            Assert.Equal(floor + 1, UnityEngine.Object.FindObjectsOfType<TrimFloor>().Length);
        }

        static GameObject TrimCell(int id)
        {
            return HomeDecorateBoard.Ins.OSA_TrimScroller.GetComponentsInChildren<TrimItemCell>()
                .First(c => c.img_Trim.sprite != null && c.img_Trim.sprite.name == "decorate_" + id).gameObject;
        }

        // The terrace's cake (the terrace restored at manor level 2); two other players eat from it; a tap on
        // the cake brings the server's cake info and the reward marker; the marker collects the rewards
        // (Home.getCakeReward): the box opens (its clip's event shows continue) on the first eater's page, continue
        // reopens it on the second's, each page adding its points once; the last continue closes. Kept after a
        // restart, the rewards gone on the server.
        [Fact]
        public void CakeReward()
        {
            BootAtHome();
            var home = Client.Ins.Home;
            // Set-up: a manor at level 2 (as ManorUpgrade raises it).
            home.Vo.Level = 2;
            StartWorld.Click(HomeManager.Ins.GetDecoratePos(1801004).OnBtnUnlockClick);
            var cake = HomeManager.Ins.cake;
            Assert.True(cake.gameObject.activeInHierarchy);
            Assert.False(cake.obj_CakeReward.activeSelf);
            foreach (string name in new[] { "Zoe", "Ann" })
            {
                TestServer.Post("Friend.stealVeGeTables", "{\"uid\":" + Client.Ins.Player.ID + "}", TestServer.NewPlayer(name)["token"].AsString());
            }

            Tap(cake.obj_CakeFull);
            Assert.True(StartWorld.Wait(() => cake.obj_CakeReward.activeSelf), "no reward marker");
            long points = home.Vo.ExchangePoint;
            Tap(cake.obj_CakeReward);
            HomeCakeRewardDialog dialog = null;
            Assert.True(StartWorld.Wait(() => (dialog = UnityEngine.Object.FindObjectOfType<HomeCakeRewardDialog>()) != null), "no reward dialog");
            Assert.False(dialog.BtnContinue.activeSelf);
            Assert.Equal("Zoe", dialog.txt_FriendName.text);
            points += int.Parse(dialog.CakeRewardItemsArr.TxtNum.text.Substring(1));
            Assert.Equal(points, home.Vo.ExchangePoint);
            Assert.True(StartWorld.Wait(() => dialog.BtnContinue.activeSelf), "the box never stood open");
            Tap(dialog.BtnContinue);
            Assert.True(StartWorld.Wait(() => dialog.txt_FriendName.text == "Ann" && dialog.BtnContinue.activeSelf), "the second reward never showed");
            Assert.EndsWith("0", dialog.txt_RewardLeftNum.text);
            points += int.Parse(dialog.CakeRewardItemsArr.TxtNum.text.Substring(1));
            Assert.Equal(points, home.Vo.ExchangePoint);
            Tap(dialog.BtnContinue);
            Assert.True(StartWorld.Wait(() => UnityEngine.Object.FindObjectOfType<HomeCakeRewardDialog>() == null), "the reward never closed");
            Assert.False(cake.obj_CakeReward.activeSelf);
            Assert.Equal(points, home.Vo.ExchangePoint);
            Assert.True(StartWorld.Wait(() => HomeMainBoard.Ins.text_Per.text == points.ToString()), "the counter never showed the sum");
            lock (GameServer.Store.Lock)
            {
                Assert.Empty(GameServer.Store.Get(Client.Ins.Player.ID).CakeEaters);
            }

            LeaveHomeAndRestart();
            Assert.Equal(points, Client.Ins.Home.Vo.ExchangePoint);
            Assert.Empty(Client.Ins.Home.Vo.eatCakeRewardInfoList);
        }

        /// <summary>Quits with the game saved and starts again on the same install (on the island).</summary>
        static void Restart()
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        static int InBag(int id)
        {
            var home = Client.Ins.Home;
            return home.Vo.DecorateItemBagInfoDict.ContainsKey(id) ? home.Vo.DecorateItemBagInfoDict[id].TotalNum
                : home.Vo.TrimBagInfoDict.ContainsKey(id) ? home.Vo.TrimBagInfoDict[id].TotalNum : 0;
        }

        // The decoration box on the island's board shows what it may hold; closing keeps it; opening
        // gives one or two of the normal box's level-1 decorations (GetNewDecorateDialog: continue opens the
        // gift, its clip shows the contents as new, continue closes) and the box leaves the board. Kept after
        // a restart.
        [Fact]
        public void DecorationBlindBox()
        {
            BootPastTutorial();
            Restart();
            Item box = GameManager.Ins.AllGridItems[941].gridInfo.CurrentItem;
            Assert.Equal(MergeForestItemType.BoxAdornmentNormal, box.gameItemInfo.Type);
            Tap(box.gameObject);
            Assert.True(StartWorld.Wait(() => BoxDecorateRewardDialog.Ins != null), "no box dialog");
            Assert.Equal(2, BoxDecorateRewardDialog.Ins.Content.childCount);
            Tap(BoxDecorateRewardDialog.Ins.Btn_Close.gameObject);
            Assert.True(StartWorld.Wait(() => BoxDecorateRewardDialog.Ins == null), "the box dialog never closed");
            Assert.Same(box, GameManager.Ins.AllGridItems[941].gridInfo.CurrentItem);

            Tap(box.gameObject);
            Assert.True(StartWorld.Wait(() => BoxDecorateRewardDialog.Ins != null), "no box dialog");
            // The class's boots meet the same player on the server: count what the box adds.
            int had = InBag(10009) + InBag(1100005);
            Tap(BoxDecorateRewardDialog.Ins.Btn_Confirm.gameObject);
            Assert.True(StartWorld.Wait(() => GetNewDecorateDialog.Ins != null), "no gift");
            int got = InBag(10009) + InBag(1100005);
            Assert.InRange(got - had, 1, 2);
            var gift = GetNewDecorateDialog.Ins;
            Tap(gift.transform.Find("BtnContinue").gameObject);
            Assert.True(StartWorld.Wait(() => gift.NewTag[0].activeSelf), "the gift never showed its contents");
            Tap(gift.transform.Find("BtnContinue").gameObject);
            Assert.True(StartWorld.Wait(() => GetNewDecorateDialog.Ins == null), "the gift never closed");
            Assert.True(StartWorld.Wait(() => GameManager.Ins.AllGridItems[941].gridInfo.CurrentItem == null), "the box stayed on the board");

            Restart();
            Assert.Equal(got, InBag(10009) + InBag(1100005));
            Assert.Null(GameManager.Ins.AllGridItems[941].gridInfo.CurrentItem);
        }

        const string Menu = "Canvas/GameArea/SafeArea/Menu/Group/", Draw = Menu + "DrawCardDialog(Clone)/";

        /// <summary>The object at the path once it shows.</summary>
        static GameObject Shown(string path)
        {
            GameObject go = null;
            Assert.True(StartWorld.Wait(() => (go = TouchScreen.Find(path)) != null), path + " never showed\n" + TouchScreen.Describe());
            return go;
        }

        static int DreamTrims()
        {
            return Client.Ins.Home.Config.TrimDataDict.Values.Where(t => t.IsVIP == 2 || t.BelongsBox == 1).Sum(t => Client.Ins.Home.Vo.TrimBagInfoDict.ContainsKey(t.ID) ? Client.Ins.Home.Vo.TrimBagInfoDict[t.ID].TotalNum : 0);
        }

        /// <summary>Opens the drawn box once the curtain has risen (the dialog lets it be tapped), then turns the
        /// cards and leaves the result with continue.</summary>
        static void OpenTheBoxAndContinue()
        {
            Component dialog = Shown(Draw).GetComponents<Component>().First(c => c.GetType().Name == "DrawCardDialog");
            var ready = dialog.GetType().GetField("isCanClickBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.True(StartWorld.Wait(() => (bool)ready.GetValue(dialog)), "the box never became tappable");
            Tap(Shown(Draw + "trAni/DrawCardAni(Clone)/BoxButton"));
            Shown(Draw + "Reward/Continue");
            Tap(Shown(Draw + "Reward"));
            Tap(Shown(Draw + "Reward"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Draw + "Reward") == null), "the result never closed");
        }

        // The dream-furniture draw on the island (the hot-fix DrawCardDialog, as Guide24 opens it
        // once the design contest has opened at level 7): the first draw is the guided free one; x1 then
        // takes the new player's ticket, then 50 diamonds; x10 short of 450 diamonds draws nothing; each draw
        // puts a trim in the bag and 500 points per card. Kept after a restart.
        [Fact]
        public void DreamFurnitureDraw()
        {
            BootPastTutorial();
            Restart();
            var home = Client.Ins.Home;
            long points = home.Vo.ExchangePoint;
            int diamonds = Client.Ins.Player.Diamond;
            StartWorld.Click(() => HotUpdateUIManager.ShowUIDialog("DrawCardDialog"));
            // The guided draw's arrow (and the guide's mask) come a second later.
            Shown(Draw + "arrow");
            Tap(Shown(Draw + "Content/BtnFree"));
            OpenTheBoxAndContinue();
            Assert.Equal(1, DreamTrims());
            Assert.Equal(diamonds, Client.Ins.Player.Diamond);
            // The new player's draw ticket pays the next x1, then diamonds do.
            Assert.Equal("1/1", Shown(Draw + "Content/BtnSingle/Ticket/Text").GetComponent<UnityEngine.UI.Text>().text);
            // The catalogue lists the wish pool and closes; x10 short of tickets offers the rest for diamonds, closed.
            Tap(Shown(Draw + "Content/BtnIllustrate"));
            Assert.Equal(6, Shown(Menu + "DrawCardIllustrateDialog(Clone)/Content/Scroll/Trims/Rare").transform.childCount);
            Tap(Shown(Menu + "DrawCardIllustrateDialog(Clone)/Content/BtnClose"));
            Tap(Shown(Draw + "Content/BtnTen"));
            Assert.Equal("405", Shown(Menu + "DrawCardTipsDialog(Clone)/Content/Price").GetComponent<UnityEngine.UI.Text>().text);
            Tap(Shown(Menu + "DrawCardTipsDialog(Clone)/Content/BtnClose"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "DrawCardTipsDialog(Clone)") == null && TouchScreen.Find(Menu + "DrawCardIllustrateDialog(Clone)") == null), "the catalogue or the tip stayed");
            Tap(Shown(Draw + "Content/BtnSingle"));
            OpenTheBoxAndContinue();
            Assert.Equal(2, DreamTrims());
            Assert.Equal(diamonds, Client.Ins.Player.Diamond);
            Assert.Equal("50", Shown(Draw + "Content/BtnSingle/Price/Text").GetComponent<UnityEngine.UI.Text>().text);
            Tap(Shown(Draw + "Content/BtnSingle"));
            OpenTheBoxAndContinue();
            Assert.Equal(3, DreamTrims());
            Assert.Equal(diamonds - 50, Client.Ins.Player.Diamond);
            Assert.Equal(points + 1500, home.Vo.ExchangePoint);

            // The wish: only the rares drawn are masked; a rare never drawn is chosen and shows in place of the add button.
            const string Wish = Menu + "DrawCardWishDialog(Clone)/Content/";
            Tap(Shown(Draw + "Content/WishAdd"));
            var trims = Shown(Wish + "Trims").transform;
            Assert.True(StartWorld.Wait(() => trims.childCount == 6), "the wish pool never showed");
            var pool = Client.Ins.Activity.WishID.ToList();
            var owned = Enumerable.Range(0, 6).Select(i => trims.GetChild(i).Find("goHaveMask").gameObject.activeSelf).ToList();
            Assert.Equal(pool.Select(id => home.Vo.TrimBagInfoDict.ContainsKey(id)), owned);
            int wished = owned.IndexOf(false);
            Tap(trims.GetChild(wished).gameObject);
            Tap(Shown(Wish + "BtnOk"));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Wish + "BtnOk") == null), "the wish dialog stayed");
            Shown(Draw + "Content/Wish/Icon");
            Assert.Null(TouchScreen.Find(Draw + "Content/WishAdd"));
            Assert.False(home.Vo.TrimBagInfoDict.ContainsKey(pool[wished]));

            // x10 asks 450 diamonds: short of them nothing is drawn.
            Tap(Shown(Draw + "Content/BtnTen"));
            Assert.Null(TouchScreen.Find(Draw + "trAni/DrawCardAni(Clone)"));
            Assert.Equal(3, DreamTrims());
            Assert.Equal(diamonds - 50, Client.Ins.Player.Diamond);

            Restart();
            Assert.Equal(3, DreamTrims());
            Assert.True(Client.Ins.Activity.DrawStartTime > 0);
            // The saved bag holds only the rares drawn: no empty entry was made for the others.
            Assert.Equal(owned, pool.Select(id => Client.Ins.Home.Vo.TrimBagInfoDict.ContainsKey(id)));
            StartWorld.Click(() => HotUpdateUIManager.ShowUIDialog("DrawCardDialog"));
            Shown(Draw + "Content/Wish/Icon");
            Assert.Equal(wished, Client.Ins.Activity.SelectWishIndex);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
