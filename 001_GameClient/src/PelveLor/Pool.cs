using System.Collections.Generic;
using UnityEngine;

namespace PelveLor
{
    /// <summary>
    /// GameObject pool keyed by prefab. Spawn reuses a kept instance of the prefab or instantiates
    /// one; Despawn hides an instance under this object for reuse (one spawned in this frame from the next
    /// frame on: what its spawn swapped on it is destroyed only at the frame's end). Positions are world positions;
    /// without a parent the instance goes under this object. IPoolObject components on an
    /// instance's root hear each spawn and despawn.
    /// </summary>
    public class Pool : MonoBehaviour
    {
        private readonly Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();
        private readonly Dictionary<GameObject, GameObject> _liveToPrefab = new Dictionary<GameObject, GameObject>();
        private readonly Dictionary<GameObject, int> _spawnFrame = new Dictionary<GameObject, int>();

        public GameObject Spawn(GameObject prefab, Vector3 position)
        {
            return Spawn(prefab, position, null);
        }

        public GameObject Spawn(GameObject prefab, Vector3 position, Transform parent)
        {
            if (parent == null)
            {
                parent = transform;
            }
            GameObject ins = null;
            Stack<GameObject> free;
            if (_free.TryGetValue(prefab, out free))
            {
                // Kept instances destroyed elsewhere are skipped; those spawned in this frame wait for the next.
                var waiting = new Stack<GameObject>();
                while (free.Count > 0 && ins == null)
                {
                    ins = free.Pop();
                    if (ins != null && _spawnFrame[ins] == Time.frameCount)
                    {
                        waiting.Push(ins);
                        ins = null;
                    }
                }
                while (waiting.Count > 0)
                {
                    free.Push(waiting.Pop());
                }
            }
            if (ins == null)
            {
                ins = Instantiate(prefab, position, Quaternion.identity, parent);
            }
            else
            {
                ins.transform.SetParent(parent, false);
                ins.transform.position = position;
            }
            _liveToPrefab[ins] = prefab;
            _spawnFrame[ins] = Time.frameCount;
            ins.SetActive(true);
            foreach (var poolObject in ins.GetComponents<IPoolObject>())
            {
                poolObject.OnPoolSpawn();
            }
            return ins;
        }

        /// <summary>
        /// An instance this pool did not spawn (or already took back) is destroyed.
        /// </summary>
        public void Despawn(GameObject ins)
        {
            if (ins == null)
            {
                return;
            }
            GameObject prefab;
            if (!_liveToPrefab.TryGetValue(ins, out prefab))
            {
                Destroy(ins);
                return;
            }
            _liveToPrefab.Remove(ins);
            foreach (var poolObject in ins.GetComponents<IPoolObject>())
            {
                poolObject.OnPoolDespawn();
            }
            ins.SetActive(false);
            ins.transform.SetParent(transform, false);
            Stack<GameObject> free;
            if (!_free.TryGetValue(prefab, out free))
            {
                free = new Stack<GameObject>();
                _free.Add(prefab, free);
            }
            free.Push(ins);
        }

        /// <summary>
        /// Takes back every live instance of the prefab.
        /// </summary>
        public void DespawnAll(GameObject prefab)
        {
            var list = new List<GameObject>();
            foreach (var pair in _liveToPrefab)
            {
                if (pair.Value == prefab)
                {
                    list.Add(pair.Key);
                }
            }
            foreach (var ins in list)
            {
                if (ins == null)
                {
                    _liveToPrefab.Remove(ins);
                }
                else
                {
                    Despawn(ins);
                }
            }
        }

        /// <summary>
        /// Forgets every instance, live and kept; destroy also destroys them.
        /// </summary>
        public void Clean(bool destroy)
        {
            if (destroy)
            {
                foreach (var ins in _liveToPrefab.Keys)
                {
                    if (ins != null) Destroy(ins);
                }
                foreach (var free in _free.Values)
                {
                    foreach (var ins in free)
                    {
                        if (ins != null) Destroy(ins);
                    }
                }
            }
            _liveToPrefab.Clear();
            _free.Clear();
            _spawnFrame.Clear();
        }
    }
}
