/*
 * Countdown tip for a building or a mineral repair. RefreshInfo records the finish timestamp,
 * goods, completion action and mineral ID. Update then re-reads the clock once a second and shows
 * the time left plus either the free button (30 s or less left) or a diamond price. When the
 * finish time passes, or a button is used, the action runs once and Despawn hides the tip. Despawn
 * also releases the goods' worker position and clears the UI-touch flag after 0.1 s. Repair events
 * and the monthly-card event move the finish time.
 */
using DG.Tweening;
using GameClient;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UI;

namespace Game
{
    public class TimeLeftTips : SingletonTips
    {
        public TextMeshPro text_Time;
        public TextMeshPro text_TimeMonth;
        public TextMeshPro text_Diamond;
        public Transform btn_Free;
        public Transform btn_Diamond;
        /// <summary>
        /// Bound on the first RefreshInfo that passes an ID other than -1, then kept. Later
        /// refreshes with another ID are ignored, and repair events for other minerals are filtered
        /// out.
        /// </summary>
        private int MineralID = -1;
        public GameObject _imgTimeNoMonth;
        public GameObject _imgTimeMonth;

        /// <summary>
        /// Starts at 1 so the first Update tick redraws at once instead of a second later.
        /// </summary>
        private float timer = 1;

        /// <summary>
        /// A value of -1 means there is no finish time; Update then never completes the countdown.
        /// </summary>
        private long nextFinishTime = 0;
        private BaseGoods baseGoods = null;
        public long residueTime;//剩余时间
        private long lastValue;

        /// <summary>
        /// Completion action, cleared after it runs so it fires at most once.
        /// </summary>
        private Action action = null;

        /// <summary>
        /// Diamond price from the last RefreshDiamondText; ClickOnDiamond charges this amount.
        /// </summary>
        private int count;
        System.Text.StringBuilder stringBuilder;

        private BaseGoods goods;

        /// <summary>
        /// Subscribed only while enabled, so repair finish and repair stop events end the countdown
        /// only while the tip is visible.
        /// </summary>
        private void OnEnable()
        {
            MineralDepMoudle.RepairFinishCallBackEvent?.Register(RepairFinishCallBackEvent);
            MineralDepMoudle.RepairMineralStopEvent?.Register(RepairFinishCallBackEvent);
        }

        private void OnDisable()
        {
            MineralDepMoudle.RepairFinishCallBackEvent?.Remove(RepairFinishCallBackEvent);
            MineralDepMoudle.RepairMineralStopEvent?.Remove(RepairFinishCallBackEvent);
            // The monthly-card subscription is made in RefreshInfo but dropped here, so hiding the
            // tip also ends it.
            MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Remove(ReduceBuildTime);
        }
        
        private void RepairFinishCallBackEvent(ClientEvent clientEvent, object[] args)
        {
            int MineralID = (int)args[0];
            if (MineralID != this.MineralID)
                return;

            // With local time in use, the next Update tick finds this finish time reached and
            // completes.
            nextFinishTime = DateTime.Now.ToTimeStamp();
            RefreshTimeText(0);
        }

        private void SetTimeState()
        {
            // When the month card is open the month image and text show, otherwise the plain ones.
            // Both texts always get the same value, so only which one is visible changes.
            _imgTimeMonth.SetActive(GameClient.Client.Ins.Shop.GetMonthBCardIsOpen());
            _imgTimeNoMonth.SetActive(!GameClient.Client.Ins.Shop.GetMonthBCardIsOpen());

            text_TimeMonth.gameObject.SetActive(GameClient.Client.Ins.Shop.GetMonthBCardIsOpen());
            text_Time.gameObject.SetActive(!GameClient.Client.Ins.Shop.GetMonthBCardIsOpen());
        }

        bool userServerTime;
        public void RefreshInfo(long _nextFinishTime, BaseGoods _goods, Action _ac = null, int mineralID = -1, bool endRepair = false, bool _useServerTime = false)
        {
            // An X scale of 0 keeps the tip active and counting but invisible when endRepair is
            // set.
            gameObject.transform.SetLocalScaleX(endRepair ? 0 : 1);
            goods = _goods;

            // This goods handling runs before the mineral check below, so it happens even when
            // that check returns early.
            if (goods != null)
            {
                //将建筑添加到缓存工人位置
                Singleton<GameManager>.Ins.AddToWorkerPos(_goods);
                MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Register(ReduceBuildTime);
            }
            else
            {
                MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Remove(ReduceBuildTime);
            }
            if (MineralID == -1)
            {
                MineralID = mineralID;
            }
            else if (MineralID != mineralID)
            {
                return;
            }

            SetTimeState();
            gameObject.SetActive(true);
            nextFinishTime = _nextFinishTime;
            baseGoods = _goods;
            // Index 2 falls to the default branch and hides both buttons. The check below then
            // either shows the free button or only updates the diamond price.
            SetBtnRuler(2);
            action = _ac;
            userServerTime = _useServerTime;

            // Uses server time when the finish time came from the server clock, so both sides of
            // the subtraction use the same clock.
            long curTimeStamp = userServerTime ? Singleton<Utility>.Ins.ServerTime : TimeUtil.Timestamp;
            residueTime = nextFinishTime - curTimeStamp;

            // Example: finish at 1000 and now at 960 leaves 40 s, so a price is computed. At 975,
            // 25 s remain and the free button shows.
            if (residueTime <= 30)
            {
                SetBtnRuler(0);
            }
            else
            {
                RefreshDiamondText(residueTime);
            }

            // A negative remainder is shown as zero here. Update never has to show one, because it
            // completes first once time is up.
            RefreshTimeText(residueTime <= 0 ? 0 : residueTime);
        }

        public void ClickOnFree()
        {
            // Marks the touch as taken by UI so the same tap does not reach the scene; Despawn
            // clears the flag 0.1 s later.
            Singleton<InputManager>.Ins.IsTouchOnUI = true;
            action?.Invoke();
            action = null;
            nextFinishTime = baseGoods != null ? baseGoods.ReduceFinishTime() : 0;
            Despawn();
        }

        public void ClickOnDiamond()
        {
            // The tip completes only when the spend succeeds; otherwise it stays open with the
            // price unchanged.
            bool isSpend = Client.Ins.Player.SpendDiamond(count);
            if (isSpend)
            {
                action?.Invoke();
                action = null;
                nextFinishTime = baseGoods != null ? baseGoods.ReduceFinishTime() : 0;
                Despawn();
            }
        }

        /// <summary>
        /// 0 shows only the free button, 1 only the diamond button, and any other value hides both.
        /// Buttons are hidden by scaling them to zero, not by deactivating them.
        /// </summary>
        public void SetBtnRuler(int index)
        {
            switch (index)
            {
                default:
                    {
                        btn_Free.transform.localScale = Vector3.zero;
                        btn_Diamond.transform.localScale = Vector3.zero;
                    }
                    break;
                case 0:
                    {
                        btn_Free.transform.localScale = Vector3.one;
                        btn_Diamond.transform.localScale = Vector3.zero;
                    }
                    break;
                case 1:
                    {
                        btn_Free.transform.localScale = Vector3.zero;
                        btn_Diamond.transform.localScale = Vector3.one;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the monthly-card event: the goods shortens its build time, and the tip re-reads
        /// the finish time and redraws the text using local time.
        /// </summary>
        private void ReduceBuildTime(ClientEvent clientEvent, object[] args)
        {
            goods.ReduceBuildTimeOfMonth();

            nextFinishTime = goods.goodsInfo.NextFinishTime;

            RefreshTimeText(nextFinishTime - DateTime.Now.ToTimeStamp());
        }

        void Update()
        {
            // Scaled frame time adds up, so the work below runs about once per second of game
            // time.
            timer += Time.deltaTime;
            if (timer >= 1.0f)
            {
                timer = 0;

                long serverTimestamp = userServerTime ? Singleton<Utility>.Ins.ServerTime : TimeUtil.Timestamp;
                
                //倒计时结束
                if (nextFinishTime != -1 && nextFinishTime <= serverTimestamp)
                {
                    // The action runs before Despawn, and the return skips redrawing a finished
                    // countdown.
                    action?.Invoke();
                    action = null;
                    Despawn();
                    return;
                }

                residueTime = (nextFinishTime - serverTimestamp);
                if (residueTime <= 30)
                {
                    SetBtnRuler(0);
                }
                else
                {
                    RefreshDiamondText(residueTime);
                }

                RefreshTimeText(residueTime);
            }
        }

        private void RefreshDiamondText(long _residueTime)
        {
            // The price comes from the remaining seconds and is cut down to an int.
            long tempCount = SUtility.DiamonedByLeftTime(_residueTime);
            count = (int)tempCount;
            text_Diamond.text = count.ToString();
        }
        private void RefreshTimeText(long _residueTime)
        {
            text_Time.text = SUtility.Kit_NumToTime(_residueTime);
            text_TimeMonth.text = SUtility.Kit_NumToTime(_residueTime);
        }

        public override void Despawn()
        {
            if (goods != null)
            {
                // Releases the worker position that RefreshInfo added when goods was set.
                Singleton<GameManager>.Ins.RemoveWorkerPos(goods);
            }
            gameObject.SetActive(false);
            // The UI-touch flag stays set for 0.1 s so the tap that closed the tip does not fall
            // through to the scene.
            Singleton<Utility>.Ins.Delay(() =>
            {
                Singleton<InputManager>.Ins.IsTouchOnUI = false;
            }, 0.1f);
        }
    }
}
