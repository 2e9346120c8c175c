using UnityEngine;

/// <summary>
/// Transform shortcuts: set one axis of the (local) position or local scale and keep the others,
/// destroy all children (at the end of the frame), and read a UI object's RectTransform.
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
    /// The component's transform as a RectTransform (null when it is not one).
    /// </summary>
    public static RectTransform rectTransform(this Component c)
    {
        return c.transform as RectTransform;
    }
}
