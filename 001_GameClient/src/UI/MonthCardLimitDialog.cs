/*
 * Shows a time-limited trial of the month card, queued through the client's DialogQueue as a
 * second-tier dialog. On first opening it starts the trial by stamping an end time and adding one
 * worker, in one of two modes chosen by is15, each with its own end field. Update counts down to
 * that end every frame and switches the view to used once it passes. CloseAnim pops the dialog and
 * then dequeues the next queued dialog. A reward preview tip is shown over Pig when the sign-day
 * count is positive.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using Game;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class MonthCardLimitDialog : SingleUiBehaviour<MonthCardLimitDialog>
    {
        public Transform main;
        public Image mask;
        public Text resTime;
        public Text txtDsc;
        /// <summary>
        /// Passed through to the preview tip's BindData_BoxPreView.
        /// </summary>
        private int ShowTimes = 5;
        bool _isClosed;
        public GameObject Clock, Using, Used, Btn_open, Btn_open_gray, Pig, goTxtStatMonthCard;
        MonthCradFrom FromComing;
        bool is15;
        private GameObject ItemSpriteMap;
        private Tweener Twe;

        /// <summary>
        /// Reads the end stamp of the mode chosen by is15. Update and RefreshState compare it with
        /// SUtility.Stamp_NowDateTime.
        /// </summary>
        long EndTime
        {
            get => is15 ? Client.Ins.Shop.BMonthCardTrialEnd15Min : Client.Ins.Shop.bMonthCardTrialEnd;
            set
            {
                if (!is15) Client.Ins.Shop.bMonthCardTrialEnd = value;
                Client.Ins.Shop.BMonthCardTrialEnd15Min = value;
            }
        }

        void Update()
        {
            // A non-positive end means there is no trial, so the dialog closes. After expiry
            // RefreshState runs every frame. The regular trial also closes, while the is15 trial
            // stays open showing the used state.
            if (EndTime > 0)
            {
                resTime.text = SUtility.Kit_NumToHour(EndTime - SUtility.Stamp_NowDateTime);
                if (EndTime - SUtility.Stamp_NowDateTime <= 0)
                {
                    RefreshState();
                    if (!is15)
                        CloseAnim();
                }
            }
            else
            {
                CloseAnim();
            }
        }

        public static void Show(MonthCradFrom fromComing, bool is15 = false)
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                // args[0] is the source and args[1] is is15; OnUIShow unpacks both.
                UIMod.Ins.Overlay("UI/MonthCard/MonthCardLimitDialog", fromComing, is15);
            }, DialogType.Second, "限时月卡");
        }

        public override void OnUIShow(object[] args)
        {
            base.OnUIShow(args);
            SmoothFollow.Ins.IsCanMove = false;
            is15 = (bool) args[1];
            goTxtStatMonthCard.SetActive(is15);
            Btn_open.transform.GetChild(0).gameObject.SetActive(is15);
            Btn_open.transform.GetChild(1).gameObject.SetActive(!is15);
            // A zero end stamp means the trial has not started yet. It is then set to now plus the
            // mode's duration and one worker is added, so reopening keeps the first end time and
            // adds no further worker.
            if (!is15)
            {
                txtDsc.text = LocalizedUtil.T("MonthCardLimit_TxtDsc2");
                if (Client.Ins.Shop.bMonthCardTrialEnd == 0)
                {
                    Client.Ins.Shop.bMonthCardTrialEnd = SUtility.Stamp_NowDateTime + 259200;
                    Client.Ins.Worker.AddWoker(1);
                }
            }
            else
            {
                txtDsc.text = LocalizedUtil.T("MonthCardLimit_Specify");
                if (Client.Ins.Shop.BMonthCardTrialEnd15Min == 0)
                {
                    Client.Ins.Shop.BMonthCardTrialEnd15Min =
                        SUtility.Stamp_NowDateTime + ShopModule.FreeMonthTime;
                    Client.Ins.Worker.AddWoker(1);
                }
            }

            EffectManager.Ins.PopupDialogShow(main, mask);
            AudioManager.Ins.ShowShopDialogAudioClip();
            FromComing = (MonthCradFrom) args[0];

            //首日礼包状态显示
            Pig.SetActive(Client.Ins.Shop.TrySignDay > 0);
            ShowPigReward();
            RefreshState();
        }

        /// <summary>
        /// Clock and Using show while time remains, and Used once it has run out. The open button
        /// is always shown.
        /// </summary>
        void RefreshState()
        {
            Clock.SetActive(EndTime > SUtility.Stamp_NowDateTime);
            Using.SetActive(EndTime > SUtility.Stamp_NowDateTime);
            Used.SetActive(EndTime <= SUtility.Stamp_NowDateTime);

            Btn_open.SetActive(true);
        }

        public void CloseAnim(Action cb = null)
        {
            if (_isClosed)
                return;
            _isClosed = true;
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod.Ins.Back();
                AudioManager.Ins.CloseDialogAudioClip();
                cb?.Invoke();

                // Lets the next queued dialog appear only after this one has left the screen.
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public void OnTouchClose()
        {
            CloseAnim();
            // Unless the dialog was opened from the month card, the month card dialog opens at
            // once. In OnTouchOpen it opens only after the close animation.
            if (FromComing == MonthCradFrom.MonthCard)
                return;
            MonthCardDialog.Show(false);
        }

        public void OnTouchOpen()
        {
            CloseAnim(() => { MonthCardDialog.Show(false); });
        }


        #region 预览方格子的版本

        //打开盒子方格子
        public void OnBoxClick()
        {
            ShowPigReward();
        }

        //显示奖励 方格子
        void ShowPigReward()
        {
            if (Pig.activeSelf == false) return;
            int days = Client.Ins.Shop.TrySignDay;
            // Each entry is an item ID and an amount scaled by days. With 3 days this gives 300 of
            // item 2 and 360 of item 4.
            Vector2Int[] RewardPackage =
            {
                new Vector2Int(2, 100 * days),
                new Vector2Int(4, 120 * days)
            };
            List<int> listItemID = new List<int>();
            List<int> listItemNum = new List<int>();
            foreach (var i in RewardPackage)
            {
                listItemID.Add(i.x);
                listItemNum.Add(i.y);
            }


            // Any existing tip is shrunk and destroyed first, so the new tip is created only after
            // the old one is gone.
            HideRewardBoxMap(() =>
            {
                ItemSpriteMap =
                    TipsManager.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", Pig.transform);
                ItemSpriteMap.transform.localPosition = new Vector3(0, 350);
                // Pops to 1.2 over 0.3s, then settles to 1. Twe is kept so HideRewardBoxMap can
                // kill it.
                Twe = ItemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() =>
                {
                    ItemSpriteMap.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
                });
                ItemSpriteMap.GetComponent<ItemSpriteMapTips>().BindData_BoxPreView(listItemID, listItemNum,
                    ShowTimes, () => { HideRewardBoxMap(); });
            });
        }

        //关闭盒子方格子
        void HideRewardBoxMap(Action cb = null)
        {
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();
                ItemSpriteMap.transform.DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(() =>
                {
                    Destroy(ItemSpriteMap);
                    ItemSpriteMap = null;
                    cb?.Invoke();
                });
            }
            else
                cb?.Invoke();
        }

        //直接被关掉时仍然会显示预览方形，必须隐藏，否则会卡住
        private void OnDisable()
        {
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();
                Destroy(ItemSpriteMap);
                ItemSpriteMap = null;
            }
        }

        #endregion
    }
}
