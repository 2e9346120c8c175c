/*
 * Module holding the player's sub-island progress and exchange-shop state, plus the stamina
 * operations on Me. Each persisted property setter calls SetAndSaveLocalUploadTime, so any change
 * marks the module for saving. InitJson and InitProtobuf restore the values, and ToJsonValue and
 * ToProtobuf write them together with Me's stamina. The save, reset and stamina methods all read
 * Me, so it must be assigned before they run.
 */
using System;
using UnityEngine;
using Auth;
using FX;
using UI;
using XUI;
using Action = System.Action;
using XPlugin.Security.AntiCheatValue;
using Google.Protobuf;

namespace GameClient
{
    using XPlugin.Data.Json;
    using XPlugin.Data.JsonLiteDB;

    public class SubPlayerModule : BaseModule
    {
        public SubMeInfo Me;

        #region 子岛主页面参数相关

        /// <summary>
        /// Highest cleared stage id. Loading defaults it to 0, and SubIslandStageMgr raises it when
        /// a map's win condition is met.
        /// </summary>
        private int _passedStage = 0; //通关进度

        public int PassedStage
        {
            get => _passedStage;
            set
            {
                _passedStage = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        private int _lastEnterStage = 1;

        public int LastEnterStage
        {
            // Never below 1: a stored 0 or a negative value reads as 1.
            get => Mathf.Max(_lastEnterStage, 1);
            set
            {
                _lastEnterStage = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        private bool _unlockFishing;

        public bool UnlockFishing
        {
            get => _unlockFishing;
            set
            {
                _unlockFishing = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        private bool _fishGuideEnd;

        public bool FishGuideEnd
        {
            get => _fishGuideEnd;
            set
            {
                _fishGuideEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        #endregion

        #region 兑换商店相关

        public long ExShopUpdataTime;

        public long ExShopUpdataEndTime
        {
            get
            {
                // When no end time is stored, the first read sets one: now plus the
                // Land2ExchangeRefreshTime value in seconds, or 10800 seconds if that key is
                // absent. It writes the field directly, so this read does not trigger a save.
                if (ExShopUpdataTime == 0)
                {
                    Client.Ins.SubIsland.SpecialValueDic.TryGetValue("Land2ExchangeRefreshTime", out var temp);
                    if (temp == null)
                    {
                        temp = "10800";
                    }
                    ExShopUpdataTime = SUtility.Stamp_TimeToStamp(DateTime.Now.AddSeconds(int.Parse(temp)));
                }
                return ExShopUpdataTime;
            }
        }

        private bool _exShopIsVideo;

        public bool ExShopIsVideo
        {
            get => _exShopIsVideo;
            set
            {
                _exShopIsVideo = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        private int _exShopRefreshTimes = 0;

        public int ExShopRefreshTimes
        {
            get => _exShopRefreshTimes;
            set
            {
                _exShopRefreshTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubPlayer);
            }
        }

        #endregion

        #region 通用

        public void CommonAddGoods(SubCurrency subCurrency, int count)
        {
            // FindItemByType resolves the currency item, and ChangeAmount creates its bag entry if
            // needed; CommonSpendGoods negates the count through the same path.
            Client.Ins.SubItem.FindItemByType(subCurrency).ChangeAmount(count);
        }

        public void CommonSpendGoods(SubCurrency subCurrency, int count)
        {
            Client.Ins.SubItem.FindItemByType(subCurrency).ChangeAmount(-count);
        }

        #endregion

        #region  BaseModule     

        #region 初始化相关
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // Only invokes the callback; the state itself comes from InitJson or InitProtobuf.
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
            // A null json leaves every field at its current value.
            if (json != null)
            {
                ExShopUpdataTime = json["ExEndTime"].OptLong(0);
                ExShopIsVideo = json["IsVideo"].OptBool(false);
                ExShopRefreshTimes = json["RefreshTimes"].OptInt(0);

                // PassedStage is assigned before UnlockFishing because the fishing flag is forced
                // true once three stages are passed.
                PassedStage = json["PassedStage"].OptInt(0);
                LastEnterStage = json["LastEnterStage"].OptInt(1);

                UnlockFishing = json["UnlockFishing"].OptBool(false) || PassedStage >= 3;

                FishGuideEnd = json["FishGuideEnd"].OptBool(false);
            }
        }

        public void InitProtobuf(ByteString msg)
        {
            // A null message returns with nothing changed, unlike SubStaminaModule, which zeroes
            // its fields.
            if (msg == null)
            {
                return;
            }
            PbSubPlayer pbSubPlayer = new PbSubPlayer();
            // MergeFrom fills the fresh message from the bytes; fields absent from them keep the
            // protobuf defaults of 0 or false.
            pbSubPlayer.MergeFrom(msg);

            ExShopUpdataTime = pbSubPlayer.ExEndTime;
            ExShopIsVideo = pbSubPlayer.IsVideo;
            ExShopRefreshTimes = pbSubPlayer.RefreshTimes;

            PassedStage = pbSubPlayer.PassedStage;
            LastEnterStage = pbSubPlayer.LastEnterStage;
            if (LastEnterStage == 0) LastEnterStage = 1;

            UnlockFishing = pbSubPlayer.UnlockFishing || PassedStage >= 3;
            FishGuideEnd = pbSubPlayer.FishGuideEnd;
        }
        #endregion

        #region 存储
        public string ToJsonKey()
        {
            return "SubPlayer";
        }

        /// <summary>
        /// Writes the same keys InitJson reads, plus a Stamina block taken from Me.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            json.Add("Stamina", Me.ToJson());
            json["ExEndTime"] = ExShopUpdataTime;
            json["IsVideo"] = ExShopIsVideo;
            json["RefreshTimes"] = ExShopRefreshTimes;

            json["PassedStage"] = PassedStage;
            json["LastEnterStage"] = LastEnterStage;
            json["UnlockFishing"] = UnlockFishing;
            json["FishGuideEnd"] = FishGuideEnd;
            return json;
        }

        public IMessage ToProtobuf()
        {
            return new PbSubPlayer
            {
                Stamina = Me.ToProtobuf(),
                IsVideo = ExShopIsVideo,
                RefreshTimes = ExShopRefreshTimes,
                ExEndTime = ExShopUpdataTime,
                PassedStage = PassedStage,
                LastEnterStage = LastEnterStage,
                UnlockFishing = UnlockFishing,
                FishGuideEnd = FishGuideEnd
            };
        }
        #endregion

        #region 清空
        public void Clear()
        {

        }
        #endregion

        /// <summary>
        /// 跨天重置逻辑
        /// </summary>
        public void ResetToday()
        {
            // The daily reset clears the exchange shop's ad flag and refresh count and resets
            // stamina's daily state; the exchange end time is left untouched.
            ExShopIsVideo = false;
            ExShopRefreshTimes = 0;
            Me.Stamina.ResetToday();
        }
        #endregion

        /// <summary>
        /// Raised with the spent amount when stamina is spent, and with no arguments after energy
        /// is added.
        /// </summary>
        public static readonly ClientEvent EventOnRefreshStamina = new ClientEvent();

        public int GetStamina()
        {
            return Me.Stamina.NowValue;
        }

        public int GetMaxStamina()
        {
            return Me.Stamina.MaxValue;
        }

        /// <summary>
        /// 消耗体力
        /// </summary>
        /// <param name="value">消耗值</param>
        /// <param name="callBack">消耗成功后执行的回调</param>
        /// <returns></returns>
        public bool SpendEnergy(int value, Action callBack = null)
        {
            // With too little stamina it returns false without spending, calling back or raising
            // the event.
            if (Me.Stamina.NowValue < value)
            {
                return false;
            }
            Me.Stamina.ChangeValue(-value, true);
            callBack?.Invoke();
            EventOnRefreshStamina?.Trigger(value);
            return true;
        }


        public void SpendEnergyIgnoreLack(int value, Action callBack = null)
        {
            if (Me.Stamina.NowValue < value)
            {
                // Clamps to what is left: with 3 stamina, a request to spend 5 spends 3 and
                // succeeds.
                value = Me.Stamina.NowValue;
            }
            SpendEnergy(value, callBack);
        }

        public void AddEnergy(int value, Transform createPos = null, bool fromWord = true, Action cb = null, bool refreshImmidiately = true)
        {
            Me.Stamina.ChangeValue(value, refreshImmidiately);
            // Without a position, the refresh event fires only when refreshImmidiately is true,
            // and the callback runs at once.
            if (createPos == null)
            {
                if (refreshImmidiately)
                    EventOnRefreshStamina?.Trigger();
                cb?.Invoke();
                return;
            }
            // With a position, the sound, the refresh event and the callback wait until the flying
            // stamina effect completes, even though the value was already changed above.
            EffectManager.Ins.ShowSubStaminaEffect(createPos, value, fromWord, () =>
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.lockBreak);
                EventOnRefreshStamina?.Trigger();
                cb?.Invoke();
            });
        }
    }
}
