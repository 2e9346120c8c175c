/*
 * Keeps the newest camera node as the singleton, destroying the game object of any earlier
 * instance before the base Awake runs.
 */
using UnityEngine;

namespace Game
{
    public class CameraNode : NodeSingleton<CameraNode>
    {
        protected override void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(_instance.gameObject);
            }

            base.Awake();
        }
    }
}
