/*
 * Shows exactly one of two child objects: the rewarded marker or the gift marker.
 */
using UnityEngine;

namespace UI
{
    public class SweetBookTip : MonoBehaviour
    {
        public GameObject Rewarded;
        public GameObject Gift;

        public void SetData(bool reward)
        {
            // SetData(true) shows Rewarded and hides Gift, and SetData(false) does the reverse.
            Rewarded.SetActive(reward);
            Gift.SetActive(!reward);
        }
    }
}
