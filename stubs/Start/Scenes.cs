// Stand-in for the game's Unity scenes (engine scenes are not written): the root objects each scene holds
// that no code creates, by the component type names the code looks up. Singletons of the first scene sit
// under its nodes (which DontDestroyOnLoad keeps across scene loads).
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        public const string First = "InitialScene";

        public static void Register()
        {
            EngineHost.RegisterScene(First, () =>
            {
                GameObject utility = EngineHost.Build("UtilityNode", "Game.UtilityNode");
                Child(utility, "Utility", "GameClient.Utility");
                Child(utility, "CommonUIPool", "Poolings.CommonUIPool");
                EngineHost.Build("CanvasNode", "Game.CanvasNode");
                GameObject manager = EngineHost.Build("ManagerNode", "Game.ManagerNode");
                Child(manager, "AudioManager", "UI.AudioManager");
                Child(manager, "EffectManager", "FX.EffectManager");
                EngineHost.Build("CameraNode", "Game.CameraNode");
                EngineHost.Build("HotUpdate", "GameClient.HotUpdate");
                EngineHost.Build("ModTip", "UI.ModTip");
                EngineHost.Build("ModMenu", "UI.ModMenu");
            });
            EngineHost.RegisterScene("TileScene", () =>
            {
                EngineHost.Build("GridsItemRoot");
                EngineHost.Build("GameManager", "Game.GameManager");
                EngineHost.Build("InputManager", "InputManager");
            });
            EngineHost.RegisterScene("HomeScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
            EngineHost.RegisterScene("SubIslandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("HomeStarDesignScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
            EngineHost.RegisterScene("HomeCallForIdeasScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
        }

        static void Child(GameObject parent, string name, params string[] componentTypes)
        {
            EngineHost.Build(name, componentTypes).transform.SetParent(parent.transform, false);
        }
    }
}
