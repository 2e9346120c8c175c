/*
 * Offers extra trial time for watching ads, shown only when MonthCardUsingEnd is true and neither
 * month card is open. Awake takes the minutes per ad and the ad limit from config. Each completed
 * ad raises the shop's watch counter, adds the duration through AddMagnetTime and refreshes the
 * panel. Every frame, Update shows the seconds left until TryOutMonthCardEndTime.
 */
using System;
using GameClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MonthCardExperience : MonoBehaviour
    {
        /// <summary>
        /// These defaults of 3 ads and 300 seconds are replaced in Awake.
        /// </summary>
        int maxCount = 3;
        int duration = 5 * 60;

        public Text TxtTimer;
        public Text TxtCount;

        public Text TxtXMin;
        public Button BtnAD;

        void Awake()
        {
            // Config gives minutes, and AddMagnetTime receives seconds.
            duration = Client.Ins.Config.MagnetTryOutTime * 60;
            maxCount = Client.Ins.Config.MagnetTryOutAdCount;
        }
        void OnEnable()
        {
            Refresh();
        }

        public void OnWatchADClick()
        {
            Action onWatchComplete = () =>
            {
                // The reward is applied only inside the completion callback handed to the ad call.
                Client.Ins.Shop.WatchADMonthCard++;
                Client.Ins.Shop.AddMagnetTime(duration);
                Refresh();
            };
            Utility.Ads_ShowVideo(onWatchComplete);
        }

        void Refresh()
        {
            var sp = Client.Ins.Shop;
            // The panel hides itself. Because OnEnable calls Refresh, it hides again whenever it
            // is enabled while these conditions hold.
            if (!sp.MonthCardUsingEnd)
            {
                gameObject.SetActive(false);
                return;
            }

            if (sp.GetMonthBCardIsOpen() || sp.GetMonthSCardIsOpen())
            {
                gameObject.SetActive(false);
                return;
            }

            // Shows remaining over maximum, so with a limit of 3 and 1 watched it reads 2/3.
            TxtCount.text = LocalizedUtil.T("MonthCardDialog_TxtADCount", (maxCount - sp.WatchADMonthCard).ToString() + "/" + maxCount.ToString());

            // Once the watch count reaches the limit, the button gets false and the label outline
            // turns off. Below the limit it gets true and the outline turns on.
            if (sp.WatchADMonthCard >= maxCount)
            {
                UGUIGrey.SetBtnDisableGrey(BtnAD, false);
                TxtXMin.GetComponent<BetterOutline>().enabled = false;
            }
            else
            {
                UGUIGrey.SetBtnDisableGrey(BtnAD, true);
                TxtXMin.GetComponent<BetterOutline>().enabled = true;
            }

            TxtXMin.text = "+" + LocalizedUtil.T("MonthCardDialog_AddMin", Client.Ins.Config.MagnetTryOutTime);
        }

        void Update()
        {
            // Uses local DateTime.Now and clamps the remaining seconds to zero once the end time
            // has passed.
            int time = 0;
            long nowtime = DateTime.Now.ToTimeStamp();
            if (nowtime > Client.Ins.Shop.TryOutMonthCardEndTime)
                time = 0;
            else
            {
                time = (int)(Client.Ins.Shop.TryOutMonthCardEndTime - nowtime);
            }
            TxtTimer.text = SUtility.Kit_NumToTime(time);
        }
    }

}
