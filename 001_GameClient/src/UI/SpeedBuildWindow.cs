/*
 * Offers to speed up a building or cleanup job that ends at a given timestamp, either by spending
 * diamonds or, when the worker queue is empty and more than 120 remain, by watching a video. Show
 * passes the goods, finish time and an optional callback as overlay args, and OnUIShow unpacks
 * them, stops the camera following and starts a looping light rotation. Update redraws the
 * countdown and diamond cost each frame, and the window closes itself once time runs out.
 * OnUIClose kills the tween and lets the camera follow again.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SpeedBuildWindow : SingleUiBehaviour<SpeedBuildWindow>
    {
        public Transform Main;
        public Image Mask;
        public Text Text_CountDown;
        public Text Text_Diamond;
        public Text Text_Diamond1;

        public Transform NormalSpeedUp;
        public Transform VideoSpeedUp;

        public Transform Light;
        private Tweener tweener;

        private BaseGoods goods;
        private long nextFinishTime;
        private Action action;
        public Text videoBtnText;
        private bool isCloseView = false;
        /// <summary>
        /// Static so the close callbacks can go back to the group this window opened in.
        /// </summary>
        private static UIGroup uiGroup;
        public static void Show(BaseGoods _goods, long _nextFinishTime, Action action = null)
        {
            // Arguments reach OnUIShow in this order: goods, finish time, then the callback.
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SpeedBuildWindow" }, _goods, _nextFinishTime, action);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            goods = (BaseGoods)args[0];
            nextFinishTime = (long)args[1];
            SmoothFollow.Ins.IsCanMove = false;
            tweener = Light.transform.DORotate(new Vector3(0, 0, 180), 3).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            // The video option replaces the diamond option only when no works are queued and more
            // than 120 timestamp units remain; otherwise the diamond option shows.
            if ((Client.Ins.Worker.worksQuene.Count <= 0 && nextFinishTime - DateTime.Now.ToTimeStamp() > 120))
            {
                NormalSpeedUp.gameObject.SetActive(false);
                VideoSpeedUp.gameObject.SetActive(true);
            }
            else
            {
                NormalSpeedUp.gameObject.SetActive(true);
                VideoSpeedUp.gameObject.SetActive(false);
            }

            // The callback is optional, so it is read only when a third argument was passed.
            if (args.Length > 2)
            {
                action = (Action)args[2];
            }
        }

        private void RefreshTime()
        {
            Text_CountDown.text = SUtility.Kit_NumToTime(GetResidueTime());
            Text_Diamond.text = SUtility.DiamonedByLeftTime(GetResidueTime()).ToString();
            Text_Diamond1.text = SUtility.DiamonedByLeftTime(GetResidueTime()).ToString();
            // The video button text is set only while the video option shows and more than 900
            // remain.
            if (VideoSpeedUp.gameObject.activeSelf && GetResidueTime() > 900)
            {
                videoBtnText.text = "-" + LocalizedUtil.T("Remain15Min");
            }

            // When the cost drops to zero, both diamond labels show a localized text instead of 0.
            if (SUtility.DiamonedByLeftTime(GetResidueTime()) == 0)
            {
                Text_Diamond.text = Text_Diamond1.text = LocalizedUtil.T("UI_SPEEDBUILDWINDOW_REFRESHTIME");
            }
        }

        /// <summary>
        /// Called several times per frame by RefreshTime; the first call that finds no time left
        /// starts closing, and isCloseView stops later calls from closing again.
        /// </summary>
        private float GetResidueTime()
        {
            var residueTime = nextFinishTime - DateTime.Now.ToTimeStamp();
            if (residueTime <= 0 && !isCloseView)
            {
                isCloseView = true;
                ClickOnClose();
            }
            return residueTime;
        }

        public void ClickOnVideo()
        {
            // The speed-up happens in the ad's completion callback: the window's group is backed
            // out when it overlays the main dialog, then the goods are sped up by the configured
            // video time.
            Utility.Ads_ShowVideo(() =>
            {
                if (UIMod<ModMenu>.Ins.IsOverlayMainDialog())
                {
                    UIMod<ModMenu>.Ins.BackSpecified(uiGroup);
                }
                StatEvent.Ad_Acceleration.Trigger("Ad_acceleration_duration", GetStallByTime(Client.Ins.Config.VideoSpeedUpTime),
                    "Ad_acceleration_type", "building");
                goods.VideoSpeedUp(Client.Ins.Config.VideoSpeedUpTime);
            });
        }

        public void ClickOnConfirm()
        {
            // Cost comes from the remaining time at the moment of the tap; if SpendDiamond returns
            // false, nothing else happens and the window stays open.
            int cost = SUtility.DiamonedByLeftTime(GetResidueTime());
            if (Client.Ins.Player.SpendDiamond(cost))
            {
                // Cleared after invoking, so the callback runs at most once.
                action?.Invoke();
                action = null;
                // Analytics reports the remaining-time band and the goods kind.
                StatEvent.Diamond_Acceleration.Trigger("diamond_acceleration_duration", GetStallByTime(GetResidueTime()),
                    "diamond_acceleration_type", GetParamFromGoods(goods));
                goods.ReduceFinishTime();
                ClickOnClose();
            }
        }

        public void ClickOnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                // Backs out this window's group only when it overlays the main dialog, then lets
                // the dialog queue move on.
                if (UIMod<ModMenu>.Ins.IsOverlayMainDialog())
                {
                    UIMod<ModMenu>.Ins.BackSpecified(uiGroup);
                }
                Client.Ins.DialogQueue.TryDequeue();
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            });
        }
        public void ClickOnStop()
        {
            goods.StopWorker();
            ClickOnClose();
        }

        private void Update()
        {
            RefreshTime();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // Killed without completing, so the light stops where it is; camera follow is turned
            // back on to undo the lock set on show.
            tweener?.Kill(false);
            SmoothFollow.Ins.IsCanMove = true;
        }

        /// <summary>
        /// Buckets a duration into analytics bands by whole minutes: 250 gives 4 minutes and so
        /// stall3, anything under 60 gives stall1, and 60 minutes or more gives stall7.
        /// </summary>
        private string GetStallByTime(float time)
        {
            int minute = (int)time / 60;
            if (minute < 1)
            {
                return "stall1";
            }
            else if (minute >= 1 && minute < 3)
            {
                return "stall2";
            }
            else if (minute >= 3 && minute < 5)
            {
                return "stall3";
            }
            else if (minute >= 5 && minute < 10)
            {
                return "stall4";
            }
            else if (minute >= 10 && minute < 30)
            {
                return "stall5";
            }
            else if (minute >= 30 && minute < 60)
            {
                return "stall6";
            }
            else
            {
                return "stall7";
            }
        }

        /// <summary>
        /// Returns building or clean by goods kind, and an empty string for any other kind.
        /// </summary>
        private string GetParamFromGoods(BaseGoods goods)
        {
            string str = "";
            if (goods is BaseBuild)
            {
                str = "building";
            }
            else if (goods is BaseStump)
            {
                str = "clean";
            }

            return str;
        }
    }
}
