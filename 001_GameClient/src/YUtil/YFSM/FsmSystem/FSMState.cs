using System.Collections.Generic;
using UnityEngine;

namespace YUtil.YFSM.FsmSystem
{
    /// <summary>
    /// State ids; NullStateID marks "no state".
    /// </summary>
    public enum StateID
    {
        NullStateID = 0,
        Menu,
        Play,
        Pause,
        GameOver,
    }

    /// <summary>
    /// Transitions between states; NullTransition marks "no transition".
    /// </summary>
    public enum Transition
    {
        NullTransition = 0,
        MenuToPlay,
    }

    /// <summary>
    /// A state component. Subclasses set stateID and add their transitions (usually in Awake);
    /// Reason decides on a transition and Act does the state's work, both once per update of the
    /// system holding the state.
    /// </summary>
    public abstract class FSMState : MonoBehaviour
    {
        protected StateID stateID;

        private readonly Dictionary<Transition, StateID> _map = new Dictionary<Transition, StateID>();

        public StateID ID
        {
            get { return stateID; }
        }

        /// <summary>
        /// A transition can lead to one state only; adding it again is refused.
        /// </summary>
        public void AddTransition(Transition trans, StateID id)
        {
            if (trans == Transition.NullTransition || id == StateID.NullStateID)
            {
                Debug.LogError("FSMState: null transition or state is not allowed");
                return;
            }
            if (_map.ContainsKey(trans))
            {
                Debug.LogError("FSMState " + stateID + " already has transition " + trans);
                return;
            }
            _map.Add(trans, id);
        }

        /// <summary>
        /// The state the transition leads to, or NullStateID when this state has none.
        /// </summary>
        public StateID GetOutputState(Transition trans)
        {
            StateID id;
            return _map.TryGetValue(trans, out id) ? id : StateID.NullStateID;
        }

        public virtual void DoBeforeEntering()
        {
        }

        public virtual void DoBeforeLeaving()
        {
        }

        public virtual void Reason()
        {
        }

        public virtual void Act()
        {
        }
    }
}
