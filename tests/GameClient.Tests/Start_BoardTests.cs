using System;
using Game;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 1-9 from the start: the main island's board of a player past the tutorial.</summary>
    public class Start_BoardTests : IDisposable
    {
        const string Main = "Canvas/ModMenu/MainDialog(Clone)/";

        /// <summary>Boots to the main screen with every guide ended (as the tutorial's last step leaves it), then
        /// starts again, as the player comes back to the board past the tutorial.</summary>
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
            Restart();
        }

        /// <summary>Quits with the game saved and starts again on the same install.</summary>
        static void Restart()
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            Client.Ins.SaveLocalGameData(true);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        static Item At(int cell)
        {
            return GameManager.Ins.AllGridItems[cell].gridInfo.CurrentItem;
        }

        /// <summary>The player's drag of the piece on one cell to another cell, played until the piece has settled.</summary>
        static void Drag(int from, int to)
        {
            TouchScreen.Drag(At(from).gameObject, GameManager.Ins.AllGridItems[to].gameObject);
            Assert.True(StartWorld.Wait(() => !TouchScreen.Busy && !GameManager.Ins.IsDraggingItem()));
            Assert.True(StartWorld.Wait(() => At(to) != null && Vector3.Distance(At(to).transform.position, GameManager.Ins.AllGridItems[to].centerPos) < 0.01f), "nothing settled on " + to);
        }

        static string Hud(string path)
        {
            return TouchScreen.Find(Main + path).GetComponent<Text>().text;
        }

        // Job 1: three crops dragged together make one of the next level (its coins and exp reach the HUD); a piece
        // dragged onto an empty cell moves there, onto an unlike piece swaps with it; kept after a restart.
        [Fact]
        public void Job1_DragMergesMovesAndSwaps()
        {
            BootPastTutorial();
            int coins = Client.Ins.Player.Coin;
            Assert.Equal(coins.ToString(), Hud("coin/text_Coin"));
            Assert.Equal("0/20", Hud("text_Experience"));
            Item crop = At(736);
            Assert.Equal(MergeForestItemType.CropCandy, crop.gameItemInfo.Type);

            Drag(736, 836);
            Item merged = At(836);
            Assert.Equal(MergeForestItemType.CropCandy, merged.gameItemInfo.Type);
            Assert.Equal(2, merged.gameItemInfo.Level);
            Assert.Null(At(736));
            Assert.Null(At(886));
            Assert.True(StartWorld.Wait(() => Hud("coin/text_Coin") == (coins + 4).ToString() && Hud("text_Experience") == "2/20"), "the merge's coins and exp never reached the HUD");

            Drag(836, 737);
            Assert.Same(merged, At(737));
            Assert.Null(At(836));
            Assert.True(GameManager.Ins.EmptyGrids.ContainsKey(836));

            Item token = At(786);
            Drag(737, 786);
            Assert.Same(merged, At(786));
            Assert.NotNull(token.gameItemInfo.CurrentGridItem);
            Assert.Same(token, token.gameItemInfo.CurrentGridItem.gridInfo.CurrentItem);
            int tokenCell = token.gameItemInfo.nowIndex;

            Restart();
            Assert.Equal(2, At(786).gameItemInfo.Level);
            Assert.Equal(MergeForestItemType.CropCandy, At(786).gameItemInfo.Type);
            Assert.Equal(MergeForestItemType.SnowWhiteToken, At(tokenCell).gameItemInfo.Type);
            Assert.Null(At(736));
            Assert.Equal((coins + 4).ToString(), Hud("coin/text_Coin"));
        }

        /// <summary>A player's tap on what the path shows, played through.</summary>
        static void Tap(string path)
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

        const string ShovelDialog = "Canvas/ModMenu/ShovelDialog(Clone)";

        // Job 8: the remove button explains the shovel; the shovel dragged onto a crop (which it can't remove) asks
        // nothing, onto a wood piece asks, and once confirmed the piece is gone. Kept after a restart.
        [Fact]
        public void Job8_ShovelRemovesAPieceOnceConfirmed()
        {
            BootPastTutorial();
            Tap(Main + "Btn_Shovel");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/ModMenu/RemoveExplainDialog(Clone)") != null), "the shovel's explanation never showed");
            Tap("Canvas/ModMenu/RemoveExplainDialog(Clone)/content/BtnOK");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Canvas/ModMenu/RemoveExplainDialog(Clone)") == null), "the explanation never closed");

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

            Restart();
            Assert.Null(At(784));
            Assert.Equal(MergeForestItemType.CropWheat, At(685).gameItemInfo.Type);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
