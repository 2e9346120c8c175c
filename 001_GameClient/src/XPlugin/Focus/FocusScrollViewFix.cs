/*
 * Exposes the four edges of a RectTransform in its parent's local space, computed from
 * localPosition, sizeDelta and pivot. mRect defaults to this object's RectTransform.
 */
using UnityEngine;

namespace XPlugin.Focus
{
    public class FocusScrollViewFix : MonoBehaviour
    {
        public RectTransform mRect;

        private void Awake()
        {
            if (mRect == null)
            {
                mRect = GetComponent<RectTransform>();
            }
        }

        public float LeftX
        {
            get
            {
                // Example: x = 100, width 200 and pivot 0.5 give LeftX 0 and RightX 200. sizeDelta
                // equals the size only when the anchors coincide.
                return mRect.localPosition.x - mRect.sizeDelta.x * mRect.pivot.x;
            }
        }
        public float RightX
        {
            get
            {
                return mRect.localPosition.x + mRect.sizeDelta.x * (1 - mRect.pivot.x);
            }
        }
        public float BottomY
        {
            get
            {
                return mRect.localPosition.y - mRect.sizeDelta.y * mRect.pivot.y;
            }
        }
        public float TopY
        {
            get
            {
                return mRect.localPosition.y + mRect.sizeDelta.y * (1 - mRect.pivot.y);
            }
        }
    }
}
