using System;
using System.Collections.Generic;

namespace GameClient
{
    /// <summary>
    /// 红点标记。A mark is on when it was set on itself (ChangeNotify) or when any of its children
    /// is on; a change travels up through SetParentNotify links, and OnChange fires on every mark
    /// whose shown state changes. Reads as a bool where a red point is shown.
    /// </summary>
    public class NotifyMark
    {
        public event Action<bool> OnChange;

        private bool selfNotify;
        private bool lastShown;
        private NotifyMark parent;
        private readonly List<NotifyMark> children = new List<NotifyMark>();

        public bool IsNotify
        {
            get
            {
                if (selfNotify)
                    return true;
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i].IsNotify)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Moves this mark under p (null detaches it); both the old and the new parent are updated.
        /// </summary>
        public void SetParentNotify(NotifyMark p)
        {
            if (p == parent || p == this)
                return;
            var old = parent;
            if (old != null)
            {
                old.children.Remove(this);
            }
            parent = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            old?.Refresh();
            p?.Refresh();
        }

        public void ChangeNotify(bool isNotify)
        {
            selfNotify = isNotify;
            Refresh();
        }

        private void Refresh()
        {
            bool shown = IsNotify;
            if (shown != lastShown)
            {
                lastShown = shown;
                OnChange?.Invoke(shown);
            }
            parent?.Refresh();
        }

        public static implicit operator bool(NotifyMark mark)
        {
            return mark != null && mark.IsNotify;
        }
    }
}
