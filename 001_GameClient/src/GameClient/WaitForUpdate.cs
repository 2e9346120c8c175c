using UnityEngine;

namespace GameClient
{
    /// <summary>
    /// Yield instruction that waits one frame and can be yielded again and again: polls alternate
    /// between "wait" and "go on", and the engine polls a pending instruction once per frame.
    /// </summary>
    public class WaitForUpdate : CustomYieldInstruction
    {
        private bool _waited;

        public override bool keepWaiting
        {
            get
            {
                _waited = !_waited;
                return _waited;
            }
        }
    }
}
