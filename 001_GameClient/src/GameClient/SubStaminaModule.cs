/*
 * Module tracking sub-island stamina purchases: daily and weekly group-buy counts, single stamina
 * bought this week, and the next ad time. Each persisted setter marks the module for saving.
 * InitJson and InitProtobuf restore the same four values that ToJsonValue and ToProtobuf write.
 * The daily count resets through the tomorrow event registered in InitData, and the weekly counts
 * reset only through ResetWeek.
 */
using System;
using UnityEngine;
using Google.Protobuf;
using Action = System.Action;

namespace GameClient
{
    using Auth;
    using XPlugin.Data.Json;
    using XPlugin.Data.JsonLiteDB;

    public class SubStaminaModule : BaseModule
    {
        #region 购买体力

        /// <summary>
        /// 体力购买组数
        /// </summary>
        public readonly int StaminaNum_GROUP = 90;

        /// <summary>
        /// 体力单价
        /// </summary>
        public readonly int StaminaPrice_GROUP = 150;

        /// <summary>
        /// 广告点燃体力
        /// </summary>
        public readonly int StaminaNum_ADS = 30;

        /// <summary>
        /// Group purchases made today; OnTomorrow resets this to 0.
        /// </summary>
        private int todayBuyGroupTime;

        /// <summary>
        /// 今天购买体力的次数
        /// </summary>
        public int TodayBuyGroupTime
        {
            get => todayBuyGroupTime;
            set
            {
                todayBuyGroupTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubStamina);
            }
        }

        /// <summary>
        /// CanBuyGroupThisWeek compares this with the VIP level's weekly group limit.
        /// </summary>
        private int _thisWeekBuyGroupTime;

        /// <summary>
        /// 本周购买体力的次数
        /// </summary>
        public int ThisWeekBuyGroupTime
        {
            get => _thisWeekBuyGroupTime;
            set
            {
                _thisWeekBuyGroupTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubStamina);
            }
        }

        private int _singleStaminaNum;

        /// <summary>
        /// 本周已购买的单体力数量		
        /// </summary>		
        public int SingleStaminaNum
        {
            get => _singleStaminaNum;
            set
            {
                _singleStaminaNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubStamina);
            }
        }

        /// <summary>
        /// Stored as a timestamp through SUtility conversions in both save formats.
        /// </summary>
        private DateTime nextAdsTime;

        public DateTime NextAdsTime
        {
            get => nextAdsTime;
            set
            {
                nextAdsTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubStamina);
            }
        }

        /// <summary>
        /// 是否可以购买体力
        /// </summary>
        public bool CanBuyGroupThisWeek => ThisWeekBuyGroupTime < Client.Ins.Player.Me.VipLevel.Data.BuySubStaminaGroupTimeLimit;
        #endregion

        #region BaseModule

        #region 初始化相关
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // Subscribes OnTomorrow so the daily buy count clears when the day changes.
            GameModule.EventOnTomorrow.Register(OnTomorrow);
            cb?.Invoke();
        }

        public void Ready()
        {

        }

        public void Destroy()
        {

        }

        public EDataType GetDataType()
        {
            return EDataType.SubIslandRim;
        }

        public void InitJson(JObject json)
        {
            // Missing keys load as 0, and a missing NextAdsTime is converted from timestamp 0.
            TodayBuyGroupTime = json["TodayBuyGroupTime"].OptInt(0);
            NextAdsTime = SUtility.Stamp_StampToTime(json["NextAdsTime"].OptLong(0));
            ThisWeekBuyGroupTime = json["ThisWeekBuyGroupTime"].OptInt(0);
            SingleStaminaNum = json["SingleStaminaNum"].OptInt(0);
        }

        public void InitProtobuf(ByteString msg)
        {
            if (msg == null)
            {
                // With no saved message, every counter is reset to zero and the ad time to
                // timestamp 0, unlike the player module, which keeps its values.
                TodayBuyGroupTime = 0;
                NextAdsTime = SUtility.Stamp_StampToTime(0);
                ThisWeekBuyGroupTime = 0;
                SingleStaminaNum = 0;
                return;
            }
            PbSubStamina pbSubStamina = new PbSubStamina();
            pbSubStamina.MergeFrom(msg);

            TodayBuyGroupTime = pbSubStamina.TodayBuyGroupTime;
            NextAdsTime = SUtility.Stamp_StampToTime(pbSubStamina.NextAdsTime);
            ThisWeekBuyGroupTime = pbSubStamina.ThisWeekBuyGroupTime;
            SingleStaminaNum = pbSubStamina.SingleStaminaNum;
        }
        #endregion

        #region 存储
        public string ToJsonKey()
        {
            return "SubStamina";
        }

        /// <summary>
        /// The keys match those InitJson reads.
        /// </summary>
        public JObject ToJsonValue()
        {
            return new JObject()
            {
                ["TodayBuyGroupTime"] = TodayBuyGroupTime,
                ["NextAdsTime"] = SUtility.Stamp_TimeToStamp(NextAdsTime),
                ["ThisWeekBuyGroupTime"] = ThisWeekBuyGroupTime,
                ["SingleStaminaNum"] = SingleStaminaNum
            };
        }

        public IMessage ToProtobuf()
        {
            return new PbSubStamina()
            {
                TodayBuyGroupTime = TodayBuyGroupTime,
                NextAdsTime = SUtility.Stamp_TimeToStamp(NextAdsTime),
                ThisWeekBuyGroupTime = ThisWeekBuyGroupTime,
                SingleStaminaNum = SingleStaminaNum
            };
        }
        #endregion

        #region 清空
        public void Clear()
        {

        }
        #endregion

        #endregion


        public int GetStaminaPrice()
        {
            // The single-stamina price is a fixed 2, independent of VIP level or purchases.
            return 2;
        }

        /// <summary>
        /// 检查单体力是否购买Group上限（GroupNum × 每周购买组数上限）
        /// </summary>
        /// <returns></returns>
        public bool CanBuySingleStamina()
        {
            // Single buys are capped at 90 for each allowed weekly group, so a VIP limit of 2
            // gives a cap of 180; buying also requires the weekly group allowance to remain.
            return SingleStaminaNum < StaminaNum_GROUP * Client.Ins.Player.Me.VipLevel.Data.BuySubStaminaGroupTimeLimit && Client.Ins.SubStamina.CanBuyGroupThisWeek;
        }

        public void AddSingleStamina(int num)
        {
            // Adds to the weekly total that CanBuySingleStamina checks; no cap is enforced here.
            SingleStaminaNum += num;
        }

        public int GetStaminaGroupPrice()
        {
            return StaminaPrice_GROUP;
        }

        public void SetNextADSTime()
        {
            // The next ad becomes available at the start of tomorrow in local time.
            NextAdsTime = DateTime.Today.AddDays(1);
        }

        public void OnTomorrow(ClientEvent eventType, params object[] args)
        {
            // Only the daily count resets here; the weekly counts wait for ResetWeek.
            TodayBuyGroupTime = 0;
        }

        public void ResetWeek()
        {
            // Clears both weekly counters, which restores the allowances checked by
            // CanBuyGroupThisWeek and CanBuySingleStamina.
            ThisWeekBuyGroupTime = 0;
            SingleStaminaNum = 0;
        }
    }
}
