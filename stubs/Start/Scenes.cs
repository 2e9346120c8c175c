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
                manager.itemPrefab11 = Template(prefabs, "Item11", "Game.Item11");
                manager.itemPrefab22 = Template(prefabs, "Item22", "Game.Item22");
                manager.itemPrefabHuman = Template(prefabs, "ItemHuman", "Game.ItemHuman");
                EngineHost.Build("MainCamera", "UnityEngine.Camera", "Game.SmoothFollow");
                EngineHost.Build("InputManager", "InputManager");
                EngineHost.Build("FloaterManager", "FloaterManager");
            });
            EngineHost.RegisterScene("HomeScene", () =>
            {
                EngineHost.Build("HomeManager", "Game.HomeManager");
                EngineHost.Build("CameraManager", "Game.CameraManager");
            });
            // The side island is loaded under both spellings the code uses.
            EngineHost.RegisterScene("SubIslandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("SubislandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("HomeStarDesignScene", () => EngineHost.Build("HomeStarDesignManager", "Game.HomeStarDesignManager"));
            EngineHost.RegisterScene("HomeCallForIdeasScene", () => EngineHost.Build("HomeCallForIdeasManager", "Game.HomeCallForIdeasManager"));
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
