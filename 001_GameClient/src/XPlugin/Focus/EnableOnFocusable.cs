/*
 * Keeps its GameObject active on enable only while FocusManager navigation is on.
 */
using UnityEngine;
namespace XPlugin.Focus
{
    public class EnableOnFocusable : MonoBehaviour
    {
        private void OnEnable()
        {
            gameObject.SetActive(FocusManager.Ins.Enable);
        }
    }
}
