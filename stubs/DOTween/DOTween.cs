// Stand-in for DOTween's entry points (outside library, not served by NuGet): DOTween.Sequence/To, DOVirtual,
// the Ease set the project names, and the manager that runs every live tween on the engine's clock. A hidden
// object (made on the first tween, kept across scenes) ticks the manager from its Update with Time.deltaTime,
// or Time.unscaledDeltaTime for tweens set to independent update.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InQuad, OutQuad, InCubic, OutCubic, InQuart, OutQuint, InOutQuint,
        OutExpo, InCirc, InBack, OutBack, InOutBack, OutBounce, Flash
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, PluginSet.Float);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, PluginSet.Int);
        }

        /// <summary>A tween of a float that lives only in the tween: the setter gets start..end.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return new TweenerCore<float, float, FloatOptions>(() => v, x => { v = x; setter(x); }, endValue, duration, PluginSet.Float);
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(x => onVirtualUpdate(x), from, to, duration);
        }
    }

    /// <summary>Holds the live top-level tweens and advances them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Active = new List<Tween>();
        static readonly List<Tween> s_Frame = new List<Tween>();
        static DOTweenComponent s_Driver;

        internal static void Add(Tween t)
        {
            s_Active.Add(t);
            EnsureDriver();
        }

        internal static void Remove(Tween t) { s_Active.Remove(t); }

        internal static List<Tween> Active
        {
            get
            {
                s_Active.RemoveAll(t => !t.active);
                return s_Active;
            }
        }

        static void EnsureDriver()
        {
            if (s_Driver != null) return;
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Driver = go.AddComponent<DOTweenComponent>();
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            s_Frame.Clear();
            s_Frame.AddRange(s_Active);
            foreach (Tween t in s_Frame)
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                // Like the library's safe mode: a tween whose target object was destroyed is killed quietly.
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; t.playing = false; continue; }
                t.Update(t.independentUpdate ? unscaledDeltaTime : deltaTime);
            }
            s_Frame.Clear();
            s_Active.RemoveAll(t => !t.active);
        }

        /// <summary>Kills the live tweens whose target is the given object; returns how many.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in Active.ToArray())
                if (t.active && Equals(t.target, target)) { t.DoKill(complete); n++; }
            return n;
        }
    }

    /// <summary>The hidden object that ticks the tweens from the engine's frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime); }

        // The player quits: its tweens end with it.
        void OnDestroy() { TweenManager.Active.Clear(); }
    }
}

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InQuad: return x * x;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - x, 3);
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - x, 5);
                case Ease.InOutQuint: return x < 0.5f ? 16f * (float)Math.Pow(x, 5) : 1f - (float)Math.Pow(-2f * x + 2f, 5) / 2f;
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * x);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - x * x));
                case Ease.InBack: return (Overshoot + 1f) * x * x * x - Overshoot * x * x;
                case Ease.OutBack:
                {
                    float y = x - 1f;
                    return 1f + (Overshoot + 1f) * y * y * y + Overshoot * y * y;
                }
                case Ease.InOutBack:
                {
                    const float c = Overshoot * 1.525f;
                    return x < 0.5f
                        ? (2f * x) * (2f * x) * ((c + 1f) * 2f * x - c) / 2f
                        : ((2f * x - 2f) * (2f * x - 2f) * ((c + 1f) * (2f * x - 2f) + c) + 2f) / 2f;
                }
                case Ease.OutBounce: return Bounce(x);
                case Ease.Flash:
                {
                    // Three strokes start→end→start→end, so the value flashes once and settles on the end.
                    float s = x * 3f;
                    int k = Math.Min((int)s, 2);
                    float f = s - k;
                    return (k & 1) == 0 ? f : 1f - f;
                }
                default: return x;
            }
        }

        static float Bounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1f / d) return n * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }
    }
}
