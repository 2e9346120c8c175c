/*
 * Keeps a table of animation states and the state now running. TransitionState exits the old state
 * and then enters the new one. The states must be registered in FSM_States before the first
 * transition.
 */
using DG.Tweening;
using Spine;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
namespace Game
{
    public class SimpleFSM : MonoBehaviour
    {
        protected IState FSM_CurrentState;

        protected Dictionary<CharacterAnimStateType, IState> FSM_States = new Dictionary<CharacterAnimStateType, IState>();
        public SkeletonAnimation spineCharacter;

        //transition the state in FSM, can trans to itself
        public void TransitionState(CharacterAnimStateType type, bool canTransToSelf = false)
        {
            if (!canTransToSelf)
            {
                // The dictionary indexer throws KeyNotFoundException for a type that has no
                // registered state.
                if (FSM_CurrentState == FSM_States[type])
                    return;
            }

            // On the first transition there is no current state, so only OnEnter runs.
            if (FSM_CurrentState != null)
            {
                FSM_CurrentState.OnExit();
            }

            FSM_CurrentState = FSM_States[type];
            FSM_CurrentState.OnEnter();
        }
    }
}
