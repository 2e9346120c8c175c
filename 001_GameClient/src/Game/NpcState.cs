/*
 * Runs an NPC's animation as a small state machine over NpcAniState. Awake swaps the animator's
 * controller for an override copy that plays this NPC's own clips. It also subscribes the private
 * handlers that set animator parameters to the public enter and leave actions. EnterState accepts
 * only the transitions listed for the current state, records the previous state, then fires the
 * old state's leave action and the new state's enter action. When a clip ends, OnAnimatorStateEnd
 * requests the follow-up state, so finished animations return to idle or angry idle on their own.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Game
{

    public class NpcState : MonoBehaviour
    {
        public Animator animator;

        /// <summary>
        /// Each clip field replaces the base controller clip whose name matches the key used in
        /// Awake: walkClip replaces "walk", idleClip replaces "idle", and so on.
        /// </summary>
        public AnimationClip walkClip;

        public AnimationClip idleClip;

        public AnimationClip attackClip;

        public AnimationClip hitClip;

        public AnimationClip action1Clip;

        public AnimationClip action2Clip;

        public AnimationClip action3Clip;

        public AnimationClip action4Clip;

        public AnimationClip action5Clip;

        public AnimationClip angryIdleClip;

        public AnimationClip angryClip;

        public AnimationClip walk2Clip;

        /// <summary>
        /// Added to this GameObject in Awake; it reports each finished clip to OnAnimatorStateEnd.
        /// </summary>
        AnimatorCheckEnd animatorCheckEnd;

        /// <summary>
        /// These actions are public so other code can add listeners. Awake adds the handlers that
        /// drive the animator, so assigning one of these with = instead of += afterwards drops that
        /// handler.
        /// </summary>
        public Action onIdleEnter;
        public Action onIdleLeave;

        public Action onWalkEnter;
        public Action onWalkLeave;

        public Action onAttackEnter;
        public Action onAttackLeave;

        public Action onHitEnter;
        public Action onHitLeave;

        public Action onAction1Enter;
        public Action onAction1Leave;

        public Action onAction2Enter;
        public Action onAction2Leave;

        public Action onAction3Enter;
        public Action onAction3Leave;

        public Action onAction4Enter;
        public Action onAction4Leave;

        public Action onAction5Enter;
        public Action onAction5Leave;

        public Action onAngryEnter;
        public Action onAngryLeave;

        public Action onAngryIdleEnter;
        public Action onAngryIdleLeave;

        public Action onWalk2Enter;
        public Action onWalk2Leave;

        Dictionary<string, string> clipNameToTriggerName = new Dictionary<string, string>();

        /// <summary>
        /// Both start at idle; every accepted transition sets lastState to the state being left
        /// before currentState changes.
        /// </summary>
        public NpcAniState currentState = NpcAniState.idle;
        public NpcAniState lastState = NpcAniState.idle;

        protected void Awake()
        {
            animatorCheckEnd = gameObject.AddComponent<AnimatorCheckEnd>();
            animatorCheckEnd.animator = animator;
            animatorCheckEnd.OnAnimatorStateEnd += OnAnimatorStateEnd;

            // The override controller wraps the existing controller, and each indexer key names a
            // clip in it, so the NPC plays its own clips through the shared state graph and
            // parameters.
            var runtimeAnimatorController = animator.runtimeAnimatorController;
            var newController = new AnimatorOverrideController();
            newController.runtimeAnimatorController = runtimeAnimatorController;
            newController["walk"] = walkClip;
            newController["attack"] = attackClip;
            newController["idle"] = idleClip;
            newController["hit"] = hitClip;
            newController["action1"] = action1Clip;
            newController["action2"] = action2Clip;
            newController["action3"] = action3Clip;
            newController["action4"] = action4Clip;
            newController["action5"] = action5Clip;
            newController["angryIdle"] = angryIdleClip;
            newController["angry"] = angryClip;
            newController["walk2"] = walk2Clip;

            animator.runtimeAnimatorController = newController;

            // Subscribed with +=, so listeners added before Awake stay attached and run alongside
            // the animator handlers.
            onIdleEnter += OnIdleEnter;
            onIdleLeave += OnIdleLeave;
            onWalkEnter += OnWalkEnter;
            onWalkLeave += OnWalkLeave;
            onAttackEnter += OnAttackEnter;
            onAttackLeave += OnAttackLeave;
            onHitEnter += OnHitEnter;
            onHitLeave += OnHitLeave;
            onAction1Enter += OnAction1Enter;
            onAction1Leave += OnAction1Leave;
            onAction2Enter += OnAction2Enter;
            onAction2Leave += OnAction2Leave;
            onAction3Enter += OnAction3Enter;
            onAction3Leave += OnAction3Leave;
            onAction4Enter += OnAction4Enter;
            onAction4Leave += OnAction4Leave;
            onAction5Enter += OnAction5Enter;
            onAction5Leave += OnAction5Leave;
            onAngryEnter += OnAngryEnter;
            onAngryLeave += OnAngryLeave;
            onAngryIdleEnter += OnAngryIdleEnter;
            onAngryIdleLeave += OnAngryIdleLeave;
            onWalk2Enter += OnWalk2Enter;
            onWalk2Leave += OnWalk2Leave;
        }

        /// <summary>
        /// Maps a finished clip to the next requested state. Angry and hit lead to angryIdle and
        /// attack leads to idle; these are matched by literal clip names. Any action clip leads to
        /// idle and is matched against the assigned clip's name. Each request goes through
        /// EnterState, so it takes effect only if the current state allows it. For example, if an
        /// attack clip ends while the NPC is already in hit, the idle request follows hit's path
        /// through angryIdle to idle.
        /// </summary>
        protected virtual void OnAnimatorStateEnd(AnimatorStateInfo animatorStateInfo, AnimationClip clip)
        {
            switch (clip.name)
            {
                case "angry":
                    EnterState(NpcAniState.angryIdle);
                    break;
                case "hit":
                    EnterState(NpcAniState.angryIdle);
                    break;
                // An ending angryIdle clip changes nothing, so the NPC stays angry until other
                // code requests a new state.
                case "angryIdle":
                    return;
                case "attack":
                    EnterState(NpcAniState.idle);
                    break;
                // Idle, walk and walk2 endings reach this branch and match nothing unless an
                // action clip shares their name; the null checks skip unassigned action slots.
                default:
                {
                    if (action1Clip != null && action1Clip.name == clip.name)
                        EnterState(NpcAniState.idle);
                    else if (action2Clip != null && action2Clip.name == clip.name)
                        EnterState(NpcAniState.idle);
                    else if (action3Clip != null && action3Clip.name == clip.name)
                        EnterState(NpcAniState.idle);
                    else if (action4Clip != null && action4Clip.name == clip.name)
                        EnterState(NpcAniState.idle);
                    else if (action5Clip != null && action5Clip.name == clip.name)
                        EnterState(NpcAniState.idle);
                    break;
                }
            }
        }

        /// <summary>
        /// Transition table keyed by currentState. A requested state that is not listed for the
        /// current state is ignored without notice, including a request for the current state
        /// itself. Within a case every if tests the same requested value, so at most one fires even
        /// though they are not chained with else.
        /// </summary>
        public void EnterState(NpcAniState state)
        {
            switch (currentState)
            {
                // Idle is the hub: it can go to every state except itself and walk2. Moving
                // between two other states, such as walk to attack, therefore needs a stop at idle
                // first.
                case NpcAniState.idle:
                    if (state == NpcAniState.walk)
                    {
                        // The state fields change before the actions run, so a listener sees the
                        // new currentState and lastState.
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onWalkEnter?.Invoke();
                    }

                    if (state == NpcAniState.attack)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAttackEnter?.Invoke();
                    }

                    if (state == NpcAniState.angry)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAngryEnter?.Invoke();
                    }

                    if (state == NpcAniState.action1)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAction1Enter?.Invoke();
                    }

                    if (state == NpcAniState.action2)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAction2Enter?.Invoke();
                    }

                    if (state == NpcAniState.action3)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAction3Enter?.Invoke();
                    }

                    if (state == NpcAniState.action4)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAction4Enter?.Invoke();
                    }

                    if (state == NpcAniState.action5)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAction5Enter?.Invoke();
                    }

                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.angryIdle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onIdleLeave?.Invoke();
                        onAngryIdleEnter?.Invoke();
                    }

                    break;
                // Walk, attack and the five action states share one rule: each can only be
                // interrupted by hit or return to idle.
                case NpcAniState.walk:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onWalkLeave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onWalkLeave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.attack:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAttackLeave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAttackLeave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.action1:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction1Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction1Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.action2:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction2Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction2Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.action3:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction3Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction3Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.action4:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction4Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction4Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                case NpcAniState.action5:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction5Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAction5Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                // Angry idle is the only way into walk2, and it can also be hit or calm down to
                // idle.
                case NpcAniState.angryIdle:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryIdleLeave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryIdleLeave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    if (state == NpcAniState.walk2)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryIdleLeave?.Invoke();
                        onWalk2Enter?.Invoke();
                    }

                    break;
                // From angry, angryIdle is the path taken when its clip ends, while idle and hit
                // break out of it directly.
                case NpcAniState.angry:
                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryLeave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    if (state == NpcAniState.angryIdle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryLeave?.Invoke();
                        onAngryIdleEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onAngryLeave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    break;
                // Hit has no direct edge to idle. A request for idle runs two nested calls: hit to
                // angryIdle, which sets the angryIdle bool, then angryIdle to idle, which clears
                // that bool and sets the idle trigger. Afterwards lastState is angryIdle, not hit.
                case NpcAniState.hit:
                    if (state == NpcAniState.angryIdle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onHitLeave?.Invoke();
                        onAngryIdleEnter?.Invoke();
                    }

                    if (state == NpcAniState.idle)
                    {
                        EnterState(NpcAniState.angryIdle);
                        EnterState(NpcAniState.idle);
                    }

                    break;
                // Walk2 can return to idle or angryIdle, or be hit.
                case NpcAniState.walk2:
                    if (state == NpcAniState.idle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onWalk2Leave?.Invoke();
                        onIdleEnter?.Invoke();
                    }

                    if (state == NpcAniState.angryIdle)
                    {
                        lastState = currentState;
                        currentState = state;
                        onWalk2Leave?.Invoke();
                        onAngryIdleEnter?.Invoke();
                    }

                    if (state == NpcAniState.hit)
                    {
                        lastState = currentState;
                        currentState = state;
                        onWalk2Leave?.Invoke();
                        onHitEnter?.Invoke();
                    }

                    break;
            }
        }

        #region Animation Functions

        /// <summary>
        /// Idle, hit and angry are entered with triggers, which the animator consumes, so their
        /// leave handlers have nothing to clear.
        /// </summary>
        void OnIdleEnter()
        {
            animator.SetTrigger("idle");
        }

        void OnIdleLeave()
        {
        }

        /// <summary>
        /// Walk, attack, the actions, angryIdle and walk2 use bools that are set on enter and
        /// cleared on leave. As long as only these handlers touch them, after each transition only
        /// the current state's bool is true, if that state has one.
        /// </summary>
        void OnWalkEnter()
        {
            animator.SetBool("walk", true);
        }

        void OnWalkLeave()
        {
            animator.SetBool("walk", false);
        }

        /// <summary>
        /// Attack ends when its clip finishes: OnAnimatorStateEnd requests idle, which attack
        /// accepts, and that clears this bool.
        /// </summary>
        void OnAttackEnter()
        {
            animator.SetBool("attack", true);
        }

        void OnAttackLeave()
        {
            animator.SetBool("attack", false);
        }

        /// <summary>
        /// Hit can be entered from every state except hit itself, so a repeated hit while already
        /// in hit is ignored and the trigger is not set again.
        /// </summary>
        void OnHitEnter()
        {
            animator.SetTrigger("hit");
        }

        void OnHitLeave()
        {
        }

        /// <summary>
        /// Each action bool is cleared on leave, which happens when its clip ends and idle is
        /// requested, or when the NPC is hit.
        /// </summary>
        void OnAction1Enter()
        {
            animator.SetBool("action1", true);
        }

        void OnAction1Leave()
        {
            animator.SetBool("action1", false);
        }

        void OnAction2Enter()
        {
            animator.SetBool("action2", true);
        }

        void OnAction2Leave()
        {
            animator.SetBool("action2", false);
        }

        void OnAction3Enter()
        {
            animator.SetBool("action3", true);
        }

        void OnAction3Leave()
        {
            animator.SetBool("action3", false);
        }

        void OnAction4Enter()
        {
            animator.SetBool("action4", true);
        }

        void OnAction4Leave()
        {
            animator.SetBool("action4", false);
        }

        void OnAction5Enter()
        {
            animator.SetBool("action5", true);
        }

        void OnAction5Leave()
        {
            animator.SetBool("action5", false);
        }

        /// <summary>
        /// The end of the angry clip is reported through OnAnimatorStateEnd, which requests
        /// angryIdle; angry has nothing to clear on leave.
        /// </summary>
        void OnAngryEnter()
        {
            animator.SetTrigger("angry");
        }

        void OnAngryLeave()
        {
        }

        /// <summary>
        /// Also entered when a hit or angry clip ends, so this bool stays true until hit, idle or
        /// walk2 is entered.
        /// </summary>
        void OnAngryIdleEnter()
        {
            animator.SetBool("angryIdle", true);
        }

        void OnAngryIdleLeave()
        {
            animator.SetBool("angryIdle", false);
        }

        /// <summary>
        /// Walk2 is only entered from angryIdle, so the angryIdle bool is cleared just before this
        /// one is set.
        /// </summary>
        void OnWalk2Enter()
        {
            animator.SetBool("walk2", true);
        }

        void OnWalk2Leave()
        {
            animator.SetBool("walk2", false);
        }

        #endregion
    }
}
