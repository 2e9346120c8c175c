using UnityEngine;
using UnityEngine.EventSystems;

namespace XPlugin.Focus
{
    /// <summary>
    /// Focus home item
    /// </summary>
    public class FocusHomeItem : MonoBehaviour
    {
        /// <summary>
        /// OnEnable, register to focus manager
        /// </summary>
        public virtual void OnEnable()
        {
            // The item is listed in HomeItems only while enabled, because OnDisable removes it
            // again.
            FocusManager.Ins.HomeItems.Add(this);
        }
        /// <summary>
        /// OnDisable, cancel registration from manager
        /// </summary>
        public virtual void OnDisable()
        {
            FocusManager.Ins.HomeItems.Remove(this);
        }
        /// <summary>
        /// Event when home is pressed
        /// </summary>
        public virtual void OnHome()
        {
            // Unlike the back key, the home key clicks regardless of ClickEnable.
            SendMessage("OnPointerClick", new PointerEventData(EventSystem.current), SendMessageOptions.DontRequireReceiver);
        }
    }
}
