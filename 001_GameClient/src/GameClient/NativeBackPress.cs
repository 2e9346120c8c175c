/*
 * On Android, releasing Escape, which Unity reports for the device back button, asks the native
 * layer to quit. On other platforms the key is ignored.
 */
using UnityEngine;

namespace GameClient
{
    public class NativeBackPress : MonoBehaviour
    {
        private void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    Client.Ins.Native.Quit();
                }
            }
        }
    }
}
