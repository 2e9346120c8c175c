/*
 * A generic finite state machine that keeps one state instance per state type and one current
 * state. The constructor indexes the given states, Start enters the first one, and FireEvent and
 * Update forward to the current state. ChangeState, reached through FsmState.ChangeState, leaves
 * the current state and enters the next. Shutdown leaves with isShutdown set, after which Update
 * and FireEvent do nothing and Start throws.
 */
using System;
using System.Collections.Generic;

namespace BigHead.Fsm
{
    /// <summary>
    /// A state machine as its states see it.
    /// </summary>
    public interface IFsm<T> where T : class
    {
        /// <summary>
        /// Enters the state of type TState; a machine starts once.
        /// </summary>
        void Start<TState>() where TState : FsmState<T>;

        /// <summary>
        /// Hands the event to the current state's OnEvent.
        /// </summary>
        void FireEvent(object sender, int eventId);
    }

    /// <summary>
    /// The part of a machine the manager drives, whatever its owner type.
    /// </summary>
    internal interface IFsmDriver
    {
        void Update(float elapseSeconds, float realElapseSeconds);

        void Shutdown();
    }

    internal sealed class Fsm<T> : IFsm<T>, IFsmDriver where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> _states = new Dictionary<Type, FsmState<T>>();
        private FsmState<T> _current;
        private bool _shutdown;

        public Fsm(T owner, FsmState<T>[] states)
        {
            foreach (var state in states)
            {
                // The key is the exact runtime type, so a later state of the same type replaces an
                // earlier one, and a state is found only under its own class.
                _states[state.GetType()] = state;
            }
        }

        public void Start<TState>() where TState : FsmState<T>
        {
            // Start runs at most once per machine and never after Shutdown.
            if (_current != null || _shutdown)
            {
                throw new InvalidOperationException("The FSM is already started or shut down.");
            }
            _current = GetState<TState>();
            _current.OnEnter(this);
        }

        public void FireEvent(object sender, int eventId)
        {
            if (_current != null)
            {
                _current.OnEvent(this, sender, eventId);
            }
        }

        internal void ChangeState<TState>() where TState : FsmState<T>
        {
            // The next state is looked up first, so an unknown type throws while the current state
            // is still entered.
            var next = GetState<TState>();
            if (_current != null)
            {
                _current.OnLeave(this, false);
            }
            // Setting _current before OnEnter means a ChangeState made inside OnEnter ends on the
            // state it names.
            _current = next;
            _current.OnEnter(this);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (_current != null)
            {
                _current.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        public void Shutdown()
        {
            if (_current != null)
            {
                _current.OnLeave(this, true);
                // With _current null, later Update and FireEvent calls do nothing.
                _current = null;
            }
            _shutdown = true;
        }

        private FsmState<T> GetState<TState>() where TState : FsmState<T>
        {
            FsmState<T> state;
            if (!_states.TryGetValue(typeof(TState), out state))
            {
                throw new InvalidOperationException("The FSM has no state " + typeof(TState).Name);
            }
            return state;
        }
    }
}
