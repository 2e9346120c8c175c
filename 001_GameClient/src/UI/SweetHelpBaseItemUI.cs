/*
 * A list cell for one SweetItemData: it loads the item's icon, and a click passes that item to
 * SweetHelpDialog.Ins.AddGiftItem.
 */
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetHelpBaseItemUI : SimpleCellView
    {
        public Image Icon;
        private SweetItemData _data;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _data = data as SweetItemData;
            _data.LoadIcon(Icon);
        }

        public void OnClickSelf()
        {
            SweetHelpDialog.Ins.AddGiftItem(_data);
        }
    }
}
