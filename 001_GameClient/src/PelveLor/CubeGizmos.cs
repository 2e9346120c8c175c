using UnityEngine;

namespace PelveLor
{
    public class CubeGizmos : MonoBehaviour
    {
#if UNITY_EDITOR
        void OnDrawGizmos()
        {
            Gizmos.DrawCube(transform.position, transform.localScale);
        }
#endif
    }
}
