// Stand-in for Unity's UnityEngine.UI layout and raycasting (uGUI package, not rebuilt): LayoutGroup,
// Horizontal/VerticalLayoutGroup, LayoutElement, ContentSizeFitter, LayoutRebuilder (a plain row/column layout of the
// active children, the fitter sizing the rect to them; a live group lays itself out each frame) and GraphicRaycaster (hit-tests its canvas's graphics,
// skipping those under a CanvasGroup that does not block raycasts).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>Places the active children and returns the size they take up.</summary>
        internal abstract Vector2 Arrange();

        /// <summary>As Unity lays a changed group out again before the frame is drawn: each frame, after the updates; a
        /// group under an enabled group is laid out in that group's pass.</summary>
        void LateUpdate()
        {
            for (Transform p = transform.parent; p is RectTransform; p = p.parent)
            {
                var outer = p.GetComponent<LayoutGroup>();
                if (outer != null && outer.enabled) return;
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
        }

        protected List<RectTransform> ActiveChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform)
            {
                var rt = t as RectTransform;
                if (rt != null && rt.gameObject.activeSelf) list.Add(rt);
            }
            return list;
        }

        internal static Vector2 ChildSize(RectTransform rt)
        {
            var le = rt.GetComponent<LayoutElement>();
            var r = rt.rect;
            float w = le != null && le.enabled && le.preferredWidth >= 0 ? le.preferredWidth : r.width;
            float h = le != null && le.enabled && le.preferredHeight >= 0 ? le.preferredHeight : r.height;
            return new Vector2(w, h);
        }

        /// <summary>Puts the child's top-left corner at (x, y) measured right and down from the parent's top-left.</summary>
        protected void Place(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            var p = child.pivot;
            child.anchoredPosition = new Vector2(x + size.x * p.x, -(y + size.y * (1f - p.y)));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected Vector2 ArrangeAlong(bool vertical)
        {
            var children = ActiveChildren();
            float pos = 0f;
            float cross = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                var size = ChildSize(children[i]);
                if (i > 0) pos += m_Spacing;
                if (vertical) Place(children[i], 0f, pos, size);
                else Place(children[i], pos, 0f, size);
                pos += vertical ? size.y : size.x;
                cross = Mathf.Max(cross, vertical ? size.x : size.y);
            }
            return vertical ? new Vector2(cross, pos) : new Vector2(pos, cross);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 Arrange() { return ArrangeAlong(false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 Arrange() { return ArrangeAlong(true); }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the children first (deepest groups first), then this rect; an enabled fitter takes the result.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Transform t in layoutRoot)
            {
                var rt = t as RectTransform;
                if (rt != null && rt.gameObject.activeSelf) ForceRebuildLayoutImmediate(rt);
            }
            var group = layoutRoot.GetComponent<LayoutGroup>();
            if (group == null || !group.enabled) return;
            Vector2 size = group.Arrange();
            var fitter = layoutRoot.GetComponent<ContentSizeFitter>();
            if (fitter == null || !fitter.enabled) return;
            if (fitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            if (fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }

    /// <summary>Hits the raycast-target graphics of its canvas whose screen rect holds the pointer, topmost first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                var c = GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        static bool BlocksRaycasts(Graphic g)
        {
            foreach (var group in g.GetComponentsInParent<CanvasGroup>()) if (!group.blocksRaycasts) return false;
            return true;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            var cam = eventCamera;
            int depth = 0;
            var hits = new List<RaycastResult>();
            foreach (var g in graphics)
            {
                depth++;
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null || !BlocksRaycasts(g)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = depth, screenPosition = eventData.position });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++)
            {
                var r = hits[i];
                r.index = resultAppendList.Count;
                resultAppendList.Add(r);
            }
        }
    }
}
