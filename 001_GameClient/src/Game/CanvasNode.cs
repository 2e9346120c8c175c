/*
 * Declares a canvas node singleton with no members beyond its NodeSingleton base.
 */
using UnityEngine;

namespace Game
{
    public class CanvasNode : NodeSingleton<CanvasNode>
    {
    }
}
