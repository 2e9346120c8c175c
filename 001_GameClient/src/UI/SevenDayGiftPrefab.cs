/*
 * Hosts the seven-day gift tab. It rebuilds one SevenDailyItem tile per configured day on Refresh
 * or on RefreshSevenDayEvent, sells the advanced tier, and counts down to the activity end.
 * Refresh resolves the IAP product before InitData, and ClickBuy relies on it. Update ends the
 * activity when time runs out and switches the dialog to the Calendar tab.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class SevenDayGiftPrefab : ActivityPrefab
    {
        public GameObject Content;
        public GameObject DailyGift;
        public GameObject BtnBuy;
        public Text Time;
        
        private Dictionary<int, SevenDayGiftData> SevenDayGiftDatas => Client.Ins.Activity.SevenDayGiftInfos;
        /// <summary>
        /// Set in Refresh; ClickBuy uses it, so Refresh must run first.
        /// </summary>
        private IAPProduct _iAPProduct;
        public override void Refresh()
        {
            base.Refresh();
            _iAPProduct = Client.Ins.IAP.GetProduct(ProductMatch(0)); 
            InitData();
        }
        
        
        /// <summary>
        /// Maps a day to its product; Refresh always passes 0. Values outside 0..6 throw.
        /// </summary>
        private ProductEnum ProductMatch(int p)
        {
            switch (p)
            {
                case 0:
                    return ProductEnum.SevenDayGift_12_99;
                case 1:
                case 2:
                    return ProductEnum.SevenDayGift_9_99;
                case 3:
                case 4:
                case 5:
                    return ProductEnum.SevenDayGift_8_99;
                case 6:
                    return ProductEnum.SevenDayGift_6_99;
                default:
                    throw new System.Runtime.CompilerServices.SwitchExpressionException(p);
            }
        }

        /// <summary>
        /// Registered only while enabled, so claims on tiles rebuild this list; OnDisable removes
        /// the handler.
        /// </summary>
        private void OnEnable()
        {
            ActivityModule.RefreshSevenDayEvent?.Register(RefreshSevenDay);
        }
        
        private void OnDisable()
        {
            ActivityModule.RefreshSevenDayEvent?.Remove(RefreshSevenDay);
        }
        
        public void RefreshSevenDay(ClientEvent clientEvent, object[] args)
        {
            InitData();
        }
        
        /// <summary>
        /// Destroys the old tiles and creates tiles for config keys 1..Count. A missing key hands
        /// null data to BindData. Each rebuild also fires the open statistic.
        /// </summary>
        private void InitData()
        {
            BtnBuy.SetActive(!Client.Ins.Activity.isBuySevenDayGift);

            for (int i = 0; i < Content.transform.childCount; i++)
            {
                Destroy(Content.transform.GetChild(i).gameObject);
                // Runs once per existing child, so with no children the light effects are not
                // stopped.
                EffectManager.Ins.StopLightAction();

            }

            var today= Client.Ins.Activity.CheckToday();
            for (int i = 0; i < SevenDayGiftDatas.Count; i++)
            {
                var SevenDaily = Instantiate(DailyGift, Content.transform);
                SevenDayGiftDatas.TryGetValue(i+1, out var  data);
                SevenDaily.GetComponent<SevenDailyItem>().BindData(data,i,today);
            }
            
            StatEvent.Seven_Reward_Open?.Trigger();
        }

        /// <summary>
        /// A null or empty goods array shows the failure tip. On success the bought flag is set on
        /// the client and the tiles are rebuilt with purchase tiers enabled.
        /// </summary>
        public void ClickBuy()
        {
            WaitTip.Show(false);
            _iAPProduct.Consumable(delegate(JArray goods)
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0 )
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }
                //购买成功
                Client.Ins.Activity.isBuySevenDayGift = true;
                InitData();
                BtnBuy.SetActive(!Client.Ins.Activity.isBuySevenDayGift);
                StatEvent.Seven_Reward_Advanced_Buy?.Trigger();
            });
        }

        private void Update()
        {
            if (Client.Ins.Activity.StartSevenDay)
            {
                // Seconds remaining, compared with zero below.
                var LeftTime1 = Client.Ins.Activity.EndTime - TimeUtil.Timestamp;
                if (LeftTime1 <= 0)
                {
                    // Ends the activity state, then refreshes the dialog and switches it to the
                    // Calendar tab.
                    Client.Ins.Activity.StartSevenDay = false;
                    Client.Ins.Activity.OpenTime = 0;
                    XUI.SingleUiBehaviour<ActivityDialog>.Ins.RefreshCurrentShowTab();
                    XUI.SingleUiBehaviour<ActivityDialog>.Ins.ChooseTab(ActivityType.Calendar);
                    return;
                }

                Time.text = LeftTime1.Kit_Num_Total_Hours_Min_Sec_Auto();
            }
        }
    }
}
