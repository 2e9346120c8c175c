using UnityEngine;

namespace PelveLor
{
    public class SphereGizmos : MonoBehaviour
    {
#if UNITY_EDITOR
        void OnDrawGizmos()
        {
            Gizmos.DrawSphere(transform.position, transform.localScale.x / 2);
        }
#endif
    }
}
