using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From level 6 bubbles and a colourful star drift over the board (none below it after a start); a
    /// tap on the star drops a decoration box, on a bubble the crop it carries.
    /// Kept after a restart.</summary>
    public class Start_FloaterTests : IDisposable
    {
        static FlotageGoodsBubble[] Bubbles => UnityEngine.Object.FindObjectsOfType<FlotageGoodsBubble>();

        internal static int Pieces(MergeForestItemType type) => GameManager.Ins.AllGridItems.Count(g => g.gridInfo.CurrentItem != null && g.gridInfo.CurrentItem.gameItemInfo.Type == type);

        static int Crops => Pieces(MergeForestItemType.CropCandy) + Pieces(MergeForestItemType.CropWheat) + Pieces(MergeForestItemType.CropStrawberry);

        static int Boxes => Pieces(MergeForestItemType.BoxAdornmentNormal);

        /// <summary>A floater that is still there a frame after it was seen: the player taps one that drifts.</summary>
        static T Drifting<T>(Func<T[]> all) where T : Component
        {
            T seen = null;
            Assert.True(StartWorld.Wait(() =>
            {
                T now = all().FirstOrDefault(f => f.gameObject.activeInHierarchy);
                bool drifting = now != null && now == seen;
                seen = now;
                return drifting;
            }), "no " + typeof(T).Name + " came");
            return seen;
        }

        static Transform MainDialogTransform => UI.MainDialog.Ins.transform;

        [Fact]
        public void FromLevelSixABubbleTappedDropsItsCrop()
        {
            LandmarkStart.BootPastTutorial();
            Start_AreaTests.Reach(5, MainDialogTransform);
            IslandStart.Restart();
            // Below level 6 no bubble comes.
            StartWorld.Pump(() => Bubbles.Length > 0, 2400);
            Assert.Empty(Bubbles);

            // The level-up to 6 sends the first wave when its dialog's continue is tapped.
            Client.Ins.Experience.ExpFly(Client.Ins.Experience.NextLevelExp(), MainDialogTransform);
            Assert.True(StartWorld.Wait(() => LevelUpgradeDialog.Ins != null), "no level-up dialog");
            Start_AreaTests.Tap(LevelUpgradeDialog.Ins.transform.Find("BtnContinue").gameObject);
            ColorfulStar star = Drifting(UnityEngine.Object.FindObjectsOfType<ColorfulStar>);
            int boxes = Boxes;
            LandmarkStart.Tap(star.BobbleImage.gameObject, () => Boxes == boxes + 1, "the star's box never dropped");
            Assert.Equal(1, Client.Ins.Flotage.ColorfulStarGotCount);

            FlotageGoodsBubble bubble = Drifting(() => Bubbles);
            int crops = Crops;
            LandmarkStart.Tap(bubble.BobbleImage.gameObject, () => Crops == crops + 1, "the bubble's crop never dropped");
            Assert.Equal(1, Client.Ins.Flotage.CommonStarGotCount);

            Client.Ins.SaveLocalGameData(true);
            IslandStart.Restart();
            Assert.Equal(crops + 1, Crops);
            Assert.Equal(boxes + 1, Boxes);
            Assert.Equal(1, Client.Ins.Flotage.CommonStarGotCount);

        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
