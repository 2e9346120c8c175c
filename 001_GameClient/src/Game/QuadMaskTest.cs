/*
 * Each frame drives the QuadMask on this object, either to a square around the mouse or to a world
 * position and size.
 */
using UnityEngine;
using XPlugin;

namespace Game
{
    public class QuadMaskTest : MonoBehaviour
    {
        public bool followMouse = true;
        public float radius = 50;

        public Vector3 worldPos;
        public Vector2 worldSize = new Vector2(100, 100);
        private void Update()
        {
            if (followMouse)
            {
                // Square of side radius centred on the mouse in screen pixels, e.g. mouse (200,
                // 100) with radius 50 gives x 175, y 75.
                Rect rect = new Rect(Input.mousePosition.x - radius / 2, Input.mousePosition.y - radius / 2, radius, radius);
                GetComponent<QuadMask>().Set(rect);
            }
            else
            {
                GetComponent<QuadMask>().SetByWorld(worldPos, worldSize);
            }
        }
    }
}
