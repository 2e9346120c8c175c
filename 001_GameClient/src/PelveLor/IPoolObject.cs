/*
 * Hooks for a pooled object: one for being spawned from a pool, one for being returned to it.
 */
using UnityEngine;

namespace PelveLor
{
    public interface IPoolObject
    {
        void OnPoolSpawn();

        void OnPoolDespawn();
    }
}
