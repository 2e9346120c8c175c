// Stand-in for the game's Unity scenes (engine scenes are not written): the root objects each scene holds
// that no code creates, by the component type names the code looks up. Singletons of the first scene sit
// under its nodes (which DontDestroyOnLoad keeps across scene loads).
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        public const string First = "InitialScene";

        /// <summary>The board of TileScene: rows of GameManager.COLS grids, one per row of the GoodsMap table, grid i
        /// ("Row{i / COLS}/Grid{i}") at world (i % COLS, i / COLS) + Origin. The top row is a border of no cells (area 1 lies
        /// on the row below it), as the fill that frees an opened area's cells stops only at such cells.</summary>
        const int BoardRows = 21;

        /// <summary>Where grid 0 lies: the map is centred on the world's origin, as the camera's limits (SmoothFollow) and
        /// the floaters' end points (x 30 to 37, y -37 to -30, past the board's bottom right) take it.</summary>
        static readonly Vector3 Origin = new Vector3(-25f, -10f, 0f);

        /// <summary>Where the board's cell i lies in the world.</summary>
        static Vector3 CellPosition(int cell)
        {
            return new Vector3(cell % Game.GameManager.COLS, cell / Game.GameManager.COLS, 0f) + Origin;
        }

        /// <summary>The areas past the first that the map shows a lock marker for (areas 1-11 of Data.json's MapLockCond;
        /// area 11 only stands locked past area 10, whose fog starts the VIP guide).</summary>
        const int LockedAreas = 11;

        static readonly FieldInfo GridIndex = typeof(Game.GridInfo).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void Register()
        {
            EngineHost.RegisterScene(First, () =>
            {
                GameObject utility = Spawn("Scenes/InitialScene/UtilityNode", null);
                Child(utility, "Utility", "GameClient.Utility");
                Child(utility, "CommonUIPool", "Poolings.CommonUIPool");
                // The UI root is named "Canvas": the code finds it by that name (PackageItem, the island guides' paths).
                GameObject canvas = EngineHost.Build("Canvas", "Game.CanvasNode");
                GameObject manager = EngineHost.Build("ManagerNode", "Game.ManagerNode");
                Child(manager, "AudioManager", "UI.AudioManager");
                // The flying icon the effects pool clones is an image that fades (its pool a canvas of its own).
                // The word that rises where something is collected on an island: an icon and its amount; the picture of a
                // piece that flies from the reward basket to its cell.
                Child(manager, "EffectManager", "FX.EffectManager", "UIPool: FX.UICanvasPool UnityEngine.Canvas", "UIPool/itemImg: UnityEngine.UI.Image UnityEngine.CanvasGroup",
                    "islandObjectPool/CollecetTipItem3D: FX.CollectTipItem3D", "islandObjectPool/RewardItem: UnityEngine.SpriteRenderer");
                Child(manager, "EffectManager3D", "FX.EffectManager3D");
                Child(manager, "TipsManager", "TipsManager");
                EngineHost.Build("CameraNode", "Game.CameraNode");
                EngineHost.Build("HotUpdate", "GameClient.HotUpdate");
                // The four dialog stacks, later ones drawn over earlier ones.
                // ModMenu's loading cover is not one of its children: the board takes taps only while MainDialog is its one child.
                // ModMenu stands where the island guides' paths find its dialogs: Canvas/GameArea/SafeArea/Menu/Group.
                Child(Child(Child(Child(canvas, "GameArea"), "SafeArea"), "Menu"), "Group", "UI.ModMenu", "goLoading = null");
                Child(canvas, "ModTask", "ModTask");
                Child(canvas, "ModJumpGuide", "UI.ModJumpGuide");
                Child(canvas, "ModTip", "UI.ModTip");
            });
            EngineHost.RegisterScene("TileScene", () =>
            {
                var manager = EngineHost.Build("GameManager", "Game.GameManager").GetComponent<Game.GameManager>();
                // What the player has picked is set at play, not held by the scene.
                Unset(manager, "selectedGoods", "ChopShowGoods", "PickShowGoods", "SelectedItem", "DraggingItem", "selectTreeOfWorld", "selectTerrainBuilding", "selectedGrid");
                GameObject grids = EngineHost.Build("GridsItemRoot");
                for (int row = 0; row < BoardRows; row++)
                {
                    GameObject line = EngineHost.Build("Row" + row);
                    line.transform.SetParent(grids.transform, false);
                    for (int col = 0; col < Game.GameManager.COLS; col++)
                    {
                        // Each grid one cell from the next, on the grid layer (9) that the board's raycasts test.
                        var grid = EngineHost.Build("Grid" + manager.AllGridItems.Count, "Game.GridItem", "UnityEngine.BoxCollider2D").GetComponent<Game.GridItem>();
                        grid.transform.SetParent(line.transform, false);
                        grid.transform.position = new Vector3(col, row, 0f) + Origin;
                        grid.tag = "GridItem";
                        grid.gameObject.layer = 9;
                        // A grid's guide mask is made at its start, on a grid the scene marks isGuideMask (none).
                        Unset(grid, "_guideMaskGameObject");
                        // The scene's serialized index of each grid (set as the deserializer would, not through the setter).
                        GridIndex.SetValue(grid.gridInfo, manager.AllGridItems.Count);
                        manager.AllGridItems.Add(grid);
                    }
                }
                // The board pieces' prefabs the scene hands to GameManager.
                manager.itemPrefab11 = Resources.Load<GameObject>("Scenes/TileScene/Item11");
                manager.itemPrefab22 = Resources.Load<GameObject>("Scenes/TileScene/Item22");
                manager.itemPrefabHuman = Resources.Load<GameObject>("Scenes/TileScene/ItemHuman");
                // The floaters' bubble.
                manager.FlotateBubblePrefab = Resources.Load<GameObject>("Scenes/TileScene/FlotageGoodsBubble");
                // The main camera over the first area (cells 682-941, where a new player's pieces lie), the one the
                // board code sees the board through.
                GameObject view = EngineHost.Build("MainCamera", "UnityEngine.Camera", "Game.SmoothFollow");
                view.tag = "MainCamera";
                view.transform.position = new Vector3(36.5f, 15.5f, -10f) + Origin;
                var camera = view.GetComponent<Camera>();
                var follow = view.GetComponent<Game.SmoothFollow>();
                Object.DestroyImmediate(follow.mainCamera.gameObject);
                Object.DestroyImmediate(manager.gameCamera.gameObject);
                follow.mainCamera = manager.gameCamera = camera;
                EngineHost.Build("InputManager", "InputManager");
                // The scene's event system (the board's camera move switches it off while it runs).
                EngineHost.Build("EventSystem", "UnityEngine.EventSystems.EventSystem");
                // The floaters' stars.
                EngineHost.Build("FloaterManager", "FloaterManager", "PrefabColorfulStar = Scenes/TileScene/ColorfulStar", "PrefabOptionalStar = Scenes/TileScene/OptionalStar");
                EngineHost.Build("MapLockCondManager", "Game.MapLockCondManager");
                BuildMap();
                Spawn("Scenes/TileScene/HomeTileManager", null);
                Spawn("Scenes/TileScene/WorkerManager", null);
                // The mines (node i is MineralID i) at their cells (mine 0 at cell 636 in area 2, its MineralDep row's), tagged as the
                // dragged piece's raycast tells them.
                var mines = Spawn("Scenes/TileScene/MineralDepManager", null).GetComponent<Game.MineralDepManager>();
                int[] mineCells = { 636 };
                for (int i = 0; i < mines.mineralDepNode.Length; i++)
                {
                    mines.mineralDepNode[i].GetComponent<Game.MineralDepItem>().MineralID = i;
                    mines.mineralDepNode[i].tag = "Mineral";
                    mines.mineralDepNode[i].transform.position = CellPosition(mineCells[i]);
                }
                // The landmark buildings (IDs 1 to 4 as the TerrainBuilding rows, at their rows' MapGridID cells) and the
                // story's special building right of the first guide's cells, on layers the dragged piece's raycast tests.
                var buildings = Spawn("Scenes/TileScene/TerrainBuildingManager", null).GetComponent<Game.TerrainBuildingManager>();
                int[] buildingCells = { 984, 988, 638, 640 };
                for (int i = 0; i < buildings.TerrainBuildingArr.Length; i++)
                {
                    buildings.TerrainBuildingArr[i].BuildingID = i + 1;
                    buildings.TerrainBuildingArr[i].transform.position = CellPosition(buildingCells[i]);
                    buildings.TerrainBuildingArr[i].tag = "TerrainBuilding";
                    buildings.TerrainBuildingArr[i].gameObject.layer = 17;
                }
                var special = buildings.SpecialBuilding;
                special.tag = "SpecialBuilding";
                special.gameObject.layer = 14;
                special.transform.position = new Vector3(40f, 16f, 0f) + Origin;
                // The order characters (the Order table's CharacterIDs): first the story's special character at the
                // special building, then those of the landmarks; the main character beside them.
                var orders = Spawn("Scenes/TileScene/OrderManager", null).GetComponent<Game.OrderManager>();
                int[] characters = { 890002, 890101, 890201, 8904 };
                for (int i = 0; i < orders.OrderCharacterArr.Length; i++)
                {
                    orders.OrderCharacterArr[i].CharacterID = characters[i];
                    orders.OrderCharacterArr[i].IsSpecialCharatcer = i == 0;
                    orders.OrderCharacterArr[i].transform.position = (i == 0 ? new Vector3(40f, 17f, 0f) : new Vector3(38f - 4 * i, 17f, 0f)) + Origin;
                }
                orders.mainCharacter.transform.position = new Vector3(42f, 17f, 0f) + Origin;
            });
            EngineHost.RegisterScene("HomeScene", () =>
            {
                // The rooms with their decoration spots (instances of one spot prefab, each with its ID), then
                // the manager that lists them.
                var rooms = new System.Collections.Generic.List<Game.Room>();
                foreach (int[] spots in new[] { new[] { 1801001, 1801002, 1801003, 1801004 }, new[] { 1802001, 1802002 } })
                {
                    var room = Spawn("Scenes/HomeScene/Room" + (rooms.Count + 1), null).GetComponent<Game.Room>();
                    // Unity's serializer keeps no nested arrays: the room's collision grid starts unallocated.
                    room.CollisionArea = null;
                    // The grid steps of each wall: the floor's two axes; a wall's x is its rise (RoomSize_Y), its y the
                    // floor's axis it stands on (the front wall's the floor's y, the right wall's the floor's x).
                    foreach (Game.Wall wall in new[] { room.wall_Floor, room.wall_Front, room.wall_Right })
                    {
                        bool floor = wall.wallType == Game.WallType.Floor;
                        wall.transX1.localPosition = new Vector3(floor ? 0.5f : 0, floor ? 0.25f : 0.5f, 0);
                        wall.transY1.localPosition = new Vector3(wall.wallType == Game.WallType.WallRight ? 0.5f : -0.5f, 0.25f, 0);
                    }
                    room.DecoratePosArr = new Game.DecoratePos[spots.Length];
                    for (int i = 0; i < spots.Length; i++)
                    {
                        room.DecoratePosArr[i] = Spawn("Scenes/HomeScene/DecoratePos", room.transform).GetComponent<Game.DecoratePos>();
                        room.DecoratePosArr[i].DecoratePosID = spots[i];
                        room.DecoratePosArr[i].name = "DecoratePos" + spots[i];
                    }
                    rooms.Add(room);
                }
                Spawn("Scenes/HomeScene/HomeManager", null).GetComponent<Game.HomeManager>().roomList = rooms;
                BuildHomeView();
            });
            // The side island is loaded under both spellings the code uses.
            EngineHost.RegisterScene("SubIslandScene", BuildSubIsland);
            EngineHost.RegisterScene("SubislandScene", BuildSubIsland);
            // The design scenes: the manager (it loads the design room at Start), the home camera rig, the input.
            EngineHost.RegisterScene("HomeStarDesignScene", () => BuildDesign("HomeStarDesignScene/HomeStarDesignManager"));
            EngineHost.RegisterScene("HomeCallForIdeasScene", () => BuildDesign("HomeCallForIdeasScene/HomeCallForIdeasManager"));
        }

        static void BuildDesign(string manager)
        {
            Spawn("Scenes/" + manager, null);
            BuildHomeView();
        }

        /// <summary>The home's camera rig and input, and the scene's event system (the photo board's zoom slider asks it
        /// what is selected), as the home and the design scenes hold them.</summary>
        static void BuildHomeView()
        {
            Spawn("Scenes/HomeScene/CameraManager", null).GetComponent<Game.CameraManager>().Camera_Main.tag = "MainCamera";
            EngineHost.Build("HomeInputManager", "Game.HomeInputManager");
            EngineHost.Build("EventSystem", "UnityEngine.EventSystems.EventSystem");
        }

        /// <summary>The side island: its camera, map, path finder, hero, NPCs, guides, story events and touch flags (their prefab
        /// files under Scenes/SubIslandScene), woken in that order.</summary>
        static void BuildSubIsland()
        {
            foreach (string root in new[] { "SubIslandCamera", "SubIsland", "AstarPath", "SubislandMapMgr", "HeroMgr", "SubNPCMgr", "SubGuideMgr", "SubEventManager", "InputManager" })
            {
                Spawn("Scenes/SubIslandScene/" + root, null);
            }
            Object.FindObjectOfType<SubIslandCamera>().mainCamera.tag = "MainCamera";
        }

        /// <summary>The island's map over the board: the area locks' markers, fog shadows, VIP clouds, the shovel.</summary>
        static void BuildMap()
        {
            const int areas = 26;
            EngineHost.Build("MapVipLandManager", "Game.MapVipLandManager");
            EngineHost.Build("MergeGiftManager", "Game.MergeGiftManager");
            EngineHost.Build("Shovel", "Game.Shovel");
            // The VIP areas' clouds (990-994, the first over cell 768 where the VIP guide takes the camera), each tapped
            // through EasyTouch's QuickTap to offer its area; hidden until the code shows one (only 990's).
            EngineHost.Build("MapVipLandClick", "Game.MapVipLandClick", "vipAreas[5]: SpriteRenderer BoxCollider2D HedgehogTeam.EasyTouch.QuickTap",
                "vipAreas[0]/onTap = OnTapVipArea(990)", "vipAreas[1]/onTap = OnTapVipArea(991)", "vipAreas[2]/onTap = OnTapVipArea(992)",
                "vipAreas[3]/onTap = OnTapVipArea(993)", "vipAreas[4]/onTap = OnTapVipArea(994)", "vipAreas[0]/localPosition = -7,5", "vipAreas = inactive");
            // The clouds over each area and VIP area (a small cloud each, which drifts off as its area opens; its end
            // lifts the click mask the unlock raised), the VIP areas' sparkle (idle, burst).
            var cloud = new System.Collections.Generic.List<string> { "cloudNull:", "/Vip0/localPosition = -7,5" };
            string areaList = "cloudAreas[" + areas + "] =", vipList = "cloudVipAreas[5] =", fxList = "cloudVipAreasFX[5] =";
            for (int i = 0; i < areas; i++)
            {
                cloud.Add("/Area" + i + "/Small: SpriteRenderer");
                areaList += (i > 0 ? ", " : " ") + "/Area" + i;
            }
            for (int i = 0; i < 5; i++)
            {
                cloud.AddRange(new[] { "/Vip" + i + "/Small: SpriteRenderer", "/Fx" + i + "/Idle: SpriteRenderer", "/Fx" + i + "/Burst: ParticleSystem", "/Fx" + i + "/Idle = inactive", "/Fx" + i + "/Burst = inactive" });
                vipList += (i > 0 ? ", " : " ") + "/Vip" + i;
                fxList += (i > 0 ? ", " : " ") + "/Fx" + i;
            }
            cloud.AddRange(new[] { "MapLockCloud", areaList, vipList, fxList });
            EngineHost.Build("MapLockCloud", cloud.ToArray());
            // Each area's shadow, and its glass with two particle systems.
            var shadow = EngineHost.Build("MapShadowManager", "Game.MapShadowManager", "mapShadowArea[" + areas + "]: SpriteRenderer").GetComponent<Game.MapShadowManager>();
            shadow.mapShadowGlass = new GameObject[areas];
            for (int i = 0; i < areas; i++)
            {
                GameObject glass = EngineHost.Build("mapShadowGlass", "UnityEngine.SpriteRenderer");
                glass.transform.SetParent(shadow.transform, false);
                Child(glass, "Glow", "UnityEngine.ParticleSystem");
                Child(glass, "Burst", "UnityEngine.ParticleSystem");
                shadow.mapShadowGlass[i] = glass;
            }
            // Each locked area's marker (areas 1 to 11 of Data.json's MapLockCond): its tags for a character, the
            // level, the keys and the home level, in that order, each tapped through EasyTouch's QuickTap.
            var tips = EngineHost.Build("MapTopTipManager", "Game.MapTopTipManager").GetComponent<Game.MapTopTipManager>();
            tips.mapIndex = new GameObject[LockedAreas];
            for (int i = 0; i < LockedAreas; i++)
            {
                GameObject marker = EngineHost.Build("mapIndex");
                marker.transform.SetParent(tips.transform, false);
                Child(marker, "TagHuman", "Game.MapLockHuman", "UnityEngine.BoxCollider2D", "lockHuman: SpriteRenderer", "unLockHuman: SpriteRenderer", "HedgehogTeam.EasyTouch.QuickTap", "onTap = ClickHumanNode");
                Child(marker, "TagLevel", "Game.MapLockLevel", "UnityEngine.BoxCollider2D", "HedgehogTeam.EasyTouch.QuickTap", "onTap = ClickLevelNode");
                Child(marker, "TagCount", "Game.MapKeyCountItems", "UnityEngine.BoxCollider2D", "HedgehogTeam.EasyTouch.QuickTap", "onTap = ClickKeyNode");
                Child(marker, "TagHome", "Game.MapLockHome", "UnityEngine.BoxCollider2D", "HedgehogTeam.EasyTouch.QuickTap", "onTap = ClickHomeNode");
                tips.mapIndex[i] = marker;
            }
        }

        /// <summary>Empties reference fields that the scene leaves empty (the stand-in fills every one with a blank).</summary>
        static void Unset(Component owner, params string[] fields)
        {
            foreach (string name in fields)
            {
                FieldInfo field = owner.GetType().GetField(name);
                object value = field.GetValue(owner);
                GameObject blank = value is Component part && part != null ? part.gameObject : value as GameObject;
                if (blank != null && blank.transform.parent == owner.transform)
                {
                    Object.DestroyImmediate(blank);
                }
                field.SetValue(owner, null);
            }
        }

        /// <summary>An instance of a scene object's prefab file, named as the file.</summary>
        static GameObject Spawn(string path, Transform parent)
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(path), parent);
            go.name = System.IO.Path.GetFileName(path);
            return go;
        }

        static GameObject Child(GameObject parent, string name, params string[] componentTypes)
        {
            GameObject child = EngineHost.Build(name, componentTypes);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
