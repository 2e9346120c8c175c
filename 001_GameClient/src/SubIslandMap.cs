/*
 * Turns drags on the sub-island map into camera pans that stay inside a polygon taken from the
 * current map data. Begin-drag stores the pointer and camera position on the shared
 * SubIslandCamera singleton. Each drag then applies the world-space pointer delta, tests the new
 * position with an even-odd ray cast, and snaps it to the nearest polygon edge if it lands
 * outside. The drag handlers do nothing while the camera is locked, the map is still loading or a
 * pinch is running. A click reaches the base class only when no drag is in progress.
 */
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

public class SubIslandMap: TouchPass
{ 
    /// <summary>
    /// Polygon vertices in world units, listed in order. Each point and the next one form an edge,
    /// and the last point joins back to the first.
    /// </summary>
    private Vector2[] dragLimit;
    private Vector3 lastValidPos;

    /// <summary>
    /// Must run before any drag, because the bounds test reads dragLimit. The polygon needs at
    /// least four vertices.
    /// </summary>
    public void Init()
    {
        SubIslandMapData subIslandMapData = Client.Ins.SubIsland.CurrentMapData;
        dragLimit = subIslandMapData.CameraDragLimit;
        // Sizes the collider to the polygon's extent plus 40 on each axis. Width comes from
        // vertices 3 and 1, height from 2 and 0. With x at -50 and 50 and y at -30 and 30, the
        // collider is 140 by 100.
        GetComponent<BoxCollider2D>().size = new Vector2(dragLimit[3].x - dragLimit[1].x + 40f, dragLimit[2].y - dragLimit[0].y + 40f);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        if (Singleton<SubIslandCamera>.Ins.IsCanMove && Client.Ins.SubIsland.loadMapDone && !Singleton<SubIslandCamera>.Ins.isPinching)
        {
            Singleton<SubIslandCamera>.Ins.isTouchDrag = true;
            // Difference between the current pointer and the one stored on the previous drag, both
            // in world space. Subtracting it below moves the camera opposite to the finger, so the
            // map follows the finger.
            Singleton<SubIslandCamera>.Ins.offsetPos =
                Singleton<SubIslandCamera>.Ins.mainCamera.ScreenToWorldPoint(Input.mousePosition)
                - Singleton<SubIslandCamera>.Ins.mainCamera.ScreenToWorldPoint(Singleton<SubIslandCamera>.Ins.curMousePos);

            Vector3 targetPos = Singleton<SubIslandCamera>.Ins._cameraPos - Singleton<SubIslandCamera>.Ins.offsetPos;
            TryMoveToPoint(ref targetPos);
            Singleton<SubIslandCamera>.Ins._cameraPos = targetPos;
            // Storing the pointer here makes the next delta measure only the latest step, not the
            // distance from where the drag began.
            Singleton<SubIslandCamera>.Ins.curMousePos = Input.mousePosition;
        }
    }

    /// <summary>
    /// Counts how many polygon edges a horizontal ray crosses going right from the point. An odd
    /// count means the point is inside, and such points are left as they are. Only x and y can
    /// change; z is kept.
    /// </summary>
    private void TryMoveToPoint(ref Vector3 targetPos)
    {
        Vector2 targetV2 = new Vector2(targetPos.x, targetPos.y);
        float x = targetV2.x;
        float y = targetV2.y;
        int intersectionCount = 0;

        for (int i = 0; i < dragLimit.Length; i++)
        {
            Vector2 v1 = dragLimit[i];
            Vector2 v2 = dragLimit[(i + 1) % dragLimit.Length]; // 循环取下一个点

            // The half-open test counts a vertex that lies on the ray only once. It also skips
            // horizontal edges, so the division in the next test never divides by zero.
            if ((v1.y <= y && y < v2.y) || (v2.y <= y && y < v1.y))
            {
                // 判断交点在边上的x是否在射线右侧
                if (x < (v2.x - v1.x) * (y - v1.y) / (v2.y - v1.y) + v1.x)
                {
                    intersectionCount++;
                }
            }
        }

        // Example: a point to the left of a square crosses two edges. Two is even, so the point is
        // moved onto the border.
        if (intersectionCount % 2 == 0)
        {
            // 该点在多边形外，找到最近的边上的点
            Vector2 nearestPoint = CalculateNearestPoint(targetV2);
            //// 移动摄像机到该点
            targetPos.x = nearestPoint.x;
            targetPos.y = nearestPoint.y;
        }
    }

    /// <summary>
    /// Projects the point onto every edge and keeps the closest result. If two edges are equally
    /// close, the earlier edge wins because the comparison is strict.
    /// </summary>
    private Vector2 CalculateNearestPoint(Vector2 targetV2)
    {
        Vector2 nearestPoint = Vector2.zero;
        float minDistance = float.MaxValue;
        
        for (int i = 0; i < dragLimit.Length; i++)
        { 
            Vector2 v1 = dragLimit[i];
            Vector2 v2 = dragLimit[(i + 1) % dragLimit.Length];

            float distance = PointToSegmentDistance(targetV2, v1, v2, out var pointOnEdge);

            if (distance < minDistance)
            {
                minDistance = distance;
                nearestPoint = pointOnEdge;
            }
        }

        return nearestPoint;
    }

    private float PointToSegmentDistance(Vector2 point, Vector2 v1, Vector2 v2, out Vector2 pointOnEdge)
    {
        Vector2 edge = v2 - v1;
        // t is where the point's projection falls along the edge, as a fraction of the edge
        // length, and values outside 0 to 1 clamp to an end vertex. For the edge (0,0) to (10,0)
        // and the point (4,3), t is 0.4, which gives (4,0) at distance 3.
        float t = Vector2.Dot(point - v1, edge) / edge.sqrMagnitude;

        if (t < 0)
        {
            pointOnEdge = v1;
            return Vector2.Distance(point, v1);
        }

        if (t > 1)
        {
            pointOnEdge = v2;
            return Vector2.Distance(point, v2);
        }

        pointOnEdge = v1 + t * edge;
        return Vector2.Distance(point, pointOnEdge);
    }

    /// <summary>
    /// Resets the shared anchors to the current pointer, the camera's actual position and a zero
    /// offset, so the first drag delta is measured from here.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (Singleton<SubIslandCamera>.Ins.IsCanMove && Client.Ins.SubIsland.loadMapDone && !Singleton<SubIslandCamera>.Ins.isPinching)
        {
            Singleton<SubIslandCamera>.Ins.curMousePos = Input.mousePosition;
            Singleton<SubIslandCamera>.Ins._cameraPos = Singleton<SubIslandCamera>.Ins.mainCamera.transform.position;
            Singleton<SubIslandCamera>.Ins.offsetPos = Vector3.zero;
        }
    }

    /// <summary>
    /// After a drag, the release click only clears the drag flag and resyncs the anchors; it does
    /// not count as a tap. A plain tap goes to the base handler.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (Singleton<SubIslandCamera>.Ins.IsCanMove
            && Singleton<SubIslandCamera>.Ins.isTouchDrag
            && Client.Ins.SubIsland.loadMapDone && !Singleton<SubIslandCamera>.Ins.isPinching)
        {
            Singleton<SubIslandCamera>.Ins.isTouchDrag = false;
            Singleton<SubIslandCamera>.Ins.curMousePos = Input.mousePosition;
            Singleton<SubIslandCamera>.Ins._cameraPos = Singleton<SubIslandCamera>.Ins.mainCamera.transform.position;
        }
        else if (!Singleton<SubIslandCamera>.Ins.isTouchDrag)
        {
            base.OnPointerClick(eventData);
        }
    }
    
    //双指取消的情况
    public override void OnPointerUp(PointerEventData eventData)
    {
        // isPinching stays true only while a pinch gesture object still exists, and drags resume
        // once it is gone.
        Singleton<SubIslandCamera>.Ins.isPinching = Singleton<SubIslandCamera>.Ins.currentPinchGesture != null;
    }
}
