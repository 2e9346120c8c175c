/*
 * Ties an InputField to focus navigation so that, while this item holds focus, only text typed
 * during active editing is kept. OnFocused snapshots the text and turns syncing on, Update runs
 * the sync each frame, and OnLostFocuse turns it off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UnityEngine.UI;

namespace XPlugin.Focus
{
    /// <summary>
    /// Support input items for focus
    /// </summary> 
    public class FocusInputItem : FocusItem
    {
        public InputField inputItem;

        private string strInput;
        private bool isFoucsed;

        public override void Awake()
        {
            base.Awake();
            if (inputItem == null)
            {
                inputItem = GetComponent<InputField>();
            }
        }
        void Update()
        {
            if (isFoucsed)
            {
                // The field is not being edited, so the last snapshot is written back, undoing any
                // change made outside editing.
                if (!inputItem.isFocused)
                {
                    inputItem.text = strInput;
                }
                else
                {
                    strInput = inputItem.text;
                }
            }
        }
        public override void OnFocused()
        {
            base.OnFocused();
            isFoucsed = true;
            strInput = inputItem.text;
        }
        public override void OnLostFocuse()
        {
            base.OnLostFocuse();
            isFoucsed = false;
        }
    }
}
