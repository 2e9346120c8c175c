/*
 * Plain data pairing a tile grid position with a prop item id.
 */
using UnityEngine;

namespace _Game
{
    public class SubTaskPropInfo
    {
        public Vector3Int tilePos;
        public int propItemId;
    }
}
