/*
 * Polls Unity's legacy Input each frame for keyboard keys, joystick buttons and the
 * Horizontal/Vertical axes, and turns them into Action callbacks that FocusManager subscribes to.
 * Each direction callback fires once per press. A per-direction flag latches when the key or axis
 * is detected and clears only on a frame where it is not, so holding a stick gives one event.
 * Confirm, back, menu and home callbacks fire on the frames their keys go down or up. Confirm
 * releases are throttled by a short unscaled-time cooldown. Every Action starts as an empty
 * delegate, so Update can invoke it without null checks.
 */
using System;
using UnityEngine;
namespace XPlugin.Focus
{
    public class FocusInputListener : Singleton<FocusInputListener>
    {
        /// <summary>
        /// Unscaled seconds since the last accepted pointer-up. Update caps it at PointerDownDelay
        /// and resets it to 0 when it accepts a release.
        /// </summary>
        private float delayTime = 0;
        /// <summary>
        /// Fixed 0.1 s cooldown. A confirm release that comes sooner than this after the previous
        /// accepted release is ignored.
        /// </summary>
        public float PointerDownDelay
        {
            get
            {
                return 0.1f;
            }
        }

        public Action OnLeft = () => { };
        public Action OnRight = () => { };
        public Action OnUp = () => { };
        public Action OnDown = () => { };
        public Action OnPointerDown = () => { };
        public Action OnPointerUp = () => { };
        public Action OnBackDown = () => { };
        public Action OnBackUp = () => { };
        public Action OnMenu = () => { };
        public Action OnHome = () => { };

        /// <summary>
        /// One latch per direction. It is set when its callback fires and cleared on the first
        /// frame that direction is no longer reported, so each press triggers exactly one callback.
        /// </summary>
        private bool IsRight;

        private bool IsLeft;

        private bool IsUp;

        private bool IsDown;


        /// <summary>
        /// True on the frame any confirm key goes down: Return, key code 10, or joystick button 0,
        /// 2 or 11. IsPointerUp checks the same set on release.
        /// </summary>
        public bool IsPointerDown
        {
            get
            {
                return UnityEngine.Input.GetKeyDown(KeyCode.Return)
               || UnityEngine.Input.GetKeyDown((KeyCode)10)
               || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton0)
               || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton2)
               || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton11);
            }
        }

        public bool IsPointerUp
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.Return)
                || UnityEngine.Input.GetKeyUp((KeyCode)10)
                || UnityEngine.Input.GetKeyUp(KeyCode.JoystickButton0)
                || UnityEngine.Input.GetKeyUp(KeyCode.JoystickButton2)
                || UnityEngine.Input.GetKeyUp(KeyCode.JoystickButton11);
            }
        }

        /// <summary>
        /// True on the frame Escape, Pause, or joystick button 1 or 10 goes down. IsBackUp checks
        /// the same keys on release.
        /// </summary>
        public bool IsBackDown
        {
            get
            {
                return UnityEngine.Input.GetKeyDown(KeyCode.Escape)
                    || UnityEngine.Input.GetKeyDown(KeyCode.Pause)
                    || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton1)
                    || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton10);
            }
        }

        public bool IsBackUp
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.Escape)
                || UnityEngine.Input.GetKeyUp(KeyCode.Pause)
                || UnityEngine.Input.GetKeyUp(KeyCode.JoystickButton1)
                || UnityEngine.Input.GetKeyUp(KeyCode.JoystickButton10);
            }
        }

        public bool IsMenuUp
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.Menu)
                       || UnityEngine.Input.GetKeyUp(KeyCode.RightControl);
            }
        }

        public bool IsHomeUp
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.Home);
            }
        }

        /// <summary>
        /// Reports left on the frame the arrow key is released, or whenever the Horizontal axis is
        /// at or below -0.1. The axis half stays true while the stick is held, and the latch in
        /// Update turns that into a single event. The other three directions work the same way with
        /// their own key and axis sign.
        /// </summary>
        public bool IsLeftArrow
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.LeftArrow) ||
                    UnityEngine.Input.GetAxis("Horizontal") <= -0.1f;
            }
        }
        public bool IsRightArrow
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.RightArrow) ||
                    UnityEngine.Input.GetAxis("Horizontal") >= 0.1f;
            }
        }

        public bool IsUpArrow
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.UpArrow) ||
                    UnityEngine.Input.GetAxis("Vertical") >= 0.1f;
            }
        }
        public bool IsDownArrow
        {
            get
            {
                return UnityEngine.Input.GetKeyUp(KeyCode.DownArrow) ||
                    UnityEngine.Input.GetAxis("Vertical") <= -0.1f;
            }
        }

        /// <summary>
        /// Each frame runs in a fixed order: advance the cooldown, then the four directions, then
        /// confirm, back, menu and home.
        /// </summary>
        void Update()
        {
            // Unscaled time keeps the cooldown running when Time.timeScale is 0. The clamp stops
            // the value from growing: after 5 s idle it reads 0.1, not 5.
            delayTime += Time.unscaledDeltaTime;

            if (delayTime >= PointerDownDelay)
            {
                delayTime = PointerDownDelay;
            }
            //Arrows
            if (IsRightArrow)
            {
                // OnRight fires only on the first frame of a press. For example, an axis value of
                // 0.5 held for three frames gives one call, and another call needs a frame below
                // 0.1 first.
                if (!IsRight)
                {
                    IsRight = true;
                    OnRight();
                }
            }
            else
                IsRight = false;

            if (IsUpArrow)
            {
                if (!IsUp)
                {
                    IsUp = true;
                    OnUp();
                }
            }
            else
                IsUp = false;

            if (IsLeftArrow)
            {
                if (!IsLeft)
                {
                    IsLeft = true;
                    OnLeft();
                }
            }
            else
                IsLeft = false;

            if (IsDownArrow)
            {
                if (!IsDown)
                {
                    IsDown = true;
                    OnDown();
                }
            }
            else
                IsDown = false;

            //Fire
            if (IsPointerDown)
            {
                // Presses are not throttled; only releases are gated by the cooldown.
                OnPointerDown();
            }

            // Two releases 0.05 s apart produce one OnPointerUp, because the first resets
            // delayTime to 0 and it has not reached 0.1 by the second.
            if (IsPointerUp && delayTime >= PointerDownDelay)
            {
                delayTime = 0;
                OnPointerUp();
            }

            //Cancel
            if (IsBackDown)
            {
                OnBackDown();
            }

            if (IsBackUp)
            {
                OnBackUp();
            }

            //Menu
            if (IsMenuUp)
            {
                OnMenu();
            }
            //Home


            if (IsHomeUp)
            {
                OnHome();
            }
        }
    }
}
