/*
 * Shows a popup that offers to finish a crop's remaining production time for diamonds. Show opens
 * it as an overlay with the goods, the seconds left and an optional callback, which OnUIShow
 * unpacks by position. Update then counts down once per accumulated second and redraws the time
 * and the diamond price every frame. Confirming spends the price, runs the callback once, reports
 * a bucketed duration stat and cuts the goods' finish time. The window closes after that, when the
 * countdown reaches zero, or on the close button. Scene camera movement is frozen while it is open
 * and restored in OnUIClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Game;
using FX;
using GameClient;
using DG.Tweening;

namespace UI
{
    public class SpeedCropWindow : SingleUiBehaviour<SpeedCropWindow>
    {
        public Transform Main;
        public Image Mask;

        public Text Text_CountDown;
        public Text Text_Diamond;
        public Transform Light=null;

        /// <summary>
        /// Endless light spin started in OnUIShow. Each loop turns 180° over 3 s, and incremental
        /// loops keep adding to the angle, so it turns steadily at 60° per second until OnUIClose
        /// kills it.
        /// </summary>
        Tweener tweener;
        BaseGoods goods;
        float nextFinishTime;
        Action action;
        //这里我们使用一个静态数据保存住当前对话框,为什么是静态，因为很多时候需要在外面直接删除对话框不需要实例化
        static UIGroup uiGroup;


        /// <summary>
        /// Accumulates frame deltas and is reset to 0 on each whole second.
        /// </summary>
        float time;


        
        public static void Show(BaseGoods _goods, float _nextFinishTime, Action action = null)
        {
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SpeedCropWindow" }, new object[] { _goods, _nextFinishTime, action });
           
        }
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            goods = (BaseGoods)args[0];
            // Unboxing needs args[1] to be a boxed float; an int or double here would throw
            // InvalidCastException. Show avoids this by typing its parameter as float.
            nextFinishTime = (float)args[1];
            
            //停止所有场景移动
            Singleton<SmoothFollow>.Ins.IsCanMove = false;

            //灯光特效旋转
            tweener = Light.transform.DORotate(new Vector3(0f, 0f, 180f), 3.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);

            // When opened through Show the array always has three entries, so action is assigned,
            // possibly to null.
            if (args.Length>2)
            {
                action = (Action)args[2];

            }



        }

        //刷新时间钻石消耗内容
        private void RefreshTime()
        {
            // Advances the countdown before drawing, so the text always shows the value after this
            // frame's tick.
            GetResidueTime();

            //倒计时显示到秒
            Text_CountDown.text = SUtility.Kit_NumToTime(nextFinishTime);
            //秒数按照当前生产建筑剩余总时间,
            //倒计时结束后界面关闭
            Text_Diamond.text = SUtility.DiamonedByLeftTime(nextFinishTime).ToString();
            // A price that computes to 0 is replaced by a localized string instead of showing "0".
            if (SUtility.DiamonedByLeftTime(nextFinishTime) == 0)
            {
                Text_Diamond.text = LocalizedUtil.T("UI_SPEEDBUILDWINDOW_REFRESHTIME");
                
            }
        }


        float GetResidueTime()
        {
            time += Time.deltaTime;
            // Because time is reset to 0 rather than reduced by 1, the overshoot past a whole
            // second is dropped. For example, at 30 fps steps of about 0.033 s reach 1 after
            // roughly 30 frames.
            if (time >= 1)
            {
                time = 0;
                nextFinishTime--;
                // The window closes itself once the remaining time reaches zero.
                if (nextFinishTime <= 0)
                {
                    ClickOnClose();
                }
            }
            return time;
        }

        public void ClickOnConfirm()
        {
            // The price is recomputed from the remaining time at the moment of the click, so it
            // matches what this frame displayed.
            int redduceDiamondAmount=SUtility.DiamonedByLeftTime(nextFinishTime);
            // If SpendDiamond returns false, nothing else happens and the window stays open.
            if (Client.Ins.Player.SpendDiamond(redduceDiamondAmount))
            {
                action?.Invoke();
                // Clearing the callback means it fires at most once per opening.
                action = null;
                // The stat bucket is taken from the remaining time before the goods' finish time
                // is reduced.
                StatEvent.Diamond_Acceleration.Trigger("diamond_acceleration_duration", GetStallByTime(nextFinishTime), "diamond_acceleration_type", "crop");
                goods.ReduceFinishTime();
                
                // Closing follows the confirmation, so the popup animation and dialog-queue
                // dequeue run as with the close button.
                ClickOnClose();
            }
        }

        public void ClickOnClose()
        {
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                // Removes the overlay group saved by Show, then lets the dialog queue move on to
                // its next dialog.
                UIMod<ModMenu>.Ins.BackSpecified(uiGroup);
                Client.Ins.DialogQueue.TryDequeue();
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            });


        }
         

        private void Update()
        {
            RefreshTime();
        }


        public override void OnUIClose()
        {
            base.OnUIClose();
            tweener?.Kill();
            // Restores the camera movement frozen in OnUIShow.
            Singleton<SmoothFollow>.Ins.IsCanMove = true;
        }



        private string GetStallByTime(float time)
        {
            // (int)time / 60 gives whole minutes despite the name sec. For example, 250.7 becomes
            // 250, then 4, which is "stall3"; 59 gives 0 ("stall1"); and 3600 gives 60 ("stall7").
            int sec = (int)time / 60;
            if (sec < 1)
            {
                return "stall1";
            }
            else if (sec >= 1 && sec < 3)
            {
                return "stall2";
            }
            else if (sec >= 3 && sec < 5)
            {
                return "stall3";
            }
            else if (sec >= 5 && sec < 10)
            {
                return "stall4";
            }
            else if (sec >= 10 && sec < 30)
            {
                return "stall5";
            }
            else if (sec >= 30 && sec < 60)
            {
                return "stall6";
            }
            else
                return "stall7";

        }
    }
}
