using System;
using Game;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameClient.Tests.Start_BoardTests;

namespace GameClient.Tests
{
    /// <summary>From the start: the main island's board of a player past the tutorial.</summary>
    public class Start_BoardTests : IDisposable
    {
        const string Main = "Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/";

        /// <summary>Boots to the main screen with every guide ended (as the tutorial's last step leaves it), then
        /// starts again, as the player comes back to the board past the tutorial.</summary>
        internal static void BootPastTutorial(bool gm = false)
        {
            StartWorld.Boot(null, gm);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
            Restart(gm);
        }

        /// <summary>Quits with the game saved and starts again on the same install.</summary>
        internal static void Restart(bool gm = false)
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install, gm);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        internal static Item At(int cell)
        {
            return GameManager.Ins.AllGridItems[cell].gridInfo.CurrentItem;
        }

        /// <summary>The player's drag of the piece on one cell to another cell, played until the piece has settled.</summary>
        internal static void Drag(int from, int to)
        {
            TouchScreen.Drag(At(from).gameObject, GameManager.Ins.AllGridItems[to].gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && !GameManager.Ins.IsDraggingItem()));
            Assert.True(StartWorld.Wait(() => At(to) != null && Vector3.Distance(At(to).transform.position, GameManager.Ins.AllGridItems[to].centerPos) < 0.01f), "nothing settled on " + to);
        }

        internal static string Hud(string path)
        {
            return TouchScreen.Find(Main + path).GetComponent<Text>().text;
        }

        // Three crops dragged together make one of the next level (its coins and exp reach the HUD); a piece
        // dragged onto an empty cell moves there, onto an unlike piece swaps with it; kept after a restart.
        [Fact]
        public void DragMergesMovesAndSwaps()
        {
            BootPastTutorial();
            int coins = Client.Ins.Player.Coin;
            Assert.Equal(coins.ToString(), Hud("coin/text_Coin"));
            Assert.Equal("0/50", Hud("text_Experience"));
            Item crop = At(736);
            Assert.Equal(MergeForestItemType.CropCandy, crop.gameItemInfo.Type);

            Drag(736, 836);
            Item merged = At(836);
            Assert.Equal(MergeForestItemType.CropCandy, merged.gameItemInfo.Type);
            Assert.Equal(2, merged.gameItemInfo.Level);
            Assert.Null(At(736));
            Assert.Null(At(886));
            Assert.True(StartWorld.Wait(() => Hud("coin/text_Coin") == (coins + 4).ToString() && Hud("text_Experience") == "2/50"), "the merge's coins and exp never reached the HUD");

            Drag(836, 738);
            Assert.Same(merged, At(738));
            Assert.Null(At(836));
            Assert.True(GameManager.Ins.EmptyGrids.ContainsKey(836));

            Item token = At(786);
            Drag(738, 786);
            Assert.Same(merged, At(786));
            Assert.NotNull(token.gameItemInfo.CurrentGridItem);
            Assert.Same(token, token.gameItemInfo.CurrentGridItem.gridInfo.CurrentItem);
            int tokenCell = token.gameItemInfo.nowIndex;

            // A long press on a piece shows its collection line while the finger stays; lifted, the line goes.
            string tip = TouchScreen.PathOf(merged.gameObject) + "/ItemSpriteMapTips(Clone)";
            TouchScreen.Hold(merged.gameObject);
            Assert.True(StartWorld.Wait(() => TouchScreen.Describe().Contains(tip + "/layout/Item(Clone)#1/Img_Icon  sprite:CropCandy_2")), "a long press showed no collection line");
            TouchScreen.Lift();
            Assert.True(StartWorld.Wait(() => !TouchScreen.Describe().Contains(tip)), "the collection line stayed after the lift");

            Restart();
            Assert.Equal(2, At(786).gameItemInfo.Level);
            Assert.Equal(MergeForestItemType.CropCandy, At(786).gameItemInfo.Type);
            Assert.Equal(MergeForestItemType.SnowWhiteToken, At(tokenCell).gameItemInfo.Type);
            Assert.Null(At(736));
            Assert.Equal((coins + 4).ToString(), Hud("coin/text_Coin"));
        }

        // A tree stump tapped shows its chop bar; its button spends the energy and sends a worker, whose round
        // leaves the stump's rewards to tap, dropped as pieces on the board. With too little energy another stump's
        // button opens the energy shop instead. Kept after a restart.
        [Fact]
        public void ChopsATreeStump()
        {
            BootPastTutorial();
            Item stump = At(683);
            Assert.Equal(MergeForestItemType.TreeStump, stump.gameItemInfo.Type);
            int energy = (int)Client.Ins.Player.GetStamina();
            int workers = Client.Ins.Worker.worksQuene.Count;
            Tap(TouchScreen.PathOf(ChopBar(stump).NoTime.gameObject));
            Assert.Equal(energy - 2, (int)Client.Ins.Player.GetStamina());
            Assert.Equal(workers - 1, Client.Ins.Worker.worksQuene.Count);

            // Too little energy for the next stump: its button opens the energy shop, and nothing is spent.
            Client.Ins.Player._strength.SetValue(1);
            // The first two shortages are the energy guides' (GuideModule.CheckGuidByEnergy; ended here), the third
            // opens the shop.
            Item other = At(684);
            for (int i = 0; i < 3; i++)
            {
                Assert.Null(TouchScreen.Find(EnergyShop));
                Tap(TouchScreen.PathOf(ChopBar(other).NoTime.gameObject));
            }
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(EnergyShop) != null), "the energy shop never opened");
            Assert.Equal(1, (int)Client.Ins.Player.GetStamina());
            Assert.False(other.goods.goodsInfo.IsChopping);
            Tap(EnergyShop + "/BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(EnergyShop) == null), "the energy shop never closed");

            Assert.True(StartWorld.Wait(() => Client.Ins.Worker.worksQuene.Count == workers && stump.goods.goodsInfo.IsCanGetReward), "the worker's round never ended");
            Assert.Equal(1, stump.goods.goodsInfo.LeftChopTimes);
            Assert.Equal(2, other.goods.goodsInfo.LeftChopTimes);
            int pieces = GameManager.Ins.ItemUIDMaps.Count;
            Tap(TouchScreen.PathOf(stump.gameObject));
            Assert.True(StartWorld.Wait(() => GameManager.Ins.ItemUIDMaps.Count > pieces && !stump.goods.goodsInfo.IsCanGetReward), "the stump dropped nothing");
            int count = GameManager.Ins.ItemUIDMaps.Count;

            Restart();
            Assert.Equal(1, At(683).goods.goodsInfo.LeftChopTimes);
            Assert.Equal(count, GameManager.Ins.ItemUIDMaps.Count);
        }

        const string EnergyShop = "Canvas/GameArea/SafeArea/Menu/Group/PhysicalShopDialog(Clone)";

        const string BoxDialog = "Canvas/GameArea/SafeArea/Menu/Group/BoxRewardDialog(Clone)";

        // The free chest tapped lists what it may give; closed, it stays; opened, it leaves the pieces it rolled on
        // the board. Kept after a restart.
        [Fact]
        public void OpensTheFreeChest()
        {
            BootPastTutorial();
            Item box = At(884);
            Assert.Equal(MergeForestItemType.FreeBox, box.gameItemInfo.Type);
            int[] rolled = (int[])box.goods.goodsInfo.RewardsArr.Clone();
            Assert.InRange(rolled.Length, 2, 3);
            int pieces = OnBoard().Count;

            Tap(TouchScreen.PathOf(box.gameObject));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(BoxDialog) != null), "the chest's rewards never showed");
            // Reward 1 of the Rewards table: a coin, a bigger coin, a wood.
            Assert.Equal(3, TouchScreen.Find(BoxDialog + "/Content").transform.childCount);
            Assert.Equal("Coin_2", TouchScreen.Find(BoxDialog + "/Content/RewardItem(Clone)#1/Icon").GetComponent<Image>().sprite.name);
            Tap(BoxDialog + "/Btn_Close");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(BoxDialog) == null), "the chest's rewards never closed");
            Assert.Same(box, At(884));

            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
            Tap(TouchScreen.PathOf(box.gameObject));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(BoxDialog) != null), "the chest's rewards never showed again");
            Assert.Equal(3, TouchScreen.Find(BoxDialog + "/Content").transform.childCount);
            Tap(BoxDialog + "/Btn_Confirm");
            // A rolled piece whose kind is on no cell yet drops from the chest's own cell, and may stay there.
            Func<bool> opened = () => At(884) == null || At(884).gameItemInfo.Type != MergeForestItemType.FreeBox;
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(BoxDialog) == null && opened() && OnBoard().Count == pieces - 1 + rolled.Length), "the chest never opened: dialog " + (TouchScreen.Find(BoxDialog) != null) + ", chest " + !opened() + ", " + OnBoard().Count + " pieces of " + (pieces - 1 + rolled.Length) + ", guiding " + Client.Ins.Guide.IsGuiding);
            var dropped = OnBoard().ConvertAll(piece => piece.gameItemInfo.ID);
            foreach (int id in rolled)
            {
                Assert.True(dropped.Remove(id), id + " never dropped");
            }

            Restart();
            Assert.True(opened());
            Assert.Equal(pieces - 1 + rolled.Length, OnBoard().Count);
        }

        /// <summary>The pieces on the board's cells. (GameManager.ItemUIDMaps is no count of them: an opened box leaves
        /// its UID there, on the pooled object that its first dropped piece reuses, until the next start.)</summary>
        static System.Collections.Generic.List<Item> OnBoard()
        {
            var list = new System.Collections.Generic.List<Item>();
            foreach (GridItem grid in GameManager.Ins.AllGridItems)
            {
                Item piece = grid.gridInfo.CurrentItem;
                if (piece != null && !list.Contains(piece))
                {
                    list.Add(piece);
                }
            }
            return list;
        }

        // Collecting: a coin above level 1 (the starting board's, cell 939) tapped shows what it gives, and that
        // tip tapped adds its coins and frees the cell; a level 1 coin is not collected. Kept after a restart.
        [Fact]
        public void TapCollectsACoin()
        {
            BootPastTutorial();
            int coins = Client.Ins.Player.Coin;
            Item small = At(733);
            Assert.Equal(MergeForestItemType.Coin, small.gameItemInfo.Type);
            Tap(TouchScreen.PathOf(small.gameObject));
            StartWorld.Pump(() => false, 30);
            Assert.Null(small.GetComponentInChildren<CollectCurrencyTips>());
            Assert.Same(small, At(733));

            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
            Item coin = At(939);
            Tap(TouchScreen.PathOf(coin.gameObject));
            Assert.True(StartWorld.Wait(() => coin.GetComponentInChildren<CollectCurrencyTips>() != null), "the coin showed nothing to collect");
            CollectCurrencyTips tip = coin.GetComponentInChildren<CollectCurrencyTips>();
            Assert.Equal("x3", tip.Text_CoinCount.text);
            Tap(TouchScreen.PathOf(tip.gameObject));
            Assert.True(StartWorld.Wait(() => At(939) == null && Hud("coin/text_Coin") == (coins + 3).ToString()), "the coin was never collected");

            // A wood piece (as a stump's chop drops them) the same way: its tip shows its wood, which flies to the manor counter.
            int wood = Client.Ins.Player.Wood;
            StartWorld.Click(() => GameManager.Ins.CreateNewItem(MergeForestItemType.MaterialWood, 1, GameManager.Ins.AllGridItems[939], GameManager.Ins.AllGridItems[939].transform.position));
            Assert.True(StartWorld.Wait(() => At(939) != null && !InputManager.Ins.IsTouchOnUI), "no wood piece");
            Item piece = At(939);
            Tap(TouchScreen.PathOf(piece.gameObject));
            Assert.True(StartWorld.Wait(() => piece.GetComponentInChildren<CollectCurrencyTips>() != null), "the wood showed nothing to collect");
            Assert.Equal("x1", piece.GetComponentInChildren<CollectCurrencyTips>().Text_CoinCount.text);
            Tap(TouchScreen.PathOf(piece.GetComponentInChildren<CollectCurrencyTips>().gameObject));
            Assert.True(StartWorld.Wait(() => At(939) == null && Client.Ins.Player.Wood == wood + 1), "the wood was never collected");

            Restart();
            Assert.Null(At(939));
            Assert.Equal((coins + 3).ToString(), Hud("coin/text_Coin"));
            Assert.Equal(wood + 1, Client.Ins.Player.Wood);
        }

        /// <summary>Taps a piece that is chopped, and gives the chop bar it shows.</summary>
        internal static ChopTips ChopBar(Item piece)
        {
            // The player's pause: for half a second after a tip's button the board takes no tap.
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI && GameManager.isCanOption && !GameManager.Ins.GetClick()));
            TouchScreen.Tap(piece.gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && piece.GetComponentInChildren<ChopTips>() != null), "no chop bar on " + piece.gameItemInfo.Type);
            return piece.GetComponentInChildren<ChopTips>();
        }

        /// <summary>A player's tap on what the path shows, played through.</summary>
        internal static void Tap(string path)
        {
            GameObject go = TouchScreen.Find(path);
            Assert.True(go != null, "nothing on screen at " + path + "\n" + TouchScreen.Describe());
            TouchScreen.Tap(go);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        /// <summary>Drags the shovel from the main screen's remove button onto a cell.</summary>
        static void Shovel(int cell)
        {
            TouchScreen.Drag(TouchScreen.Find(Main + "Btn_Shovel"), GameManager.Ins.AllGridItems[cell].gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy));
        }

        const string ShovelDialog = "Canvas/GameArea/SafeArea/Menu/Group/ShovelDialog(Clone)";

        // The remove button explains the shovel; the shovel dragged onto a crop (which it can't remove) asks
        // nothing, onto a wood piece asks, and once confirmed the piece is gone; a second piece the same way. Kept
        // after a restart.
        [Fact]
        public void ShovelRemovesAPieceOnceConfirmed()
        {
            BootPastTutorial();
            Tap(Main + "Btn_Shovel");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/RemoveExplainDialog(Clone)") != null), "the shovel's explanation never showed");
            Tap("Canvas/GameArea/SafeArea/Menu/Group/RemoveExplainDialog(Clone)/content/BtnOK");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/GameArea/SafeArea/Menu/Group/RemoveExplainDialog(Clone)") == null), "the explanation never closed");

            Item crop = At(685);
            Shovel(685);
            StartWorld.Pump(() => false, 30);
            Assert.Null(TouchScreen.Find(ShovelDialog));
            Assert.Same(crop, At(685));

            Item wood = At(784);
            Assert.Equal(MergeForestItemType.Wood, wood.gameItemInfo.Type);
            Shovel(784);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(ShovelDialog) != null), "the shovel never asked");
            Tap(ShovelDialog + "/MainContent/BtnConfirm");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(ShovelDialog) == null && At(784) == null), "the wood was never removed");
            Assert.True(GameManager.Ins.EmptyGrids.ContainsKey(784));

            // A second time, the tree seed: the dialog asks again and its buttons take the tap.
            Assert.Equal(MergeForestItemType.TreeSeed, At(936).gameItemInfo.Type);
            Shovel(936);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(ShovelDialog) != null), "the shovel never asked again");
            Tap(ShovelDialog + "/MainContent/BtnConfirm");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(ShovelDialog) == null && At(936) == null), "the tree seed was never removed");

            Restart();
            Assert.Null(At(784));
            Assert.Null(At(936));
            Assert.Equal(MergeForestItemType.CropWheat, At(685).gameItemInfo.Type);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>From the start: the speed-up for diamonds (a class of its own).</summary>
    public class Start_BoardBuildTests : IDisposable
    {
        const string SpeedWindow = "Canvas/GameArea/SafeArea/Menu/Group/SpeedBuildWindow(Clone)";

        static readonly string[] Progress = { "Canvas/ModTask/TaskDoneDialog(Clone)/btnContinue", "Canvas/GameArea/SafeArea/Menu/Group/LevelUpgradeDialog(Clone)/BtnContinue", "Canvas/ModTask/NewTaskDialog(Clone)/Mask" };

        // A stump's last chop runs on a timer; the stump tapped while it runs offers to finish it for diamonds;
        // short of them it opens the diamond shop, else it spends them and ends the chop at once. Kept after a restart.
        [Fact]
        public void FinishesTheLastChopWithDiamonds()
        {
            BootPastTutorial();
            Item stump = At(683);
            int workers = Client.Ins.Worker.worksQuene.Count;
            Tap(TouchScreen.PathOf(ChopBar(stump).NoTime.gameObject));
            Assert.True(StartWorld.Wait(() => Client.Ins.Worker.worksQuene.Count == workers && stump.goods.goodsInfo.IsCanGetReward), "the worker's round never ended");
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
            Tap(TouchScreen.PathOf(stump.gameObject));
            Assert.True(StartWorld.Wait(() => !stump.goods.goodsInfo.IsCanGetReward), "the stump's rewards were never taken");
            // Three pieces made finish the first main task (Task 1: CreatPiece x3). When the random drops were enough, its
            // done dialog, the level its exp brings and the next task's notice open over the board and take the player's taps
            // first.
            CloseProgress();
            ChopTips last = ChopBar(stump);
            Tap(TouchScreen.PathOf(last.Short.gameObject));
            Assert.True(StartWorld.Wait(() => stump.goods.goodsInfo.IsChopping && stump.goods.goodsInfo.NextFinishTime > 0), "the last chop never started");
            // The wood's build takes the other worker. With none free, the other stump's chop spends nothing and moves the camera
            // to the work that ends first (the event system off while it moves); the wood's timer then ends for diamonds.
            Item wood = At(784);
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI && !GameManager.Ins.GetClick()));
            Tap(TouchScreen.PathOf(wood.gameObject));
            Assert.True(StartWorld.Wait(() => wood.GetComponentInChildren<BuildTips>() != null), "no build offered");
            Tap(TouchScreen.PathOf(wood.GetComponentInChildren<BuildTips>().NormalBuild.gameObject));
            Assert.Equal(0, Client.Ins.Worker.worksQuene.Count);
            int energy = (int)Client.Ins.Player.GetStamina();
            Tap(TouchScreen.PathOf(ChopBar(At(684)).NoTime.gameObject));
            Assert.True(StartWorld.Wait(() => SmoothFollow.Ins.IsCanMove && UnityEngine.EventSystems.EventSystem.current != null), "the camera never came back");
            Assert.Equal(energy, (int)Client.Ins.Player.GetStamina());
            int before = Client.Ins.Player.Diamond;
            Tap(TouchScreen.PathOf(wood.GetComponentInChildren<TimeLeftTips>().btn_Diamond.gameObject));
            Assert.True(StartWorld.Wait(() => wood.goods.goodsInfo.IsBuildFinish && Client.Ins.Player.Diamond < before), "the build never finished");
            StartWorld.Pump(() => false, 30);
            CloseProgress();
            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
            Tap(TouchScreen.PathOf(stump.gameObject));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(SpeedWindow) != null), "no speed-up offered");
            int diamonds = Client.Ins.Player.Diamond;
            int cost = int.Parse(TouchScreen.Find(SpeedWindow + "/Text_Diamond").GetComponent<Text>().text);

            // Short of diamonds, the button opens the diamond shop and the chop goes on.
            var held = Client.Ins.Item.FindItemByType(ItemType.Diamond);
            held.ChangeAmount(cost - 1 - diamonds);
            Tap(SpeedWindow + "/NormalSpeedUp/BtnDiamond");
            Assert.True(StartWorld.Wait(() => DiamondShopDialog.Ins != null), "too few diamonds: no diamond shop");
            Assert.True(stump.goods.goodsInfo.IsChopping);
            Assert.Equal(cost - 1, Client.Ins.Player.Diamond);
            Tap("Canvas/GameArea/SafeArea/Menu/Group/DiamondShopDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => DiamondShopDialog.Ins == null), "the diamond shop never closed");
            held.ChangeAmount(diamonds - cost + 1);

            Tap(SpeedWindow + "/NormalSpeedUp/BtnDiamond");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(SpeedWindow) == null && !stump.goods.goodsInfo.IsChopping), "the chop never finished");
            Assert.Equal(diamonds - cost, Client.Ins.Player.Diamond);
            Assert.Equal(0, stump.goods.goodsInfo.LeftChopTimes);
            Assert.True(stump.goods.goodsInfo.IsCanGetReward);

            Restart();
            Assert.Equal(0, At(683).goods.goodsInfo.LeftChopTimes);
            Assert.True(At(683).goods.goodsInfo.IsCanGetReward);
            Assert.Equal((diamonds - cost).ToString(), Hud("diamond/text_Diamond"));
        }

        /// <summary>Taps through what opened over the board meanwhile: a task's done dialog, a level-up, the next task's notice.</summary>
        static void CloseProgress()
        {
            string shown;
            while ((shown = Array.Find(Progress, p => TouchScreen.Find(p) != null)) != null)
            {
                Tap(shown);
                Assert.True(StartWorld.Wait(() => TouchScreen.Find(shown) == null && (!GameManager.Ins.GetClick() || Array.Exists(Progress, p => TouchScreen.Find(p) != null))), shown + " never closed");
            }
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>From the start: crops (a class of its own: board tests in one process saw a later merge miss the HUD).</summary>
    public class Start_BoardCropTests : IDisposable
    {
        const string CropWindow = "Canvas/GameArea/SafeArea/Menu/Group/SpeedCropWindow(Clone)";

        // A ripe crop tapped drops its fruit until none is left, then grows again; tapped while it grows it shows
        // the time left, and that tip tapped offers to finish the growth for diamonds (free under 30 seconds), which
        // ripens it at once. Kept after a restart.
        [Fact]
        public void HarvestsACropAndFinishesItsGrowthWithDiamonds()
        {
            BootPastTutorial();
            Item crop = At(685);
            Assert.Equal(MergeForestItemType.CropWheat, crop.gameItemInfo.Type);
            var plant = (BasePlant)crop.goods;
            Assert.True(StartWorld.Wait(() => plant.goodsInfo.IsCanCollect), "the crop is not ripe");
            int times = plant.goodsInfo.LeftCollectTimes;
            int pieces = GameManager.Ins.ItemUIDMaps.Count;
            for (int i = 0; i < 10 && plant.goodsInfo.IsCanCollect; i++)
            {
                Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
                Tap(TouchScreen.PathOf(crop.gameObject));
                StartWorld.Pump(() => false, 15);
            }
            Assert.False(plant.goodsInfo.IsCanCollect);
            Assert.Equal(times - 1, plant.goodsInfo.LeftCollectTimes);
            Assert.True(StartWorld.Wait(() => GameManager.Ins.ItemUIDMaps.Count > pieces), "no fruit dropped");

            Assert.True(StartWorld.Wait(() => !InputManager.Ins.IsTouchOnUI));
            Tap(TouchScreen.PathOf(crop.gameObject));
            Assert.True(StartWorld.Wait(() => crop.GetComponentInChildren<PickTips>() != null), "no time left shown");
            Tap(TouchScreen.PathOf(crop.GetComponentInChildren<PickTips>().gameObject));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(CropWindow) != null), "no speed-up offered");
            // The wheat grows in 30 seconds, which is free to finish (SUtility.DiamonedByLeftTime).
            int diamonds = Client.Ins.Player.Diamond;
            Assert.Equal("Free", TouchScreen.Find(CropWindow + "/Text_Diamond").GetComponent<Text>().text);
            Tap(CropWindow + "/BtnConfirm");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(CropWindow) == null && plant.goodsInfo.IsCanCollect), "the crop never ripened");
            Assert.Equal(diamonds, Client.Ins.Player.Diamond);

            // A withered crop (a ripe crop's last harvest leaves one) is chopped once by a worker, kept through a restart,
            // and leaves its fruit.
            Func<Item> withered = () => GameManager.Ins.AllGridItems.Find(g => g.gridInfo.CurrentItem != null && g.gridInfo.CurrentItem.gameItemInfo.Type == MergeForestItemType.WitherWheat)?.gridInfo.CurrentItem;
            StartWorld.Click(() => GameManager.Ins.CreateNewItem(MergeForestItemType.WitherWheat, 1, GameManager.Ins.AllGridItems[835], GameManager.Ins.AllGridItems[835].transform.position));
            Assert.True(StartWorld.Wait(() => withered() != null), "no withered crop");
            Tap(TouchScreen.PathOf(ChopBar(withered()).Short.gameObject));
            Assert.True(withered().goods.goodsInfo.IsChopping);
            int fruits = Start_FloaterTests.Pieces(MergeForestItemType.FruitWheat);

            Restart();
            Item wither = withered();
            Assert.True(wither.goods.goodsInfo.IsChopping || wither.goods.goodsInfo.IsCanGetReward);
            Assert.True(StartWorld.Wait(() => wither.goods.goodsInfo.IsCanGetReward && !InputManager.Ins.IsTouchOnUI), "the withered crop's chop never ended");
            Tap(TouchScreen.PathOf(wither.gameObject));
            Assert.True(StartWorld.Wait(() => withered() == null && Start_FloaterTests.Pieces(MergeForestItemType.FruitWheat) == fruits + 1), "the withered crop left no fruit");
            Assert.Equal(times - 1, ((BasePlant)At(685).goods).goodsInfo.LeftCollectTimes);
            Assert.True(((BasePlant)At(685).goods).goodsInfo.IsCanCollect);
            Assert.Equal(diamonds.ToString(), Hud("diamond/text_Diamond"));
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
