// Stand-in for DOTween's settings and control extensions (outside library, not served by NuGet):
// SetEase/SetLoops/SetDelay/SetAutoKill/SetUpdate/SetTarget, the OnStart/OnUpdate/OnComplete/OnKill
// callbacks, the Sequence builders (Append, Join, Insert, AppendCallback, InsertCallback, AppendInterval)
// and Play/Pause/Complete/Kill/IsActive/IsPlaying/IsComplete/WaitForCompletion. Like the library, the
// control calls accept a null tween and do nothing with it.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);
        }

        /// <summary>-1 loops forever; ignored once the tween has started or when it sits in a Sequence.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started || t.parent != null) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || t.started || t.parent != null) return t;
            t.delay = delay;
            t.delayComplete = delay <= 0;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween { return SetAutoKill(t, true); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && t != null) s.Add(s.duration, t, null);
            return s;
        }

        /// <summary>Starts the tween together with the last one appended, joined or inserted.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && t != null) s.Add(s.lastInsert, t, null);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && t != null) s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && interval > 0) s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && callback != null) s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && callback != null) s.Add(atPosition, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.complete) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.playing = false;
            return t;
        }

        /// <summary>Sends the tween to its end (an endless tween to the end of its first loop), firing its callbacks.</summary>

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.DoKill(complete);
        }

        /// <summary>True while the tween is live, playing (its delay included) and not complete.</summary>
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }

        public static bool IsComplete(this Tween t) { return t != null && t.active && t.complete; }

        /// <summary>For coroutines: waits until the tween is complete or killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween t;
            public TweenWait(Tween t) { this.t = t; }
            public override bool keepWaiting { get { return t != null && t.active && !t.complete; } }
        }
    }
}
