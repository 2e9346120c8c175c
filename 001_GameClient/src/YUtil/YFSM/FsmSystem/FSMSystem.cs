using System.Collections.Generic;
using UnityEngine;

namespace YUtil.YFSM.FsmSystem
{
    /// <summary>
    /// Holds states by id and the current one. PerformTransition leaves the current state
    /// (DoBeforeLeaving) and enters the state its transition leads to (DoBeforeEntering).
    /// </summary>
    public class FSMSystem
    {
        private readonly List<FSMState> _states = new List<FSMState>();

        private FSMState _currentState;

        /// <summary>
        /// A second state with the same id is refused.
        /// </summary>
        public void AddState(FSMState state)
        {
            if (state == null)
            {
                return;
            }
            foreach (var s in _states)
            {
                if (s.ID == state.ID)
                {
                    Debug.LogError("FSMSystem: state " + state.ID + " is already added");
                    return;
                }
            }
            _states.Add(state);
        }

        /// <summary>
        /// Makes the state current and enters it.
        /// </summary>
        public void SetCurrentState(FSMState state)
        {
            _currentState = state;
            if (state != null)
            {
                state.DoBeforeEntering();
            }
        }

        public void PerformTransition(Transition trans)
        {
            if (_currentState == null || trans == Transition.NullTransition)
            {
                return;
            }
            StateID id = _currentState.GetOutputState(trans);
            if (id == StateID.NullStateID)
            {
                Debug.LogError("FSMSystem: state " + _currentState.ID + " has no transition " + trans);
                return;
            }
            foreach (var state in _states)
            {
                if (state.ID == id)
                {
                    _currentState.DoBeforeLeaving();
                    _currentState = state;
                    _currentState.DoBeforeEntering();
                    return;
                }
            }
            Debug.LogError("FSMSystem: no state " + id + " added");
        }
    }
}
