using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Watches an Animator's base layer and raises OnAnimatorStateEnd each time the current state
    /// completes a pass (its normalized time passes a whole number), with the state and the clip
    /// of the controller named like the state. A change of state starts counting afresh.
    /// </summary>
    public class AnimatorCheckEnd : MonoBehaviour
    {
        public Animator animator;
        public event Action<AnimatorStateInfo, AnimationClip> OnAnimatorStateEnd;

        private int lastHash;
        private int lastLoop;

        private void Update()
        {
            if (animator == null)
                return;
            var info = animator.GetCurrentAnimatorStateInfo(0);
            int loop = (int)info.normalizedTime;
            if (info.shortNameHash != lastHash)
            {
                lastHash = info.shortNameHash;
                lastLoop = loop;
                return;
            }
            if (loop > lastLoop)
            {
                lastLoop = loop;
                var clip = FindClip(info);
                if (clip != null)
                {
                    OnAnimatorStateEnd?.Invoke(info, clip);
                }
            }
        }

        private AnimationClip FindClip(AnimatorStateInfo info)
        {
            var controller = animator.runtimeAnimatorController;
            if (controller == null)
                return null;
            foreach (var clip in controller.animationClips)
            {
                if (clip != null && info.IsName(clip.name))
                    return clip;
            }
            return null;
        }
    }
}
