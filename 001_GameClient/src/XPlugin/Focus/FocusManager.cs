/*
 * Tracks which FocusItem has keyboard or gamepad focus and moves it in response to
 * FocusInputListener events. Items register under a FocusRoot, and each root gets one
 * FocusContainer. When focus is re-chosen, the container whose root has the highest PriorityLevel
 * supplies the candidates, with a later container winning a tie. Register and UnRegister wait one
 * frame, then set a flag that LateUpdate consumes to pick the new focus. Enable must be true for
 * registration to have any effect, and enabling also hooks the input callbacks once. Cancel, menu
 * and home events go to the last entry of their respective lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace XPlugin.Focus
{
    /// <summary>
    /// Holds the items registered under one root. The manager drops a container once its Items list
    /// is empty.
    /// </summary>
    [Serializable]
    public class FocusContainer
    {
        public FocusRoot Root;
        public List<FocusItem> Items = new List<FocusItem>();
    }

    public class FocusManager : MonoBehaviour
    {
        /// <summary>
        /// The focused item. Change it only through Focus so the lost and gained notifications
        /// fire; null means nothing has focus.
        /// </summary>
        public FocusItem      CurrentFocusItem;

        /// <summary>
        /// Candidates for arrow navigation from the current item. If its root's RootLayer is 0,
        /// only that root's container counts. Otherwise items from every container on the same
        /// RootLayer are merged, so two roots both on layer 2 form one navigable set. Returns null
        /// when nothing is focused or no container matches.
        /// </summary>
        public List<FocusItem> CurrentFocusItems
        {
            get
            {
                if (CurrentFocusItem != null)
                {
                    var matchs = Containers.FindAll(container =>
                    {
                        if (CurrentFocusItem.Root.RootLayer == 0)
                            return container.Root == CurrentFocusItem.Root;
                        return container.Root.RootLayer == CurrentFocusItem.Root.RootLayer;
                    });

                    if (matchs != null &&
                        matchs.Count > 0)
                    {
                        List<FocusItem> fcItems = new List<FocusItem>();

                        matchs.ForEach(fc =>
                        {
                            fcItems.AddRange(fc.Items);
                        });

                        return fcItems;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// First prunes destroyed or null items and empty containers, stepping i back after each
        /// removal so no entry is skipped. Then it returns the container whose root has the highest
        /// PriorityLevel. The &lt;= comparison lets a later container win a tie, so with priorities
        /// 1, 3, 3 the third is chosen. Returns null when no containers remain. Reading this
        /// property mutates Containers.
        /// </summary>
        public FocusContainer LastFocusContainer
        {
            get
            {
                for (int i = 0; i < Containers.Count; i++)
                {
                    FocusContainer tmp = Containers[i];

                    tmp.Items.RemoveAll(item =>
                    {
                        return item == null;
                    });

                    if (tmp.Items.Count <= 0)
                    {
                        Containers.Remove(tmp);
                        i--;
                    }
                }

                FocusContainer ret = null;
                Containers.ForEach(obj =>
                {
                    if (ret == null)
                    {
                        ret = obj;
                    }
                    else
                    {
                        if (ret.Root.PriorityLevel <= obj.Root.PriorityLevel)
                        {
                            ret = obj;
                        }
                    }
                });

                return ret;
            }
        }

        /// <summary>
        /// Items considered when focus is re-chosen. These are the top container's own items if its
        /// root is on layer 0 or has a positive priority. Otherwise they are all items of
        /// containers sharing its RootLayer. Each read of LastFocusContainer here repeats the
        /// pruning pass.
        /// </summary>
        public List<FocusItem> LastFocusItems
        {
            get
            {
                if (LastFocusContainer != null)
                {
                    if (LastFocusContainer.Root.RootLayer == 0 ||
                        LastFocusContainer.Root.PriorityLevel > 0)
                    {
                        return LastFocusContainer.Items;
                    }
                    else
                    {
                        var matchs = Containers.FindAll(container =>
                        {
                            return container.Root.RootLayer == LastFocusContainer.Root.RootLayer;
                        });

                        if (matchs != null &&
                        matchs.Count > 0)
                        {
                            List<FocusItem> fcItems = new List<FocusItem>();

                            matchs.ForEach(fc =>
                            {
                                fcItems.AddRange(fc.Items);
                            });

                            return fcItems;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Set by OnUpdateList and consumed once by the next LateUpdate, which re-picks focus.
        /// </summary>
        private bool _needUpdate = false;
        public Action OnLoseFocus = () => { };
        /// <summary>
        /// InitFocus replaces this with a handler that passes the item to FocusFinger's SetData.
        /// </summary>
        public Action<FocusItem> OnGetFocus = (a) => { };

        [NonSerialized]
        public List<FocusCancelItem> CancelItems = new List<FocusCancelItem>();

        [NonSerialized]
        public List<FocusShieldCancelItem> ShieldCancelItems = new List<FocusShieldCancelItem>();

        [NonSerialized]
        public List<FocusMenuItem> MenuItems = new List<FocusMenuItem>();

        [NonSerialized]
        public List<FocusHomeItem> HomeItems = new List<FocusHomeItem>();

        /// <summary>
        /// Identifiers compared with each item's EncodeString in LateUpdate. A match makes that
        /// active item the preferred first focus.
        /// </summary>
        public List<string> FirstFocusItems = new List<string>();

        public List<FocusContainer> Containers = new List<FocusContainer>();

        private static FocusManager _ins = null;
        /// <summary>
        /// On first access, creates a persistent FocusManager(AUTO) object that carries this
        /// manager and a FocusInputListener component. The setter replaces the instance directly.
        /// </summary>
        public static FocusManager Ins
        {
            get
            {
                if (_ins == null)
                {
                    var temp = new GameObject("FocusManager(AUTO)");
                    DontDestroyOnLoad(temp);

                    _ins = temp.AddComponent<FocusManager>();
                    temp.AddComponent<FocusInputListener>();
                }
                return _ins;
            }
            set
            {
                _ins = value;
            }
        }

        private bool _Enable;
        private bool _inputHooked = false;
        /// <summary>
        /// Switching from false to true runs InitFocus before the flag changes; switching to false
        /// only clears the flag. Register and UnRegister return immediately while it is false.
        /// </summary>
        public bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                if (_Enable != value && value == true)
                {
                    InitFocus();
                }

                _Enable = value;
            }
        }

        public bool ClickEnable { get; set; }

        public bool BackEnable { get; set; }

        private bool canUpdate = false;
        public bool CanUpdate
        {
            get
            {
                return canUpdate;
            }
            set
            {
                canUpdate = value;
            }
        }

        /// <summary>
        /// On every enable, invokes OnLoseFocus, turns on the click, back and update switches, and
        /// reinstalls OnGetFocus. The input handlers below are added only on the first call,
        /// guarded by _inputHooked, because += would otherwise stack duplicate handlers each time
        /// Enable is toggled.
        /// </summary>
        private void InitFocus()
        {
            OnLoseFocus();

            ClickEnable = true;
            BackEnable = true;
            CanUpdate = true;

            OnGetFocus = (item) =>
            {
                Singleton<FocusFinger>.Ins.SetData(item);
            };

            if (_inputHooked)
            {
                return;
            }
            _inputHooked = true;

            Singleton<FocusInputListener>.Ins.OnPointerDown += () =>
            {
                if (CurrentFocusItem != null)
                {
                    CurrentFocusItem.OnPointerDown();
                }
            };

            Singleton<FocusInputListener>.Ins.OnPointerUp += () =>
            {
                if (CurrentFocusItem != null)
                {
                    CurrentFocusItem.OnPointerUp();
                }
            };

            // Back goes to the last entry of CancelItems. While any shield item is registered, the
            // event is delivered only if that entry's root is the root of the top-priority
            // container; otherwise the press is swallowed.
            Singleton<FocusInputListener>.Ins.OnBackDown += () =>
            {
                if (CancelItems.Count > 0)
                {
                    var cancelItem = CancelItems[CancelItems.Count - 1];
                    if (ShieldCancelItems.Count > 0)
                    {
                        if (LastFocusContainer == null ||
                            cancelItem == null ||
                            LastFocusContainer.Root != cancelItem.Root)
                        {
                            return;
                        }
                    }
                    cancelItem.OnBackDown();
                }
            };

            // Release follows the same shield rule as the press.
            Singleton<FocusInputListener>.Ins.OnBackUp += () =>
            {
                if (CancelItems.Count > 0)
                {
                    var cancelItem = CancelItems[CancelItems.Count - 1];
                    if (ShieldCancelItems.Count > 0)
                    {
                        if (LastFocusContainer == null ||
                            cancelItem == null ||
                            LastFocusContainer.Root != cancelItem.Root)
                        {
                            return;
                        }
                    }
                    cancelItem.OnBackUp();
                }
            };

            Singleton<FocusInputListener>.Ins.OnMenu += () =>
            {
                if (MenuItems.Count > 0)
                    MenuItems[MenuItems.Count - 1].OnMenu();
            };
            Singleton<FocusInputListener>.Ins.OnHome += () =>
            {
                if (HomeItems.Count > 0)
                    HomeItems[HomeItems.Count - 1].OnHome();
            };

            // With an item focused, whatever the item's Get returns for this direction among
            // CurrentFocusItems is passed to Focus, so a null result clears focus. With nothing
            // focused, any arrow press instead asks LateUpdate to pick an item. The other three
            // directions behave the same way.
            Singleton<FocusInputListener>.Ins.OnLeft += () =>
            {
                if (CurrentFocusItem != null)
                {
                    var focusitems = CurrentFocusItems;
                    Focus(CurrentFocusItem.Get(FocusDirType.Left,focusitems));
                }
                else
                {
                    OnUpdateList();
                }
            };

            Singleton<FocusInputListener>.Ins.OnRight += () =>
            {
                if (CurrentFocusItem != null)
                {
                    var focusitems = CurrentFocusItems;
                    Focus(CurrentFocusItem.Get(FocusDirType.Right, focusitems));
                }
                else
                {
                    OnUpdateList();
                }
            };

            Singleton<FocusInputListener>.Ins.OnUp += () =>
            {
                if (CurrentFocusItem != null)
                {
                    var focusitems = CurrentFocusItems;
                    Focus(CurrentFocusItem.Get(FocusDirType.Up, focusitems));
                }
                else
                {
                    OnUpdateList();
                }
            };

            Singleton<FocusInputListener>.Ins.OnDown += () =>
            {
                if (CurrentFocusItem != null)
                {
                    var focusitems = CurrentFocusItems;
                    Focus(CurrentFocusItem.Get(FocusDirType.Down, focusitems));
                }
                else
                {
                    OnUpdateList();
                }
            };
        }

        /// <summary>
        /// After a requested update, picks focus in this order. First, the first active item
        /// flagged ForceFirstFocus. Next, the current item if it is still a candidate. Next, the
        /// first active item, in list order, whose EncodeString is in FirstFocusItems or that has
        /// FirstFocus set. Last, the list's first item even if inactive. With no candidates, focus
        /// becomes null.
        /// </summary>
        private void LateUpdate()
        {
            if (_needUpdate)
            {
                _needUpdate = false;

                FocusItem _focusItem = null;

                if (Containers.Count > 0)
                {
                    List<FocusItem> focusItems = LastFocusItems;
                    if (focusItems != null && focusItems.Count > 0)
                    {
                        foreach (var item in focusItems)
                        {
                            if (item.IsActive && item.ForceFirstFocus)
                            {
                                _focusItem = item;
                                break;
                            }
                        }

                        if (_focusItem == null)
                        {
                            if (focusItems.Contains(CurrentFocusItem))
                            {
                                _focusItem = CurrentFocusItem;
                            }
                            else
                            {
                                _focusItem = focusItems[0];
                                foreach (var item in focusItems)
                                {
                                    if (item.IsActive && ContainsFirstFocus(item.EncodeString))
                                    {
                                        _focusItem = item;
                                        break;
                                    }
                                    else
                                    {
                                        if (item.IsActive && item.FirstFocus)
                                        {
                                            _focusItem = item;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (_focusItem != null)
                {
                    _focusItem.UseLerpEffect = false;
                }

                Focus(_focusItem);

            }
        }

        public void FocusDelayed(FocusItem item)
        {
            StartCoroutine(Coro_FocusDelayed(item));
        }

        private IEnumerator Coro_FocusDelayed(FocusItem item)
        {
            yield return 0;
            yield return 0;
            yield return 0;
            yield return 0;

            // Four frames later, if something is focused and item is non-null, the switch happens
            // only when both share a root. Otherwise Focus(item) runs unconditionally, so a null
            // item clears focus.
            if (CurrentFocusItem != null && item != null)
            {
                if (CurrentFocusItem.Root == item.Root)
                {
                    Focus(item);
                }
            }
            else
            {
                Focus(item);
            }
        }

        /// <summary>
        /// Does nothing when the item is already focused, so listeners never see repeated events.
        /// Otherwise the old item gets OnLostFocuse before the new one gets OnFocused. Then
        /// OnLoseFocus or OnGetFocus fires, depending on whether the new item is null.
        /// </summary>
        public void Focus(FocusItem item)
        {
            if (CurrentFocusItem == item)
                return;

            if (CurrentFocusItem != null)
            {
                CurrentFocusItem.OnLostFocuse();
            }
            CurrentFocusItem = item;
            if (CurrentFocusItem != null)
            {
                CurrentFocusItem.OnFocused();
            }

            if (item == null)
            {
                OnLoseFocus();
            }
            else
            {
                OnGetFocus(item);
            }
        }
        /// <summary>
        /// Uses exact, case-sensitive string.Equals. Calling Equals on a null argument here would
        /// throw, so strFirstFocus must be non-null.
        /// </summary>
        public bool ContainsFirstFocus(string strFirstFocus)
        {
            foreach (var item in FirstFocusItems)
            {
                if (strFirstFocus.Equals(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks first so FirstFocusItems gains no duplicate entries.
        /// </summary>
        public void AddFirstFocus(string strFirstFocus)
        {
            if (!ContainsFirstFocus(strFirstFocus))
            {
                FirstFocusItems.Add(strFirstFocus);
            }
        }

        public void RemoveFirstFocus(string strFirstFocus)
        {
            if (ContainsFirstFocus(strFirstFocus))
            {
                for (int i = 0; i < FirstFocusItems.Count; i++)
                {
                    var item = FirstFocusItems[i];
                    if (strFirstFocus.Equals(item))
                    {
                        FirstFocusItems.Remove(item);
                    }
                }
            }
        }


        /// <summary>
        /// Requests a re-pick only when CanUpdate is true. When it is false, this also cancels a
        /// pending request.
        /// </summary>
        private void OnUpdateList()
        {
            _needUpdate = CanUpdate;
        }

        /// <summary>
        /// The one-frame delay means several Register calls in one frame all set the flag before
        /// the same LateUpdate, which then re-picks once.
        /// </summary>
        private IEnumerator UpdateList()
        {
            yield return 0;
            OnUpdateList();
        }

        /// <summary>
        /// Adds item to the container for root, creating the container on first use. A null item
        /// still creates an empty container, and an item already present is not added again. onDone
        /// runs synchronously, before the delayed focus update.
        /// </summary>
        public void Register(FocusRoot root, FocusItem item, Action onDone = null)
        {
            if (!Enable)
            {
                return;
            }

            var matchs = Containers.Find(container =>
            {
                return container.Root == root;
            });

            if (matchs == null)
            {
                matchs = new FocusContainer();
                matchs.Root = root;
                Containers.Add(matchs);
            }

            if (item != null)
            {
                if (matchs.Items.Contains(item) == false)
                {
                    matchs.Items.Add(item);
                }
            }

            if (onDone != null)
            {
                onDone();
            }

            StartCoroutine(UpdateList());
        }

        /// <summary>
        /// Removes item from its root's container and drops the container once it is empty. A
        /// re-pick is requested even when the root was never registered.
        /// </summary>
        public void UnRegister(FocusRoot root, FocusItem item)
        {
            if (!Enable)
            {
                return;
            }

            var matchs = Containers.Find(container =>
            {
                return container.Root == root;
            });

            if (matchs != null)
            {
                if (item != null)
                {
                    matchs.Items.Remove(item);
                }
                if (matchs.Items.Count <= 0)
                {
                    Containers.Remove(matchs);
                }
            }

            StartCoroutine(UpdateList());
        }

    }
}
