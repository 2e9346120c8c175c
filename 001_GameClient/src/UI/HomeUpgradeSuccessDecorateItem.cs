/*
 * Holds the Image that shows one unlocked item's thumbnail in the upgrade scroll.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HomeUpgradeSuccessDecorateItem : MonoBehaviour
    {
        public Image imgItem;
    }
}
