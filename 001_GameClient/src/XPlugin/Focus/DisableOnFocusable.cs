/*
 * Deactivates its own GameObject on enable whenever FocusManager navigation is on.
 */
using UnityEngine;
namespace XPlugin.Focus
{
    public class DisableOnFocusable : MonoBehaviour
    {
        private void OnEnable()
        {
            gameObject.SetActive(!FocusManager.Ins.Enable);
        }
    }
}
