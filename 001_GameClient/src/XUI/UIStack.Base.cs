using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XUI
{
    /// <summary>
    /// A stack of pages; each page is a list of groups. Cover opens a new page over the current
    /// one (its items get OnUIPause(true)); Overlay adds a group to the top page (the group below
    /// gets OnUIPause(false)). Back closes the newest group: its items get OnUIClose and go back
    /// to the UIPool, and what it uncovered gets OnUIResume. Opened objects are children of this
    /// object and get OnUIShow(args) as soon as they are spawned. Covered pages stay active.
    /// Every stack is a UIMod, so the singleton (UIMod.Ins, the first stack awoken) is typed UIMod.
    /// </summary>
    public class UIStack : Singleton<UIMod>
    {
        /// <summary>
        /// UIMod.Ins is the first live stack, the menu's (first in the canvas): what opens on it shares the stack
        /// with what opens on UIMod&lt;ModMenu&gt;.Ins (the draw's wish resumes the draw dialog when it closes, a
        /// food material dialog goes back to MainDialog's group).
        /// </summary>
        protected override void Awake()
        {
            if (_instance == null) _instance = (UIMod)this;
        }

        /// <summary>
        /// The "hotfix" bundle (ModUpdate.abKeys[3]), where the hot-fix part's dialogs are.
        /// </summary>
        public const int HotFixBundleIndex = 3;

        private readonly Stack<UIPage> _pages = new Stack<UIPage>();

        /// <summary>
        /// Open pages, the top one last covered. Empty until the first Cover or Overlay.
        /// </summary>
        public Stack<UIPage> Pages
        {
            get { return _pages; }
        }

        public int PagesCount
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// Highest canvas sorting order among the open objects (children included), or that of
        /// this object's own canvas (0 without one) when nothing is open.
        /// </summary>
        public int CurrentMaxCanvasSort
        {
            get
            {
                var own = GetComponent<Canvas>();
                int max = own != null ? own.sortingOrder : 0;
                foreach (var page in _pages)
                {
                    foreach (var group in page)
                    {
                        foreach (var item in group)
                        {
                            if (item.gameObject == null) continue;
                            foreach (var canvas in item.gameObject.GetComponentsInChildren<Canvas>(true))
                            {
                                if (canvas.sortingOrder > max) max = canvas.sortingOrder;
                            }
                        }
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// True while anything is open over the first group of the bottom-most shown page: another
        /// group on the top page, or a page covering it.
        /// </summary>
        public bool IsOverlayMainDialog()
        {
            return _pages.Count > 1 || (_pages.Count == 1 && _pages.Peek().Count > 1);
        }

        /// <summary>
        /// Takes an instance of the prefab from the UIPool and makes it the last child of this
        /// stack. A missing prefab gives null. Without a UIPool in the scene one is made beside
        /// this stack (same parent), so kept instances live as long as the stacks do.
        /// </summary>
        public GameObject Spawn(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("UIStack.Spawn: prefab is null");
                return null;
            }
            var pool = UIPool.Ins;
            if (pool == null)
            {
                var go = new GameObject("UIPool");
                go.transform.SetParent(transform.parent, false);
                pool = go.AddComponent<UIPool>();
            }
            var ins = pool.Spawn(prefab);
            ins.transform.SetParent(transform, false);
            ins.transform.SetAsLastSibling();
            return ins;
        }

        /// <summary>
        /// Opens a new page. destroyBefore first closes every open page (instances destroyed);
        /// otherwise the current page is paused as covered.
        /// </summary>
        public UIGroup Cover(List<GameObject> list, bool destroyBefore = false, params object[] args)
        {
            if (destroyBefore)
            {
                BackTo(null, true);
            }
            else if (_pages.Count > 0)
            {
                _pages.Peek().SendBeenCover();
            }
            _pages.Push(new UIPage());
            return Open(list, args);
        }

        /// <summary>
        /// Opens a group on the top page (a first page is made when none is open).
        /// </summary>
        public UIGroup Overlay(List<GameObject> list, params object[] args)
        {
            if (_pages.Count == 0)
            {
                _pages.Push(new UIPage());
            }
            else
            {
                var page = _pages.Peek();
                if (page.Count > 0)
                {
                    foreach (var item in page.Last.Value)
                    {
                        item.SendPause(false);
                    }
                }
            }
            return Open(list, args);
        }

        /// <summary>
        /// One name, resolved and filtered as UIMod does for a list of names.
        /// </summary>
        public UIGroup Cover(string name, bool destroyBefore = false, params object[] args)
        {
            var mod = this as UIMod;
            if (mod != null)
            {
                return mod.Cover(new[] { name }, destroyBefore, args);
            }
            return Cover(new List<GameObject> { UIMod.GetPrefab(name) }, destroyBefore, args);
        }

        public UIGroup Overlay(string name, params object[] args)
        {
            var mod = this as UIMod;
            if (mod != null)
            {
                return mod.Overlay(new[] { name }, args);
            }
            return Overlay(new List<GameObject> { UIMod.GetPrefab(name) }, args);
        }

        /// <summary>
        /// One hot-fix dialog from the hotfix bundle, as UIMod.OverlayHotFix does for a list.
        /// </summary>
        public UIGroup OverlayHotFix(string name, params object[] args)
        {
            var mod = this as UIMod;
            if (mod != null)
            {
                return mod.OverlayHotFix(new[] { name }, HotFixBundleIndex, args);
            }
            return Overlay(new List<GameObject> { UIMod.GetHotFixPrefab(name, HotFixBundleIndex) }, args);
        }

        /// <summary>
        /// Closes the newest group. destroy destroys its instances instead of keeping them pooled.
        /// </summary>
        public void Back(bool destroy = false)
        {
            UIGroup group;
            bool fromCover;
            if (!TakeTop(out group, out fromCover))
            {
                return;
            }
            var uncovered = TopGroup();
            CloseGroup(group, destroy);
            ResumeIfStillTop(uncovered, fromCover);
        }

        /// <summary>
        /// Closes groups newest first until the given group is the newest open one; null closes
        /// everything. A group that is not open changes nothing. Only what is uncovered at the end
        /// gets OnUIResume.
        /// </summary>
        public void BackTo(UIGroup group = null, bool immediately = false)
        {
            if (group != null && !Contains(group))
            {
                Debug.LogWarning("UIStack.BackTo: the group is not open");
                return;
            }
            UIGroup uncovered = null;
            bool anyFromCover = false;
            while (_pages.Count > 0 && (group == null || TopGroup() != group))
            {
                UIGroup top;
                bool fromCover;
                if (!TakeTop(out top, out fromCover))
                {
                    break;
                }
                uncovered = TopGroup();
                anyFromCover |= fromCover;
                CloseGroup(top, immediately);
            }
            ResumeIfStillTop(uncovered, anyFromCover);
        }

        /// <summary>
        /// Closes just this group wherever it is; a page left empty is removed. Closing the newest
        /// group is the same as Back.
        /// </summary>
        public void BackSpecified(UIGroup group, bool destroy = false)
        {
            if (group == null || !Contains(group))
            {
                return;
            }
            if (TopGroup() == group)
            {
                Back(destroy);
                return;
            }
            var top = _pages.Peek();
            var pages = new List<UIPage>(_pages);
            pages.Reverse();
            _pages.Clear();
            foreach (var page in pages)
            {
                page.Remove(group);
                if (page.Count > 0 || page == top)
                {
                    _pages.Push(page);
                }
            }
            CloseGroup(group, destroy);
        }

        private bool Contains(UIGroup group)
        {
            foreach (var page in _pages)
            {
                if (page.Contains(group))
                {
                    return true;
                }
            }
            return false;
        }

        private UIGroup Open(List<GameObject> list, object[] args)
        {
            var group = new UIGroup();
            int sort = CurrentMaxCanvasSort;
            foreach (var prefab in list)
            {
                var ins = Spawn(prefab);
                if (ins == null) continue;
                // Each new object's own canvas draws above everything already open.
                var canvas = ins.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingOrder = ++sort;
                }
                group.Add(ins);
            }
            _pages.Peek().AddLast(group);
            foreach (var item in group)
            {
                item.SendShow(args ?? new object[0]);
            }
            return group;
        }

        /// <summary>
        /// The newest open group, or null.
        /// </summary>
        private UIGroup TopGroup()
        {
            if (_pages.Count == 0 || _pages.Peek().Count == 0)
            {
                return null;
            }
            return _pages.Peek().Last.Value;
        }

        /// <summary>
        /// Takes the newest group (null from an empty page) off the stack, and its page too when
        /// that is left empty (fromCover). The stack is updated before any close hook runs, so
        /// hooks that open or close UI see it as it is.
        /// </summary>
        private bool TakeTop(out UIGroup group, out bool fromCover)
        {
            group = null;
            fromCover = false;
            if (_pages.Count == 0)
            {
                return false;
            }
            var page = _pages.Peek();
            if (page.Count > 0)
            {
                group = page.Last.Value;
                page.RemoveLast();
            }
            if (page.Count == 0)
            {
                _pages.Pop();
                fromCover = true;
            }
            return true;
        }

        /// <summary>
        /// Resumes what the closing uncovered, unless a close hook has opened something over it.
        /// </summary>
        private void ResumeIfStillTop(UIGroup uncovered, bool fromCover)
        {
            if (uncovered == null || TopGroup() != uncovered)
            {
                return;
            }
            if (fromCover)
            {
                // Over a copy: a resume handler may open a dialog onto this page (the home board's
                // design contest unlock).
                foreach (var group in _pages.Peek().ToArray())
                {
                    foreach (var item in group.ToArray())
                    {
                        item.SendDeCover();
                    }
                }
            }
            else
            {
                foreach (var item in uncovered)
                {
                    item.SendResume(false);
                }
            }
        }

        private void CloseGroup(UIGroup group, bool destroy)
        {
            if (group == null)
            {
                return;
            }
            foreach (var item in group)
            {
                item.SendClose();
            }
            var pool = UIPool.Ins;
            foreach (var item in group)
            {
                if (item.gameObject == null) continue;
                if (pool != null)
                {
                    pool.Despawn(item.gameObject, destroy);
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }
}
