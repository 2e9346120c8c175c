/*
 * Grid cell for one flag. It loads the FlagData icon and shows the selected marker when the flag
 * ID equals the player's current flag. On click it asks the flag module to apply the flag and, on
 * success, triggers EventChangeFlag so every enabled flag cell re-checks its marker.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class ItemFlag : SimpleCellView
    {
        public GameObject selected;
        public Image icon;

        FlagData _data;

        void OnEnable()
        {
            FlagModule.EventChangeFlag.Register(OnEvent);
        }

        void OnDisable()
        {
            FlagModule.EventChangeFlag.Remove(OnEvent);
        }

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder,
            object data)
        {
            // Data that is not FlagData becomes null here, and LoadIcon then throws, so the
            // adapter must pass FlagData.
            _data = data as FlagData;
            _data.LoadIcon(icon);
            OnEvent();
        }

        void OnEvent(ClientEvent eve = null, params object[] args)
        {
            var show = _data != null && _data.ID == Client.Ins.Player.Me.Flag;

            selected.SetActive(show);
        }

        public void OnClickSelf()
        {
            // The event fires only when the callback reports success.
            Client.Ins.Flag.SetPlayFlag(_data, (ret) =>
            {
                if (ret)
                {
                    FlagModule.EventChangeFlag.Trigger();
                }
            });
        }

    }
}
