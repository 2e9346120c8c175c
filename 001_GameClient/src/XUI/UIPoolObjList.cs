using System.Collections.Generic;
using UnityEngine;

namespace XUI
{
    /// <summary>
    /// The kept (despawned) instances of one prefab. Spawn reuses the most recently kept one that
    /// still exists, else instantiates the prefab under the given parent.
    /// </summary>
    public class UIPoolObjList
    {
        private readonly Stack<GameObject> _free = new Stack<GameObject>();

        public GameObject Spawn(GameObject prefab, Transform parent)
        {
            while (_free.Count > 0)
            {
                var ins = _free.Pop();
                // Instances destroyed elsewhere while kept are skipped.
                if (ins != null)
                {
                    return ins;
                }
            }
            return Object.Instantiate(prefab, parent);
        }

        /// <summary>
        /// A destroyed instance is not kept; the pool destroys it itself.
        /// </summary>
        public void Despawn(GameObject ins, bool destroy)
        {
            if (!destroy && ins != null && !_free.Contains(ins))
            {
                _free.Push(ins);
            }
        }

        public void Clean(bool destroy)
        {
            if (destroy)
            {
                foreach (var ins in _free)
                {
                    if (ins != null)
                    {
                        Object.Destroy(ins);
                    }
                }
            }
            _free.Clear();
        }
    }
}
