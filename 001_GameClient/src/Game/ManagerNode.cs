/*
 * Declares a manager node singleton with no members beyond its NodeSingleton base.
 */
using UnityEngine;

namespace Game
{
    public class ManagerNode : NodeSingleton<ManagerNode>
    {
    }
}
