using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UnityEngine.UI;
using DG.Tweening;

namespace XPlugin.Focus
{
    /// <summary>
    /// The guide item supporting focus, just receives focus but not clicks
    /// </summary>
    public class FocusGuideItem : FocusItem
    {
        /// <summary>
        /// Unlike FocusItem.OnFocused, this raises OnGetFocus even when ClickEnable is false, then
        /// clears the selection the same way.
        /// </summary>
        public override void OnFocused()
        {
            if (OnGetFocus != null)
            {
                OnGetFocus();
            }
            //After getting focus, clear the EventSystem selection
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
}
