/*
 * A module that creates a shared FsmManager on Load. It ticks that manager every frame with scaled
 * and unscaled delta time and shuts it down when the application quits.
 */
using BigHead.Fsm;

namespace YUtil.ModCtrl
{
    public class ModFsm : UnityEngine.MonoBehaviour ,IMod
    {
        /// <summary>
        /// This field is static so that callers can reach it through FsmManager without an
        /// instance, and it is null until Load runs.
        /// </summary>
        static FsmManager _fsmManager;
        public static IFsmManager FsmManager => _fsmManager;

        public void Load()
        {
            _fsmManager = new FsmManager();
        }

        private void Update()
        {
            float elapseSeconds = UnityEngine.Time.deltaTime;
            float realElapseSeconds = UnityEngine.Time.unscaledDeltaTime;
            _fsmManager.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public void Save()
        {
        }

        private void OnApplicationQuit()
        {
            _fsmManager.Shutdown();
        }
    }
}
