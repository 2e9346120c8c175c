using UnityEngine;

namespace Game
{
    /// <summary>
    /// A screen mask with one clear rectangle (in screen pixels), as the guide uses to point at a
    /// spot: Set takes the rectangle, SetByWorld a world centre and a size in pixels.
    /// </summary>
    public class QuadMask : MonoBehaviour
    {
        public Rect ClearRect;

        public void Set(Rect rect)
        {
            ClearRect = rect;
        }

        public void SetByWorld(Vector3 worldPos, Vector2 size)
        {
            var cam = Camera.main;
            Vector3 screen = cam != null ? cam.WorldToScreenPoint(worldPos) : worldPos;
            Set(new Rect(screen.x - size.x / 2, screen.y - size.y / 2, size.x, size.y));
        }
    }
}
