using System;
using Game;
using UI;
using XUI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>From the start: the side island of a player past the tutorial.</summary>
    public class Start_SubIslandTests : IDisposable
    {
        const string Menu = "Canvas/GameArea/SafeArea/Menu/Group/";

        /// <summary>A new player (a device of its own) booted to the main screen with the tutorial behind them, and
        /// unless told otherwise the island's guides too (IslandGuidesLeadANewPlayer follows guides 1-11).</summary>
        static void BootPastTutorial(bool islandGuides = false)
        {
            StartWorld.Boot();
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
            foreach (var f in typeof(GuideModule).GetFields())
            {
                if (f.GetValue(Client.Ins.Guide) is BaseGuide guide) guide.StopGuide();
            }
            ModJumpGuide.Ins.BackTo(null, true);
            ModTask.Ins.BackTo(null, true);
            foreach (var stage in Client.Ins.SubGuide.GuideList.Values)
            {
                foreach (SubGuide guide in stage.Values)
                {
                    guide.HasDone = guide.HasDone || !islandGuides;
                }
            }
        }

        /// <summary>The player's finger on the object at path (as the start's `tap`), played to its end.</summary>
        static void Tap(string path)
        {
            GameObject go = TouchScreen.Find(path);
            Assert.True(go != null, "nothing to tap at " + path);
            TouchScreen.Tap(go);
            StartWorld.Wait(() => !TouchScreen.Busy);
            StartWorld.Pump(() => false, 2);
        }

        static void GoToIsland()
        {
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "MainDialog(Clone)/SubIsland") != null), "no way to the island");
            Tap(Menu + "MainDialog(Clone)/SubIsland");
            Assert.True(StartWorld.Wait(() => SubisLandMainDialog.Ins != null && Client.Ins.SubIsland.loadMapDone), "the island never showed");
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

        /// <summary>Stage 1's first story as the player goes through it: its talk, the items it gives, the task it opens.</summary>
        static void PassFirstStory()
        {
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "GetItemDialog(Clone)/BtnTake") != null), "the story gave nothing");
            Tap(Menu + "GetItemDialog(Clone)/BtnTake");
            CloseNewTask("the story opened no task");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)") == null), "the new task never flew to the list");
        }

        /// <summary>The screen path of a side island obstacle's object (what the player taps on the map).</summary>
        static string Obstacle(string id)
        {
            return TouchScreen.PathOf(Client.Ins.SubIsland.ObstacleBaseDic[id].gameObject);
        }

        /// <summary>Two taps on an obstacle (its cost, then the hero sent), played until the hero's work on it ends.</summary>
        static void Clear(string id)
        {
            var island = Client.Ins.SubIsland;
            Tap(Obstacle(id));
            Assert.Equal(id, island.lastClick);
            Assert.NotNull(island.oldTips);
            Tap(Obstacle(id));
            Assert.True(StartWorld.Wait(() => island.GetActiveObstacleInfo(id) == null && !island.lockAction), id + " was never cleared");
            StartWorld.Pump(() => false, 60);
        }

        /// <summary>A stone dragged from the prop bar's first slot onto the ground (thrown at the hero), played until the throw ends.</summary>
        static void ThrowStone()
        {
            int stones = Client.Ins.SubBag.GetSubitemCount(104);
            TouchScreen.Drag(TouchScreen.Find(Menu + "SubisLandMainDialog(Clone)/Bottom/PropBar/Slot0"), TouchScreen.Find("SubislandMapMgr/clickBg"));
            Assert.True(StartWorld.Wait(() => Client.Ins.SubBag.GetSubitemCount(104) == stones - 1 && Client.Ins.SubIsland.characterState.currentState != CharacterFSM.State.Attack), "the throw never ended");
        }

        // A tap on the ground walks the hero there; the hero digs a bush (Soil) and chops a tree (CutDown) the
        // player taps twice, each costing its stamina and dropping its items into the bag; the rock's stone thrown, with
        // too little stamina the next tap opens the stamina shop; the ad chest's video never finishes, so the chest
        // stays. Kept after a restart.
        [Fact]
        public void ExploreDigChopAndTheAdChest()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            // The HUD's counters show the player's coins and diamonds.
            Assert.Equal(Client.Ins.Player.Coin.ToString(), TouchScreen.Find(Menu + "SubisLandMainDialog(Clone)/coins/text_Coin").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(Client.Ins.Player.Diamond.ToString(), TouchScreen.Find(Menu + "SubisLandMainDialog(Clone)/Dimonds/text_Diamond").GetComponent<UnityEngine.UI.Text>().text);
            var island = Client.Ins.SubIsland;
            var bag = Client.Ins.SubBag;
            int stamina = Client.Ins.SubPlayer.GetStamina(), grass = bag.GetSubitemCount(101), wood = bag.GetSubitemCount(103);
            var events = new System.Collections.Generic.List<string>();
            island.characterState.fsm.OnSoilEnter += o => events.Add("Soil");
            island.characterState.fsm.OnCutDownEnter += o => events.Add("CutDown");
            Vector3 from = Hero.Ins.transform.position;
            Tap("SubislandMapMgr/clickBg");
            Assert.True(StartWorld.Wait(() => Hero.Ins.transform.position != from && !island.lockAction), "the hero never walked");

            Clear("bush1");
            Assert.Equal(new[] { "Soil" }, events);
            Assert.Equal(stamina - 2, Client.Ins.SubPlayer.GetStamina());
            Assert.Equal(grass + 2, bag.GetSubitemCount(101));
            Assert.Contains("bush1", island.RemovedObstacleInfos.Keys);

            Clear("tree1");
            Assert.Equal(new[] { "Soil", "CutDown" }, events);
            Assert.Equal(stamina - 5, Client.Ins.SubPlayer.GetStamina());
            Assert.Equal(wood + 2, bag.GetSubitemCount(103));
            Clear("rock1");
            ThrowStone();

            // Too little stamina for the other bush: the stamina shop, not the hero.
            Client.Ins.SubPlayer.SpendEnergy(Client.Ins.SubPlayer.GetStamina() - 1);
            Tap(Obstacle("bush2"));
            Tap(Obstacle("bush2"));
            Assert.True(StartWorld.Wait(() => SubPhysicalShopDialog.Ins != null), "no stamina shop");
            Assert.False(island.lockAction);
            Assert.NotNull(island.GetActiveObstacleInfo("bush2"));
            UIMod<ModMenu>.Ins.Back(true);

            // The ad chest: the video never finishes, the chest stays.
            Tap(Obstacle("adchest1"));
            Assert.True(StartWorld.Wait(() => SubAdTreasureDialog.Ins != null), "no ad chest dialog");
            Tap(Menu + "SubAdTreasureDialog(Clone)/BtnWatch");
            Tap(Menu + "SubAdTreasureDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => SubAdTreasureDialog.Ins == null));
            Assert.NotNull(island.GetActiveObstacleInfo("adchest1"));

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.Null(Client.Ins.SubIsland.GetActiveObstacleInfo("bush1"));
            Assert.Null(Client.Ins.SubIsland.GetActiveObstacleInfo("tree1"));
            Assert.Equal(grass + 2, Client.Ins.SubBag.GetSubitemCount(101));
        }

        // The rock's stone thrown, a tap on the broken hut opens its repair; short of wood the repair is refused
        // and nothing is spent; with the tree's wood it spends the materials and the hut stands. Kept after a restart.
        [Fact]
        public void RepairABuilding()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            var island = Client.Ins.SubIsland;
            var bag = Client.Ins.SubBag;
            int branches = bag.GetSubitemCount(102);
            Clear("rock1");
            ThrowStone();

            Tap(Obstacle("hut1"));
            Assert.True(StartWorld.Wait(() => BuildRepairDialog.Ins != null && !island.lockClick), "no repair dialog");
            StartWorld.Pump(() => false, 10);
            Assert.Equal(0, BuildRepairDialog.Ins.buildBtnState.nowState);
            Tap(Menu + "BuildRepairDialog(Clone)/Content/Upgrade/BtnRebuild/Short");
            Assert.True(StartWorld.Wait(() => BuildRepairDialog.Ins == null && !island.lockClick));
            Assert.Equal(2001, island.GetObstacleInfo("hut1").Data.ID);
            Assert.Equal(branches, bag.GetSubitemCount(102));

            Clear("tree1");
            branches = bag.GetSubitemCount(102);
            Tap(Obstacle("hut1"));
            Assert.True(StartWorld.Wait(() => BuildRepairDialog.Ins != null && !island.lockClick), "no repair dialog");
            StartWorld.Pump(() => false, 10);
            Assert.Equal(1, BuildRepairDialog.Ins.buildBtnState.nowState);
            Tap(Menu + "BuildRepairDialog(Clone)/Content/Upgrade/BtnRebuild/BtnRebuild(1)");
            Assert.True(StartWorld.Wait(() => island.GetObstacleInfo("hut1").Data.ID == 2002), "the hut was never repaired");
            Assert.Equal(0, bag.GetSubitemCount(103));
            Assert.Equal(branches - 3, bag.GetSubitemCount(102));
            Assert.Equal(2002, island.UpgradedBuild["hut1"]);

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.Equal(2002, Client.Ins.SubIsland.GetObstacleInfo("hut1").Data.ID);
        }

        // The HUD's stamina opens the island's stamina shop; the single pack spends the diamonds on
        // stamina; the group then costs more diamonds than are left and the diamond shop opens instead.
        // Kept after a restart.
        [Fact]
        public void BuyStamina()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            int stamina = Client.Ins.SubPlayer.GetStamina(), diamonds = Client.Ins.Player.Diamond;
            Tap(Menu + "SubisLandMainDialog(Clone)/energy");
            Assert.True(StartWorld.Wait(() => SubPhysicalShopDialog.Ins != null), "no stamina shop");
            Assert.Equal((diamonds / 2).ToString(), SubPhysicalShopDialog.Ins.Single_TxtNum.text);

            Tap(Menu + "SubPhysicalShopDialog(Clone)/Single_BtnBuy");
            Assert.True(StartWorld.Wait(() => Client.Ins.SubPlayer.GetStamina() == stamina + diamonds / 2), "no stamina bought");
            Assert.Equal(diamonds % 2, Client.Ins.Player.Diamond);
            Assert.Equal((diamonds % 2).ToString(), TouchScreen.Find(Menu + "SubisLandMainDialog(Clone)/Dimonds/text_Diamond").GetComponent<UnityEngine.UI.Text>().text);

            Tap(Menu + "SubPhysicalShopDialog(Clone)/Group_Btn_Bg");
            Assert.True(StartWorld.Wait(() => DiamondShopDialog.Ins != null), "no diamond shop");
            Assert.Equal(stamina + diamonds / 2, Client.Ins.SubPlayer.GetStamina());
            Assert.Equal(0, Client.Ins.SubStamina.ThisWeekBuyGroupTime);

            Restart();
            Assert.Equal(diamonds % 2, Client.Ins.Player.Diamond);
            Assert.Equal(stamina + diamonds / 2, Client.Ins.SubPlayer.GetStamina());
        }

        // The story's task shows in the island's list; its detail opens from it; clearing two bushes
        // and gathering two wood ends it, its reward dialog gives coins and grass, and the task is done.
        [Fact]
        public void SideTaskDoneAndRewarded()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            var tasks = Client.Ins.SubTask;
            Assert.Single(tasks.ViceTaskinfos);
            Assert.Equal(1, tasks.ViceTaskinfos[0].ID);
            Tap(Menu + "SubisLandMainDialog(Clone)/Root/Left/TaskUI/Scorll/ViewPort/Content/Scorll_CellGroupPrefab(Clone)/TaskItem(Clone)");
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins != null), "no task detail");
            StartWorld.Pump(() => false, 60);
            Tap(Menu + "SubTaskDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins == null));

            long coins = Client.Ins.Player.Coin;
            Clear("bush1");
            Clear("bush2");
            Assert.NotEqual(TaskState.Completed, tasks.GetTaskInfo(1).State);
            Clear("tree1");
            Assert.Equal(TaskState.Completed, tasks.GetTaskInfo(1).State);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "TaskRewardDialog(Clone)/btnClose") != null), "no reward dialog");
            StartWorld.Pump(() => false, 30);
            int grass = Client.Ins.SubBag.GetSubitemCount(101);
            Tap(Menu + "TaskRewardDialog(Clone)/btnClose");
            Assert.True(StartWorld.Wait(() => tasks.TaskHasDone(1)), "the task was never rewarded");
            StartWorld.Pump(() => false, 100);
            Assert.Equal(grass + 5, Client.Ins.SubBag.GetSubitemCount(101));
            Assert.True(Client.Ins.Player.Coin >= coins + 50);
        }

        // The stage map's shop button opens the trade shop; an offer whose items the bag lacks is refused; one
        // the bag holds spends them, gives its stamina and shows as exchanged. Kept after a restart.
        [Fact]
        public void TradeShopExchange()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            Tap(Menu + "SubisLandMainDialog(Clone)/Root/BottonManager/Map");
            Tap(Menu + "SubLevelDialog(Clone)/BtnShop");
            Assert.True(StartWorld.Wait(() => SubisLandShopDialog.Ins != null), "no trade shop");
            StartWorld.Pump(() => false, 30);
            var offers = Client.Ins.SubExShopItem.SubExItemInfos;
            Assert.Equal(3, offers.Count);
            const string rows = Menu + "SubisLandShopDialog(Clone)/shopContent/SubLandShopItem(Clone)#";
            var bag = Client.Ins.SubBag;
            int grass = bag.GetSubitemCount(101), worms = bag.GetSubitemCount(5001);

            // The second offer asks for shells the bag lacks.
            Tap(rows + "1/ExchangBtn");
            Assert.Contains("You don't have the items for this exchange.", TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Assert.False(offers[1].IsExchange);
            Assert.Equal(grass, bag.GetSubitemCount(101));

            // The first: two grass, two branches and a worm for stamina.
            Tap(rows + "0/ExchangBtn");
            Assert.True(offers[0].IsExchange);
            Assert.Equal(grass - 2, bag.GetSubitemCount(101));
            Assert.Equal(worms - 1, bag.GetSubitemCount(5001));
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "GetItemDialog(Clone)/BtnTake") != null), "no reward shown");
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "GetItemDialog(Clone)/BtnTake");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(rows + "0/ExchangedBtn") != null));
            Tap(Menu + "SubisLandShopDialog(Clone)/BtnClose");
            Assert.True(StartWorld.Wait(() => SubisLandShopDialog.Ins == null));

            LeaveIslandAndRestart();
            Assert.True(Client.Ins.SubExShopItem.SubExItemInfos[0].IsExchange);
            Assert.Equal(grass - 2, Client.Ins.SubBag.GetSubitemCount(101));
        }

        // The side task's pickaxe and torch go to the bag and the prop bar's first slots; the HUD's bag lists the
        // resources with their amounts (the props, on the bar, in neither tab); grass dragged onto the bar stays out
        // of it. The torch dragged from the bar onto the hut (nothing there to burn) is not used; onto the rock, the
        // hero burns it down for the torch. Kept after a restart.
        [Fact]
        public void BagAndThePropBar()
        {
            FinishFirstSideTask();
            var island = Client.Ins.SubIsland;
            var bag = Client.Ins.SubBag;
            Assert.True(StartWorld.Wait(() => bag.GetSubitemCount(3002) == 1), "no pickaxe from the task");
            Assert.Equal(3002, island.CurPropList[0].Data.Id);

            const string dialog = Menu + "SubPackageDialog(Clone)/";
            Tap(Menu + "SubisLandMainDialog(Clone)/bag");
            Assert.True(StartWorld.Wait(() => PackageDialog.Ins != null), "no bag");
            StartWorld.Pump(() => false, 30);
            var cellOf = new System.Collections.Generic.Dictionary<int, PackageItem>();
            foreach (PackageItem cell in PackageDialog.Ins.GetComponentsInChildren<PackageItem>(true))
            {
                cellOf[cell.SubItemData.Id] = cell;
            }
            Assert.Equal(bag.GetSubitemCount(101).ToString(), cellOf[101].txtNum.text);
            Assert.True(cellOf[101].gameObject.activeSelf);
            Assert.False(cellOf[3002].gameObject.activeSelf);
            Assert.Equal("1", PackageDialog.Ins.BagPropItems[0].TextCount.text);

            // Grass is no prop: dropped on the bar it goes nowhere.
            TouchScreen.Drag(cellOf[101].gameObject, TouchScreen.Find(dialog + "BagPropItems#0"));
            StartWorld.Wait(() => !TouchScreen.Busy);
            Assert.Equal(2, island.CurPropList.Count);
            Assert.Equal(3002, island.CurPropList[0].Data.Id);

            Tap(dialog + "propBtnState/Off");
            Assert.False(cellOf[101].gameObject.activeSelf);
            Assert.False(cellOf[3002].gameObject.activeSelf);
            Tap(dialog + "BtnClose");
            Assert.True(StartWorld.Wait(() => PackageDialog.Ins == null), "the bag never closed");

            // The side task's end opens the next story: its talk first.
            TalkThrough();
            // The torch, the bar's second slot, dragged onto the hut: the hut has no burning cost, so nothing is used.
            const string torch = Menu + "SubisLandMainDialog(Clone)/Bottom/PropBar/Slot1";
            Assert.Equal(105, island.CurPropList[1].Data.Id);
            Assert.Equal("1", TouchScreen.Find(torch).GetComponent<PropItem>().TextCount.text);
            int stones = bag.GetSubitemCount(104);
            TouchScreen.Drag(TouchScreen.Find(torch), TouchScreen.Find(Obstacle("hut1")));
            StartWorld.Wait(() => !TouchScreen.Busy);
            StartWorld.Pump(() => false, 60);
            Assert.False(island.lockAction);
            Assert.Equal(1, bag.GetSubitemCount(105));
            // Onto the rock: the hero burns it down for a torch, and its stones drop.
            TouchScreen.Drag(TouchScreen.Find(torch), TouchScreen.Find(Obstacle("rock1")));
            StartWorld.Wait(() => !TouchScreen.Busy);
            Assert.True(StartWorld.Wait(() => island.GetActiveObstacleInfo("rock1") == null && !island.lockAction), "the rock never burnt");
            StartWorld.Pump(() => false, 60);
            Assert.Equal(0, bag.GetSubitemCount(105));
            Assert.Equal(stones + 2, bag.GetSubitemCount(104));
            Assert.Equal("0", TouchScreen.Find(torch).GetComponent<PropItem>().TextCount.text);

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.Equal(3002, Client.Ins.SubIsland.CurPropList[0].Data.Id);
            Assert.Equal(1, Client.Ins.SubBag.GetSubitemCount(3002));
            Assert.Equal(105, Client.Ins.SubIsland.CurPropList[1].Data.Id);
            Assert.Equal(0, Client.Ins.SubBag.GetSubitemCount(105));
            Assert.Null(Client.Ins.SubIsland.GetActiveObstacleInfo("rock1"));
        }

        // The tree's wood opens fishing (story 210); the rock on the fishing spot cleared, the bubble shows;
        // the first tap gives the instructions, read to the last page; the next goes fishing. Casting with no bait chosen
        // is refused; a worm chosen on the wheel, the cast spends it and the stamina; the float kept in the safe zone
        // lands a fish; a second cast lands another. Kept after a restart.
        [Fact]
        public void FishingCatchAFish()
        {
            FinishFirstSideTask();
            var island = Client.Ins.SubIsland;
            var bag = Client.Ins.SubBag;
            TalkThrough();
            Assert.True(StartWorld.Wait(() => Client.Ins.SubPlayer.UnlockFishing), "fishing never opened");
            Assert.True(island.fishingBubble == null || !island.fishingBubble.gameObject.activeSelf);
            Clear("rock1");
            Assert.True(StartWorld.Wait(() => island.fishingBubble != null && island.fishingBubble.gameObject.activeSelf), "no fishing bubble");

            string bubble = TouchScreen.PathOf(island.fishingBubble.gameObject);
            Tap(bubble);
            const string guide = Menu + "SubFishingInstructionDialog(Clone)/";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide + "BtnRight") != null), "no instructions");
            Assert.Null(TouchScreen.Find(guide + "closeBtn"));
            Tap(guide + "BtnRight");
            Tap(guide + "BtnRight");
            Tap(guide + "closeBtn");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "SubFishingInstructionDialog(Clone)") == null), "the instructions never closed");

            Tap(bubble);
            const string dialog = Menu + "SubFishingDialog(Clone)/";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "startBtnObj/startFishBtn") != null), "no fishing");
            int worms = bag.GetSubitemCount(5001), stamina = Client.Ins.SubPlayer.GetStamina();
            Tap(dialog + "startBtnObj/startFishBtn");
            Assert.Contains(LocalizedUtil.T("FishingNoChoiceBaitTip"), TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Assert.Equal(worms, bag.GetSubitemCount(5001));

            Tap(dialog + "plusBtn");
            int slot = Client.Ins.SubFishing.GetBaitBtnIndexList()[0];
            Tap(dialog + "baitBtnParent/BaitBtn" + slot);
            Assert.Equal(5001, Client.Ins.SubFishing.currentBaitId);
            Tap(dialog + "startBtnObj/startFishBtn");
            Assert.Equal(worms - 1, bag.GetSubitemCount(5001));
            Assert.Equal(stamina - 5, Client.Ins.SubPlayer.GetStamina());
            Assert.True(StartWorld.Wait(() => Client.Ins.SubFishing.FishingStarted), "the fish never bit");

            // The player's finger holds the reel button (the start's `hold`, then `lift`) while the float is under the
            // safe zone's middle, and lifts above it, until the catch ends.
            void Reel()
            {
                var reel = TouchScreen.Find(dialog + "fishBtnObj/fishBtn");
                bool held = false;
                Assert.True(StartWorld.Wait(() =>
                {
                    var fishing = SubFishingDialog.Ins;
                    bool low = fishing.fishFloatSlider.value < (fishing.hitMinValue + fishing.hitMaxValue) / 2;
                    if (Client.Ins.SubFishing.FishingStarted && low != held)
                    {
                        held = low;
                        if (held)
                        {
                            TouchScreen.Hold(reel);
                        }
                        else
                        {
                            TouchScreen.Lift();
                        }
                    }
                    return !Client.Ins.SubFishing.FishingStarted;
                }), "the catch never ended");
                Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "GetFishDialog(Clone)/BtnTake") != null), "no fish caught");
                StartWorld.Pump(() => false, 45);
                Tap(Menu + "GetFishDialog(Clone)/BtnTake");
                Assert.True(StartWorld.Wait(() => TouchScreen.Find(dialog + "closeBtn") != null));
            }
            Reel();
            Assert.Equal(1, bag.GetSubitemCount(4101) + bag.GetSubitemCount(4102));
            // A second cast in the same visit, once the hero has pulled the first fish in.
            Assert.True(StartWorld.Wait(() => !island.fishingHero.gameObject.activeSelf), "the hero never pulled the fish in");
            Tap(dialog + "startBtnObj/startFishBtn");
            Assert.True(StartWorld.Wait(() => Client.Ins.SubFishing.FishingStarted), "no second cast");
            Reel();
            Assert.Equal(2, bag.GetSubitemCount(4101) + bag.GetSubitemCount(4102));
            Tap(dialog + "closeBtn");
            Assert.True(StartWorld.Wait(() => !SubFishingDialog.isShowing), "fishing never closed");

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.True(Client.Ins.SubPlayer.UnlockFishing);
            Assert.True(Client.Ins.SubPlayer.FishGuideEnd);
            Assert.Equal(worms - 2, Client.Ins.SubBag.GetSubitemCount(5001));
            Assert.Equal(2, Client.Ins.SubBag.GetSubitemCount(4101) + Client.Ins.SubBag.GetSubitemCount(4102));
            Assert.True(StartWorld.Wait(() => Client.Ins.SubIsland.fishingBubble != null && Client.Ins.SubIsland.fishingBubble.gameObject.activeSelf), "no fishing bubble after the restart");
        }

        // Stage 2's first story brings NPC 500001 with its satisfy bubble and opens side task 4; the NPC is there
        // again when the stage is loaded again; a tap on the bubble lists the items it takes; an item the bag lacks is
        // refused; two grass given raise its satisfaction to 10, which ends task 4, whose reward is taken: story 4 sees
        // the NPC off and passes stage 2. Kept after a restart.
        [Fact]
        public void NpcSatisfaction()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            // Stage 1 won (IslandGuidesLeadANewPlayer plays it to story 23).
            Client.Ins.SubPlayer.PassedStage = 1;
            EnterStage(2);
            TalkThrough();
            // Its two new tasks (3, then 4), each taken to the list.
            for (int i = 0; i < 2; i++)
            {
                CloseNewTask("the story opened no task");
                StartWorld.Pump(() => false, 60);
            }
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)") == null), "the new tasks never flew to the list");
            EnterStage(1);
            EnterStage(2);
            var island = Client.Ins.SubIsland;
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Npc500001(Clone)/bubbleManager/Satisfy") != null), "no NPC asking");
            // Task 3's goal, "Reach the place": its go button closes the detail and centres the view on the place.
            var reach = Array.Find(UnityEngine.Object.FindObjectsOfType<SubItemTaskUI>(), cell => cell.imgHead.sprite.name == "icon_11");
            Tap(TouchScreen.PathOf(reach.gameObject));
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins != null), "no task detail");
            StartWorld.Pump(() => false, 60);
            Assert.Contains("Reach the place", TouchScreen.Describe(SubTaskDialog.Ins.gameObject));
            Tap(Menu + "SubTaskDialog(Clone)/Content/Bottom/ItemTarget/Content/Right/Goto");
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins == null && TouchScreen.Describe(GameObject.Find("SubIslandCamera")).Contains("camera at (3, 4)")), "the go button never showed the place");

            Tap("Npc500001(Clone)/bubbleManager/Satisfy");
            const string dialog = Menu + "BuildSatisfyDialog(Clone)/";
            Assert.True(StartWorld.Wait(() => BuildSatisfyDialog.Ins != null), "no satisfaction dialog");
            StartWorld.Pump(() => false, 30);
            Assert.Equal("npc_500001", BuildSatisfyDialog.Ins.characterIcon.sprite.name);
            Assert.Equal("Snowman", BuildSatisfyDialog.Ins.title.text);
            var bag = Client.Ins.SubBag;
            var cells = BuildSatisfyDialog.Ins.content.GetComponentsInChildren<SubSatisfactionItem>();
            Assert.Equal(Client.Ins.SubItem.GetSatisfyItemIdList().Count, cells.Length);
            Assert.Equal(bag.GetSubitemCount(101).ToString(), cells[0].count.text);
            int grass = bag.GetSubitemCount(101), torches = bag.GetSubitemCount(105);
            Assert.Equal(0, torches);

            // The last cell holds none: refused.
            Tap(TouchScreen.PathOf(cells[cells.Length - 1].gameObject));
            Assert.Contains("You don't have enough of this to give.", TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Assert.Equal(0, island.GetNpcInfo(500001).Satisfaction);

            long coins = Client.Ins.Player.Coin;
            Tap(dialog + "content/SubSatisfactionItem(Clone)#0");
            Tap(dialog + "content/SubSatisfactionItem(Clone)#0");
            Assert.Equal(grass - 2, bag.GetSubitemCount(101));
            Assert.Equal(10, island.GetNpcInfo(500001).Satisfaction);
            Assert.Equal(TaskState.Completed, Client.Ins.SubTask.GetTaskInfo(4).State);
            StartWorld.Pump(() => false, 30);
            Tap(dialog + "BtnClose");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "TaskRewardDialog(Clone)/btnClose") != null), "no reward dialog");
            StartWorld.Pump(() => false, 30);
            int branches = bag.GetSubitemCount(102);
            Tap(Menu + "TaskRewardDialog(Clone)/btnClose");
            Assert.True(StartWorld.Wait(() => Client.Ins.SubTask.TaskHasDone(4)), "the task was never rewarded");
            StartWorld.Pump(() => false, 100);
            Assert.Equal(branches + 2, bag.GetSubitemCount(102));
            Assert.True(Client.Ins.Player.Coin >= coins + 30);
            Assert.True(StartWorld.Wait(() => Client.Ins.SubPlayer.PassedStage == 2 && TouchScreen.Find("Npc500001(Clone)") == null), "task 4 never passed stage 2");

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.Equal(2, Client.Ins.SubIsland.CurrentStage);
            Assert.Equal(2, Client.Ins.SubPlayer.PassedStage);
            Assert.True(Client.Ins.SubTask.TaskHasDone(4));
            Assert.Equal(grass - 2, Client.Ins.SubBag.GetSubitemCount(101));
            Assert.Equal(branches + 2, Client.Ins.SubBag.GetSubitemCount(102));
        }

        // A tap on the bonfire opens its workshop; charcoal dragged out of the bar onto a slot is queued for two
        // grass, twice; a third finds both slots taken and is refused; the first is finished at once (free the first
        // time); the dialog closed, the second made shows its bubble over the bonfire and a tap collects it. Kept after a
        // restart.
        [Fact]
        public void BonfireWorkshop()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            var island = Client.Ins.SubIsland;
            var bag = Client.Ins.SubBag;
            Tap(Obstacle("fire1"));
            const string dialog = Menu + "BuildOutputDialog(Clone)/";
            Assert.True(StartWorld.Wait(() => BuildOutputDialog.Ins != null && BuildOutputDialog.Ins.loadDone && TouchScreen.Find(dialog + "Bottom/ItemSelectPannel/Item0") != null), "no workshop");
            StartWorld.Pump(() => false, 30);
            int grass = bag.GetSubitemCount(101);
            // Short of grass, the product held shows its need with a search: no grass is to be had in view.
            bag.RemoveItem(101);
            TouchScreen.Hold(TouchScreen.Find(dialog + "Bottom/ItemSelectPannel/Item0"));
            StartWorld.Wait(() => !TouchScreen.Busy);
            Tap(dialog + "Bottom/ItemSelectPannel/Item0/SubBuildItemTip(Clone)/IconTr/SubBuildItemIcon(Clone)/SearchButton");
            TouchScreen.Lift();
            Assert.Contains(LocalizedUtil.T("UI_SUBBUILDITEMICON_SEARCHMATERIAL"), TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            bag.AddItem(101, grass);
            for (int i = 1; i <= 2; i++)
            {
                TouchScreen.Drag(TouchScreen.Find(dialog + "Bottom/ItemSelectPannel/Item0"), TouchScreen.Find(dialog + "Content (1)/ProductList/Product0"));
                StartWorld.Wait(() => !TouchScreen.Busy);
                StartWorld.Pump(() => false, 30);
                Assert.Equal(i, island.ProduceQueue.Count);
                Assert.Equal(grass - 2 * i, bag.GetSubitemCount(101));
            }
            TouchScreen.Drag(TouchScreen.Find(dialog + "Bottom/ItemSelectPannel/Item0"), TouchScreen.Find(dialog + "Content (1)/ProductList/Product0"));
            StartWorld.Wait(() => !TouchScreen.Busy);
            Assert.Contains("No free slot: wait for one to finish.", TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Assert.Equal(2, island.ProduceQueue.Count);
            Assert.Equal(grass - 4, bag.GetSubitemCount(101));
            // The first made is finished at once, free the first time; the second is made while the dialog is closed.
            Tap(dialog + "Content (1)/ProductList/Product0/ForceDoneBtn");
            Assert.True(StartWorld.Wait(() => bag.GetSubitemCount(201) == 1), "the first charcoal was never finished");
            StartWorld.Pump(() => false, 90);
            Tap(dialog + "BtnClose");
            Assert.True(StartWorld.Wait(() => BuildOutputDialog.Ins == null), "the workshop never closed");
            Assert.True(StartWorld.Wait(() => island.buildOutputBubbles.TryGetValue("fire1", out var b) && b != null && b.gameObject.activeInHierarchy), "no charcoal made");
            Tap(TouchScreen.PathOf(island.buildOutputBubbles["fire1"].gameObject));
            Assert.True(StartWorld.Wait(() => bag.GetSubitemCount(201) == 2), "the charcoal was never collected");
            StartWorld.Pump(() => false, 60);

            LeaveIslandAndRestart();
            Assert.Equal(2, Client.Ins.SubBag.GetSubitemCount(201));
            Assert.Equal(grass - 4, Client.Ins.SubBag.GetSubitemCount(101));
        }

        // The island's stories as a player meets them: stage 1's first start runs story 1 (talk, camera, task 1,
        // items); the rock broken runs story 5 (worms found under it, given without a dialog). Kept after a restart.
        [Fact]
        public void StoriesOnStartAndOnABrokenObstacle()
        {
            BootPastTutorial();
            GoToIsland();
            var stories = Client.Ins.SubStory;
            Assert.False(stories.GetStory(1).HasDone);
            PassFirstStory();
            Assert.True(stories.GetStory(1).HasDone);
            Assert.False(stories.GetStory(5).HasDone);
            int worms = Client.Ins.SubBag.GetSubitemCount(5001);
            Clear("rock1");
            Assert.True(StartWorld.Wait(() => stories.GetStory(5).HasDone), "the rock's story never ran");
            Assert.Equal(worms + 2, Client.Ins.SubBag.GetSubitemCount(5001));
            Assert.Null(TouchScreen.Find(Menu + "GetItemDialog(Clone)"));

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.True(Client.Ins.SubStory.GetStory(1).HasDone);
            Assert.True(Client.Ins.SubStory.GetStory(5).HasDone);
            Assert.Equal(worms + 2, Client.Ins.SubBag.GetSubitemCount(5001));
        }

        // A new player's first story ends its talk with guide 1, which spotlights the first bush: the first tap
        // on the guide shows the bush's cost, the second sends the hero to clear it, and the guide ends; then the story's
        // task is shown; guides 2-11 follow (below). Kept after a restart (no guide comes back).
        [Fact]
        public void IslandGuidesLeadANewPlayer()
        {
            BootPastTutorial(true);
            GoToIsland();
            var island = Client.Ins.SubIsland;
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "GetItemDialog(Clone)/BtnTake") != null), "the story gave nothing");
            Tap(Menu + "GetItemDialog(Clone)/BtnTake");
            const string guide = Menu + "SubGuideDialog(Clone)/guideClick";
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null), "no guide");
            Assert.Equal(1, Client.Ins.SubGuide.inProcessingGuideId);
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "501"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.Equal("bush1", island.lastClick);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null), "no second tip");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "502"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.GetActiveObstacleInfo("bush1") == null && Client.Ins.SubGuide.inProcessingGuideId == 0), "the guide never ended");
            Assert.True(Client.Ins.SubGuide[1].HasDone);
            Assert.Equal(2, Client.Ins.SubGuide.currentGuideId);
            // Under the guide, the story's task.
            CloseNewTask("the story opened no task");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)") == null), "the new task never flew to the list");

            // The player chops the tree at once: its wood (the hut's last material) runs story 210, whose talk (chat
            // 11043) starts guide 2 on the hut, still broken: a tap on the guide opens its repair, a second repairs it.
            Clear("tree1");
            Assert.Equal(2001, island.GetObstacleInfo("hut1").Data.ID);
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null), "no guide 2");
            Assert.Equal(2, Client.Ins.SubGuide.inProcessingGuideId);
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "503"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => BuildRepairDialog.Ins != null && TouchScreen.Find(guide) != null), "no repair tip");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "504"), SubGuideDialog.Ins.content.text);
            StartWorld.Pump(() => false, 30);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.GetObstacleInfo("hut1").Data.ID == 2002 && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 2 never ended");
            Assert.True(Client.Ins.SubGuide[2].HasDone);

            // Guide 2's end gives task 102; its notice closed, guide 3 leads from the task list to the task's way
            // to its bush (the camera goes there and shows its cost), and a tap on the guide sends the hero.
            CloseNewTask("guide 2 gave no task");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null), "no guide 3");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "505"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins != null && TouchScreen.Find(guide) != null), "no tip on the task's way");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins == null && TouchScreen.Find(guide) != null), "no tip on the bush");
            Assert.Equal("bush3", island.lastClick);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.GetActiveObstacleInfo("bush3") == null && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 3 never ended");
            Assert.True(Client.Ins.SubGuide[3].HasDone);

            // The bush cleared, story 7's talk (chat 11045) starts guide 4: the task again, its second target's way to
            // the broken bonfire, the bonfire, its repair; the bonfire stands and task 102 is done.
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 4), "no guide 4");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins != null && TouchScreen.Find(guide) != null), "no tip on the second target's way");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => SubTaskDialog.Ins == null && TouchScreen.Find(guide) != null), "no tip on the bonfire");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "510"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => BuildRepairDialog.Ins != null && TouchScreen.Find(guide) != null), "no repair tip");
            StartWorld.Pump(() => false, 30);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.GetObstacleInfo("fire2").Data.ID == 3001 && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 4 never ended");
            Assert.True(Client.Ins.SubGuide[4].HasDone);
            Assert.Equal(TaskState.Completed, Client.Ins.SubTask.GetTaskInfo(102).State);
            // Task 1 (its second bush was guide 3's) is done too: its reward taken, story 2's talk.
            TakeReward("task 1");
            TalkThrough();

            // Task 102's reward taken, story 8 gives task 103 (charcoal), whose notice closed starts guide 5 at the new
            // bonfire: its workshop, grass dragged onto a slot, the first made finished free, a second one queued.
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "TaskRewardDialog(Clone)/btnClose") != null), "no reward dialog");
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "TaskRewardDialog(Clone)/btnClose");
            CloseNewTask("task 102 gave no task");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 5), "no guide 5");
            Tap(guide);
            const string slot = Menu + "BuildOutputDialog(Clone)/Content (1)/ProductList/Product0";
            Assert.True(StartWorld.Wait(() => BuildOutputDialog.Ins != null && BuildOutputDialog.Ins.loadDone && TouchScreen.Find(guide) != null), "no workshop tip");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "511"), SubGuideDialog.Ins.content.text);
            TouchScreen.Drag(TouchScreen.Find(guide), TouchScreen.Find(slot));
            Assert.True(StartWorld.Wait(() => island.ProduceQueue.Count == 1 && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "513")), "nothing made " + island.ProduceQueue.Count + SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.ProduceQueue.Count == 0 && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "512")), "the first was never finished");
            TouchScreen.Drag(TouchScreen.Find(guide), TouchScreen.Find(slot));
            Assert.True(StartWorld.Wait(() => island.ProduceQueue.Count == 1 && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 5 never ended");
            Assert.True(Client.Ins.SubGuide[5].HasDone);

            // Task 103's reward taken, story 9 gives task 105: guide 6 lays a torch over the prop bar, dragged onto the
            // thorns (Land2Build 124) the hero burns them.
            TakeRewardAndTask("task 103");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 6), "no guide 6");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "522"), SubGuideDialog.Ins.content.text);
            TouchScreen.Drag(TouchScreen.Find(Menu + "SubGuideDialog(Clone)/tempObjParent/FakePackageItemForGuide(Clone)"), TouchScreen.Find(Obstacle("thorn1")));
            Assert.True(StartWorld.Wait(() => island.GetActiveObstacleInfo("thorn1") == null && Client.Ins.SubGuide.inProcessingGuideId == 0 && !island.lockAction), "guide 6 never ended");
            Assert.True(Client.Ins.SubGuide[6].HasDone);
            Assert.Equal(0, Client.Ins.SubBag.GetSubitemCount(105));

            // Task 105's reward taken, story 10 gives task 104 (the bush behind the thorns); its reward taken, guide 7
            // shows the tree beyond: a tap on the guide taps the tree (its cost shows), a second ends the guide.
            TakeRewardAndTask("task 105");
            Clear("bush4");
            TakeReward("task 104");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 7), "no guide 7");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "508"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.Equal("tree2", island.lastClick);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "509")), "no second tip on the tree");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 7 never ended");
            Assert.True(Client.Ins.SubGuide[7].HasDone);

            // Guide 7's end runs story 11: the camera goes north to the shallow at (-5,12) and gives task 113 (fill it);
            // guide 8 spotlights the stones task 104 gave, on the prop bar: dragged onto the shallow, they fill it.
            CloseNewTask("guide 7 gave no task");
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 8), "no guide 8");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "507"), SubGuideDialog.Ins.content.text);
            Assert.Equal(2, Client.Ins.SubBag.GetSubitemCount(104));
            TouchScreen.Drag(TouchScreen.Find(guide), TouchScreen.Find(Obstacle("shallow1")));
            Assert.True(StartWorld.Wait(() => island.GetObstacleInfo("shallow1").Data.ID == 131 && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 8 never ended");
            Assert.True(Client.Ins.SubGuide[8].HasDone);
            Assert.Equal(0, Client.Ins.SubBag.GetSubitemCount(104));
            Assert.Equal(0, Client.Ins.SubPlayer.PassedStage);
            TakeReward("task 113");

            // Task 113's reward taken, story 23's talk; its end starts guide 9: the map button, the stage map's talk
            // (chat 119), the map's way back.
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 9), "no guide 9");
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "515"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => ChooseLevelsDialog.Ins != null), "no stage map");
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "516")), "no tip on the way back");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => ChooseLevelsDialog.Ins == null && Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 9 never ended");
            Assert.True(Client.Ins.SubGuide[9].HasDone);
            Assert.Equal(1, Client.Ins.SubPlayer.PassedStage);

            // Stage 2, passed by story 4 once its islander's wish is met (task 4), then stage 3, whose first story gives a
            // torch and ends with chat 11319: guide 10 at the bonfire, its workshop's upgrade, short of logs; the torch
            // dragged onto the dead tree burns it for six logs, which start guide 11: the bonfire again, its upgrade; its
            // end runs story 32, which passes stage 3.
            EnterStage(2);
            TalkThrough();
            for (int i = 0; i < 2; i++)
            {
                CloseNewTask("stage 2 opened no task");
                StartWorld.Pump(() => false, 60);
            }
            Assert.True(StartWorld.Wait(() => TouchScreen.Find("Npc500001(Clone)/bubbleManager/Satisfy") != null), "no NPC asking");
            Tap("Npc500001(Clone)/bubbleManager/Satisfy");
            Assert.True(StartWorld.Wait(() => BuildSatisfyDialog.Ins != null), "no satisfaction dialog");
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "BuildSatisfyDialog(Clone)/content/SubSatisfactionItem(Clone)#0");
            Tap(Menu + "BuildSatisfyDialog(Clone)/content/SubSatisfactionItem(Clone)#0");
            Tap(Menu + "BuildSatisfyDialog(Clone)/BtnClose");
            TakeReward("task 4");
            Assert.True(StartWorld.Wait(() => Client.Ins.SubPlayer.PassedStage == 2 && TouchScreen.Find("Npc500001(Clone)") == null), "task 4 never passed stage 2");
            EnterStage(3);
            island = Client.Ins.SubIsland;
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "GetItemDialog(Clone)/BtnTake") != null), "stage 3's story gave nothing");
            Tap(Menu + "GetItemDialog(Clone)/BtnTake");
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && Client.Ins.SubGuide.inProcessingGuideId == 10), "no guide 10");
            Assert.Equal(2, Client.Ins.SubPlayer.PassedStage);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => BuildOutputDialog.Ins != null && BuildOutputDialog.Ins.loadDone && SubGuideDialog.Ins != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "520")), "no tip on the upgrade");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "517")), "no tip on the logs");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "518")), "no tip on the dead tree");
            TouchScreen.Drag(TouchScreen.Find(guide), TouchScreen.Find(Obstacle("095104")));
            Assert.True(StartWorld.Wait(() => Client.Ins.SubGuide.inProcessingGuideId == 11 && TouchScreen.Find(guide) != null), "no guide 11");
            Assert.True(Client.Ins.SubGuide[10].HasDone);
            Assert.Equal(6, Client.Ins.SubBag.GetSubitemCount(112));
            Assert.Equal(LocalizedUtil.T(SubGuide.ContentKeyPrefix + "519"), SubGuideDialog.Ins.content.text);
            Tap(guide);
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "510")), "no tip on the bonfire");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => BuildOutputDialog.Ins != null && BuildOutputDialog.Ins.loadDone && SubGuideDialog.Ins != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "520")), "no tip on the upgrade");
            Tap(guide);
            Assert.True(StartWorld.Wait(() => island.stageBonfireInfo.superBonfireLevel == 1 && TouchScreen.Find(guide) != null && SubGuideDialog.Ins.content.text == LocalizedUtil.T(SubGuide.ContentKeyPrefix + "521")), "the bonfire never grew");
            Assert.Equal(0, Client.Ins.SubBag.GetSubitemCount(112));
            Tap(guide);
            Assert.True(StartWorld.Wait(() => Client.Ins.SubGuide.inProcessingGuideId == 0), "guide 11 never ended");
            Assert.True(Client.Ins.SubGuide[11].HasDone);
            Assert.True(StartWorld.Wait(() => Client.Ins.SubPlayer.PassedStage == 3), "guide 11's end never passed stage 3");

            LeaveIslandAndRestart();
            GoToIsland();
            Assert.True(Client.Ins.SubGuide[11].HasDone);
            Assert.Equal(1, Client.Ins.SubIsland.stageBonfireInfo.superBonfireLevel);
            Assert.Equal(3, Client.Ins.SubPlayer.PassedStage);
            StartWorld.Pump(() => false, 60);
            Assert.Null(TouchScreen.Find(Menu + "SubGuideDialog(Clone)"));
            EnterStage(1);
            Assert.True(Client.Ins.SubGuide[9].HasDone);
            Assert.Equal(131, Client.Ins.SubIsland.GetObstacleInfo("shallow1").Data.ID);
            Assert.Equal(2002, Client.Ins.SubIsland.GetObstacleInfo("hut1").Data.ID);
            StartWorld.Pump(() => false, 60);
            Assert.Null(TouchScreen.Find(Menu + "SubGuideDialog(Clone)"));
        }

        /// <summary>The stage map's tag of the stage, its detail's way in, until the stage shows.</summary>
        static void EnterStage(int stage)
        {
            Tap(Menu + "SubisLandMainDialog(Clone)/Root/BottonManager/Map");
            Tap(Menu + "SubLevelDialog(Clone)/Tags#" + (stage - 1));
            Tap(Menu + "SubStageDetailDialog(Clone)/BtnEnter");
            Assert.True(StartWorld.Wait(() => SubisLandMainDialog.Ins != null && Client.Ins.SubIsland.loadMapDone && Client.Ins.SubIsland.CurrentStage == stage), "stage " + stage + " never showed");
        }

        /// <summary>A done task's reward dialog closed.</summary>
        static void TakeReward(string what)
        {
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "TaskRewardDialog(Clone)/btnClose") != null), "no reward for " + what);
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "TaskRewardDialog(Clone)/btnClose");
        }

        /// <summary>The notice of a task the story gives, closed (its failure message when none comes).</summary>
        static void CloseNewTask(string none)
        {
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "AddTaskDialog(Clone)/btnClose") != null), none);
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "AddTaskDialog(Clone)/btnClose");
        }

        /// <summary>A done task's reward dialog closed, then the notice of the task the story gives.</summary>
        static void TakeRewardAndTask(string what)
        {
            TakeReward(what);
            CloseNewTask(what + " gave no task");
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
            Assert.True(StartWorld.Wait(() => MainDialog.Ins != null && GameManager.Ins != null), "the main island never showed again");
        }

        /// <summary>A restart of the start with the same data folder, to the main screen.</summary>
        static void Restart()
        {
            string install = System.IO.Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            StartWorld.Boot(install);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed again");
        }

        /// <summary>The island's way home, then a restart.</summary>
        static void LeaveIslandAndRestart()
        {
            BackToMainIsland(Menu + "SubisLandMainDialog(Clone)/Top/BtnHome");
            Restart();
        }

        /// <summary>Past the tutorial to the island's first stage, its story passed and side task 1 done (the two
        /// bushes and the tree cleared), its reward dialog closed.</summary>
        static void FinishFirstSideTask()
        {
            BootPastTutorial();
            GoToIsland();
            PassFirstStory();
            Clear("bush1");
            Clear("bush2");
            Clear("tree1");
            // The tree's wood runs story 210 (its talk, then fishing opens).
            TalkThrough();
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Menu + "TaskRewardDialog(Clone)/btnClose") != null), "no reward dialog");
            StartWorld.Pump(() => false, 30);
            Tap(Menu + "TaskRewardDialog(Clone)/btnClose");
        }

        // The main screen's island button takes the player to the side island's last stage; its first
        // story does not pass stage 1, so the stage map refuses stage 2; stage 1 won, it refuses stage 3, opens stage 2
        // and travels there; the way home leaves, and the stage is kept on the server and after a restart.
        [Fact]
        public void TravelChooseAStageAndReturn()
        {
            BootPastTutorial();
            GoToIsland();
            Assert.Equal("SubIslandScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(1, Client.Ins.SubIsland.CurrentStage);
            PassFirstStory();
            Assert.True(Client.Ins.SubStory.GetStory(1).HasDone);
            Assert.Equal(0, Client.Ins.SubPlayer.PassedStage);

            Tap(Menu + "SubisLandMainDialog(Clone)/Root/BottonManager/Map");
            Tap(Menu + "SubLevelDialog(Clone)/Tags#1");
            Assert.Null(SubStageDetailDialog.Ins);
            Assert.Contains("Finish the stage before this one first.", TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Tap(Menu + "SubLevelDialog(Clone)/Content/Btn/Back");
            // Stage 1 won (IslandGuidesLeadANewPlayer plays it to story 23).
            Client.Ins.SubPlayer.PassedStage = 1;
            Tap(Menu + "SubisLandMainDialog(Clone)/Root/BottonManager/Map");
            Tap(Menu + "SubLevelDialog(Clone)/Tags#2");
            Assert.Null(SubStageDetailDialog.Ins);
            Assert.Contains("Finish the stage before this one first.", TouchScreen.Describe(GameObject.Find("Canvas/ModTip")));
            Tap(Menu + "SubLevelDialog(Clone)/Tags#1");
            Assert.True(SubStageDetailDialog.Ins != null, "stage 2 showed no detail");
            Tap(Menu + "SubStageDetailDialog(Clone)/BtnEnter");
            Assert.True(StartWorld.Wait(() => SubisLandMainDialog.Ins != null && Client.Ins.SubIsland.loadMapDone && Client.Ins.SubIsland.CurrentStage == 2), "stage 2 never showed");
            Assert.Equal(2, Client.Ins.SubPlayer.LastEnterStage);
            Assert.True(Client.Ins.SubIsland.ObstacleBaseDic.ContainsKey("tree1"));

            BackToMainIsland(Menu + "SubisLandMainDialog(Clone)/Top/BtnHome");
            Assert.True(StartWorld.Wait(() => ServerSubPlayer()?.LastEnterStage == 2, 1f), "the stage never reached the server");
            Assert.Equal(1, ServerSubPlayer().PassedStage);

            Restart();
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
