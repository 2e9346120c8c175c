/*
 * Popup for speeding up a mineral repair countdown. Show passes the end timestamp and mineral id,
 * and OnUIShow stores them, locks camera movement and picks the Normal or Video layout. Each frame
 * while the countdown runs, Update refreshes the time and diamond texts, and when time runs out it
 * fires RepairFinishCallBackEvent and closes. Paying diamonds moves the end time to now, so the
 * next Update finishes the repair. Watching a video either finishes it or, above 15 minutes, fires
 * RepairMineralRemain15MinEvent. ClickClose restores the menu stack and the dialog queue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace Game
{
    public class MineralSpeedCampDialog : XUI.SingleUiBehaviour<MineralSpeedCampDialog>
    {
        public Transform Main;
        public Image Mask;
        public GameObject Light;

        public Text timeText;
        public Text diamondText;
        public Text diamondTextVideo1;
        public Text diamondTextVideo2;

        public GameObject Normal;
        public GameObject Video;

        /// <summary>
        /// End timestamp of the repair, in the same units as DateTimeExt.ToTimeStamp;
        /// GetResidueTime subtracts the current stamp from it.
        /// </summary>
        protected long time;
        /// <summary>
        /// While false, Update does nothing, so the countdown never fires the finish event by
        /// itself.
        /// </summary>
        protected bool IsStartTime = false;
        private int MineralId;

        public static void Show(long endTime, int MineralID)
        {
            // The prefab path is built from the class name, and the argument order must match the
            // unboxing in OnUIShow.
            XUI.UIMod<UI.ModMenu>.Ins.Overlay($"UI/{typeof(MineralSpeedCampDialog).Name}", endTime, MineralID);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // Camera movement is locked while the dialog is open and restored in OnUIClose;
            // character taps check the same flag to ignore input.
            SmoothFollow.Ins.IsCanMove = false;

            FX.EffectManager.Ins.PopupDialogShow(Main, Mask);

            // args[0] must be a boxed long and args[1] a boxed int, or these casts throw.
            time = (long)args[0];
            MineralId = (int)args[1];

            InitSpeedTimes();

            UI.AudioManager.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            SmoothFollow.Ins.IsCanMove = true;
        }

        protected void InitSpeedTimes()
        {
            FX.EffectManager.Ins.LightActionSingle(Light.transform);

            TimeSpan ts2 = SUtility.Stamp_StampToTime(time) - DateTime.Now;
            // The countdown runs only if the end time is still in the future when the dialog
            // opens.
            IsStartTime = ts2.TotalSeconds > 0;

            long timeGo = time - SUtility.Stamp_NowDateTime;
            InitTimeVideoText(timeGo);
        }

        protected virtual void InitTimeVideoText(float timeGo)
        {
            // Worked cases with an empty worker queue: 1000 seconds left shows Video with the
            // Remain15Min text, 300 shows Video with the speed-up title, and 100 shows Normal; a
            // non-empty queue always shows Normal.
            if (timeGo > 120 && Client.Ins.Worker.worksQuene.Count <= 0)
            {
                Video.SetActive(true);
                if (timeGo > 900)
                {
                    diamondTextVideo2.text = "-" + LocalizedUtil.T("Remain15Min");
                }
                else if (timeGo > 120 && timeGo <= 900)
                {
                    diamondTextVideo2.text = LocalizedUtil.T("CommonSpeedUpDialog_Content_Title");
                }
            }
            else
            {
                Normal.SetActive(true);
            }
        }

        // 花钱加速
        public virtual void ClickBuySpeed()
        {
            // The price is derived from the remaining seconds at the moment of the click.
            int price = GameClient.SUtility.DiamonedByLeftTime(GetResidueTime());

            // 已经换算过价格了 不需要根据时间再换算
            if (true == Client.Ins.Player.SpendDiamond(price))
            {
                // The duration bucket is computed from the same remaining time used for the price.
                GameClient.StatEvent.Diamond_Acceleration.Trigger("diamond_acceleration_duration", GetStallByTime(GetResidueTime()), "diamond_acceleration_type", "repair");

                Client.Ins.MineralDep.dontClickInRepairComp[MineralId] = 1;
                // Moving the end time to now makes GetResidueTime zero or less, so while the
                // countdown runs, the next Update calls RefreshMineral and closes.
                time = DateTimeExt.ToTimeStamp(DateTime.Now);
            }
        }

        public void StopRepairMin()
        {
            // Stopping the countdown first keeps Update from firing the finish event during the
            // close animation.
            IsStartTime = false;
            Client.Ins.MineralDep.dontClickInRepairComp[MineralId] = 1;
            MineralDepMoudle.RepairMineralStopEvent?.Trigger(MineralId);

            ClickClose();
        }

        // 看视频加速
        public virtual void VideoToRepair()
        {
            long timeGo = time - Utility.Ins.ServerTime;

            // Up to 900 seconds left, a watched video finishes the repair at once; for example,
            // 600 seconds finishes it, while 1800 seconds instead fires the 15-minute event and
            // closes.
            if (timeGo <= 900)
            {
                Utility.Ads_ShowVideo(() =>
                {
                    StatEvent.Ad_Acceleration.Trigger("Ad_acceleration_duration", GetStallByTime(timeGo), "Ad_acceleration_type", "repair");

                    Client.Ins.MineralDep.dontClickInRepairComp[MineralId] = 1;

                    RefreshMineral();
                });
            }
            else
            {
                GameClient.Utility.Ads_ShowVideo(() =>
                {
                    // 尝试广告加速
                    StatEvent.Ad_Acceleration.Trigger("Ad_acceleration_duration", GetStallByTime(900), "Ad_acceleration_type", "repair");

                    Client.Ins.MineralDep.dontClickInRepairComp[MineralId] = 1;

                    //dontClickInRepairComp赋值 必须比调用 MineralDepMoudle.RepairMineralRemain15MinEvent 方法之前
                    MineralDepMoudle.RepairMineralRemain15MinEvent?.Trigger(MineralId);

                    ClickClose();
                });
            }
        }

        /// <summary>
        /// Shared finish path for the countdown reaching zero and for the short-video case.
        /// </summary>
        protected virtual void RefreshMineral()
        {
            MineralDepMoudle.RepairFinishCallBackEvent?.Trigger(MineralId);

            ClickClose();
        }

        void Update()
        {
            if (IsStartTime)
            {
                if (GetResidueTime() <= 0)
                {
                    // Cleared before RefreshMineral, so the frames of the close animation do not
                    // fire the finish event again.
                    IsStartTime = false;
                    RefreshMineral();
                    return;
                }

                timeText.text = SUtility.Kit_NumToTime(GetResidueTime());
                diamondText.text = SUtility.DiamonedByLeftTime(GetResidueTime()).ToString();
                diamondTextVideo1.text = SUtility.DiamonedByLeftTime(GetResidueTime()).ToString();
                // Called every frame, so the video text follows the remaining time as it drops
                // below 900 and then 120 seconds.
                InitTimeVideoText(GetResidueTime());
                // A zero price shows a localized label instead of the number 0.
                if (SUtility.DiamonedByLeftTime(GetResidueTime()) == 0)
                {
                    diamondText.text = LocalizedUtil.T("GAME_MINERALSPEEDCAMPDIALOG_UPDATE");
                }
            }
        }

        // 取剩余时间 秒
        protected float GetResidueTime()
        {
            return time - DateTimeExt.ToTimeStamp(DateTime.Now);
        }

        public void ClickClose()
        {
            // The stacked UI is popped and the next queued dialog dequeued only after the close
            // animation completes.
            FX.EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                FX.EffectManager.Ins.StopLightActionSingle();

                XUI.UIMod<UI.ModMenu>.Ins.Back();

                Client.Ins.DialogQueue.TryDequeue();

                UI.AudioManager.Ins.CloseDialogAudioClip();
            });
        }

        private string GetStallByTime(float time)
        {
            // Remaining seconds are truncated to whole minutes before bucketing; for example, 59
            // gives stall1, 150 gives 2 minutes and stall2, and 3600 gives stall7.
            int min = (int)time / 60;
            if (min < 1)
            {
                return "stall1";
            }
            else if (min >= 1 && min < 3)
            {
                return "stall2";
            }
            else if (min >= 3 && min < 5)
            {
                return "stall3";
            }
            else if (min >= 5 && min < 10)
            {
                return "stall4";
            }
            else if (min >= 10 && min < 30)
            {
                return "stall5";
            }
            else if (min >= 30 && min < 60)
            {
                return "stall6";
            }
            else
            {
                return "stall7";
            }
        }


    }
}
