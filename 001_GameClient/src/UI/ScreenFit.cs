using UnityEngine;

namespace UI
{
    /// <summary>
    /// Screen areas of the UI root: GameArea is the whole game rect and SafeArea the part inside
    /// the device's safe area (anchored to Screen.safeArea). FullScreen elements align to them.
    /// Ins is null until the root wakes (e.g. at design time).
    /// </summary>
    public class ScreenFit : MonoBehaviour
    {
        public static ScreenFit Ins { get; private set; }

        public RectTransform GameArea;
        public RectTransform SafeArea;

        private void Awake()
        {
            Ins = this;
            ApplySafeArea();
        }

        private void OnDestroy()
        {
            if (Ins == this)
                Ins = null;
        }

        public void ApplySafeArea()
        {
            if (SafeArea == null || Screen.width <= 0 || Screen.height <= 0)
                return;
            Rect safe = Screen.safeArea;
            SafeArea.anchorMin = new Vector2(safe.xMin / Screen.width, safe.yMin / Screen.height);
            SafeArea.anchorMax = new Vector2(safe.xMax / Screen.width, safe.yMax / Screen.height);
        }
    }
}
