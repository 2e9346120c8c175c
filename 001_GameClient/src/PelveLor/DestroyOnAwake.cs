/*
 * Removes its GameObject the moment it wakes, so it never reaches Start or Update.
 */
using UnityEngine;

namespace PelveLor
{
    public class DestroyOnAwake : MonoBehaviour
    {
        private void Awake()
        {
            DestroyImmediate(gameObject);
        }
    }
}
