// Stand-in for Cinemachine (outside library, not served by NuGet): CinemachineVirtualCamera with its lens
// (m_Lens.OrthographicSize) and CinemachineConfiner with m_BoundingShape2D. Plain data: nothing drives a
// Unity camera from them.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
    }
}
