/*
 * Listed in FocusManager's ShieldCancelItems while enabled. Any listed instance limits back-button
 * delivery to the top-priority root.
 */
using System.Collections.Generic;
using UnityEngine;
namespace XPlugin.Focus
{
    public class FocusShieldCancelItem : MonoBehaviour
    {
        public virtual void OnEnable()
        {
            FocusManager.Ins.ShieldCancelItems.Add(this);
        }

        public virtual void OnDisable()
        {
            FocusManager.Ins.ShieldCancelItems.Remove(this);
        }
    }
}
