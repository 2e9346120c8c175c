/*
 * Creates a GameObject named after the pool with a "_Pool" suffix, adds an ObjectPool to it, and
 * points that pool at the prefab path.
 */
using UnityEngine;

namespace _Game.YUtil.YPool.Pool
{
    public class ObjectPoolManager
    {
        public ObjectPool CreatePool(string poolName,string prefabPath)
        {
            GameObject pool = new GameObject(poolName + "_Pool");
            var cp = pool.AddComponent<ObjectPool>();
            cp.ResourceDir = prefabPath;
            return cp;
        }
    }
}
