/*
 * Keeps a label showing current stamina over maximum. It refreshes on enable and whenever
 * SubPlayerModule raises its stamina refresh event. The subscription follows the object's enable
 * state, so a disabled label holds no listener.
 */
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    /// <summary>
    /// 副本中体力文本。
    /// </summary>
    public class EnergySubForIcon : MonoBehaviour
    {
        [Header("体力")]
        public Text text_Energy;

        public void OnEnable()
        {
            EventRegister();
            RefreshEnergy();
        }

        public void OnDisable()
        {
            EventRemove();
        }

        void EventRegister()
        {
            // The null-conditional skips registration when the event is null, and EventRemove
            // skips removal the same way.
            SubPlayerModule.EventOnRefreshStamina?.Register(EventRefreshEnergy);
        }

        void EventRemove()
        {
            SubPlayerModule.EventOnRefreshStamina?.Remove(EventRefreshEnergy);
        }

        void EventRefreshEnergy(ClientEvent clientEvent, object[] arguments)
        {
            RefreshEnergy();
        }
        void RefreshEnergy()
        {
            // At or above the maximum, the current value is wrapped in a rich-text color tag;
            // below it, as in 12/30, the text is plain.
            if (Client.Ins.SubPlayer.GetStamina() >= Client.Ins.SubPlayer.GetMaxStamina())
            {
                text_Energy.text = "<color=\"#69FF2A\">" + Client.Ins.SubPlayer.GetStamina() + "</color>" + "/" + Client.Ins.SubPlayer.GetMaxStamina();
            }
            else
            {
                text_Energy.text = Client.Ins.SubPlayer.GetStamina() + "/" + Client.Ins.SubPlayer.GetMaxStamina();
            }
        }
    }
}
