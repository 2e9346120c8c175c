/*
 * Moves a factor between 0 and 1 over time and passes it to subclasses through OnUpdate, which
 * turn it into an alpha or a scale. Each frame, Update waits out the delay and then moves the
 * factor by dt/duration in the current direction. When the factor passes an end, it wraps (Loop),
 * bounces back and reverses (PingPong), or stops at the end and disables the component (Once).
 * Play sets the direction and enables the component; ResetToBeginning picks its starting end from
 * that direction, so call Play first when playing backward.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// NGUI-style tween component: while enabled it moves its value from "from" to "to" over
    /// duration seconds (after delay), once, looping, or back and forth (PingPong). Play(true)
    /// runs it forward, Play(false) backward; ResetToBeginning puts it back at the start.
    /// </summary>
    public abstract class UITweener : MonoBehaviour
    {
        public enum Style
        {
            Once,
            Loop,
            PingPong,
        }

        public Style style = Style.Once;
        public float delay;
        public float duration = 1f;
        public bool ignoreTimeScale = true;

        private float factor;
        private float delayLeft;
        private int direction = 1;

        protected virtual void OnEnable()
        {
            delayLeft = delay;
        }

        private void Update()
        {
            float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                return;
            }
            // A duration of zero or less gives a step of 1, so the tween reaches its end in one
            // frame; with duration 0.5 and dt 0.1 the step is 0.2.
            float step = duration > 0 ? dt / duration : 1f;
            factor += step * direction;
            if (factor > 1f || factor < 0f)
            {
                switch (style)
                {
                    case Style.Loop:
                        // Wraps the overshoot to the other end: moving forward, 1.1 becomes 0.1.
                        factor = direction > 0 ? factor - 1f : factor + 1f;
                        break;
                    case Style.PingPong:
                        // Reflects the overshoot back inside the range: 1.1 becomes 0.9, and -0.1
                        // becomes 0.1.
                        factor = direction > 0 ? 2f - factor : -factor;
                        direction = -direction;
                        break;
                    default:
                        // Once stops on the exact end value, samples it, and then disables the
                        // component, so Update no longer runs.
                        factor = Mathf.Clamp01(factor);
                        Sample(factor);
                        enabled = false;
                        return;
                }
            }
            Sample(Mathf.Clamp01(factor));
        }

        public void ResetToBeginning()
        {
            factor = direction > 0 ? 0f : 1f;
            delayLeft = delay;
            Sample(factor);
        }

        public void Play(bool forward)
        {
            direction = forward ? 1 : -1;
            enabled = true;
        }

        public void Sample(float t)
        {
            OnUpdate(t);
        }

        protected abstract void OnUpdate(float t);
    }

    /// <summary>
    /// Fades the alpha of its CanvasGroup, or else of its Graphic.
    /// </summary>
    public class TweenAlpha : UITweener
    {
        public float from = 1f;
        public float to = 1f;

        protected override void OnUpdate(float t)
        {
            float a = Mathf.Lerp(from, to, t);
            // Looks up the component on every sample; a CanvasGroup takes priority over a Graphic.
            var group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = a;
                return;
            }
            var graphic = GetComponent<UnityEngine.UI.Graphic>();
            if (graphic != null)
            {
                var c = graphic.color;
                c.a = a;
                graphic.color = c;
            }
        }
    }

    /// <summary>
    /// Scales its transform.
    /// </summary>
    public class TweenScale : UITweener
    {
        public Vector3 from = Vector3.one;
        public Vector3 to = Vector3.one;

        protected override void OnUpdate(float t)
        {
            transform.localScale = Vector3.Lerp(from, to, t);
        }
    }
}
