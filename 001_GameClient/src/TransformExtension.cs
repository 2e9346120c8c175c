using UnityEngine;

/// <summary>
/// Transform shortcuts: set one axis of the (local) position or local scale and keep the others,
/// destroy all children (at the end of the frame), place a RectTransform along a parent edge, and
/// read a UI object's RectTransform.
/// </summary>
public static class TransformExtension
{
    public static void SetLocalPositionX(this Transform t, float x)
    {
        var p = t.localPosition;
        p.x = x;
        t.localPosition = p;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        var p = t.localPosition;
        p.y = y;
        t.localPosition = p;
    }

    public static void SetLocalPositionZ(this Transform t, float z)
    {
        var p = t.localPosition;
        p.z = z;
        t.localPosition = p;
    }

    public static void SetPositionX(this Transform t, float x)
    {
        var p = t.position;
        p.x = x;
        t.position = p;
    }

    public static void SetPositionY(this Transform t, float y)
    {
        var p = t.position;
        p.y = y;
        t.position = p;
    }

    public static void SetLocalScaleX(this Transform t, float x)
    {
        var s = t.localScale;
        s.x = x;
        t.localScale = s;
    }

    public static void SetLocalScaleY(this Transform t, float y)
    {
        var s = t.localScale;
        s.y = y;
        t.localScale = s;
    }

    public static void DestroyAllChildren(this Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(t.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Like RectTransform.SetInsetAndSizeFromParentEdge but keeps the anchors: the rect gets size
    /// along the edge's axis and sits inset from that edge of its parent.
    /// </summary>
    public static void SetInsetAndSizeFromParentEdgeWithCurrentAnchors(this RectTransform trans, RectTransform.Edge edge, float inset, float size)
    {
        var parent = trans.parent as RectTransform;
        if (parent == null)
            return;
        bool horizontal = edge == RectTransform.Edge.Left || edge == RectTransform.Edge.Right;
        bool fromEnd = edge == RectTransform.Edge.Right || edge == RectTransform.Edge.Top;
        float parentSize = horizontal ? parent.rect.width : parent.rect.height;
        float min = fromEnd ? parentSize - inset - size : inset;
        float max = min + size;
        Vector2 offsetMin = trans.offsetMin;
        Vector2 offsetMax = trans.offsetMax;
        if (horizontal)
        {
            offsetMin.x = min - trans.anchorMin.x * parentSize;
            offsetMax.x = max - trans.anchorMax.x * parentSize;
        }
        else
        {
            offsetMin.y = min - trans.anchorMin.y * parentSize;
            offsetMax.y = max - trans.anchorMax.y * parentSize;
        }
        trans.offsetMin = offsetMin;
        trans.offsetMax = offsetMax;
    }

    /// <summary>
    /// The component's transform as a RectTransform (null when it is not one).
    /// </summary>
    public static RectTransform rectTransform(this Component c)
    {
        return c.transform as RectTransform;
    }
}
