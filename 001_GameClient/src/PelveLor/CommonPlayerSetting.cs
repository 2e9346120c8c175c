/*
 * On Awake, sets the application's target frame rate and, when neverSleep is on, keeps the screen
 * from dimming or sleeping.
 */
using UnityEngine;

namespace PelveLor
{
    public class CommonPlayerSetting : MonoBehaviour
    {
        public int targetFrameRate = 60;
        public bool neverSleep = true;

        private void Awake()
        {
            Application.targetFrameRate = targetFrameRate;
            if (neverSleep)
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
