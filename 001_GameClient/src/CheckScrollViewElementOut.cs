using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Raises callbacks when this element's pivot crosses the viewport's horizontal bounds.
/// </summary>
public class CheckScrollViewElementOut : MonoBehaviour
{
    RectTransform viewPortTr;
    RectTransform selfTr;

    public Action OnOutOfViewPort;
    public Action OnGetIntoViewPort;

    Vector2 viewPortRange;
    bool isInViewPort = false;


    void Start()
    {
        viewPortTr = GetComponentInParent<ScrollRect>().viewport;
        selfTr = this.transform as RectTransform;
        // The range is plus or minus half of the rect width around the viewport's local origin,
        // computed once. A width of 600 gives -300 to 300.
        Vector2 size = viewPortTr.rect.size;
        float left = -size.x / 2;
        float right = size.x / 2;
        viewPortRange = new Vector2(left, right);
    }

    void Update()
    {
        float distance = viewPortTr.InverseTransformPoint(selfTr.position).x;
        bool inRange = distance >= viewPortRange.x && distance <= viewPortRange.y;

        // Callbacks fire only on transitions. Because the state starts false, an element already
        // inside fires the enter callback on the first Update.
        if (inRange && !isInViewPort)
        {
            OnGetIntoViewPort?.Invoke();
        }

        if (!inRange && isInViewPort)
        {
            OnOutOfViewPort?.Invoke();
        }

        isInViewPort = inRange;

    }
}
