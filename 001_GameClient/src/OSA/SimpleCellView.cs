using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using UnityEngine;

namespace OSA
{
    /// <summary>
    /// What a list cell's component implements: fill the cell from its item.
    /// </summary>
    public interface ISimpleCellView
    {
        void UpdateCell(CellViewsHolder holder, object data);
    }

    /// <summary>
    /// Base of the cell components shown by a SimpleScroller; subclasses override UpdateCell to
    /// show data (the item at holder.ItemIndex of the scroller's Data).
    /// </summary>
    public class SimpleCellView : MonoBehaviour, ISimpleCellView
    {
        public virtual void UpdateCell(CellViewsHolder holder, object data)
        {
        }
    }

    /// <summary>
    /// The holder of one cell of a SimpleScroller or MidScroller.
    /// </summary>
    public class SimpleViewHolder : CellViewsHolder
    {
    }
}
