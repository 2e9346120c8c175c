/*
 * Popup that counts down to, or through, the gold coin activity window, keyed off
 * Client.Ins.Activity.CoinOpenTime. Show overlays it directly inside the activity screen or else
 * queues it. OnUIShow stops camera following, plays the popup animation and picks the mode. Update
 * recomputes the remaining time every frame; at zero it refreshes activity state once and closes,
 * and the close callback advances the dialog queue.
 */
using System;
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class GoldCoinDialog:SingleUiBehaviour<GoldCoinDialog>
    {
        public Transform Main;

        public Image Mask;

        public GameObject ActiveStartText;
            
        public GameObject ActiveEndText;
            
        public Text Time;
        
        
        /// <summary>
        /// True before the coin activity opens, when the countdown runs to the open time; false
        /// after, when it runs to the end of the two-day window.
        /// </summary>
        private bool CoinStartOrEnd;

        /// <summary>
        /// Set on the first zero tick so the refresh and close are not repeated while the close
        /// animation plays.
        /// </summary>
        private bool ActiveEnd;
        
        public static void Show(bool isInActivity = false)
        {
            if (isInActivity)
            {
                ModMenu.Ins.Overlay(new []{ "UI/IncentiveAct/GoldCoinDialog", });
            }
            else
            {
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    ModMenu.Ins.Overlay(new []{ "UI/IncentiveAct/GoldCoinDialog", });
                }, DialogType.First, "金币祝福", false);
            }
        }
        
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
                
            // Camera following is stopped while this popup is up.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            FX.EffectManager.Ins.PopupDialogShow(Main, Mask, null);
                
            JudgeTimeToShow();
        }
        
        public void JudgeTimeToShow()
        {
            if (Client.Ins.Activity.CoinOpenTime>=DateTimeExt.ToTimeStamp(System.DateTime.Now))
            {
                ActiveStartText.SetActive(true);
                ActiveEndText.SetActive(false);
                CoinStartOrEnd = true;
            }
            else
            {
                ActiveStartText.SetActive(false);
                ActiveEndText.SetActive(true);
                CoinStartOrEnd = false;
            }
        }
        
        void Update()
        {
            TimeSpan QuoteTime;
            if (CoinStartOrEnd == true)
            {
                QuoteTime = DateTimeExt.ToDateTime(Client.Ins.Activity.CoinOpenTime) - System.DateTime.Now;
            }
            else
            {
                // The window ends at the open time plus two days minus one second; e.g. an open at
                // 20:00 ends at 19:59:59 two days later.
                var dayAdd = DateTimeExt.ToDateTime(Client.Ins.Activity.CoinOpenTime).AddDays(2);
                QuoteTime = dayAdd.AddSeconds(-1) - System.DateTime.Now;
            }

            // The cast drops fractional seconds; values at or below zero are replaced by the fixed
            // text just below.
            Time.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto((int) QuoteTime.TotalSeconds);
            if (QuoteTime.TotalSeconds<=0)
            {
                Time.text = "00:00";
                if(ActiveEnd ==false)
                {
                    ActiveEnd = true;
                    // Re-checks which activities are open now that this one has changed state.
                    Client.Ins.Activity.CheckOpenActive();
                    
                    if (ActivityDialog.Ins)
                        ActivityDialog.Ins.RefreshCurrentShowTab();
                    
                    if (ActivityDialog.Ins)
                        ActivityDialog.Ins.ChooseTab(ActivityType.Calendar);
                        
                    CloseDialog();
                }
            }
                
        }
            
        public void CloseDialog()
        {
            FX.EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                ModMenu.Ins.Back(true);
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
    }
}
