/*
 * A list cell showing a SweetBagInfo's icon and its count as "x" followed by Amount, so 3 shows as
 * x3.
 */
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetHelpBaseBagItemUI : SimpleCellView
    {
        public Image Icon;
        public Text TxtCount;

        private SweetBagInfo _info;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _info = data as SweetBagInfo;
            _info.Data.LoadIcon(Icon);
            TxtCount.text = string.Format("x{0}", _info.Amount);
        }
    }
}
