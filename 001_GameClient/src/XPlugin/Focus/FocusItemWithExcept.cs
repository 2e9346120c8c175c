/*
 * Restricts the geometric focus search for each direction by removing excluded items from the
 * candidate list. Get keeps the base order of disable flag, explicit neighbour, then Search, but
 * runs Search over Except(list, the direction's Except list), so an excluded item is never chosen
 * by position even when it is closest.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace XPlugin.Focus
{
    public class FocusItemWithExcept : FocusItem
    {
        public List<FocusItem> LeftExcept;
        public List<FocusItem> RightExcept;
        public List<FocusItem> UpExcept;
        public List<FocusItem> DownExcept;

        /// <summary>
        /// Builds a new list with the entries of l that are not in r, keeping l's order. A null r
        /// copies l whole. Example: l = [A, B, C] and r = [B] gives [A, C].
        /// </summary>
        public static List<FocusItem> Except(List<FocusItem> l, List<FocusItem> r)
        {
            List<FocusItem> result = new List<FocusItem>();
            if (r == null)
            {
                result.AddRange(l);
            }
            else
            {
                foreach (FocusItem item in l)
                {
                    if (!r.Contains(item))
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A disabled direction or an active explicit neighbour returns before ReleaseFirst, so
        /// priority focus is cleared only when Search decides the move.
        /// </summary>
        public override FocusItem Get(FocusDirType dir, List<FocusItem> list)
        {
            FocusItem result = this;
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
                        return Left;
                    }
                    else
                    {
                        // Excluded items are filtered out before scoring. If nothing remains
                        // inside the Dot cone, focus stays on this item.
                        result = Search(Vector3.left, Except(list, LeftExcept)) ?? this;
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
                        return Right;
                    }
                    else
                    {
                        result = Search(Vector3.right, Except(list, RightExcept)) ?? this;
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
                        return Up;
                    }
                    else
                    {
                        result = Search(Vector3.up, Except(list, UpExcept)) ?? this;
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
                        return Down;
                    }
                    else
                    {
                        result = Search(Vector3.down, Except(list, DownExcept)) ?? this;
                    }
                    break;
            }
            // Runs for every search result, including staying on this item.
            ReleaseFirst();
            return result;
        }
    }
}
