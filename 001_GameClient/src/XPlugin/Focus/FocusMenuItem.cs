using UnityEngine;
using UnityEngine.EventSystems;

namespace XPlugin.Focus
{
    /// <summary>
    /// Focus menu item
    /// </summary>
    public class FocusMenuItem : MonoBehaviour
    {
        /// <summary>
        /// OnEnable, register to focus manager
        /// </summary>
        public virtual void OnEnable()
        {
            // The item is listed in MenuItems only while enabled, because OnDisable removes it
            // again.
            FocusManager.Ins.MenuItems.Add(this);
        }
        /// <summary>
        /// OnDisable, cancel registration from manager
        /// </summary>
        public virtual void OnDisable()
        {
            FocusManager.Ins.MenuItems.Remove(this);
        }
        /// <summary>
        /// Event when menu is pressed
        /// </summary>
        public virtual void OnMenu()
        {
            // Unlike the back key, the menu key clicks regardless of ClickEnable.
            SendMessage("OnPointerClick", new PointerEventData(EventSystem.current), SendMessageOptions.DontRequireReceiver);
        }
    }
}
