/*
 * Loops the standby animation and, once about 12 seconds of accumulated frame time have passed,
 * switches the owner to IdleMove. Because IdleMove returns to Idle when it finishes, the two
 * states alternate for as long as the owner keeps calling OnUpdate.
 */
using GameClient;
using Spine;
using UI;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 待命State
    /// </summary>
    public class IdleState : IState
    {

        public float idleTime;
        public float changeTime;
        SimpleFSM manager;

        public IdleState(SimpleFSM manager)
        {
            this.manager = manager;
        }

        public void OnEnter()
        {
            manager.spineCharacter.AnimationState.SetAnimation(0, "standby", true);
            // Both values are reset on every entry, so each visit to Idle restarts the full
            // 12-second countdown.
            idleTime = 0f;
            changeTime = 12;
        }

        public void OnExit()
        {

        }

        public void OnUpdate()
        {
            idleTime += Time.deltaTime;

            if (idleTime > changeTime)
            {
                manager.TransitionState(CharacterAnimStateType.IdleMove);
            }
        }

    }

}
