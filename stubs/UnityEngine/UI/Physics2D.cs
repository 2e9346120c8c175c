// Stand-in for Unity's 2D physics queries (engine host, not rebuilt): Collider2D, BoxCollider2D,
// PolygonCollider2D, RaycastHit2D and the Physics2D queries the project calls, answered over the enabled colliders
// that exist (point-in-shape in each collider's own space). No bodies, forces or contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> s_All = new List<Collider2D>();

        void OnEnable() { if (!s_All.Contains(this)) s_All.Add(this); }
        void OnDisable() { s_All.Remove(this); }

        public Vector2 offset { get; set; }

        /// <summary>True when the point, taken into this collider's space, is inside its shape.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Contains(new Vector2(l.x, l.y) - offset);
        }

        internal abstract bool Contains(Vector2 local);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 p)
        {
            return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        Vector2[] m_Points;

        /// <summary>A new collider outlines the sprite's box when there is a sprite, as Unity builds it from the sprite.</summary>
        public Vector2[] points
        {
            get
            {
                if (m_Points == null)
                {
                    var sr = GetComponent<SpriteRenderer>();
                    Bounds b = sr != null && sr.sprite != null ? sr.sprite.bounds : new Bounds(Vector3.zero, Vector3.one);
                    Vector3 a = b.min, c = b.max;
                    m_Points = new[] { new Vector2(a.x, a.y), new Vector2(a.x, c.y), new Vector2(c.x, c.y), new Vector2(c.x, a.y) };
                }
                return m_Points;
            }
            set { m_Points = value; }
        }

        internal override bool Contains(Vector2 p)
        {
            var pts = points;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if ((pts[i].y > p.y) != (pts[j].y > p.y) &&
                    p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (var c in Collider2D.s_All) if (c != null && c.isActiveAndEnabled) list.Add(c);
            return list;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            var r = new List<Collider2D>();
            foreach (var c in Live()) if (InMask(c, layerMask) && c.OverlapPoint(point)) r.Add(c);
            return r.ToArray();
        }

        /// <summary>
        /// The colliders met along the segment, nearest first. A zero direction tests the origin point only
        /// (the common "what is under this point" query); otherwise the segment is sampled finely.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            var seen = new HashSet<Collider2D>();
            if (direction == Vector2.zero)
            {
                foreach (var c in OverlapPointAll(origin, layerMask)) hits.Add(new RaycastHit2D { collider = c, point = origin, distance = 0f });
                return hits.ToArray();
            }
            Vector2 dir = direction.normalized;
            float max = float.IsInfinity(distance) ? 1000f : distance;
            const int steps = 2000;
            for (int i = 0; i <= steps; i++)
            {
                float d = max * i / steps;
                Vector2 p = origin + dir * d;
                foreach (var c in OverlapPointAll(p, layerMask))
                    if (seen.Add(c)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = d });
            }
            return hits.ToArray();
        }

        /// <summary>The colliders whose plane the 3D ray crosses inside their shape, nearest first.</summary>
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Live())
            {
                if (!InMask(c, layerMask)) continue;
                float z = c.transform.position.z;
                float t = Mathf.Abs(ray.direction.z) < 1e-6f ? 0f : (z - ray.origin.z) / ray.direction.z;
                if (t < 0f || t > distance) continue;
                Vector3 p = ray.GetPoint(t);
                if (c.OverlapPoint(new Vector2(p.x, p.y))) hits.Add(new RaycastHit2D { collider = c, point = new Vector2(p.x, p.y), distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
