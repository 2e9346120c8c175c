// Stand-in for the game's Unity scenes (engine scenes are not written): the root objects each scene holds
// that no code creates, by the component type names the code looks up.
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
                EngineHost.Build("UtilityNode", "Game.UtilityNode");
                EngineHost.Build("CanvasNode", "Game.CanvasNode");
                EngineHost.Build("ManagerNode", "Game.ManagerNode");
                EngineHost.Build("CameraNode", "Game.CameraNode");
                EngineHost.Build("HotUpdate", "GameClient.HotUpdate");
                EngineHost.Build("ModTip", "UI.ModTip");
                EngineHost.Build("ModMenu", "UI.ModMenu");
            });
            EngineHost.RegisterScene("TileScene", () =>
            {
                EngineHost.Build("GridsItemRoot");
                EngineHost.Build("GameManager", "Game.GameManager");
            });
            EngineHost.RegisterScene("HomeScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
            EngineHost.RegisterScene("SubIslandScene", () => EngineHost.Build("SubIsland", "SubIsland"));
            EngineHost.RegisterScene("HomeStarDesignScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
            EngineHost.RegisterScene("HomeCallForIdeasScene", () => EngineHost.Build("HomeManager", "Game.HomeManager"));
        }
    }
}
