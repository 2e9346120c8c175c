/*
 * Plays the looping eat animation on the owning state machine's Spine character and returns it to
 * Idle when a loop of that animation completes, ignoring completions within 0.2 seconds of
 * entering. The Complete handler is added in OnEnter and removed in OnExit, so it reacts only
 * while this state is current. OnUpdate does nothing; the exit is driven entirely by the Spine
 * event.
 */
using GameClient;
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 吃State
    /// </summary>
    public class EatState : IState
    {
        DateTime startMoveTime;
        SimpleFSM manager;

        public EatState(SimpleFSM manager)
        {
            this.manager = manager;
        }

        public void OnEnter()
        {
            startMoveTime = DateTime.Now;
            manager.spineCharacter.AnimationState.SetAnimation(0, "eat", true);
            manager.spineCharacter.AnimationState.Complete += OnAnimComplete;
        }

        public void OnExit()
        {
            manager.spineCharacter.AnimationState.Complete -= OnAnimComplete;
        }

        public void OnUpdate()
        {

        }

        public void OnAnimComplete(TrackEntry trackEntry)
        {
            if ((DateTime.Now - startMoveTime).TotalSeconds > 0.2f)
            {
                manager.TransitionState(CharacterAnimStateType.Idle);
            }
        }
    }

}
