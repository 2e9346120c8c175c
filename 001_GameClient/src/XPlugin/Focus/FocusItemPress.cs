/*
 * Turns a held press into repeated clicks. OnPointerDown schedules OnDown to fire after
 * needWaitforSec and then every 1/perSec seconds. OnPointerUp cancels the repeat and, for a short
 * tap, fires one click. Losing focus cancels the repeat and blocks further clicks until the next
 * press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UnityEngine.UI;
using DG.Tweening;

namespace XPlugin.Focus
{
    /// <summary>
    /// Focus long press component
    /// </summary>
    public class FocusItemPress : FocusItem
    {
        bool isDown = false;
        bool isInvoking = false;
        bool isLoseFocus = false;
        /// <summary>
        /// Time before starting long press count
        /// </summary>
        public float needWaitforSec = 0.3f;
        /// <summary>
        /// Long press count per second
        /// </summary>
        public int perSec = 15;
        /// <summary>
        /// Event when pointer button is pressed
        /// </summary>
        public override void OnPointerDown()
        {
            if (IsShowEffect && FocusManager.Ins.ClickEnable)
            {
                isLoseFocus = false;
                isInvoking = false;
                // With the defaults the first click comes at 0.3 s and repeats every 1/15 ≈ 0.067
                // s, so a one-second hold gives about 11 clicks.
                InvokeRepeating("OnDown", needWaitforSec, 1f / perSec);
                isInvoking = true;
            }
        }

        /// <summary>
        /// Event when pointer button is released
        /// </summary>
        public override void OnPointerUp()
        {
            if (IsShowEffect && FocusManager.Ins.ClickEnable)
            {
                if (isInvoking)
                {
                    // isDown is still false when the press ended before the first scheduled
                    // OnDown, so the tap gets exactly one click here.
                    if (!isDown)
                    {
                        CancelInvoke("OnDown");
                        OnDown();
                    }
                    else
                    {
                        CancelInvoke("OnDown");
                    }
                }
                else
                {
                    // No repeat was scheduled for this press, so one click is sent directly.
                    OnDown();
                }
                isDown = false;
            }
            else
            {
                CancelInvoke("OnDown");
                isDown = false;
                isInvoking = false;
            }
        }

        private void OnDown()
        {
            // Set by OnLostFocuse. It stops both scheduled and direct clicks once focus has moved
            // away.
            if (isLoseFocus)
            {
                return;
            }
            isInvoking = true;
            SendMessage("OnPointerClick", new PointerEventData(EventSystem.current), SendMessageOptions.DontRequireReceiver);
            isDown = true;
            FocusManager.Ins.CanUpdate = true;
            HoldFirst();
        }

        public override void OnLostFocuse()
        {
            if (OnLoseFocus != null && FocusManager.Ins.ClickEnable)
            {
                OnLoseFocus();
            }
            if (FocusManager.Ins.ClickEnable)
            {
                CancelInvoke("OnDown");
                isDown = false;
                isInvoking = false;
                isLoseFocus = true;
            }
        }
    }
}
