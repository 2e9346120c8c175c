/*
 * Keeps the renderers under a UI element drawn above the nearest parent Canvas. Awake records the
 * sorting order of each child renderer and of its own Canvas. LateUpdate finds the closest
 * ancestor Canvas, and UpdateCanvas moves all of them onto that Canvas's sorting layer, offset
 * from its order.
 */
using UnityEngine;

public class UIEffectOrder : MonoBehaviour
{
    public int addSortingOrder = 1;
    public bool once = true;

    protected Canvas canvas;
    protected Renderer[] renderers;
    private int[] originSortOrder;

    protected Canvas selfCanvas;
    private int selfCanvasOriginOrder;


    protected virtual void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();

        originSortOrder = new int[renderers.Length];

        for (int i = 0; i < renderers.Length; i++)
        {
            originSortOrder[i] = renderers[i].sortingOrder;
        }

        selfCanvas = GetComponent<Canvas>();

        if (selfCanvas)
        {
            selfCanvasOriginOrder = selfCanvas.sortingOrder;
        }
    }

    void LateUpdate()
    {
        for (var c = transform.parent; c != null; c = c.parent)
        {
            canvas = c.GetComponent<Canvas>();

            if (canvas != null)
            {
                break;
            }
        }

        if (canvas == null)
        {
            Debug.LogError("canvas not found in parent");
            return;
        }
        UpdateCanvas();
    }

    public void UpdateCanvas()
    {
        var i = 0;

        foreach (var r in renderers)
        {
            r.sortingLayerID = canvas.sortingLayerID;
            // Original orders are added, not current ones, so repeated calls don't accumulate: a
            // canvas at 10, add 1 and original 2 gives 13.
            r.sortingOrder = canvas.sortingOrder + addSortingOrder + originSortOrder[i];
            ++i;
        }

        if (selfCanvas != null)
        {
            selfCanvas.sortingOrder = canvas.sortingOrder + addSortingOrder + selfCanvasOriginOrder;
        }
    
    
        // When once is set, the component disables itself after one pass, which stops LateUpdate.
        if (once)
        {
            enabled = false;
        }
    }
}
