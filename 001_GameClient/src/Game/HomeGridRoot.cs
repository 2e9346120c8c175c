/*
 * Keeps an inspector-assigned array of HomeGridLine components and has no logic.
 */
using UnityEngine;

namespace Game
{
    public class HomeGridRoot : MonoBehaviour
    {
        public HomeGridLine[] gridLineArr;
    }
}
