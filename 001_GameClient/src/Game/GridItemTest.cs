/*
 * Holds a TextMeshPro reference used as a label on a grid cell.
 */
using GameClient;
using TMPro;
using UnityEngine;

namespace Game
{
    public class GridItemTest : MonoBehaviour
    {
        public TextMeshPro GridIndexText;
    }
}
