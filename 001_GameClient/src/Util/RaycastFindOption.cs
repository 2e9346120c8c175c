/*
 * Selects what a raycast search looks for: obstacles 0 or NPCs 1.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Util
{
    public enum RaycastFindOption
    {
        Obstacle = 0,
        Npc      = 1,
    }
}
