// Stand-in for the Spine runtime and spine-unity (outside library, not served by NuGet): Spine.Animation, AnimationState,
// TrackEntry, Skeleton, and Spine.Unity SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic.
// Plain, no drawing: SetAnimation puts a clip on a track, the component's Update advances it on the engine's
// clock, and Complete fires each time the clip's length passes (once for a clip that does not loop). With no
// skeleton data to read, every clip is SkeletonDataAsset.DefaultClipLength seconds long.
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    /// <summary>A clip of the skeleton data: its name and length in seconds.</summary>
    public class Animation
    {
        internal readonly string name;
        internal readonly float duration;

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class TrackEntry
    {
        public event AnimationState.TrackEntryDelegate Complete;

        internal readonly int trackIndex;
        internal readonly Animation animation;
        internal readonly bool loop;
        internal float trackTime;
        internal int completions;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            this.animation = animation;
            this.loop = loop;
        }

        internal void RaiseComplete()
        {
            if (Complete != null) Complete(this);
        }

        public override string ToString() { return animation.name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>Fires for every track entry that completes a pass of its clip.</summary>
        public event TrackEntryDelegate Complete;

        readonly SkeletonDataAsset data;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(SkeletonDataAsset data) { this.data = data; }

        /// <summary>Replaces what the track plays with the named clip, from its start.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry(trackIndex, SkeletonDataAsset.FindAnimation(data, animationName), loop);
            tracks[trackIndex] = e;
            return e;
        }

        internal void Update(float delta)
        {
            if (tracks.Count == 0) return;
            foreach (TrackEntry e in new List<TrackEntry>(tracks.Values))
            {
                if (!e.loop && e.completions > 0) continue;
                e.trackTime += delta;
                while (e.trackTime >= e.animation.duration * (e.completions + 1) && (e.loop || e.completions == 0))
                {
                    e.completions++;
                    e.RaiseComplete();
                    if (Complete != null) Complete(e);
                    TrackEntry now;
                    if (!tracks.TryGetValue(e.trackIndex, out now) || now != e) break;
                }
            }
        }
    }

    public class Skeleton
    {
        internal string skinName;

        internal Skeleton(string skinName) { this.skinName = skinName; }

        public void SetSkin(string skinName) { this.skinName = skinName; }
    }
}

namespace Spine.Unity
{
    /// <summary>Skeleton data loaded from assets. Here it is a blank placeholder, so clips have a default length.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        internal const float DefaultClipLength = 1f;

        internal static Animation FindAnimation(SkeletonDataAsset data, string animationName)
        {
            return new Animation(animationName ?? "", DefaultClipLength);
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        internal Skeleton skeleton;

        protected virtual void Awake()
        {
            if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
            Initialize(false);
        }

        /// <summary>Builds the skeleton (and what plays on it) unless built already; overwrite builds it anew.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(initialSkinName);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public Spine.AnimationState state;
        /// <summary>Whether the clip started by the component itself loops (kept for callers that set it).</summary>
        public bool loop;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite) return;
            base.Initialize(true);
            state = new Spine.AnimationState(skeletonDataAsset);
        }

        protected virtual void Update()
        {
            if (state != null) state.Update(Time.deltaTime);
        }
    }

    /// <summary>The UI form: starts startingAnimation when it builds; freeze stops it advancing.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation = "";
        internal bool startingLoop;
        public bool freeze;

        Skeleton skeleton;
        Spine.AnimationState state;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            skeleton = new Skeleton(initialSkinName);
            state = new Spine.AnimationState(skeletonDataAsset);
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        protected virtual void Update()
        {
            if (!freeze && state != null) state.Update(Time.deltaTime);
        }
    }
}
