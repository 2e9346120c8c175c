/*
 * Plays the standby1 animation once on the owner's Spine character and switches back to Idle when
 * it completes, ignoring any completion within 0.2 seconds of entering. The Complete handler is
 * added on entry and removed on exit. Together with IdleState, this gives the periodic
 * random-looking idle variation.
 */
using GameClient;
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// IdleMove状态 随机播放
    /// </summary>
    public class IdleMoveState : IState
    {
        DateTime startMoveTime;
        SimpleFSM manager;

        public IdleMoveState(SimpleFSM manager)
        {
            this.manager = manager;
        }

        public void OnEnter()
        {
            startMoveTime = DateTime.Now;
            manager.spineCharacter.AnimationState.SetAnimation(0, "standby1", false);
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
