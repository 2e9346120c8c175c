/*
 * A MonoBehaviour that only holds an inspector-assigned array of RectTransform references.
 */
using UnityEngine;

namespace UI
{
    public class AutoHidePoint : MonoBehaviour
    {
        public RectTransform[] pointsArr;
    }
}
