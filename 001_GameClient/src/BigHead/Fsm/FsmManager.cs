using System.Collections.Generic;

namespace BigHead.Fsm
{
    /// <summary>
    /// Makes state machines and drives every machine it made.
    /// </summary>
    public interface IFsmManager
    {
        IFsm<T> CreateFsm<T>(T owner, params FsmState<T>[] states) where T : class;
    }

    public class FsmManager : IFsmManager
    {
        private readonly List<IFsmDriver> _fsms = new List<IFsmDriver>();

        public IFsm<T> CreateFsm<T>(T owner, params FsmState<T>[] states) where T : class
        {
            var fsm = new Fsm<T>(owner, states);
            _fsms.Add(fsm);
            return fsm;
        }

        /// <summary>
        /// Updates each machine's current state once, with the scaled and unscaled frame time.
        /// </summary>
        public void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            foreach (var fsm in _fsms.ToArray())
            {
                fsm.Update(elapseSeconds, realElapseSeconds);
            }
        }

        /// <summary>
        /// Leaves every machine's current state and forgets the machines.
        /// </summary>
        public void Shutdown()
        {
            foreach (var fsm in _fsms)
            {
                fsm.Shutdown();
            }
            _fsms.Clear();
        }
    }
}
