using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace XPlugin.Focus
{
    /// <summary>
    /// Focus return item
    /// </summary>
    public class FocusCancelItem : MonoBehaviour
    {
        /// <summary>
        /// Focus root node of the component
        /// </summary>
        public FocusRoot Root;
        /// <summary>
        /// OnEnable, register to focus manager
        /// </summary>
        public virtual void OnEnable()
        {
            // The root lookup is deferred two frames by Register, but the cancel list entry is
            // added at once.
            StartCoroutine(Register());
            FocusManager.Ins.CancelItems.Add(this);
        }
        /// <summary>
        /// OnDisable, cancel registration from manager
        /// </summary>
        public virtual void OnDisable()
        {
            FocusManager.Ins.CancelItems.Remove(this);
        }
        IEnumerator Register()
        {
            // For two frames after enabling, an unassigned Root is still null.
            yield return null;
            yield return null;
            FindRoot();
        }
        /// <summary>
        /// Find the root node of focus event
        /// </summary>
        protected virtual void FindRoot()
        {
            // A Root set in the inspector is kept; only an empty one is looked up among the
            // parents.
            if (Root == null)
            {
                Root = transform.GetComponentInParent<FocusRoot>();
            }
        }
        /// <summary>
        /// Back button down event
        /// </summary>
        public virtual void OnBackDown()
        {
        }
        /// <summary>
        /// Back button up event
        /// </summary>
        public virtual void OnBackUp()
        {
            // The back key clicks this object only while clicks are enabled. OnBackDown does
            // nothing by default.
            if (FocusManager.Ins.ClickEnable)
            {
                SendMessage("OnPointerClick", new PointerEventData(EventSystem.current), SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
