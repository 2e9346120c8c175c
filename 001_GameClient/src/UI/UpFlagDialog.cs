/*
 * Flag picker dialog with a world map tab scroller and a flag scroller. Showing it resets the
 * selected map, fills the map tabs and then the flags. While enabled it rebuilds the flag list
 * whenever EventChangeMapTag fires, so picking another map tab refreshes the flags shown.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XUI;


namespace UI
{
    public class UpFlagDialog : UIBehaviour
    {
        public SimpleScroller MapScroll;
        public SimpleScroller FlagScroll;

        private void OnEnable()
        {
            FlagModule.EventChangeMapTag.Register(OnEvent);
        }

        private void OnDisable()
        {
            FlagModule.EventChangeMapTag.Remove(OnEvent);
        }

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/UpFlagDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            // The map selection is reset before the lists are built, so tabs and flags start from
            // the module's default selection.
            Client.Ins.Flag.ResetSelectMapId();
            InitUI();
        }

        void InitUI()
        {
            var maps = Client.Ins.Flag.GetWorldMapDatas();
            MapScroll.SetDatas(maps);
            OnEvent();
        }

        void OnEvent(ClientEvent even = null, params object[] args)
        {
            // The flag list is fetched again from the module each time, so it follows the
            // currently selected map.
            var flags = Client.Ins.Flag.GetFlagDatas();
            FlagScroll.SetDatas(flags);
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back();
        }

    }
}
