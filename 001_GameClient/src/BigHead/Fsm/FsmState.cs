namespace BigHead.Fsm
{
    /// <summary>
    /// A state of a finite state machine owned by a T. The machine calls OnEnter when the state
    /// becomes current, OnUpdate each update while current, OnEvent for each fired event, and
    /// OnLeave when it changes state or shuts down.
    /// </summary>
    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnEvent(IFsm<T> fsm, object sender, int eventId)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        /// <summary>
        /// Leaves this state and enters the machine's state of type TState.
        /// </summary>
        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ((Fsm<T>)fsm).ChangeState<TState>();
        }
    }
}
