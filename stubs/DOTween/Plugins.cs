// Stand-in for DOTween's value plugins (outside library, not served by NuGet): how a tweener reads its start,
// works out the change and computes the value at an eased factor, for the value kinds the project tweens
// (float, int, vectors with one-axis and snapping options, colours with alpha-only fades, rotations, paths,
// shakes and jumps).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's plugins push each value through the setter themselves and also handle relative,
    /// from and speed-based tweens; a plugin here only reads the start, works out the change and
    /// returns the value at a factor, leaving the setting to the caller.
    /// </summary>
    internal abstract class TweenPlugin<T1, T2, TO> where TO : struct
    {
        internal abstract T2 ReadStart(TweenerCore<T1, T2, TO> t);
        internal abstract T2 Change(TweenerCore<T1, T2, TO> t);
        internal abstract T1 Evaluate(TweenerCore<T1, T2, TO> t, float f);
    }

    internal static class PluginSet
    {
        internal static readonly FloatPlugin Float = new FloatPlugin();
        internal static readonly IntPlugin Int = new IntPlugin();
        internal static readonly Vector3Plugin Vec3 = new Vector3Plugin();
        internal static readonly Vector2Plugin Vec2 = new Vector2Plugin();
        internal static readonly ColorPlugin Colour = new ColorPlugin();
        internal static readonly EulerPlugin Euler = new EulerPlugin();
        internal static readonly QuaternionPlugin Quat = new QuaternionPlugin();

        internal static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        internal override float ReadStart(TweenerCore<float, float, FloatOptions> t) { return t.getter(); }
        internal override float Change(TweenerCore<float, float, FloatOptions> t) { return t.endValue - t.startValue; }
        internal override float Evaluate(TweenerCore<float, float, FloatOptions> t, float f)
        {
            return PluginSet.Snap(t.startValue + t.changeValue * f, t.plugOptions.snapping);
        }
    }

    internal sealed class IntPlugin : TweenPlugin<int, int, NoOptions>
    {
        internal override int ReadStart(TweenerCore<int, int, NoOptions> t) { return t.getter(); }
        internal override int Change(TweenerCore<int, int, NoOptions> t) { return t.endValue - t.startValue; }
        internal override int Evaluate(TweenerCore<int, int, NoOptions> t, float f)
        {
            return (int)Math.Round(t.startValue + t.changeValue * (double)f);
        }
    }

    /// <summary>Vector3 values; options.axis 1/2/3 moves only x/y/z and leaves the others as they are.</summary>
    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        internal override Vector3 ReadStart(TweenerCore<Vector3, Vector3, VectorOptions> t) { return t.getter(); }
        internal override Vector3 Change(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            Vector3 s = t.startValue, e = t.endValue;
            return new Vector3(e.x - s.x, e.y - s.y, e.z - s.z);
        }
        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float f)
        {
            Vector3 s = t.startValue, c = t.changeValue;
            bool snap = t.plugOptions.snapping;
            float x = PluginSet.Snap(s.x + c.x * f, snap), y = PluginSet.Snap(s.y + c.y * f, snap), z = PluginSet.Snap(s.z + c.z * f, snap);
            switch (t.plugOptions.axis)
            {
                case 1: { Vector3 v = t.getter(); return new Vector3(x, v.y, v.z); }
                case 2: { Vector3 v = t.getter(); return new Vector3(v.x, y, v.z); }
                case 3: { Vector3 v = t.getter(); return new Vector3(v.x, v.y, z); }
                default: return new Vector3(x, y, z);
            }
        }
    }

    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        internal override Vector2 ReadStart(TweenerCore<Vector2, Vector2, VectorOptions> t) { return t.getter(); }
        internal override Vector2 Change(TweenerCore<Vector2, Vector2, VectorOptions> t)
        {
            return new Vector2(t.endValue.x - t.startValue.x, t.endValue.y - t.startValue.y);
        }
        internal override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, float f)
        {
            Vector2 s = t.startValue, c = t.changeValue;
            bool snap = t.plugOptions.snapping;
            float x = PluginSet.Snap(s.x + c.x * f, snap), y = PluginSet.Snap(s.y + c.y * f, snap);
            switch (t.plugOptions.axis)
            {
                case 1: return new Vector2(x, t.getter().y);
                case 2: return new Vector2(t.getter().x, y);
                default: return new Vector2(x, y);
            }
        }
    }

    /// <summary>Colours; alpha-only (fades) moves only the alpha of the current colour.</summary>
    internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
    {
        internal override Color ReadStart(TweenerCore<Color, Color, ColorOptions> t) { return t.getter(); }
        internal override Color Change(TweenerCore<Color, Color, ColorOptions> t)
        {
            Color s = t.startValue, e = t.endValue;
            return new Color(e.r - s.r, e.g - s.g, e.b - s.b, e.a - s.a);
        }
        internal override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, float f)
        {
            Color s = t.startValue, c = t.changeValue;
            if (t.plugOptions.alphaOnly)
            {
                Color v = t.getter();
                return new Color(v.r, v.g, v.b, s.a + c.a * f);
            }
            return new Color(s.r + c.r * f, s.g + c.g * f, s.b + c.b * f, s.a + c.a * f);
        }
    }

    /// <summary>Rotations given as euler angles: Fast takes the shorter way per axis, FastBeyond360 the literal one.</summary>
    internal sealed class EulerPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
    {
        internal override Vector3 ReadStart(TweenerCore<Quaternion, Vector3, QuaternionOptions> t) { return t.getter().eulerAngles; }
        internal override Vector3 Change(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
        {
            Vector3 s = t.startValue, e = t.endValue;
            var d = new Vector3(e.x - s.x, e.y - s.y, e.z - s.z);
            // Only Fast wraps the change, so WorldAxisAdd and LocalAxisAdd get the same literal
            // start-to-end difference as FastBeyond360 here, whereas DOTween adds those rotations
            // around the world or local axes.
            if (t.plugOptions.rotateMode == RotateMode.Fast) d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
            return d;
        }
        internal override Quaternion Evaluate(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, float f)
        {
            Vector3 s = t.startValue, c = t.changeValue;
            return Quaternion.Euler(new Vector3(s.x + c.x * f, s.y + c.y * f, s.z + c.z * f));
        }
        static float Wrap(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }
    }

    /// <summary>Rotations given as quaternions, moved along the shorter arc.</summary>
    internal sealed class QuaternionPlugin : TweenPlugin<Quaternion, Quaternion, NoOptions>
    {
        internal override Quaternion ReadStart(TweenerCore<Quaternion, Quaternion, NoOptions> t) { return t.getter(); }
        internal override Quaternion Change(TweenerCore<Quaternion, Quaternion, NoOptions> t) { return t.endValue; }
        internal override Quaternion Evaluate(TweenerCore<Quaternion, Quaternion, NoOptions> t, float f)
        {
            Quaternion a = t.startValue, b = t.endValue;
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1f;
            if (dot < 0) { dot = -dot; sign = -1f; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - f; wb = f; }
            else
            {
                double th = Math.Acos(dot), sn = Math.Sin(th);
                wa = Math.Sin((1 - f) * th) / sn;
                wb = Math.Sin(f * th) / sn;
            }
            wb *= sign;
            float x = (float)(wa * a.x + wb * b.x), y = (float)(wa * a.y + wb * b.y), z = (float)(wa * a.z + wb * b.z), w = (float)(wa * a.w + wb * b.w);
            float len = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            if (len > 0) { x /= len; y /= len; z /= len; w /= len; }
            return new Quaternion(x, y, z, w);
        }
    }

    /// <summary>Paths: from the current position through the waypoints, straight or as a Catmull-Rom curve,
    /// at an even speed along the length.</summary>
    internal sealed class PathPlugin : TweenPlugin<Vector3, Vector3[], NoOptions>
    {
        readonly bool curved;
        readonly int resolution;
        internal PathPlugin(PathType type, int resolution)
        {
            // Every PathType other than CatmullRom, CubicBezier included, gives straight segments
            // here, while DOTween builds its own curve for CubicBezier paths.
            curved = type == PathType.CatmullRom;
            this.resolution = Math.Max(1, resolution);
        }

        internal override Vector3[] ReadStart(TweenerCore<Vector3, Vector3[], NoOptions> t)
        {
            Vector3[] w = t.endValue ?? new Vector3[0];
            var pts = new Vector3[w.Length + 1];
            pts[0] = t.getter();
            Array.Copy(w, 0, pts, 1, w.Length);
            return pts;
        }
        internal override Vector3[] Change(TweenerCore<Vector3, Vector3[], NoOptions> t) { return t.endValue; }

        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3[], NoOptions> t, float f)
        {
            Vector3[] p = t.startValue;
            if (p.Length == 1) return p[0];
            f = Math.Max(0f, Math.Min(1f, f));
            int steps = curved ? resolution : 1, segs = p.Length - 1;
            var samples = new Vector3[segs * steps + 1];
            for (int s = 0; s < segs; s++)
                for (int k = 0; k < steps; k++)
                    samples[s * steps + k] = Point(p, s, (float)k / steps);
            samples[samples.Length - 1] = p[p.Length - 1];
            var len = new float[samples.Length];
            for (int i = 1; i < samples.Length; i++) len[i] = len[i - 1] + Dist(samples[i - 1], samples[i]);
            float want = len[len.Length - 1] * f;
            for (int i = 1; i < samples.Length; i++)
            {
                if (len[i] < want && i < samples.Length - 1) continue;
                float seg = len[i] - len[i - 1];
                float u = seg <= 0 ? 1f : (want - len[i - 1]) / seg;
                Vector3 a = samples[i - 1], b = samples[i];
                return new Vector3(a.x + (b.x - a.x) * u, a.y + (b.y - a.y) * u, a.z + (b.z - a.z) * u);
            }
            return p[p.Length - 1];
        }

        Vector3 Point(Vector3[] p, int s, float u)
        {
            Vector3 p1 = p[s], p2 = p[s + 1];
            if (!curved) return new Vector3(p1.x + (p2.x - p1.x) * u, p1.y + (p2.y - p1.y) * u, p1.z + (p2.z - p1.z) * u);
            Vector3 p0 = s > 0 ? p[s - 1] : p1, p3 = s + 2 < p.Length ? p[s + 2] : p2;
            float u2 = u * u, u3 = u2 * u;
            return new Vector3(Cr(p0.x, p1.x, p2.x, p3.x, u, u2, u3), Cr(p0.y, p1.y, p2.y, p3.y, u, u2, u3), Cr(p0.z, p1.z, p2.z, p3.z, u, u2, u3));
        }
        static float Cr(float a, float b, float c, float d, float u, float u2, float u3)
        {
            return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * u2 + (3f * b - a - 3f * c + d) * u3);
        }
        static float Dist(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x, y = b.y - a.y, z = b.z - a.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    /// <summary>Shakes: random offsets around the value at the start, vibrato steps a second, fading if asked,
    /// ending back on the start. endValue holds the strength per axis.</summary>
    internal sealed class ShakePlugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        readonly Vector3[] offsets;
        internal ShakePlugin(float duration, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            // The offsets come from System.Random, so seeding UnityEngine.Random, which DOTween's
            // shakes draw from, does not repeat a shake here.
            var rnd = new System.Random();
            offsets = new Vector3[n + 1];
            float ang = (float)(rnd.NextDouble() * 360);
            for (int i = 1; i < n; i++)
            {
                ang += 180f + (float)((rnd.NextDouble() * 2 - 1) * randomness);
                float yaw = (float)((rnd.NextDouble() * 2 - 1) * Math.PI);
                double a = ang * Math.PI / 180;
                float k = fadeOut ? 1f - (float)i / n : 1f;
                offsets[i] = new Vector3((float)(Math.Cos(a) * Math.Cos(yaw)) * k, (float)Math.Sin(a) * k, (float)(Math.Cos(a) * Math.Sin(yaw)) * k);
            }
        }

        internal override Vector3 ReadStart(TweenerCore<Vector3, Vector3, VectorOptions> t) { return t.getter(); }
        internal override Vector3 Change(TweenerCore<Vector3, Vector3, VectorOptions> t) { return t.endValue; }
        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float f)
        {
            f = Math.Max(0f, Math.Min(1f, f));
            float s = f * (offsets.Length - 1);
            int i = Math.Min((int)s, offsets.Length - 2);
            float u = s - i;
            Vector3 a = offsets[i], b = offsets[i + 1], st = t.startValue, k = t.endValue;
            return new Vector3(st.x + (a.x + (b.x - a.x) * u) * k.x, st.y + (a.y + (b.y - a.y) * u) * k.y, st.z + (a.z + (b.z - a.z) * u) * k.z);
        }
    }

    /// <summary>Jumps: a straight move to the end with numJumps arcs of jumpPower height on the way.</summary>
    internal sealed class JumpPlugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        readonly float power;
        readonly int jumps;
        internal JumpPlugin(float power, int jumps) { this.power = power; this.jumps = Math.Max(1, jumps); }
        internal override Vector2 ReadStart(TweenerCore<Vector2, Vector2, VectorOptions> t) { return t.getter(); }
        internal override Vector2 Change(TweenerCore<Vector2, Vector2, VectorOptions> t)
        {
            return new Vector2(t.endValue.x - t.startValue.x, t.endValue.y - t.startValue.y);
        }
        internal override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, float f)
        {
            // Each arc here is the absolute value of a sine and peaks at power halfway through a
            // jump, while DOTween builds every jump from an OutQuad rise and an InQuad fall.
            float h = power * Math.Abs((float)Math.Sin(f * jumps * Math.PI));
            float x = PluginSet.Snap(t.startValue.x + t.changeValue.x * f, t.plugOptions.snapping);
            float y = PluginSet.Snap(t.startValue.y + t.changeValue.y * f + h, t.plugOptions.snapping);
            return new Vector2(x, y);
        }
    }
}
