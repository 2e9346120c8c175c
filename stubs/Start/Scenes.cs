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

        /// <summary>The board of TileScene: rows of GameManager.COLS grids, one per row of the GoodsMap table.</summary>
        const int BoardRows = 20;

        /// <summary>The areas past the first that the map shows a lock marker for.</summary>
        const int LockedAreas = 2;

        static readonly FieldInfo GridIndex = typeof(Game.GridInfo).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic);

        public static void Register()
        {
            EngineHost.RegisterScene(First, () =>
            {
                GameObject utility = EngineHost.Build("UtilityNode", "Game.UtilityNode");
                Child(utility, "Utility", "GameClient.Utility");
                Child(utility, "CommonUIPool", "Poolings.CommonUIPool");
                GameObject canvas = EngineHost.Build("CanvasNode", "Game.CanvasNode");
                GameObject manager = EngineHost.Build("ManagerNode", "Game.ManagerNode");
                Child(manager, "AudioManager", "UI.AudioManager");
                Child(manager, "EffectManager", "FX.EffectManager");
                Child(manager, "EffectManager3D", "FX.EffectManager3D");
                Child(manager, "TipsManager", "TipsManager");
                EngineHost.Build("CameraNode", "Game.CameraNode");
                EngineHost.Build("HotUpdate", "GameClient.HotUpdate");
                // The four dialog stacks, later ones drawn over earlier ones.
                Child(canvas, "ModMenu", "UI.ModMenu");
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
                        var grid = EngineHost.Build("Grid", "Game.GridItem").GetComponent<Game.GridItem>();
                        grid.transform.SetParent(line.transform, false);
                        // The scene's serialized index of each grid (set as the deserializer would, not through the setter).
                        GridIndex.SetValue(grid.gridInfo, manager.AllGridItems.Count);
                        manager.AllGridItems.Add(grid);
                    }
                }
                // The board pieces' prefabs the scene hands to GameManager, kept under an inactive holder.
                GameObject prefabs = EngineHost.Build("Prefabs");
                prefabs.SetActive(false);
                manager.itemPrefab11 = ItemTemplate(prefabs, "Item11", "Game.Item11");
                Unset(manager.itemPrefab11.GetComponent<Game.Item11>(), "oldGridItem");
                manager.itemPrefab22 = ItemTemplate(prefabs, "Item22", "Game.Item22");
                manager.itemPrefabHuman = ItemTemplate(prefabs, "ItemHuman", "Game.ItemHuman");
                EngineHost.Build("MainCamera", "UnityEngine.Camera", "Game.SmoothFollow");
                EngineHost.Build("InputManager", "InputManager");
                EngineHost.Build("FloaterManager", "FloaterManager");
                EngineHost.Build("MapLockCondManager", "Game.MapLockCondManager");
                BuildMap();
            });
            EngineHost.RegisterScene("HomeScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
            // The side island is loaded under both spellings the code uses.
            EngineHost.RegisterScene("SubIslandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("SubislandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("HomeStarDesignScene", () => EngineHost.Build("HomeStarDesignManager", "Game.HomeStarDesignManager"));
            EngineHost.RegisterScene("HomeCallForIdeasScene", () => EngineHost.Build("HomeCallForIdeasManager", "Game.HomeCallForIdeasManager"));
        }

        /// <summary>The island's map over the board: the area locks' markers, fog shadows, VIP clouds, the shovel.</summary>
        static void BuildMap()
        {
            const int areas = 26;
            EngineHost.Build("MapVipLandManager", "Game.MapVipLandManager");
            EngineHost.Build("MergeGiftManager", "Game.MergeGiftManager");
            EngineHost.Build("Shovel", "Game.Shovel");
            EngineHost.Build("MapVipLandClick", "Game.MapVipLandClick", "vipAreas[5]: SpriteRenderer BoxCollider2D");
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
            // Each locked area's marker (areas 1 and 2 of Data.json's MapLockCond): its tags for a character, the
            // level, the keys and the home level, in that order.
            var tips = EngineHost.Build("MapTopTipManager", "Game.MapTopTipManager").GetComponent<Game.MapTopTipManager>();
            tips.mapIndex = new GameObject[LockedAreas];
            for (int i = 0; i < LockedAreas; i++)
            {
                GameObject marker = EngineHost.Build("mapIndex");
                marker.transform.SetParent(tips.transform, false);
                Child(marker, "TagHuman", "Game.MapLockHuman", "UnityEngine.BoxCollider2D", "lockHuman: SpriteRenderer", "unLockHuman: SpriteRenderer");
                Child(marker, "TagLevel", "Game.MapLockLevel", "UnityEngine.BoxCollider2D");
                Child(marker, "TagCount", "Game.MapKeyCountItems", "UnityEngine.BoxCollider2D");
                Child(marker, "TagHome", "Game.MapLockHome", "UnityEngine.BoxCollider2D");
                tips.mapIndex[i] = marker;
            }
        }

        /// <summary>A piece's prefab: its sprite (the renderer the piece draws with), selection frame and colliders.
        /// Its HUD is not held: Item.Awake adds it.</summary>
        static GameObject ItemTemplate(GameObject holder, string name, string type)
        {
            GameObject go = Template(holder, name, type, "goSprite: SpriteRenderer", "goSelected: SpriteRenderer", "gridCollider: PolygonCollider2D", "gridBoxCollider: BoxCollider2D");
            var item = go.GetComponent<Game.Item>();
            Object.DestroyImmediate(item._spriteRenderer.gameObject);
            item._spriteRenderer = item.goSprite.GetComponent<SpriteRenderer>();
            Unset(item, "mHUDDisplay", "goods");
            return go;
        }

        /// <summary>Empties reference fields that the scene leaves empty (the stand-in fills every one with a blank).</summary>
        static void Unset(Component owner, params string[] fields)
        {
            foreach (string name in fields)
            {
                FieldInfo field = owner.GetType().GetField(name);
                if (field.GetValue(owner) is Component blank && blank != null && blank.transform.parent == owner.transform)
                {
                    Object.DestroyImmediate(blank.gameObject);
                }
                field.SetValue(owner, null);
            }
        }

        static GameObject Template(GameObject holder, string name, params string[] componentTypes)
        {
            GameObject go = EngineHost.Build(name, componentTypes);
            go.transform.SetParent(holder.transform, false);
            return go;
        }

        static void Child(GameObject parent, string name, params string[] componentTypes)
        {
            EngineHost.Build(name, componentTypes).transform.SetParent(parent.transform, false);
        }
    }
}
