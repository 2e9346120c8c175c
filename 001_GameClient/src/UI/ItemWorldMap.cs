/*
 * Grid cell for one world map tab. It shows the localized name and icon in both an Off and an On
 * state, and switches between them by comparing its ID with the flag module's ShowMapId. A click
 * asks the module to select this map, and EventChangeMapTag refreshes every enabled map cell.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class ItemWorldMap : SimpleCellView
    {
        public GameObject Off;
        public GameObject On;
        public Image Icon;
        public Image SelectIcon;
        public Text OffName;
        public Text OnName;


        WorldMapData _data;

        void OnEnable()
        {
            FlagModule.EventChangeMapTag.Register(OnEvent);
        }

        void OnDisable()
        {
            FlagModule.EventChangeMapTag.Remove(OnEvent);
        }


        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder,
            object data)
        {
            _data = data as WorldMapData;
            OffName.text = LocalizedUtil.T(_data.Name);
            OnName.text = LocalizedUtil.T(_data.Name);
            _data.LoadIcon(Icon);
            // The same icon is also loaded into the selected-state image, with the extra flag set
            // to true.
            _data.LoadIcon(SelectIcon, true);
            OnEvent();
        }

        void OnEvent(ClientEvent eve = null, params object[] args)
        {
            // With data present exactly one of Off and On is active; with null data both are
            // hidden.
            var offShow = _data != null && Client.Ins.Flag.ShowMapId != _data.ID;
            var onShow = _data != null && Client.Ins.Flag.ShowMapId == _data.ID;
            Off.SetActive(offShow);
            On.SetActive(onShow);
        }

        public void OnClickSelf()
        {
            // The event is raised only when SetSelectMapId returns true, so a click that changes
            // nothing refreshes no cells.
            if (_data != null && Client.Ins.Flag.SetSelectMapId(_data.ID))
            {
                FlagModule.EventChangeMapTag.Trigger();
            }
        }

    }
}
