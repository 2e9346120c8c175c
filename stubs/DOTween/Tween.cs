// Stand-in for DOTween's tween types (outside library, not served by NuGet): Tween, Tweener, TweenerCore,
// Sequence, the callback delegates and the enums the project names. Tweens really run: the engine's frame
// (see TweenManager) advances them, values move over the duration with the ease, loops and callbacks work.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// DOTween's PathMode also has Ignore (listed first) and Sidescroller2D, so Full3D and
    /// TopDown2D are 0 and 1 in this stub but 1 and 2 in the library.
    /// </summary>
    public enum PathMode { Full3D, TopDown2D }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd; this stub offers only Fast and
    /// FastBeyond360.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStart, onUpdate, onKill;
        internal object target;

        internal float duration, delay, elapsedDelay, position;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal bool active = true, playing = true, autoKill = true, independentUpdate;
        internal bool started, complete, delayComplete;
        internal Sequence parent;

        protected Tween() { TweenManager.Add(this); }

        /// <summary>Whole length of the tween (all loops, no delay); an endless tween counts one loop.</summary>
        internal float FullDuration { get { return loops < 0 ? duration : duration * loops; } }

        /// <summary>Moves the tween (loops included, delay excluded) to a position, firing what it crosses.</summary>
        internal void Goto(float fullPos, bool fireCallbacks)
        {
            if (!active) return;
            if (!started)
            {
                started = true;
                Startup();
                if (fireCallbacks) Fire(onStart);
                if (!active) return;
            }
            if (fullPos < 0) fullPos = 0;
            bool reachesEnd = loops >= 0 && fullPos >= FullDuration;
            if (reachesEnd) fullPos = FullDuration;
            if (loops < 0 && parent != null && fullPos > duration) { fullPos = duration; reachesEnd = true; }

            int loop;
            float p;
            if (duration <= 0) { loop = Math.Max(loops, 1) - 1; p = duration; }
            else if (reachesEnd) { loop = Math.Max(loops, 1) - 1; p = duration; }
            else { loop = (int)(fullPos / duration); p = fullPos - loop * duration; }
            Apply(loop, p, fireCallbacks);
            position = fullPos;
            if (!active) return;
            if (fireCallbacks) Fire(onUpdate);
            if (reachesEnd && !complete)
            {
                complete = true;
                if (parent == null) playing = false;
                if (fireCallbacks) Fire(onComplete);
                if (parent == null && autoKill && active) DoKill(false);
            }
            else if (!reachesEnd) complete = false;
        }

        /// <summary>Eases a position in the current loop (0..duration) to a factor, yoyo loops running back.</summary>
        internal float Factor(int loop, float p)
        {
            float x = duration <= 0 ? 1f : p / duration;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) x = 1f - x;
            float e = EaseManager.Evaluate(ease, x);
            return loopType == LoopType.Incremental ? loop + e : e;
        }

        internal abstract void Startup();
        internal abstract void Apply(int loop, float p, bool fireCallbacks);

        /// <summary>One frame of a top-level tween: its delay first, then its position.</summary>
        internal void Update(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            Goto(position + dt, true);
        }

        internal void DoKill(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst && !complete) { delayComplete = true; Goto(FullDuration, true); }
            if (!active) return;
            active = false;
            playing = false;
            if (this is Sequence s) s.KillChildren();
            Fire(onKill);
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("A tween callback threw and was skipped: " + e); }
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>Orders tweens, intervals and callbacks on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public float End { get { return tween == null ? start : start + tween.FullDuration; } }
        }

        internal readonly List<Item> items = new List<Item>();
        internal float lastInsert;
        float local;
        int curLoop = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                if (t.parent != null || !t.active) return;
                TweenManager.Remove(t);
                t.parent = this;
                at += t.delay;
                t.delay = 0;
                t.delayComplete = true;
                t.playing = true;
            }
            var item = new Item { start = at, tween = t, callback = cb };
            int i = items.Count;
            while (i > 0 && items[i - 1].start > at) i--;
            items.Insert(i, item);
            if (item.End > duration) duration = item.End;
            if (t != null) lastInsert = at;
        }

        internal override void Startup() { }

        internal override void Apply(int loop, float p, bool fireCallbacks)
        {
            float target = duration <= 0 ? 0 : duration * Factor(loop, p);
            if (loopType == LoopType.Incremental) target = duration * EaseManager.Evaluate(ease, duration <= 0 ? 1 : p / duration);
            if (curLoop < 0)
            {
                curLoop = loop;
                local = 0;
                Render(0, target, fireCallbacks, true);
            }
            else if (loop != curLoop)
            {
                bool wasBack = loopType == LoopType.Yoyo && (curLoop & 1) == 1;
                Render(local, wasBack ? 0 : duration, fireCallbacks, false);
                if (!active) return;
                bool back = loopType == LoopType.Yoyo && (loop & 1) == 1;
                if (!back)
                {
                    if (loopType != LoopType.Yoyo) Rewind();
                    local = 0;
                }
                else local = duration;
                curLoop = loop;
                Render(local, target, fireCallbacks, true);
            }
            else Render(local, target, fireCallbacks, false);
            local = target;
        }

        void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.started && t.active) t.Goto(0, false);
            }
        }

        void Render(float from, float to, bool fireCallbacks, bool loopStart)
        {
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item it = items[i];
                    if (it.tween == null)
                    {
                        if (fireCallbacks && it.callback != null &&
                            ((it.start > from && it.start <= to) || (loopStart && it.start == from)))
                            Fire(it.callback);
                        continue;
                    }
                    if (to < it.start || !it.tween.active) continue;
                    float lp = Math.Min(to - it.start, it.tween.FullDuration);
                    if (it.tween.started && it.tween.position == lp && (lp > 0 || from > it.start)) continue;
                    it.tween.Goto(lp, fireCallbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item it = items[i];
                    if (it.tween == null)
                    {
                        if (fireCallbacks && it.callback != null && it.start < from && it.start >= to) Fire(it.callback);
                        continue;
                    }
                    if (!it.tween.started || !it.tween.active) continue;
                    float lp = Math.Max(0, Math.Min(to - it.start, it.tween.FullDuration));
                    if (it.tween.position == lp) continue;
                    it.tween.Goto(lp, fireCallbacks);
                }
            }
        }

        internal void KillChildren()
        {
            foreach (Item it in items)
                if (it.tween != null && it.tween.active)
                {
                    if (it.tween is Sequence s) s.KillChildren();
                    it.tween.active = false;
                    it.tween.playing = false;
                }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener of one value: T1 is the value set, T2 the start/end form, TPlugOptions its options.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue, endValue, changeValue;
        internal TPlugOptions plugOptions;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal TweenPlugin<T1, T2, TPlugOptions> plugin;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            TweenPlugin<T1, T2, TPlugOptions> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0 ? 0 : duration;
            this.plugin = plugin;
        }

        internal override void Startup()
        {
            try
            {
                startValue = plugin.ReadStart(this);
                changeValue = plugin.Change(this);
            }
            catch (Exception e)
            {
                // Safe mode too: a target destroyed before the tween started ends the tween.
                Debug.LogWarning("A tween's target could not be read; the tween is killed: " + e.Message);
                if (parent == null) DoKill(false); else active = false;
            }
        }

        internal override void Apply(int loop, float p, bool fireCallbacks)
        {
            try { setter(plugin.Evaluate(this, Factor(loop, p))); }
            catch (Exception e)
            {
                // Like the library's safe mode: a target that can no longer be set ends the tween.
                Debug.LogWarning("A tween's target could not be set; the tween is killed: " + e.Message);
                if (parent == null) DoKill(false); else active = false;
            }
        }

        /// <summary>New end value (and duration when >0); the start is read again if asked or not yet read.</summary>
        public TweenerCore<T1, T2, TPlugOptions> ChangeEndValue(T2 newEndValue, float newDuration = -1, bool snapStartValue = false)
        {
            endValue = newEndValue;
            if (newDuration > 0) duration = newDuration;
            // Only the start and change values are refreshed here: position, loop and playing
            // state stay as they were, and a tween nested in a Sequence is changed as well.
            // DOTween instead rewinds the tween (without pausing it) and ignores the call for
            // tweens inside a Sequence.
            if (started)
            {
                if (snapStartValue) startValue = plugin.ReadStart(this);
                changeValue = plugin.Change(this);
            }
            return this;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { internal bool snapping; }
    public struct VectorOptions { internal int axis; internal bool snapping; }
    public struct ColorOptions { internal bool alphaOnly; }
    public struct QuaternionOptions { internal RotateMode rotateMode; }
}
