/*
 * Drives a monster's animator through four states. Awake hooks an end-of-clip listener and applies
 * the state chosen in the inspector, and when an angry or hit clip ends the monster returns to
 * angry idle.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game
{

    public class MonsterState : MonoBehaviour
    {
        public MonsterStates state;

        public Animator animator;

        bool thisAnimAlreadyEnd = false;

        [NonSerialized]
        public AnimatorCheckEnd animatorCheckEnd;

        protected void Awake()
        {
            // The listener component is added at runtime and is handed this animator, so animator
            // must already be assigned when Awake runs.
            animatorCheckEnd = gameObject.AddComponent<AnimatorCheckEnd>();
            animatorCheckEnd.animator = animator;
            animatorCheckEnd.OnAnimatorStateEnd += OnAnimatorStateEnd;

            Change2State(state);
        }

        void OnAnimatorStateEnd(AnimatorStateInfo animatorStateInfo, AnimationClip clip)
        {
            if (string.Equals(clip.name, "angry") || string.Equals(clip.name, "hit"))
            {
                Change2State(MonsterStates.AngryIdle);
            }
        }

        public void Change2State(MonsterStates toState)
        {
            // The integer parameter is set for every value, but only the four listed states also
            // restart a clip from its beginning with layer -1.
            animator.SetInteger("nowState", (int)toState);
            switch (toState)
            {
                //默认idle
                case MonsterStates.Idle:
                    animator.Play("idle", -1, 0f);
                    break;
                //愤怒休息
                case MonsterStates.AngryIdle:
                    animator.Play("angryIdle", -1, 0f);
                    break;
                //受击
                case MonsterStates.Hit:
                    animator.Play("hit", -1, 0f);
                    break;
                //愤怒
                case MonsterStates.Angry:
                    animator.Play("angry", -1, 0f);
                    break;
            }
        }
    }
}
