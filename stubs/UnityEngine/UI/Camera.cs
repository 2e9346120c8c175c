// Stand-in for Unity's UnityEngine.Camera and RectTransformUtility (engine host, not rebuilt). Nothing is rendered;
// the screen/world conversions are computed for real from the camera's transform and Screen's size: an
// orthographic camera maps its orthographicSize to half the screen height, a perspective one uses fieldOfView.
// A null camera (overlay canvas) means world units are screen pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Converts points between screen, viewport and world space from the camera's transform and the
    /// screen or target-texture size, and RectTransformUtility's rect hit tests are built on these
    /// conversions; nothing is drawn, and Camera.main scans the cameras registered while enabled.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        /// <summary>The first enabled camera tagged "MainCamera", as in Unity; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in s_Enabled)
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        void OnEnable() { if (!s_Enabled.Contains(this)) s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        /// <summary>
        /// A new camera is orthographic here, whereas Unity's default camera is perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];

        /// <summary>
        /// The pixel size is always the whole screen or target texture; Unity's viewport rect,
        /// which can limit a camera to part of it, plays no part here.
        /// </summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>Renders nothing (no output).</summary>
        public void Render() { }

        // Half extents of the view at camera-space depth z.
        float HalfHeightAt(float z) { return orthographic ? orthographicSize : Mathf.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
            float hh = HalfHeightAt(z), hw = hh * aspect;
            if (hh == 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, z);
            return new Vector3((x / hw + 1f) * 0.5f * pixelWidth, (y / hh + 1f) * 0.5f * pixelHeight, z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float z = position.z;
            float hh = HalfHeightAt(z), hw = hh * aspect;
            float x = pixelWidth == 0 ? 0f : (position.x / pixelWidth * 2f - 1f) * hw;
            float y = pixelHeight == 0 ? 0f : (position.y / pixelHeight * 2f - 1f) * hh;
            return t.position + t.right * x + t.up * y + t.forward * z;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(pixelWidth == 0 ? 0f : position.x / pixelWidth, pixelHeight == 0 ? 0f : position.y / pixelHeight, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
        }

        /// <summary>From the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (near - transform.position).normalized;
            return new Ray(near, dir);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        /// <summary>Where the ray through the screen point meets the rect's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.origin + ray.direction * dist;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 w;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out w)) return false;
            Vector3 l = rect.InverseTransformPoint(w);
            localPoint = new Vector2(l.x, l.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 l;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out l) && rect.rect.Contains(l);
        }
    }
}
