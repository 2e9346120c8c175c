/*
 * Extends focus navigation with ordered fallback lists for each direction. For each move, Get
 * checks the disable flag, then the single explicit neighbour, then the first active entry in that
 * direction's list, then the inherited geometric Search, and finally stays on this item.
 * FindTheItem supplies the list step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NaughtyAttributes;
using UnityEngine.UI;
using System.Collections.Generic;

namespace XPlugin.Focus
{
    public class FocusItemMulti : FocusItem
    {
        public List<FocusItem> Lefts;
        public List<FocusItem> Rights;
        public List<FocusItem> Ups;
        public List<FocusItem> Downs;
        /// <summary>
        /// Each direction case follows the same order. A disabled direction returns this item at
        /// once without calling ReleaseFirst. A null list skips every step and returns this item.
        /// </summary>
        public override FocusItem Get(FocusDirType dir, List<FocusItem> list)
        {
            FocusItem result = this;
            if (list != null)
            {
                switch (dir)
                {
                    //Left
                    case FocusDirType.Left:
                        if (DisableLeft)
                        {
                            return this;
                        }
                        if (Left != null && Left.IsActive)
                        {
                            ReleaseFirst();
                            return Left;
                        }
                        // Reached only when Left is null or inactive. ReleaseFirst runs as soon as
                        // the list is non-empty, even if no entry turns out to be active.
                        if (Lefts != null && Lefts.Count > 0)
                        {
                            ReleaseFirst();
                            // FindTheItem is evaluated twice, scanning the list again to return
                            // the same first active entry. Example: Lefts = [null, hidden A,
                            // active B] yields B.
                            if (FindTheItem(Lefts) != null)
                            {
                                return FindTheItem(Lefts);
                            }
                        }
                        // Also reached when every list entry is null or inactive. The search
                        // covers the whole candidate list and falls back to this item when nothing
                        // lies within the Dot cone.
                        result = Search(Vector3.left, list) ?? this;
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
                        if (Rights != null && Rights.Count > 0)
                        {
                            ReleaseFirst();
                            if (FindTheItem(Rights) != null)
                            {
                                return FindTheItem(Rights);
                            }
                        }
                        result = Search(Vector3.right, list) ?? this;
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
                        if (Ups != null && Ups.Count > 0)
                        {
                            ReleaseFirst();
                            if (FindTheItem(Ups) != null)
                            {
                                return FindTheItem(Ups);
                            }
                        }
                        result = Search(Vector3.up, list) ?? this;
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
                        if (Downs != null && Downs.Count > 0)
                        {
                            ReleaseFirst();
                            if (FindTheItem(Downs) != null)
                            {
                                return FindTheItem(Downs);
                            }
                        }
                        result = Search(Vector3.down, list) ?? this;
                        break;
                }
                // A search result, including staying on this item, clears this item's priority
                // focus before returning.
                ReleaseFirst();
            }
            return result;
        }

        /// <summary>
        /// Returns the first entry, in list order, that is non-null and active. Returns null for an
        /// empty list or when no entry qualifies.
        /// </summary>
        public FocusItem FindTheItem(List<FocusItem> items)
        {
            foreach (FocusItem item in items)
            {
                if (item != null && item.IsActive)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
