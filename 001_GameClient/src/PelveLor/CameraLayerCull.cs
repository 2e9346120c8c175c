/*
 * On Start, builds the 32-entry per-layer cull distance array of Unity cameras from the LayerCull
 * list, scaled by the static Bias, and assigns it to this object's Camera. Layers not listed stay
 * at 0, which uses the camera's far clip. Example: Layer 8, Distance 50, Bias 1 gives distance[8]
 * = 50.
 */
using NaughtyAttributes;
using GameClient;
using UnityEngine;

namespace PelveLor
{
    public class CameraLayerCull : Singleton<CameraLayerCull>
    {
        [System.Serializable]
        public struct LayerCullData
        {
            public int Layer;
            public int Distance;
        }

        public static float Bias = 1f;

        [ReorderableList]
        public LayerCullData[] LayerCull;

        void Start()
        {
            float[] distance = new float[32];

            for (int i = 0; i < LayerCull.Length; i++)
            {
                // Layer must be in 0 to 31 or the index is out of range. A layer listed twice
                // keeps its last entry.
                distance[LayerCull[i].Layer] = LayerCull[i].Distance * Bias;
            }

            GetComponent<Camera>().layerCullDistances = distance;
        }
    }
}
