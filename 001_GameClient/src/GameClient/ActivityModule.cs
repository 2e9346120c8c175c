/*
 * Tracks client state for several game activities: the seven-day gift, a recurring ice-gift offer,
 * the draw-card and wish feature, and the weekly dance and coin events. Config rows come in
 * through InitData, and saved state comes in through InitJson or InitProtobuf. ToJsonValue and
 * ToProtobuf write the same fields back. Most property setters call
 * Client.Ins.SetAndSaveLocalUploadTime, so every load or change makes that call. The loaders and
 * CheckOpenActive register open activities and their time windows in the static
 * ActivityDurationDict, and can attach red-point predicates to them. The reward methods route ids
 * 1 and 2 to the player's coin and diamond fly calls, and route every other id to MergeForest
 * bubble items plus a reward dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XPlugin.Data.JsonLiteDB;
using UnityEngine;
using XPlugin.Data.Json;
using XUI;
using Google.Protobuf;
using UI;
using Auth;
using Game;

namespace GameClient
{
    /// <summary>
    /// Per-player state lives in instance fields, but ActivityDurationDict and RefreshSevenDayEvent
    /// are static, so every instance shares them.
    /// </summary>
    public class ActivityModule : BaseModule
    {
        /// <summary>
        /// 七日礼包是否开始
        /// </summary>
        bool isStartedSeven;

        /// <summary>
        /// 七日礼包是否开始
        /// </summary>
        public bool IsStartedSeven
        {
            get => isStartedSeven;
            // Persisted setters in this class all follow one pattern: store the value, then call
            // SetAndSaveLocalUploadTime with the Activity module.
            set
            {
                isStartedSeven = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        bool startSevenDay;

        public bool StartSevenDay
        {
            get => startSevenDay;
            set
            {
                startSevenDay = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through StartSevenDay and OpenTime,
        /// so unlike those setters it makes no SetAndSaveLocalUploadTime call.
        /// </summary>
        public void IsStartSevDay()
        {
            startSevenDay = false;
            openTime = 0;
        }


        long openTime;

        public long OpenTime
        {
            get => openTime;
            set
            {
                openTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        long endTime;

        public long EndTime
        {
            get => endTime;
            set
            {
                endTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        /// <summary>
        /// CheckToday counts whole days from this timestamp, so it marks the start of day index 0
        /// of the seven-day gift.
        /// </summary>
        long openTimeZero;

        public long OpenTimeZero
        {
            get => openTimeZero;
            set
            {
                openTimeZero = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        /// <summary>
        /// 用户数据  每一天和状态
        /// </summary>
        public Dictionary<int, SevenDayGiftData> SevenDayGiftInfos = new Dictionary<int, SevenDayGiftData>();

        /// <summary>
        /// The loaders key these entries by day; IsNeedShowRedTip reads them, and both serializers
        /// write every key present.
        /// </summary>
        public ObservableDictionary<int, SevenDayGotInfo> SevenDayGotInfos =
            new ObservableDictionary<int, SevenDayGotInfo>(ObserveType.Main_Activity);

        bool _isBuySevenDayGift;

        public bool isBuySevenDayGift
        {
            get => _isBuySevenDayGift;
            set
            {
                _isBuySevenDayGift = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        int _disDay = 1;

        public int DisDay
        {
            get => _disDay;
            set
            {
                _disDay = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        #region 彩蛋活动

        public float RareProbability = 0.09f;
        /// <summary>
        /// 减少冰柜时间的活动时间
        /// </summary>
        const int iceGiftTime = 259200; //开放时长3天
        const int iceGiftInterval = 259200;//开放间隔时间3天
        bool isBuyIceGift; //是否购买减少时间的礼包
        long iceGiftStartTime; //礼包开始时间
        public bool IsHaveOpenIceGift;
        public long IceGiftStartTime
        {
            get => iceGiftStartTime;
            set
            {
                iceGiftStartTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        /// <summary>
        /// Holds the outcome of the last CheckAndStartIceGift run; its setter does not save, and
        /// neither serializer writes it.
        /// </summary>
        bool isOpenIceGift;
        public bool IsOpenIceGift
        {
            get => isOpenIceGift;
            set => isOpenIceGift = value;
        }
        
        public long IceGiftEndTime //礼包结束时间 
        {
            get
            {
                // With no start time the end is 0, so an unset cycle never counts as open.
                if (iceGiftStartTime == 0) return 0;
                return (iceGiftStartTime + iceGiftTime); //开始时间加上开放时长
            }
        }

        public bool IsBuyIceGift
        {
            get => isBuyIceGift;
            set
            {
                isBuyIceGift = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        /// <summary>
        /// 遍历并开启 减少冰柜时间功能
        /// </summary>
        public bool CheckAndStartIceGift()
        {
            // Cleared first so that every false return below leaves the flag false.
            IsOpenIceGift = false;
            if (isBuyIceGift)
                return false; //玩家购买过这个奖励 不再进行开放
            // Compared against the stored start, which is in the same units as the
            // 259200-per-three-days constants.
            var now = DateTime.Now.ToTimeStamp();
            //根据当前时间和时间区间判断是否开放此次礼包
            if (IceGiftStartTime == 0) //没有礼包的开始时间就直接开始活动
            {
                // On the first check, a cycle starts at the current moment; the setter call also
                // saves it.
                IceGiftStartTime = now;
                IsOpenIceGift = true;
                return true;
            }
            
            // Both bounds are inclusive, so the exact end second still counts as open.
            if (now >= iceGiftStartTime && IceGiftEndTime >= now)
            {
                IsOpenIceGift = true;
                return true;
            }
            
            if (IceGiftStartTime > now)
                return false; //减少冰柜活动时间尚未开始
            // Rolls forward whole cycles until the end reaches now. With start 1000, the end is
            // 260200; at now 700000 the loop sets start 519400 with end 778600 and stops. Each
            // pass goes through the saving setter.
            while (IceGiftEndTime < now)
            {
                IceGiftStartTime = IceGiftEndTime + iceGiftInterval; //开启下一轮循环
            }

            // The re-check returns true if now falls in the rolled cycle's open window, as with
            // 700000 above, and false if it falls in the gap. At now 500000, for instance, start
            // 519400 lies ahead.
            return CheckAndStartIceGift(); //检查下一轮
        }

        #endregion
        #region 长期活动（普通/欲望繁星/抽卡）

        List<int> ordinaryID = new List<int>();
        public List<int> OrdinaryID
        {
            get
            {
                // Lazy cache: the first access fills the list from the trim config rows with
                // BelongsBox 1. If no row matches, the list stays empty and the config is scanned
                // again on each access.
                if (ordinaryID.Count > 0)
                    return ordinaryID;
                foreach (var trim in Client.Ins.Home.Config.TrimDataDict)
                {
                    if (trim.Value.BelongsBox == 1)
                        ordinaryID.Add(trim.Value.ID);
                }
                return ordinaryID;
            }
        }

        int bestCount;
        public int BestCount
        {
            get => bestCount;
            set => bestCount = value;
        }

        /// <summary>
        /// -1 is also what InitJson uses when the saved key is absent.
        /// </summary>
        int selectWishIndex = -1;
        public int SelectWishIndex
        {
            get => selectWishIndex;
            set => selectWishIndex = value;
        }
        public List<int> WishID = new List<int>();

        int lotteryCount;
        public int LotteryCount { get => lotteryCount; set => lotteryCount = value; }

        long drawStartTime;
        public long DrawStartTime
        {
            get => drawStartTime;
            set
            {
                drawStartTime = value;
                // Any positive start registers DrawCard as a long-term activity. Zero leaves an
                // existing registry entry as it is.
                if (drawStartTime > 0)
                    ActivityModule.SetLongTermActivity(ActivityType.DrawCard);
            }
        }

        public bool IsOpenDrawCard => DrawStartTime > 0;

        int thirtyLotteryCount;
        public int ThirtyLotteryCount { get => thirtyLotteryCount; set => thirtyLotteryCount = value; }

        /// <summary>
        /// 检查解锁抽卡功能
        /// </summary>
        public bool CheckAndOpenDrawCard()
        {
            // Once a start time exists, the feature counts as unlocked with no further checks.
            if (DrawStartTime > 0)
                return true;
            var starDesign = Client.Ins.HomeStarDesign;
            // The star design must be both unlocked and have shown its unlock.
            bool star = starDesign.IsUnlock && starDesign.HasShowUnlock;
            // At level 7 or above, it reactivates guide 24 and queues guide step 23. It returns
            // true without setting DrawStartTime, so each qualifying call made while DrawStartTime
            // is still 0 queues another guide dialog.
            if (Client.Ins.Experience.NowLevel >= 7 && star)
            {
                // 满足抽卡条件 弹出抽卡引导
                Client.Ins.Guide.Guide24.isEnd = false;
                Client.Ins.Guide.Guide24.IsActive = true;
                Client.Ins.DialogQueue.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding(23); }, DialogType.Guide,
                    "抽卡引导");
                return true;
            }
            return false;
        }

        #endregion
        #region 疯狂舞会，免广告活动

        //疯狂舞会
        bool startDance;
        public bool StartDance
        {
            get => startDance;
            set
            {
                startDance = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }
        public bool IsAutoEjeDance;
        long danceOpenTime;
        public long DanceOpenTime
        {
            get => danceOpenTime;
            set
            {
                danceOpenTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        bool startCoin;
        public bool StartCoin
        {
            get => startCoin;
            set
            {
                startCoin = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }
        public bool IsAutoEjeCoin;
        long coinOpenTime;
        public long CoinOpenTime
        {
            get => coinOpenTime;
            set
            {
                coinOpenTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }
        #endregion

        public void InitData(JsonLiteDB db, XPlugin.Data.Json.JObject json, System.Action cb)
        {
            // Each row becomes one entry keyed by its Day. Dictionary.Add throws on a duplicate
            // day, and on a second InitData call.
            var reader = db["SevenDayGift"].GetReader();
            while (reader.Read())
            {
                SevenDayGiftData data = new SevenDayGiftData(reader);
                SevenDayGiftInfos.Add(data.Day, data);
            }

            // Registered after the table is read, so level-up checks always see the loaded config;
            // cb runs last.
            ExperienceModule.ExpLevelUpEvent?.Register(OnExpLevelUpEvent);
            cb?.Invoke();
        }
        /// <summary>
        /// 等级提升时检测抽卡按钮红点
        /// </summary>
        private void OnExpLevelUpEvent(ClientEvent clientEvent, object[] args)
        {
            // Only acts when the event carries a first argument. The draw-card button's visibility
            // then follows CheckAndOpenDrawCard.
            if (args[0] != null)
            {
                var isActive = CheckAndOpenDrawCard();
                MainDialog.Ins?.goBtnDrawCard.SetActive(isActive);
            }
        }
        public void InitJson(JObject json)
        {
            // These key names must match the ones in ToJsonValue, or values silently fall back to
            // the defaults given here.
            IsStartedSeven = json["IsStarted"].OptBool(false);
            StartSevenDay = json["StartSev"].OptBool(false);
            OpenTime = json["OpenTime"].OptLong(0);
            EndTime = json["EndTime"].OptLong(0);
            isBuySevenDayGift = json["isBuy"].OptBool(false);
            OpenTimeZero = json["Zero"].OptLong(0);
            // Saved day keys are parsed with int.Parse, so a non-numeric key throws. Without the
            // object, days 0 to 6 start with nothing claimed.
            JObject sevenGotJson = json["SevenGot"].OptObject(null);
            if (sevenGotJson != null)
            {
                foreach (JToken item in sevenGotJson)
                {
                    int day = int.Parse(item.Name);
                    SevenDayGotInfos.Add(day, new SevenDayGotInfo(item.OptObject()));
                }
            }
            else
            {
                for (int i = 0; i < 7; i++)
                {
                    SevenDayGotInfos.Add(i, new SevenDayGotInfo(false, false, false));
                }
            }

            // The window is OpenTime plus eight days. It must be registered before
            // RegisterRedPoint, which logs an error and drops the predicate for an unregistered
            // type.
            if (StartSevenDay && OpenTime != 0)
            {
                SetTimeLimitedActivity(ActivityType.SevenDayGift,
                    DateTimeExt.ToDateTime(OpenTime), DateTimeExt.ToDateTime(OpenTime).AddDays(8));
                RegisterRedPoint(ActivityType.SevenDayGift, IsNeedShowRedTip);
            }
            
            IceGiftStartTime = json["IceGiftStartTime"].OptLong(0);
            IsBuyIceGift = json["IsBuyIceGift"].OptBool(false);
            
            BestCount = json["BestCount"].OptInt(0);
            LotteryCount = json["LotteryCount"].OptInt(0);
            DrawStartTime = json["DrawStartTime"].OptLong(0);
            ThirtyLotteryCount = json["ThirtyLotteryCount"].OptInt(0);
            // The list is replaced only when the array is present. Since ToJsonValue omits an
            // empty list, a missing key keeps the current list.
            JArray wishData = json["WishID"].OptArray();
            if (wishData != null)
            {
                WishID = new List<int>();
                foreach (var item in wishData) WishID.Add(item.OptInt(0));
            }
            SelectWishIndex = json["SelectWishIndex"].OptInt(-1);

            StartDance = json["StartDance"].OptBool(false);
            DanceOpenTime = json["Dance"].OptLong(0);
            StartCoin = json["StartCoin"].OptBool(false);
            CoinOpenTime = json["Coin"].OptLong(0);
            // Recomputes the dance and coin flags and times from today's weekday, overwriting the
            // four values read just above. It skips this when newbie tasks are unfinished or the
            // weekday name is not matched.
            CheckOpenActive();

        }
        public void Ready()
        {

        }

        public void Destroy()
        {

        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public string ToJsonKey()
        {
            return "Activity";
        }

        public JObject ToJsonValue()
        {
            JObject json = new JObject();

            // The key names here are the contract that InitJson reads back.
            json["IsStarted"] = IsStartedSeven;
            json["StartSev"] = StartSevenDay;
            json["OpenTime"] = OpenTime;
            json["EndTime"] = EndTime;
            json["isBuy"] = isBuySevenDayGift;
            json["Zero"] = OpenTimeZero;
            JObject gotJson = new JObject();
            // Day keys become strings, and InitJson turns them back into ints.
            foreach (var key in SevenDayGotInfos.Keys)
            {
                SevenDayGotInfos.TryGetValue(key, out var value);
                gotJson.Add(key.ToString(), value.TOJson());
            }

            json["SevenGot"] = gotJson;
            json["StartDance"] = StartDance;
            json["Dance"] = DanceOpenTime;
            json["StartCoin"] = StartCoin;
            json["Coin"] = CoinOpenTime;
            
            
            json["IsBuyIceGift"] = IsBuyIceGift;
            json["IceGiftStartTime"] = IceGiftStartTime;
            
            json["BestCount"] = BestCount;
            json["LotteryCount"] = LotteryCount;
            json["DrawStartTime"] = DrawStartTime;
            json["ThirtyLotteryCount"] = ThirtyLotteryCount;
            // WishID is written only when it has entries.
            if (WishID.Count > 0)
            {
                JArray wishArray = new JArray();
                foreach (var item in WishID) wishArray.Add(item);
                json["WishID"] = wishArray;
            }
            json["SelectWishIndex"] = SelectWishIndex;
            return json;
        }
        public void InitProtobuf(ByteString msg)
        {
            // A null message leaves every field at its protobuf default (false, 0 or empty), so
            // this works as a reset to fresh state.
            PbActivity pb = new PbActivity();
            if (msg != null)
                pb.MergeFrom(msg);

            IsStartedSeven = pb.IsStarted;
            StartSevenDay = pb.StartSev;
            OpenTime = pb.OpenTime;
            EndTime = pb.EndTime;
            isBuySevenDayGift = pb.IsBuy;
            OpenTimeZero = pb.Zero;
            // Always adds exactly days 0 to 6, and any other map keys are ignored. Adding assumes
            // these day keys are not already present.
            for (int i = 0; i < 7; i++)
            {
                if (pb.SevenGot != null && pb.SevenGot.ContainsKey(i.ToString()))
                {
                    PbSevenGot got = pb.SevenGot[i.ToString()];
                    SevenDayGotInfos.Add(i,
                        new SevenDayGotInfo(got.FreeGot,
                            got.BuyGot1, got.BuyGot2));
                }
                else
                {
                    SevenDayGotInfos.Add(i, new SevenDayGotInfo(false, false, false));
                }
            }

            if (StartSevenDay && OpenTime != 0)
            {
                SetTimeLimitedActivity(ActivityType.SevenDayGift,
                    DateTimeExt.ToDateTime(OpenTime), DateTimeExt.ToDateTime(OpenTime).AddDays(8));
                RegisterRedPoint(ActivityType.SevenDayGift, IsNeedShowRedTip);
            }


            StartDance = pb.StartDance;
            DanceOpenTime = pb.Dance;
            StartCoin = pb.StartCoin;
            CoinOpenTime = pb.Coin;
            // Unlike InitJson, this runs before the ice-gift and draw fields are loaded; it does
            // not read them.
            CheckOpenActive();

            IsBuyIceGift = pb.IsBuyIceGift;
            IceGiftStartTime = pb.IceGiftStartTime;
            
            BestCount = pb.BestCount;
            LotteryCount = pb.LotteryCount;
            DrawStartTime = pb.DrawStartTime;
            ThirtyLotteryCount = pb.ThirtyLotteryCount;

            // Cleared and refilled in place, so other holders of the same list see the new ids.
            if (pb.WishID != null)
            {
                WishID.Clear();
                foreach (var item in pb.WishID)
                    WishID.Add(item);
            }
            SelectWishIndex = pb.SelectWishIndex;
        }

        public IMessage ToProtobuf()
        {
            // The protobuf map is string-keyed, so the int day keys are converted, mirroring the
            // JSON form.
            Dictionary<string, PbSevenGot> gotInfo = new Dictionary<string, PbSevenGot>();
            foreach (var gotkey in SevenDayGotInfos.Keys)
            {
                if (SevenDayGotInfos.TryGetValue(gotkey, out SevenDayGotInfo got))
                {
                    gotInfo.Add(gotkey.ToString(), new PbSevenGot
                    {
                        FreeGot = got.FreeGot,
                        BuyGot1 = got.BuyGot1,
                        BuyGot2 = got.BuyGot2,
                    });
                }
            }

            // The map and repeated fields are read-only in generated protobuf classes, so the
            // collection initializers add gotInfo and WishID into them rather than assigning.
            return new PbActivity
            {
                IsStarted = IsStartedSeven,
                StartSev = StartSevenDay,
                OpenTime = OpenTime,
                EndTime = EndTime,
                IsBuy = isBuySevenDayGift,
                Zero = OpenTimeZero,
                SevenGot = { gotInfo },
                StartDance = StartDance,
                Dance = DanceOpenTime,
                StartCoin = StartCoin,
                Coin = CoinOpenTime,
                
                IsBuyIceGift = IsBuyIceGift,
                IceGiftStartTime = IceGiftStartTime,
                
                BestCount = BestCount,
                LotteryCount = LotteryCount,
                DrawStartTime = DrawStartTime,
                ThirtyLotteryCount = ThirtyLotteryCount,
                WishID = { WishID },
                SelectWishIndex = SelectWishIndex,
            };
        }

        public void Clear()
        {

        }

        #region 接口  用于存储当前游戏内开放的活动类型
        /// <summary>   用于存储当前游戏内开放的活动类型         
        /// key:enum类型的活动类型
        /// value:活动的持续时间
        /// </summary>
        public static Dictionary<ActivityType, ActivityDuration> ActivityDurationDict = new Dictionary<ActivityType, ActivityDuration>();
        /// <summary>
        /// 设定游戏内开放的长期活动并存储到活动开放类型中
        /// </summary>
        public static void SetLongTermActivity(ActivityType activityType)
        {
            //1.先判断一下字典中是否存在该类活动字段
            if (ActivityDurationDict.ContainsKey(activityType))
            {
                //设置为长期活动
                ActivityDurationDict[activityType].IsLongTerm = true;
                // An existing entry keeps its stored times and red-point predicate; only the
                // long-term flag changes.
                return;
            }
            //2.如果没有该字段则根据传入参数创建
            ActivityDurationDict.Add(activityType, new ActivityDuration(activityType));
        }
        /// <summary>
        /// 设定游戏内开放的限时活动并存储到活动开放类型中
        /// </summary>
        public static void SetTimeLimitedActivity(ActivityType activityType, DateTime startTime, DateTime endTime)
        {
            //1.先判断一下字典中是否存在该类活动字段
            if (ActivityDurationDict.ContainsKey(activityType))
            {
                //设置为限时活动
                ActivityDurationDict[activityType].IsLongTerm = false;
                //设置开始结束时间
                ActivityDurationDict[activityType].SetDuration(startTime, endTime);
                // Reuses the existing entry, so a predicate registered earlier stays attached when
                // the dates are refreshed.
                return;
            }
            //2.如果没有该字段则根据传入参数创建
            ActivityDurationDict.Add(activityType, new ActivityDuration(activityType, startTime, endTime));
        }
        /// <summary>
        /// 手动销毁活动
        /// </summary>
        public static void RemoveActivity(ActivityType activityType)
        {
            // Dictionary.Remove on a missing key just returns false, so unregistered types are
            // ignored either way.
            if (ActivityDurationDict.ContainsKey(activityType))
            {
                ActivityDurationDict.Remove(activityType);
            }
        }
        /// <summary>
        /// 一键销毁所有活动
        /// </summary>
        public static void RemoverAllActivity()
        {
            ActivityDurationDict.Clear();
        }
        /// <summary>
        /// 为活动注册红点
        /// </summary>
        public static void RegisterRedPoint(ActivityType activityType, Func<bool> hasRedPoint)
        {
            //1.先判断一下字典中是否存在该类活动字段
            if (ActivityDurationDict.ContainsKey(activityType))
            {
                // The predicate is stored, not evaluated; it runs whenever the entry's owner asks
                // for it.
                ActivityDurationDict[activityType].HasRedPoint = hasRedPoint;
                return;
            }
            // Order rule: callers must first register the type with SetLongTermActivity or
            // SetTimeLimitedActivity.
            Debug.LogError("活动未注册" + activityType);
        }
        #endregion

        #region 七日礼包

        public static readonly ClientEvent RefreshSevenDayEvent = new ClientEvent();

        /// <summary>
        /// Buffers paid seven-day rewards until a pair has arrived. Every branch of SevenGetReward
        /// that pays out clears it once that pair is handled.
        /// </summary>
        private List<GotBuyItemsData> BuyGotItems = new List<GotBuyItemsData>();

        /// <summary>
        /// Ids 1 and 2 are coins and diamonds, matching the cases in GiveOutRewards.
        /// </summary>
        private List<int> CoinDiamond = new List<int> { 1, 2 };
        /// <summary>
        /// 七日礼包领取奖励
        /// </summary>
        public void SevenGetReward(List<int> giftData, Transform item, bool isBuy = false)
        {
            if (!isBuy)
            {
                // The free reward is paid at once: giftData[0] is the id and giftData[1] is the
                // count.
                GiveOutRewards(giftData[0], giftData[1], item);
                return;
            }

            GotBuyItemsData data = new GotBuyItemsData(giftData[0], giftData[1], item);
            BuyGotItems.Add(data);
            // Paid rewards are handled only when the second of a pair arrives; the first call just
            // buffers its item.
            if (BuyGotItems.Count == 2)
            {
                if (CoinDiamond.Contains(BuyGotItems[0].ItemID) && CoinDiamond.Contains(BuyGotItems[1].ItemID))
                {
                    // With both currencies, the buffer is cleared only in the second fly's
                    // callback, so both entries are still readable while the flies start.
                    GiveOutRewards(BuyGotItems[0].ItemID, BuyGotItems[0].ItemCount, BuyGotItems[0].ItemNode);
                    GiveOutRewards(BuyGotItems[1].ItemID, BuyGotItems[1].ItemCount, BuyGotItems[1].ItemNode,
                        () => { BuyGotItems.Clear(); });
                }
                else if (!CoinDiamond.Contains(BuyGotItems[0].ItemID) && !CoinDiamond.Contains(BuyGotItems[1].ItemID))
                {
                    List<int> showItemList = new List<int>();
                    for (var i = 0; i < 2; i++)
                    {
                        // With two plain items, each is added as bubbles, and the list repeats
                        // each id once per unit. For example, id 30 with count 2 plus id 31 with
                        // count 1 gives [30, 30, 31].
                        Client.Ins.MergeForest.AddBubbleItem(BuyGotItems[i].ItemID, BuyGotItems[i].ItemCount);
                        for (var j = 0; j < BuyGotItems[i].ItemCount; j++)
                        {
                            showItemList.Add(BuyGotItems[i].ItemID);
                        }
                    }

                    ShowGetRewardInShopDialog.Show(showItemList);
                    BuyGotItems.Clear();
                }
                else
                {
                    // With one currency and one item, the currency flies first. The item is
                    // granted and shown only in the fly's callback, and the buffer is cleared
                    // there too.
                    int coinIndex = GetCoinOrDiamondIndex();
                    if (coinIndex == -1) return;
                    GiveOutRewards(BuyGotItems[coinIndex].ItemID, BuyGotItems[coinIndex].ItemCount,
                        BuyGotItems[coinIndex].ItemNode, () =>
                        {
                            int itemIndex = GetItemsIndex();
                            if (itemIndex == -1) return;
                            List<int> showItemList = new List<int>();
                            Client.Ins.MergeForest.AddBubbleItem(BuyGotItems[itemIndex].ItemID, BuyGotItems[itemIndex].ItemCount);
                            for (var i = 0; i < BuyGotItems[itemIndex].ItemCount; i++)
                            {
                                showItemList.Add(BuyGotItems[itemIndex].ItemID);
                            }

                            ShowGetRewardInShopDialog.Show(showItemList);
                            BuyGotItems.Clear();
                        });
                }
            }
        }

        /// <summary>
        /// 立即获取奖励
        /// </summary>
        /// <param name="coinNum">金币数量</param>
        /// <param name="coinItem">金币控件</param>
        /// <param name="diamondNum">钻石数量</param>
        /// <param name="diamondItem">钻石控件</param>
        /// <param name="itemData">物品集合</param>
        public void SevenGetRewardOnce(int coinNum, Transform coinItem, int diamondNum, Transform diamondItem,
            Dictionary<int, int> itemData, Action cb = null)
        {
            // There are three paths. Currency only pays out at once; items only are shown at once
            // with cb; a mix pays the currency, then shows the items after a delay.
            if (itemData.Count == 0)
            {
                if (coinNum != 0 || diamondNum != 0)
                {
                    if (coinNum > 0)
                        GiveOutRewards(1, coinNum, coinItem);
                    if (diamondNum > 0)
                        GiveOutRewards(2, diamondNum, diamondItem);
                    // On this currency-only path, cb is not invoked by this method.
                    return;
                }
            }

            // Only items: they are granted and listed one entry per unit, and cb goes to the
            // dialog.
            if (coinNum == 0 && diamondNum == 0 && itemData.Count > 0)
            {
                List<int> showItemList = new List<int>(); //当天的奖励列表
                for (var n = 0; n < itemData.Count; n++)
                {
                    var data = itemData.ElementAt(n);
                    Client.Ins.MergeForest.AddBubbleItem(data.Key, data.Value);
                    for (var j = 0; j < data.Value; j++)
                    {
                        //根据数量添加到等待集合数据 一个金币就一个 2000个金币就添加2000个1
                        showItemList.Add(data.Key);
                    }
                }

                ShowGetRewardInShopDialog.Show(showItemList, cb);
                return;
            }

            if (coinNum > 0)
                GiveOutRewards(1, coinNum, coinItem);
            if (diamondNum > 0)
                GiveOutRewards(2, diamondNum, diamondItem);

            // The items wait 1.5 seconds, presumably so the currency flies can start first. If
            // itemData is empty and both amounts are zero, control also reaches this branch, and
            // the dialog is shown with an empty list.
            Utility.Ins.Delay(() =>
            {
                List<int> showItemList = new List<int>(); //当天的奖励列表
                for (var n = 0; n < itemData.Count; n++)
                {
                    var data = itemData.ElementAt(n);
                    Client.Ins.MergeForest.AddBubbleItem(data.Key, data.Value);
                    for (var j = 0; j < data.Value; j++)
                    {
                        //根据数量添加到等待集合数据 一个金币就一个 2000个金币就添加2000个1
                        showItemList.Add(data.Key);
                    }
                }

                ShowGetRewardInShopDialog.Show(showItemList, cb);
            }, 1.5f);
        }

        /// <summary>
        /// 发放奖励 1金币 2钻石 其余为物品
        /// </summary>
        public void GiveOutRewards(int type, int count, Transform item, Action callBack = null)
        {
            List<int> showItemList = new List<int>();
            switch (type)
            {
                case 1:
                    // Passes whether a target transform was given; callBack is forwarded through
                    // the fly's completion action.
                    Client.Ins.Player.AddCoinFly(count, item != null, item, false, () => { callBack?.Invoke(); }, false);
                    return;
                case 2:
                    Client.Ins.Player.AddDiamondFly(count, item != null, item, false, () => { callBack?.Invoke(); });
                    return;
                default:
                    // Any other id is an item. This path never invokes callBack, so chained steps
                    // only run after coin or diamond payouts.
                    Client.Ins.MergeForest.AddBubbleItem(type, count);
                    for (var i = 0; i < count; i++)
                    {
                        showItemList.Add(type);
                    }

                    ShowGetRewardInShopDialog.Show(showItemList);
                    return;
            }
        }

        /// <summary>
        /// Returns the first buffered currency entry, or -1.
        /// </summary>
        private int GetCoinOrDiamondIndex()
        {
            for (int i = 0; i < BuyGotItems.Count; i++)
            {
                int ID = BuyGotItems[i].ItemID;
                if (ID == 1 || ID == 2)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first buffered non-currency entry, or -1.
        /// </summary>
        private int GetItemsIndex()
        {
            for (int i = 0; i < BuyGotItems.Count; i++)
            {
                int ID = BuyGotItems[i].ItemID;
                if (ID != 1 && ID != 2)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 是否需要显示七日礼包红点
        /// </summary>
        public bool IsNeedShowRedTip()
        {
            // A seven-day gift that has not started never shows a red point.
            if (!StartSevenDay) return false;
            var today = CheckToday(); //计算当前时间的领取状态
            // Checks every day from 0 through today inclusive, so unclaimed earlier days keep the
            // point lit. Missing entries, such as days past 6, are skipped.
            for (var day = 0; day < today + 1; day++)
            {
                SevenDayGotInfos.TryGetValue(day, out var value);
                if (value != null)
                {
                    if (isBuySevenDayGift)
                    {
                        // After purchase, a day needs its free reward and at least one of the two
                        // paid rewards claimed to stop counting.
                        if ((!value.BuyGot1 && !value.BuyGot2) || !value.FreeGot)
                            return true;
                    }
                    else
                    {
                        if (!value.FreeGot)
                            return true;
                    }
                }
            }

            return false;
        }

        public int CheckToday()
        {
            // Whole days since OpenTimeZero, truncated. For example, 90000 seconds after it gives
            // 90000 / 86400 = 1, the second day.
            return (int)((DateTime.Now.ToTimeStamp() - OpenTimeZero) / 86400);
        }
        #endregion

        #region 舞会，赚金币活动
        /// <summary>
        /// 检查活动是否开启
        /// </summary>
        public bool CheckOpenActive()
        {
            // Nothing is recalculated until the newbie tasks are finished.
            if (!Client.Ins.Tasks.IsNewbieTaskEnd())
                return false;
            // DayOfWeek.ToString gives the English name, such as "Monday", which is matched
            // against the Week enum names.
            string day = DateTime.Now.DayOfWeek.ToString();
            int value = GetWeekDayVaule(day);
            if (value == 0) return false;
            switch (value)
            {
                //周一 全关
                case 1:
                    // Case 1, commented as Monday. The dance opens the next day and runs two days
                    // minus one second, ending at 23:59:59 on day three. The coin event opens five
                    // days ahead.
                    StartDance = StartCoin = false;
                    DanceOpenTime = DateTime.Now.Date.AddDays(1).ToTimeStamp();
                    CoinOpenTime = DateTime.Now.Date.AddDays(5).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseDance, DateTimeExt.ToDateTime(DanceOpenTime),
                        DateTimeExt.ToDateTime(DanceOpenTime).AddDays(2).AddSeconds(-1));
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周二 开舞会
                case 2:
                    // Both windows are anchored to the same dates as in case 1, so every weekday
                    // in a week yields the same dance and coin windows.
                    StartDance = true;
                    StartCoin = false;
                    DanceOpenTime = DateTime.Now.Date.ToTimeStamp();
                    CoinOpenTime = DateTime.Now.Date.AddDays(4).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseDance, DateTimeExt.ToDateTime(DanceOpenTime),
                        DateTimeExt.ToDateTime(DanceOpenTime).AddDays(2).AddSeconds(-1));
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周三 开舞会
                case 3:
                    StartDance = true;
                    StartCoin = false;
                    DanceOpenTime = DateTime.Now.Date.AddDays(-1).ToTimeStamp();
                    CoinOpenTime = DateTime.Now.Date.AddDays(3).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseDance, DateTimeExt.ToDateTime(DanceOpenTime),
                        DateTimeExt.ToDateTime(DanceOpenTime).AddDays(2).AddSeconds(-1));
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周四 开摇钱活动
                case 4:
                    // From case 4 on, DanceOpenTime is 0 and the LoseDance registry entry is left
                    // as it was.
                    StartDance = StartCoin = false;
                    DanceOpenTime = 0;
                    CoinOpenTime = DateTime.Now.Date.AddDays(2).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周五 开摇钱活动
                case 5:
                    StartDance = StartCoin = false;
                    DanceOpenTime = 0;
                    CoinOpenTime = DateTime.Now.Date.AddDays(1).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周六 开摇钱活动
                case 6:
                    StartDance = false;
                    // Cases 6 and 7 fall inside the coin window, so the coin event is marked
                    // started.
                    StartCoin = true;
                    DanceOpenTime = 0;
                    CoinOpenTime = DateTime.Now.Date.ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
                //周日 开摇钱活动
                case 7:
                    StartDance = false;
                    StartCoin = true;
                    DanceOpenTime = 0;
                    CoinOpenTime = DateTime.Now.Date.AddDays(-1).ToTimeStamp();
                    SetTimeLimitedActivity(ActivityType.LoseCoin, DateTimeExt.ToDateTime(CoinOpenTime),
                        DateTimeExt.ToDateTime(CoinOpenTime).AddDays(2).AddSeconds(-1));
                    break;
            }

            // Dialogs that are already open re-evaluate their display against the new times.
            if (AbunDanceDialog.Ins)
            {
                AbunDanceDialog.Ins.JudgeTimeToShow();
            }

            if (GoldCoinDialog.Ins)
            {
                GoldCoinDialog.Ins.JudgeTimeToShow();
            }

            return true;
        }

        /// <summary>
        /// Returns the 1-based position of the matching Week enum name, or 0 when no name matches.
        /// </summary>
        private int GetWeekDayVaule(string day)
        {
            var weekDaysArray = Enum.GetValues(typeof(Week));
            for (int i = 0; i < weekDaysArray.Length; i++)
            {
                if (day == weekDaysArray.GetValue(i).ToString())
                {
                    return i + 1;
                }
            }

            return 0;
        }
        #endregion
    }
}
