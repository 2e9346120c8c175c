/*
 * Replaces a simple Image's quad with a six-sided shape whose lower-left and upper-right corners
 * are cut off at a quarter of the width and height. UVs follow positions, so the sprite is
 * clipped, not stretched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

/// <summary>
/// 魔法石·进度。
/// </summary>
public class SoulStoneClipEffect : BaseMeshEffect
{
    const float half = 2;
    const float sort = 0.25F;
    const float longer = 0.75f;

    List<UIVertex> list = new List<UIVertex>();

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        list.Clear();
        vh.GetUIVertexStream(list);
        // A simple Image yields two triangles, which is six stream vertices. Any other count
        // leaves the mesh unchanged.
        if (list.Count != 6)
        {
            Debug.LogError("这个组件只能用在simple的image上");
            return;
        }
        Color32 color = list[0].color;
        // list[0] is taken as the lower-left corner and list[2] as the upper-right, for both
        // position and UV.
        Vector3 pos = list[0].position;
        Vector3 max = list[2].position;
        Vector3 adjust = list[0].uv0;
        Vector3 max2 = list[2].uv0;

        Vector2 left = new Vector2(pos.x, pos.y);
        Vector2 right = new Vector2(max.x - pos.x, max.y - pos.y);
        Vector4 uv = new Vector4(adjust.x, adjust.y, max2.x, max2.y);
        float xx = uv.z - uv.x;
        xx /= 2;
        float yy = uv.w - uv.y;
        yy /= 2;

        // offset is the UV centre and xx, yy are the UV half-extents. A point at fraction f of the
        // width gets offset.x + (2f-1)·xx, so 0.25 gives -xx/half.
        Vector2 offset = new Vector2(xx + uv.x, yy + uv.y);

        vh.Clear();

        // For a 100x100 rect at the origin, the quads are (0,25),(0,100),(75,100),(25,0) and
        // (75,100),(100,75),(100,0),(25,0).
        vh.AddVert(new Vector3(left.x, left.y + right.y * sort), color, offset + new Vector2(-xx, -yy / half));
        vh.AddVert(new Vector3(left.x, left.y + right.y), color, offset + new Vector2(-xx, yy));
        vh.AddVert(new Vector3(left.x + longer * right.x, left.y + right.y), color, offset + new Vector2(xx / half, yy));
        vh.AddVert(new Vector3(left.x + sort * right.x, left.y), color, offset + new Vector2(-xx / half, -yy));


        vh.AddVert(new Vector3(left.x + longer * right.x, left.y + right.y), color, offset + new Vector2(xx / half, yy));
        vh.AddVert(new Vector3(left.x + right.x, left.y + longer * right.y), color, offset + new Vector2(xx, yy / half));
        vh.AddVert(new Vector3(left.x + right.x, left.y), color, offset + new Vector2(xx, -yy));
        vh.AddVert(new Vector3(left.x + sort * right.x, left.y), color, offset + new Vector2(-xx / half, -yy));

        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);

        vh.AddTriangle(4, 5, 6);
        vh.AddTriangle(6, 7, 4);
    }
}
