using System.Collections;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using UnityEngine;

namespace OSA
{
    /// <summary>
    /// A grid list of one cell per item of Data. Each cell is a copy of the cell prefab whose
    /// ISimpleCellView (on the cell or below it) gets UpdateCell(holder, item) whenever the list is
    /// set or refreshed.
    /// </summary>
    public class SimpleScroller : GridAdapter<GridParams, SimpleViewHolder>
    {
        public IList Data { get; private set; }

        /// <summary>
        /// The panel the cells are laid out in.
        /// </summary>
        public RectTransform Content
        {
            get { return _Params.Content; }
        }

        /// <summary>
        /// Shows the items; the list is kept, not copied, so Refresh shows later changes to it. Null
        /// shows nothing.
        /// </summary>
        public void SetDatas(IList datas)
        {
            Data = datas;
            ResetItems(datas == null ? 0 : datas.Count);
        }

        protected override void UpdateCellViewsHolder(SimpleViewHolder holder)
        {
            if (Data == null || holder.ItemIndex >= Data.Count)
            {
                return;
            }
            var cell = holder.root.GetComponentInChildren<ISimpleCellView>(true);
            if (cell == null)
            {
                Debug.LogWarning(name + ": the cell prefab has no ISimpleCellView");
                return;
            }
            cell.UpdateCell(holder, Data[holder.ItemIndex]);
        }
    }
}
