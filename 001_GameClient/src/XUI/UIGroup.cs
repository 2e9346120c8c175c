using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace XUI
{
    /// <summary>
    /// One spawned UI object of a group and its stack hooks (every IUIStackBehaviour on its root; OnUIShow, then a
    /// public OnUIShowArgs taking the overlay's arguments one by one).
    /// </summary>
    public class UIGroupItem
    {
        public readonly GameObject gameObject;

        public UIGroupItem(GameObject go)
        {
            gameObject = go;
        }

        private IUIStackBehaviour[] Behaviours
        {
            get
            {
                // A destroyed object has no hooks left to call.
                return gameObject == null ? new IUIStackBehaviour[0] : gameObject.GetComponents<IUIStackBehaviour>();
            }
        }

        public void SendShow(object[] args)
        {
            foreach (var behaviour in Behaviours)
            {
                behaviour.OnUIShow(args);
                // A view that takes its arguments by name and type gets them through its OnUIShowArgs.
                var typed = behaviour.GetType().GetMethod("OnUIShowArgs");
                if (typed != null && args != null && typed.GetParameters().Length == args.Length)
                {
                    typed.Invoke(behaviour, args);
                }
            }
        }

        public void SendClose()
        {
            foreach (var behaviour in Behaviours)
            {
                behaviour.OnUIClose();
            }
        }

        public void SendPause(bool cover)
        {
            foreach (var behaviour in Behaviours)
            {
                behaviour.OnUIPause(cover);
            }
        }

        public void SendResume(bool fromCover)
        {
            foreach (var behaviour in Behaviours)
            {
                behaviour.OnUIResume(fromCover);
            }
        }

        /// <summary>
        /// A new page was put over this item's page.
        /// </summary>
        public void SendBeenCover()
        {
            SendPause(true);
        }

        /// <summary>
        /// The page over this item's page was closed.
        /// </summary>
        public void SendDeCover()
        {
            SendResume(true);
        }
    }

    /// <summary>
    /// The objects one Cover or Overlay call opened, in the order of the names given. A stack
    /// closes a group as a whole.
    /// </summary>
    public class UIGroup : IEnumerable<UIGroupItem>
    {
        private readonly List<UIGroupItem> _items = new List<UIGroupItem>();

        public void Add(GameObject go)
        {
            _items.Add(new UIGroupItem(go));
        }

        public IEnumerator<UIGroupItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
