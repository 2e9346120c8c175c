// Stand-in for Unity's 2D physics queries (engine host, not rebuilt): Collider2D, BoxCollider2D,
// PolygonCollider2D, RaycastHit2D and the Physics2D queries the project calls, answered over the enabled colliders
// that exist (point-in-shape in each collider's own space). No bodies or forces; the trigger messages
// (OnTriggerEnter2D/Exit2D) go to an object whose component handles them when its collider's box starts or stops
// overlapping another enabled collider's box (checked each fixed step).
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

        /// <summary>The shape's corners in the collider's own space.</summary>
        internal abstract Vector2[] Corners();

        /// <summary>The world box around the shape (x, y of its lowest and highest corners).</summary>
        internal Rect WorldBox()
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (Vector2 c in Corners())
            {
                Vector3 w = transform.TransformPoint(new Vector3(c.x + offset.x, c.y + offset.y, 0f));
                x0 = Mathf.Min(x0, w.x); y0 = Mathf.Min(y0, w.y); x1 = Mathf.Max(x1, w.x); y1 = Mathf.Max(y1, w.y);
            }
            return Rect.MinMaxRect(x0, y0, x1, y1);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 p)
        {
            return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
        }

        internal override Vector2[] Corners()
        {
            Vector2 h = size * 0.5f;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, h.y) };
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

        internal override Vector2[] Corners() { return points; }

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

        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>One fixed step's trigger messages: each enabled collider on an object with a trigger handler, against
        /// every other enabled collider; Enter when their boxes start to overlap, Exit when they stop (or one goes).</summary>
        internal static void StepTriggers()
        {
            var live = Live();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in live)
            {
                if (!HandlesTriggers(a.gameObject)) continue;
                Rect box = a.WorldBox();
                foreach (var b in live) if (b != a && b.gameObject != a.gameObject && Overlap(box, b.WorldBox())) now.Add((a, b));
            }
            foreach (var pair in now) if (!s_Touching.Contains(pair)) SendTrigger(pair.Item1, "OnTriggerEnter2D", pair.Item2);
            foreach (var pair in s_Touching) if (!now.Contains(pair) && pair.Item1 != null) SendTrigger(pair.Item1, "OnTriggerExit2D", pair.Item2);
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static bool Overlap(Rect a, Rect b) { return a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax; }

        static readonly Dictionary<System.Type, bool> s_Handlers = new Dictionary<System.Type, bool>();

        static bool HandlesTriggers(GameObject go)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                if (c == null) continue;
                bool handles;
                if (!s_Handlers.TryGetValue(c.GetType(), out handles))
                {
                    handles = c.GetType().GetMethod("OnTriggerEnter2D", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null;
                    s_Handlers[c.GetType()] = handles;
                }
                if (handles) return true;
            }
            return false;
        }

        static void SendTrigger(Collider2D to, string message, Collider2D other)
        {
            foreach (var c in to.GetComponents<MonoBehaviour>()) if (c != null && c.isActiveAndEnabled) Messages.Send(c, message, other);
        }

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
