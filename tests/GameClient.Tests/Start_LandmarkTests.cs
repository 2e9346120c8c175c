using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The landmark of the first area (landmark 1) rebuilt by a player past the tutorial: Pinocchio, a new
    /// player's piece, tapped and put in, the rebuild bubble tapped; his orders open.</summary>
    internal static class LandmarkStart
    {
        const int Landmark = 1, Pinocchio = 890101, PinocchioCell = 889;

        public static TerrainBuildingInfo Info => Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(Landmark);

        /// <summary>Boots with every guide ended and area 1 opened by its key, which opens landmark 1 (as the tutorial's
        /// last step leaves it), and starts again, as the player comes back to the board past the tutorial.</summary>
        public static void BootPastTutorial()
        {
            IslandStart.Boot();
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            UI.ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
            Start_PassTests.OpenAreas(1);
            Client.Ins.SaveLocalGameData(true);
            IslandStart.Restart();
        }

        public static void Tap(GameObject target, Func<bool> until, string what)
        {
            TouchScreen.Tap(target);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && until()), what);
        }

        /// <summary>Taps Pinocchio (or another landmark's character on that cell), his put-in tip's button, then the landmark's rebuild bubble.</summary>
        public static void Rebuild(int landmark = Landmark, int character = Pinocchio)
        {
            var piece = GameManager.Ins.AllGridItems[PinocchioCell].gridInfo.CurrentItem;
            var info = Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(landmark);
            Assert.Equal(character, piece.gameItemInfo.goodsInfo.id);
            Assert.Equal(TerrainBuildingState.Unlock, info.BuildingState);
            Tap(piece.gameObject, () => UnityEngine.Object.FindObjectOfType<PutNPCTips>() != null, "Pinocchio's tap showed no put-in tip");
            var tip = UnityEngine.Object.FindObjectOfType<PutNPCTips>();
            Assert.True(tip.BtnPut.activeSelf);
            var building = TerrainBuildingManager.Ins.GetTerrainBuilding(landmark);
            Tap(tip.BtnPut, () => info.RawMaterialNum == 1 && building.obj_UpgradeBubble.obj_BubbleBtnRebuild.activeInHierarchy, "Pinocchio never went in");
            Assert.Null(GameManager.Ins.AllGridItems[PinocchioCell].gridInfo.CurrentItem);
            Tap(building.obj_UpgradeBubble.obj_BubbleBtnRebuild, () => UI.TerrainBuildingUpgradeSuccessDialog.Ins != null, "the rebuild never showed its success");
            Assert.True(StartWorld.Wait(() => info.BuildingState == TerrainBuildingState.HaveNPC), "the landmark was never rebuilt");
        }
    }

    /// <summary>A landmark rebuilt from the board; kept after a restart.</summary>
    public class Start_LandmarkTests : IDisposable
    {
        [Fact]
        public void PinocchioPutIntoTheFirstLandmark_RebuildsIt_AndOpensHisOrders()
        {
            LandmarkStart.BootPastTutorial();
            // The landmark's board first: it asks for Pinocchio, its help explains the put-in and closes.
            const string Board = "Canvas/GameArea/SafeArea/Menu/Group/TerrainBuildingUpgradeBoard(Clone)/", Help = "Canvas/GameArea/SafeArea/Menu/Group/PutNPCExplainDialog(Clone)";
            LandmarkStart.Tap(TerrainBuildingManager.Ins.GetTerrainBuilding(1).gameObject, () => TouchScreen.Find(Board + "BtnInfo") != null, "no board");
            Assert.Equal("Landmark 1", UI.TerrainBuildingUpgradeBoard.Ins.txt_Title.text);
            Assert.Equal("0/1", UI.TerrainBuildingUpgradeBoard.Ins.txt_RawMaterialNum.text);
            LandmarkStart.Tap(TouchScreen.Find(Board + "BtnInfo"), () => TouchScreen.Find(Help + "/content/BtnOK") != null, "no help");
            LandmarkStart.Tap(TouchScreen.Find(Help + "/content/BtnOK"), () => TouchScreen.Find(Help) == null, "the help stayed");
            LandmarkStart.Tap(TouchScreen.Find(Board + "BtnClose"), () => UI.TerrainBuildingUpgradeBoard.Ins == null && !InputManager.Ins.IsTouchOnUI && SmoothFollow.Ins.IsCanMove, "the board stayed");
            // Opened again, its add takes Pinocchio off the board; the gray add then opens his row of the book (his token,
            // himself, the landmark), the arrow on him; a tap on it hides it, and the board's rebuild button rebuilds.
            LandmarkStart.Tap(TerrainBuildingManager.Ins.GetTerrainBuilding(1).gameObject, () => TouchScreen.Find(Board + "obj_BtnAdd") != null, "no add");
            LandmarkStart.Tap(TouchScreen.Find(Board + "obj_BtnAdd"), () => LandmarkStart.Info.RawMaterialNum == 1 && TouchScreen.Find(Board + "obj_BtnAddGray") != null, "Pinocchio never went in");
            Assert.Null(GameManager.Ins.AllGridItems[889].gridInfo.CurrentItem);
            Assert.Equal("1/1", UI.TerrainBuildingUpgradeBoard.Ins.txt_RawMaterialNum.text);
            LandmarkStart.Tap(TouchScreen.Find(Board + "obj_BtnAddGray"), () => TouchScreen.Find(Board + "content_Map/SmallMapBottom/SmallMapLayout") != null, "the gray add opened no book");
            var entries = IslandStart.Rows<UI.SmallMapItem>(UI.TerrainBuildingUpgradeBoard.Ins);
            Assert.Equal(new[] { "PinocchioToken_1", "Pinocchio_1", "icon_1" }, entries.Select(e => e.imgItem.sprite.name));
            Assert.Same(entries[1].transform, UI.TerrainBuildingUpgradeBoard.Ins.obj_SmallMapArrow.transform.parent);
            Assert.True(StartWorld.Wait(() => UI.TerrainBuildingUpgradeBoard.Ins.obj_SmallMapBottom.localScale == Vector3.one), "the book never opened");
            LandmarkStart.Tap(TouchScreen.Find(Board + "content_Map"), () => !UI.TerrainBuildingUpgradeBoard.Ins.content_Map.activeSelf, "the book stayed");
            LandmarkStart.Tap(TouchScreen.Find(Board + "obj_BtnRebuild"), () => UI.TerrainBuildingUpgradeSuccessDialog.Ins != null, "the rebuild never showed its success");
            Assert.True(StartWorld.Wait(() => LandmarkStart.Info.BuildingState == TerrainBuildingState.HaveNPC), "the landmark was never rebuilt");
            Assert.Contains(1, Client.Ins.Order.UnlockOrderID);
            Assert.Contains(Client.Ins.Order.OrderQueue, c => c.CharacterID == 890101);
            // The landmark now asks for its first star's wood.
            Assert.Contains(830102, Client.Ins.TerrainBuilding.PutInWoodID);

            IslandStart.Restart();
            Assert.Equal(TerrainBuildingState.HaveNPC, LandmarkStart.Info.BuildingState);
            Assert.Contains(1, Client.Ins.Order.UnlockOrderID);
            Assert.True(TerrainBuildingManager.Ins.GetTerrainBuilding(1).obj_HaveNPC.activeSelf);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>The rebuilt landmark's character orders from the order page: a missing ingredient bought with
    /// diamonds, the dish made, sped up with diamonds, eaten by the main character (stamina, rewards); kept after a
    /// restart.</summary>
    public class Start_OrderTests : IDisposable
    {
        const string Page = "Canvas/GameArea/SafeArea/Menu/Group/OrderDialog(Clone)/", Buy = "Canvas/GameArea/SafeArea/Menu/Group/BuyFoodMaterialDialog(Clone)",
            SpeedUp = "Canvas/GameArea/SafeArea/Menu/Group/CommonSpeedUpDialog(Clone)";

        static string Text(string path) => TouchScreen.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void AnOrderIsMadeWithABoughtIngredient_AndSpedUp()
        {
            LandmarkStart.BootPastTutorial();
            LandmarkStart.Rebuild();
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            // The Mermaid (made on his cell by the game's own call) put into landmark 2: two characters order.
            GameManager.Ins.CreateNewItem(MergeForestItemType.Mermaid, 1, GameManager.Ins.AllGridItems[889], GameManager.Ins.AllGridItems[889].centerPos, isBoxReward: true);
            Assert.True(StartWorld.Wait(() => GameManager.Ins.AllGridItems[889].gridInfo.CurrentItem != null && !InputManager.Ins.IsTouchOnUI));
            LandmarkStart.Rebuild(2, 890201);
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            LandmarkStart.Tap(TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/BtnOrder"), () => UI.OrderDialog.Ins != null, "no order page");
            // Pinocchio's order 1: one candy (none in the bag).
            var cook = Client.Ins.Order.OrderQueue.Single(c => c.CharacterID == 890101);
            Assert.Equal(1, cook.OrderID);
            Assert.Equal(OrderCharacterState.Ready, cook.OrderState);
            // His head on the page's scroller, the Mermaid's below it.
            var heads = UI.OrderDialog.Ins.scrollerItem;
            Assert.Equal(new[] { "Head_Pinocchio", "Head_Mermaid" }, heads.Select(h => h.img_HeadIcon.sprite.name));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Page + "RawMaterialItemList/txt_TotalNum") != null), "no ingredient shown");
            Assert.Equal("/1", Text(Page + "RawMaterialItemList/txt_TotalNum"));
            Assert.Equal("0", Text(Page + "RawMaterialItemList/txt_NeedNumRed"));
            // A tap on her head shows her order (two strawberries); his head dragged down onto hers shows his again.
            LandmarkStart.Tap(heads[1].img_HeadIcon.gameObject, () => !UI.OrderDialog.Ins.IsMoving() && Text(Page + "RawMaterialItemList/txt_TotalNum") == "/2", "her head never showed her order");
            TouchScreen.Drag(heads[0].img_HeadIcon.gameObject, heads[1].img_HeadIcon.gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && !UI.OrderDialog.Ins.IsMoving() && Text(Page + "RawMaterialItemList/txt_TotalNum") == "/1"), "the drag never showed his order again");
            // The ingredients' list shows what the bag holds, the handbook their eight orders; each closes back to the page.
            const string Book = "Canvas/GameArea/SafeArea/Menu/Group/OrderHandbookDialog(Clone)", Foods = "Canvas/GameArea/SafeArea/Menu/Group/FoodMaterialDialog(Clone)";
            LandmarkStart.Tap(TouchScreen.Find(Page + "trans_BtnFoods"), () => TouchScreen.Find(Foods + "/content/BtnClose") != null, "no ingredients' list");
            LandmarkStart.Tap(TouchScreen.Find(Foods + "/content/BtnClose"), () => TouchScreen.Find(Foods) == null, "the ingredients' list stayed");
            LandmarkStart.Tap(TouchScreen.Find(Page + "trans_BtnHandbook"), () => TouchScreen.Find(Book + "/content/BtnClose") != null, "no handbook");
            Assert.Equal(8, IslandStart.Rows<UI.OrderHandbookItem>(UI.OrderHandbookDialog.Ins).Length);
            // His and the Mermaid's columns lit; the others, whose landmarks are not rebuilt, gray.
            var columns = UI.OrderHandbookDialog.Ins.OrderHandbookCharacterArr;
            Assert.Equal(new[] { 890101, 890201 }, columns.Take(2).Select(c => c.CharacterID));
            Assert.All(columns.Take(2), c => Assert.True(c.objLight[0].activeSelf && !c.objGray[0].activeSelf));
            Assert.All(columns.Skip(2), c => Assert.True(c.objGray[0].activeSelf && !c.objLight[0].activeSelf));
            LandmarkStart.Tap(TouchScreen.Find(Book + "/content/BtnClose"), () => TouchScreen.Find(Book) == null, "the handbook stayed");

            // Making it without the candy offers to buy it.
            long diamonds = IslandStart.Diamonds;
            LandmarkStart.Tap(UI.OrderDialog.Ins.obj_BtnMake, () => TouchScreen.Find(Buy) != null, "no offer to buy the candy");
            Assert.Equal(OrderCharacterState.Ready, cook.OrderState);
            Assert.Equal("1", Text(Buy + "/txt_DiamondPrice"));
            LandmarkStart.Tap(TouchScreen.Find(Buy + "/BtnBuy"), () => TouchScreen.Find(Buy) == null, "the buy dialog never closed");
            Assert.Equal(diamonds - 1, IslandStart.Diamonds);
            Assert.Equal(1, (int)Client.Ins.Bag.AcquireItemInfo(8).Amount);

            LandmarkStart.Tap(UI.OrderDialog.Ins.obj_BtnMake, () => cook.OrderState == OrderCharacterState.Produce, "the dish was never made");
            Assert.Equal(0, (int)Client.Ins.Bag.AcquireItemInfo(8).Amount);
            Assert.True(StartWorld.Wait(() => UI.OrderDialog.Ins.obj_BtnSpeedUp.activeInHierarchy), "no speed-up button");
            // The dish's time counts down.
            string left = Text(Page + "txt_TimeNormal");
            Assert.True(StartWorld.Wait(() => Text(Page + "txt_TimeNormal") != left), "the time left never ran");
            // A moment after the make (the page ignores a tap within 0.4 s of the last).
            StartWorld.Pump(() => false, 15);
            LandmarkStart.Tap(UI.OrderDialog.Ins.obj_BtnSpeedUp, () => TouchScreen.Find(SpeedUp) != null, "no speed-up dialog");
            long before = IslandStart.Diamonds;
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(SpeedUp + "/obj_BtnSpeedUp") != null), "no diamond speed-up");
            LandmarkStart.Tap(TouchScreen.Find(SpeedUp + "/obj_BtnSpeedUp"), () => cook.OrderState == OrderCharacterState.Finish, "the speed-up never finished the dish");
            Assert.True(IslandStart.Diamonds < before);
            long paid = IslandStart.Diamonds;

            // The main character eats it from his finish tip: stamina (the order's 2-5) and its rewards on the
            // board (a coin and a diamond piece); the cook waits free for his next order.
            int stamina = Client.Ins.SubPlayer.GetStamina(), pieces = Client.Ins.Book.MapGoods.Count;
            while (UI.ModMenu.Ins.Pages.Peek().Count > 1) UI.ModMenu.Ins.Back();
            var tip = TouchScreen.Find("OrderManager/mainCharacter/FinishTips#0");
            Assert.True(StartWorld.Wait(() => tip.activeInHierarchy && Game.SmoothFollow.Ins.IsCanMove), "no finished order at the main character");
            LandmarkStart.Tap(tip, () => cook.OrderState == OrderCharacterState.Free && Client.Ins.Book.MapGoods.Count == pieces + 2, "the order was never eaten");
            Assert.InRange(Client.Ins.SubPlayer.GetStamina() - stamina, 2, 5);
            int eaten = Client.Ins.SubPlayer.GetStamina();

            IslandStart.Restart();
            Assert.Equal(paid, IslandStart.Diamonds);
            Assert.Equal(eaten, Client.Ins.SubPlayer.GetStamina());
            Assert.DoesNotContain(Client.Ins.Order.OrderQueue, c => c.CharacterID == 890101 && c.OrderState == OrderCharacterState.Finish);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
