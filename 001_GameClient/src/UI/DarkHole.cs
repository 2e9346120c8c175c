using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// The dark screen of the side-island guide with a clear hole over its target: the guide's
    /// name for the quad mask (SetByWorld takes the hole's world centre and size).
    /// </summary>
    public class DarkHole : Game.QuadMask
    {
    }

    /// <summary>
    /// A UGUI component that handles pointer events from the EventSystem.
    /// </summary>
    public interface SUGUIEventSystemsInterface : IEventSystemHandler
    {
    }
}
