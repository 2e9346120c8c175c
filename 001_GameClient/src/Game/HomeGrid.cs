/*
 * Holds one home grid cell's coordinates, background sprite and an integer occupancy flag.
 */
using UnityEngine;

namespace Game
{
    public class HomeGrid : MonoBehaviour
    {
        public int PosX;        //栅格坐标X
        public int PosY;        //栅格坐标Y
        public SpriteRenderer BG;   //背景

        [HideInInspector] public int IsOccupy = 0;
    }
}
