// Stand-in for DOTween's shortcut extensions (outside library, not served by NuGet): the DO* calls the project
// makes on Transform, RectTransform, CanvasGroup, Graphic, Image, Slider, AudioSource, SpriteRenderer and Material. Each
// tween targets its object, so DOKill on the object kills it.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s,
            Vector3 end, float duration, int axis, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(g, s, end, duration, PluginSet.Vec3);
            t.plugOptions.axis = axis;
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        internal static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration, bool snapping = false)
        {
            var t = new TweenerCore<float, float, FloatOptions>(g, s, end, duration, PluginSet.Float);
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        internal static TweenerCore<Color, Color, ColorOptions> C(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float duration, bool alphaOnly)
        {
            var t = new TweenerCore<Color, Color, ColorOptions>(g, s, end, duration, PluginSet.Colour);
            t.plugOptions.alphaOnly = alphaOnly;
            t.target = target;
            return t;
        }

        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> g, DOSetter<Color> s, float endAlpha, float duration)
        {
            return C(target, g, s, new Color(0, 0, 0, endAlpha), duration, true);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration, 0, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, 0, 0), duration, 1, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, new Vector3(0, endValue, 0), duration, 2, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, new Vector3(endValue, 0, 0), duration, 1, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, new Vector3(0, endValue, 0), duration, 2, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0, 0), duration, 1, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration, 2, snapping);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, PluginSet.Euler);
            t.plugOptions.rotateMode = mode;
            t.target = target;
            return t;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.localRotation, q => target.localRotation = q, endValue, duration, PluginSet.Euler);
            t.plugOptions.rotateMode = mode;
            t.target = target;
            return t;
        }

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var t = new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, PluginSet.Quat);
            t.target = target;
            return t;
        }

        /// <summary>Moves from the current position through the waypoints (world space). The mode and the
        /// gizmo colour only matter for orientation and drawing, which the stand-in does not do.</summary>
        public static TweenerCore<Vector3, Vector3[], NoOptions> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var t = new TweenerCore<Vector3, Vector3[], NoOptions>(() => target.position, v => target.position = v, path, duration,
                new PathPlugin(pathType, resolution));
            t.target = target;
            return t;
        }

        public static TweenerCore<Vector3, Vector3[], NoOptions> DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var t = new TweenerCore<Vector3, Vector3[], NoOptions>(() => target.localPosition, v => target.localPosition = v, path, duration,
                new PathPlugin(pathType, resolution));
            t.target = target;
            return t;
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v,
                new Vector3(strength, strength, strength), duration, new ShakePlugin(duration, vibrato, randomness, fadeOut));
            t.target = target;
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90,
            bool snapping = false, bool fadeOut = true)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v,
                new Vector3(strength, strength, strength), duration, new ShakePlugin(duration, vibrato, randomness, fadeOut));
            // The flag is stored, but ShakePlugin.Evaluate never reads it, so shaken positions
            // stay unrounded here, while DOTween rounds them when snapping is on.
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t.SetEase(Ease.Linear);
        }

        /// <summary>
        /// DOTween first checks that the material has the property, and when it does not it logs a
        /// warning and returns null; this stub makes the tween anyway.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return F(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return C(target, () => target.color, c => target.color = c, endValue, duration, false);
        }

        /// <summary>Kills the live tweens that target this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.F(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.C(target, () => target.color, c => target.color = c, endValue, duration, false);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1) endValue = 1; else if (endValue < 0) endValue = 0;
            return ShortcutExtensions.F(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.F(target, () => target.value, v => target.value = v, endValue, duration, snapping);
        }

        internal static TweenerCore<Vector2, Vector2, VectorOptions> V2(RectTransform target, DOGetter<Vector2> g, DOSetter<Vector2> s,
            Vector2 end, float duration, int axis, bool snapping)
        {
            var t = new TweenerCore<Vector2, Vector2, VectorOptions>(g, s, end, duration, PluginSet.Vec2);
            t.plugOptions.axis = axis;
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(endValue, 0), duration, 1, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(0, endValue), duration, 2, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, 0, snapping);
        }

        /// <summary>Moves the anchored position to endValue in numJumps arcs jumpPower high.</summary>
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var t = new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, new JumpPlugin(jumpPower, numJumps));
            t.plugOptions.snapping = snapping;
            t.target = target;
            t.SetEase(Ease.Linear);
            // The single jump tweener is wrapped in a sequence only to return the same type as
            // DOTween, whose sequence instead joins a separate horizontal move with a vertical
            // tween that loops back and forth once per rise and fall.
            Sequence s = DOTween.Sequence().Append(t);
            s.target = target;
            return s;
        }
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0) endValue = 0; else if (endValue > 1) endValue = 1;
            return ShortcutExtensions.F(target, () => target.volume, v => target.volume = v, endValue, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return ShortcutExtensions.C(target, () => target.color, c => target.color = c, endValue, duration, false);
        }
    }
}
