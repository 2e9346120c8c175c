using UnityEngine;

namespace _Game.YUtil.YPool.Pool
{
    /// <summary>
    /// A named pool object made by ObjectPoolManager.CreatePool; ResourceDir is the resource
    /// folder its prefabs are loaded from.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        public string ResourceDir;
    }
}
