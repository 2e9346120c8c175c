using System;
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

namespace XPlugin.Focus
{
    /// <summary>
    /// Basic focus item
    /// </summary>
    public class FocusItem : MonoBehaviour
    {
        /// <summary>
        /// Whether to send the click when pressed, default on
        /// </summary>
        public bool IsShowEffect = true;
        /// <summary>
        /// Whether to play focus/no focus animation using lerp, default on
        /// </summary>
        public bool UseLerpEffect = true;
        /// <summary>
        /// Distance weight, default 1
        /// </summary>
        public float DisWeight = 1;
        /// <summary>
        /// Angle weight, default 1
        /// </summary>
        public float AngleWeight = 1;
        /// <summary>
        /// Minimum Angle cosine to be searched, default 0.2
        /// </summary>
        public float Dot = 0.2f;
        /// <summary>
        /// Force priority focus, ignoring the already selected item
        /// </summary>
        [Tooltip("无视已经选中的聚焦项")]
        [RenameAttr("强制优先聚焦")]
        public bool ForceFirstFocus;
        /// <summary>
        /// Prioritize focus
        /// </summary>
        [RenameAttr("优先聚焦")]
        public bool FirstFocus;
        /// <summary>
        /// Trace first focus
        /// </summary>
        [RenameAttr("跟踪优先聚焦")]
        public bool TraceFirstFocus;
        /// <summary>
        /// Callback when losing focus
        /// </summary>
        public Action OnLoseFocus = () => { };
        /// <summary>
        /// Callback when gaining focus
        /// </summary>
        public Action OnGetFocus = () => { };
        /// <summary>
        /// Focus root node of the component
        /// </summary>
        public FocusRoot Root;
        /// <summary>
        /// RectTransform belonging to the current component
        /// </summary>
        public RectTransform Target;
        /// <summary>
        /// Offset position
        /// </summary>
        public Vector2 OffsetPos;
        /// <summary>
        /// Force focus position
        /// </summary>
        public RectTransform ForceFocusPos;
        /// <summary>
        /// Ignore transparency
        /// </summary>
        public bool IgnoreAlpha;
        /// <summary>
        /// Weight among root nodes, preferring controls in the same root node
        /// </summary>
        public float RootWeight;
        /// <summary>
        /// Disable finding left, default unchecked, false
        /// </summary>
        public bool DisableLeft;
        /// <summary>
        /// Specified component to focus when moving left
        /// </summary>
        public FocusItem Left;
        /// <summary>
        /// Disable finding right, default unchecked, false
        /// </summary>
        public bool DisableRight;
        /// <summary>
        /// Specified component to focus when moving right
        /// </summary>
        public FocusItem Right;
        /// <summary>
        /// Disable finding up, default unchecked, false 
        /// </summary>
        public bool DisableUp;
        /// <summary>
        /// Specified component to focus when moving up
        /// </summary>
        public FocusItem Up;
        /// <summary>
        /// Disable finding down, default unchecked, false 
        /// </summary>
        public bool DisableDown;
        /// <summary>
        /// Specified component to focus when moving down
        /// </summary>
        public FocusItem Down;
        /// <summary>
        /// Whether the current focus component is active
        /// </summary>
        bool isActive = true;
        /// <summary>
        /// Whether Register is waiting with manager updates blocked
        /// </summary>
        bool registering;

        /// <summary>
        /// Awake
        /// </summary>
        public virtual void Awake()
        {
            if (Target == null)
            {
                Target = GetComponent<RectTransform>();
            }
            // The subscription lasts for the object's lifetime and OnDestroy removes it. On each
            // scene load, an item that is still active registers again.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        /// <summary>
        /// OnEnable, register to focus manager
        /// </summary>
        public virtual void OnEnable()
        {
            // Registration waits two frames in Register, while OnDisable unregisters at once with
            // whatever Root is set then.
            StartCoroutine(Register());
        }
        /// <summary>
        /// OnDisable, cancel registration from manager
        /// </summary>
        public virtual void OnDisable()
        {
            if (registering)
            {
                registering = false;
                FocusManager.Ins.CanUpdate = true;
            }
            FocusManager.Ins.UnRegister(Root, this);
        }
        /// <summary>
        /// OnDestroy
        /// </summary>
        public virtual void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (IsActive)
            {
                StartCoroutine(Register());
            }
        }
        protected IEnumerator Register()
        {
            // Manager updates are blocked until registration finishes; the callback given to
            // Register sets CanUpdate back to true. Deactivating the GameObject during the wait
            // stops the coroutine before that point.
            FocusManager.Ins.CanUpdate = false;
            registering = true;
            // Two frames pass before FindRoot, so the parent FocusRoot must exist by then.
            yield return null;
            yield return null;
            registering = false;
            FindRoot();
            FocusManager.Ins.Register(Root, this, () =>
            {
                FocusManager.Ins.CanUpdate = true;
            });
        }
        /// <summary>
        /// Find the root node of focus event
        /// </summary>
        protected virtual void FindRoot()
        {
            if (Root == null)
            {
                Root = transform.GetComponentInParent<FocusRoot>();
            }
        }
        /// <summary>
        /// Hold the current component position priority for search
        /// </summary>
        public void HoldFirst()
        {
            // FirstFocus is set on every click. Only items with TraceFirstFocus also record
            // EncodeString with the manager.
            FirstFocus = true;
            if (TraceFirstFocus)
            {
                FocusManager.Ins.AddFirstFocus(EncodeString);
            }
        }
        /// <summary>
        /// Release the current component position priority for search
        /// </summary>
        public void ReleaseFirst()
        {
            FirstFocus = false;
            if (TraceFirstFocus)
            {
                FocusManager.Ins.RemoveFirstFocus(EncodeString);
            }
        }
        /// <summary>
        /// Whether the current component is active
        /// </summary>
        public virtual bool IsActive
        {
            get
            {
                // Every condition must hold: active in hierarchy, enabled, not switched off by the
                // setter, and for an Image, raycastTarget on and not grey. Unless IgnoreAlpha is
                // set, a zero alpha on the Image or CanvasGroup also excludes the item. Only
                // components on this object are checked, not those on parents.
                bool result = true;
                //If image exists, check raycastTarget and grey state
                Image img = GetComponent<Image>();
                if (img != null)
                {
                    result &= img.raycastTarget && !UGUIGrey.IsGrey(img);
                }
                if (!IgnoreAlpha)
                {
                    //Check if image alpha or CanvasGroup alpha is 0
                    if (img != null)
                    {
                        result &= img.color.a > 0;
                    }
                    CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
                    if (canvasGroup != null)
                    {
                        result &= canvasGroup.alpha > 0;
                    }
                }
                return gameObject.activeInHierarchy && enabled && result && isActive;
            }
            set
            {
                // Setting true only removes the manual switch-off; the other checks still apply.
                isActive = value;
            }
        }
        /// <summary>
        /// Get next focus item in direction
        /// </summary>
        /// <param name="dir">Direction</param>
        /// <param name="list">List to search focus targets</param>
        /// <returns>Next focus item in specified direction</returns>
        public virtual FocusItem Get(FocusDirType dir, List<FocusItem> list)
        {
            // The result is never null, and this means no move. Per direction the order is the
            // Disable flag, then the explicit neighbour if active, then the weighted search. A
            // null list skips all of it and keeps FirstFocus.
            FocusItem result = this;
            if (list != null)
            {
                switch (dir)
                {
                    //Left
                    case FocusDirType.Left:
                        if (DisableLeft)
                        {
                            // A disabled direction returns before ReleaseFirst, so the priority
                            // hold is kept.
                            return this;
                        }
                        if (Left != null && Left.IsActive)
                        {
                            // Moving to an explicit neighbour drops this item's priority hold.
                            ReleaseFirst();
                            return Left;
                        }
                        else
                        {
                            result = Search(Vector3.left, list) ?? this;
                        }
                        break;

                    //Right
                    case FocusDirType.Right:
                        if (DisableRight)
                        {
                            return this;
                        }
                        if (Right != null && Right.IsActive)
                        {
                            ReleaseFirst();
                            return Right;
                        }
                        else
                        {
                            result = Search(Vector3.right, list) ?? this;
                        }
                        break;

                    //Up
                    case FocusDirType.Up:
                        if (DisableUp)
                        {
                            return this;
                        }
                        if (Up != null && Up.IsActive)
                        {
                            ReleaseFirst();
                            return Up;
                        }
                        else
                        {
                            result = Search(Vector3.up, list) ?? this;
                        }
                        break;

                    //Down
                    case FocusDirType.Down:
                        if (DisableDown)
                        {
                            return this;
                        }
                        if (Down != null && Down.IsActive)
                        {
                            ReleaseFirst();
                            return Down;
                        }
                        else
                        {
                            result = Search(Vector3.down, list) ?? this;
                        }
                        break;
                }
                // Any searched move, whether it found an item or not, releases the hold.
                ReleaseFirst();
            }
            return result;
        }
        /// <summary>
        /// Focus directional search
        /// </summary>
        /// <param name="dir">Direction</param>
        /// <param name="list">List to search focus targets</param>
        /// <returns>Next focus item in specified direction</returns>
        protected virtual FocusItem Search(Vector3 dir, List<FocusItem> list)
        {
            // GetFocusPos is called with the default ignorePos = true, so ForceFocusPos is not
            // used here, but OffsetPos is.
            Vector3 srcPos = GetFocusPos();
            // Starting at 0 means only a positive total score can win. On a tie, the earlier list
            // entry is kept.
            float weight = 0;
            FocusItem result = null;
            for (int i = 0; i < list.Count; i++)
            {
                FocusItem verify = list[i];
                if (verify != this && verify.IsActive)
                {
                    //Calculate distance vector from this point to target point
                    Vector3 dirTarget = verify.GetFocusPos() - srcPos;
                    //Calculate cosine of angle between search direction and distance vector
                    float dot = Vector3.Dot(dir, dirTarget.normalized);
                    // Dot is this item's threshold, not the candidate's. With 0.2, candidates up
                    // to about 78 degrees off the direction qualify.
                    if (dot > Dot)
                    {
                        float dis = dirTarget.magnitude;
                        // A candidate at exactly the same position is logged and skipped, which
                        // also avoids dividing by zero.
                        if (dis == 0)
                        {
                            Debug.LogError("找到完全重合的点，跳过" + verify.name);
                        }
                        else
                        {
                            //Distance weight, closer distance means higher weight
                            float disWeight = 1 / dis * DisWeight;
                            //Angle weight, angle closer to search direction has higher weight
                            float dotWeight = dot * AngleWeight;
                            // Example with defaults, a candidate 200 units straight left:
                            // disWeight = 1/200 = 0.005 and dotWeight = 1, so the total is 1.005.
                            // Positions are world-space, so at large scales the angle term
                            // dominates.
                            float finalWeight = disWeight + dotWeight;
                            //Items nearly in line and close, sharing the parent or being a child, get extra weight
                            if (dot > 0.99f && disWeight > 1.1f)
                            {
                                // This bonus needs dot > 0.99 (within about 8 degrees) and
                                // disWeight > 1.1 (closer than about 0.91 world units at DisWeight
                                // 1). It applies only to siblings or direct children of this item,
                                // and 1500 outweighs any ordinary score.
                                if (transform.parent == verify.transform.parent || transform == verify.transform.parent)
                                {
                                    finalWeight += 1500;
                                }
                            }
                            //Root node weight, controls within the same root node are first
                            if (Root == verify.Root)
                            {
                                // RootWeight belongs to this item and is 0 by default, so the same
                                // root gives no preference unless it is set. Two null roots also
                                // count as the same root.
                                finalWeight += RootWeight;
                            }
                            //Find the highest weight component
                            if (finalWeight > weight)
                            {
                                // Strict comparison, so a later candidate must score higher to
                                // replace an earlier one.
                                weight = finalWeight;
                                result = verify;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// This maps a cosine to a score: a flat 1000 above 0.9, otherwise 1000 × dot, e.g. 0.5
        /// gives 500.
        /// </summary>
        protected float WeightByDot(float dot)
        {
            float weight = 0;
            if (dot > 0.9f)
            {
                weight += 1000;
            }
            else
            {
                weight += 1000 * dot;
            }
            return weight;
        }
        /// <summary>
        /// Event when focus is gained
        /// </summary>
        public virtual void OnFocused()
        {
            // OnGetFocus is skipped while clicks are disabled, but the selection is still cleared.
            if (OnGetFocus != null && FocusManager.Ins.ClickEnable)
            {
                OnGetFocus();
            }
            //After getting focus, clear the EventSystem selection
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        /// <summary>
        /// Event when losing focus
        /// </summary>
        public virtual void OnLostFocuse()
        {
            if (OnLoseFocus != null && FocusManager.Ins.ClickEnable)
            {
                OnLoseFocus();
            }
        }
        /// <summary>
        /// Event when pointer button is pressed
        /// </summary>
        public virtual void OnPointerDown()
        {
        }
        /// <summary>
        /// Event when pointer button is released
        /// </summary>
        public virtual void OnPointerUp()
        {
            DoPointerClick();
        }
        /// <summary>
        /// Perform click action
        /// </summary>
        public virtual void DoPointerClick()
        {
            // CanUpdate and HoldFirst run even when IsShowEffect or ClickEnable suppresses the
            // click.
            if (IsShowEffect && FocusManager.Ins.ClickEnable)
            {
                //Send the click event to the current component
                SendMessage("OnPointerClick", new PointerEventData(EventSystem.current), SendMessageOptions.DontRequireReceiver);
            }
            //Restore update
            FocusManager.Ins.CanUpdate = true;
            HoldFirst();
        }
        /// <summary>
        /// Get item's coordinates
        /// </summary>
        /// <returns>Item coordinates</returns>
        public virtual Vector3 GetFocusPos(bool ignorePos = true)
        {
            Vector3[] corners = new Vector3[4];
            // ForceFocusPos is used only when ignorePos is false and its object is activeSelf.
            // This object must have a RectTransform, otherwise rect is null.
            RectTransform rect = ForceFocusPos != null && ForceFocusPos.gameObject.activeSelf && !ignorePos ? ForceFocusPos.transform as RectTransform : transform as RectTransform;
            rect.GetWorldCorners(corners);
            // The result is the midpoint of the bottom-left and top-right world corners, plus
            // OffsetPos. Example: corners (0,0) and (100,40) with offset (0,5) give (50,25).
            return (corners[0] + corners[2]) / 2 + (Vector3)OffsetPos;
        }
        /// <summary>
        /// Encode string
        /// </summary>
        public string EncodeString
        {
            get
            {
                // Root, the parent and the grandparent must all be non-null. Names are joined
                // without separators, so "ab"+"c" and "a"+"bc" give the same string.
                return Root.name + transform.parent.parent.name + transform.parent.name + transform.name;
            }
        }
    }
}
