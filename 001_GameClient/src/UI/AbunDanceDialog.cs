/*
 * Popup that counts down to, or through, the dance activity window whose start is read from
 * Client.Ins.Activity.DanceOpenTime. Show either overlays it at once or queues it behind other
 * dialogs. OnUIShow picks start or end mode with JudgeTimeToShow, and Update then recomputes the
 * remaining time every frame from that mode. When the countdown reaches zero, Update re-checks
 * open activities, refreshes the activity dialog and switches it to the calendar tab if one
 * exists, and closes itself through CloseDialog, which also releases the dialog queue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
namespace UI
{
    public class AbunDanceDialog:SingleUiBehaviour<AbunDanceDialog>
    {
         public Transform Main;

            public Image Mask;

            public GameObject ActiveStartText;
            
            public GameObject ActiveEndText;
            
            public Text Time;

            /// <summary>
            /// True while the activity has not yet opened, so Update counts down to the open time;
            /// false means it counts down to the end of the window.
            /// </summary>
            private bool DanceStartOrEnd;

            /// <summary>
            /// Latches the zero-time handling so the refresh and close run once, even though Update
            /// keeps firing during the close animation.
            /// </summary>
            private bool ActiveEnd;
        
            /// <summary>
            /// Inside the activity screen the dialog overlays immediately; otherwise it waits its
            /// turn in the dialog queue, and CloseDialog later calls TryDequeue so the next queued
            /// dialog can run.
            /// </summary>
            public static void Show(bool isInActivity = false)
            {
                if (isInActivity)
                {
                    ModMenu.Ins.Overlay(new []{ "UI/IncentiveAct/AbunDanceDialog", });
                }
                else
                {
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        ModMenu.Ins.Overlay(new []{ "UI/IncentiveAct/AbunDanceDialog", });
                    }, DialogType.First, "丰饶之歌", false);
                }
            }

            public override void OnUIShow(params object[] args)
            {
                base.OnUIShow(args);
                
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
                FX.EffectManager.Ins.PopupDialogShow(Main, Mask, null);
                
                JudgeTimeToShow();
            }

            public void JudgeTimeToShow()
            {
                // Compares timestamps: an open time equal to or later than now counts as not
                // started yet.
                if (Client.Ins.Activity.DanceOpenTime>=DateTimeExt.ToTimeStamp(System.DateTime.Now))
                {
                    ActiveStartText.SetActive(true);
                    ActiveEndText.SetActive(false);
                    DanceStartOrEnd = true;
                }
                else
                {
                    ActiveStartText.SetActive(false);
                    ActiveEndText.SetActive(true);
                    DanceStartOrEnd = false;
                }
            }
            
            void Update()
            {
                TimeSpan QuoteTime;
                if (DanceStartOrEnd == true)
                {
                    QuoteTime = DateTimeExt.ToDateTime(Client.Ins.Activity.DanceOpenTime)-System.DateTime.Now;
                }
                else
                {
                    // Once open, the window is taken as two days from the open time minus one
                    // second; e.g. an open at 10:00 makes the countdown end at 09:59:59 two days
                    // later.
                    var dayAdd = DateTimeExt.ToDateTime(Client.Ins.Activity.DanceOpenTime).AddDays(2);
                    QuoteTime = dayAdd.AddSeconds(-1) - System.DateTime.Now;
                }
                
                Time.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto((int) QuoteTime.TotalSeconds);
                // Fires on the first frame at or past the target; the formatted text above is
                // overwritten with a fixed zero display.
                if (QuoteTime.TotalSeconds<=0)
                {
                    Time.text = "00:00";
                    if(ActiveEnd ==false)
                    {
                        ActiveEnd = true;
                        Client.Ins.Activity.CheckOpenActive();
                        
                        // ActivityDialog may not exist when this dialog was queued from elsewhere,
                        // so each call is guarded.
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
                // The cleanup runs after the close animation finishes, stopping the dialog audio,
                // popping the menu stack and advancing the queue.
                FX.EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
                {
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                    ModMenu.Ins.Back(true);
                    Client.Ins.DialogQueue.TryDequeue();
                });
            }
    }
}
