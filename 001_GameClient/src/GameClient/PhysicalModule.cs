/*
 * Keeps the player's stamina (physical) state: how many packs were bought with coins, the ad
 * reward cooldown, and the daily HP cards that can be claimed once in each time window. InitData
 * loads the card table and subscribes to the next-day event. InitJson or InitProtobuf then restore
 * the saved state and build today's card windows, and ToJsonValue or ToProtobuf write it back
 * under the same keys. UI code polls the countdown methods, which flip the can-get flags when a
 * time is reached and fire RefreshPhysicalAdsItem or RefreshPhysicalCardItem. OnRefreshInfo clears
 * the daily counters and received cards and rebuilds the windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Google.Protobuf;
using Auth;
using Random = UnityEngine.Random;
using XPlugin.Security;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public class PhysicalModule : BaseModule
    {
        public static readonly ClientEvent RefreshPhysicalAdsItem = new ClientEvent();
        
        public static readonly ClientEvent RefreshPhysicalCardItem = new ClientEvent();
        
        public static readonly ClientEvent ReceivePhysicalStrengthCard = new ClientEvent();

        public bool IsGuidingCard;

        /// <summary>
        /// Base value that CanBuyNormalItem compares BuyNormalNum against, before the VIP
        /// AdditionalStaminaBought is added.
        /// </summary>
        public readonly cint GetEnergyAmount = 80;
        //是否第一次弹出卡片气泡框
        public bool ClickCard = true;
        
        /// <summary>
        /// Writes through this property and the similar ones below also pass Client.Ins.Physical to
        /// SetAndSaveLocalUploadTime. Code that assigns the backing field directly skips that call.
        /// </summary>
        public bool _Guide_Free
        {
            get { return Guide_Free; }
            set
            {
                Guide_Free = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        private bool Guide_Free;

        public bool _Guide_Card
        {
            get { return Guide_Card; }
            set
            {
                Guide_Card = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }

        private bool Guide_Card;
        #region Shop
        /// <summary>
        /// Selects the price tier in GetPhysicalPriceByCoin, GetPhysicalByCoin, DetectNormalItem
        /// and GetPremiumPackPrice. OnRefreshInfo zeroes it each day.
        /// </summary>
        public int BuyPremiumPackNum
        {
            get { return _buyPremiumPackNum; }
            set
            {
                _buyPremiumPackNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }

        public int BuyNormalNum
        {
            get { return _buyNormalNum; }
            set
            {
                _buyNormalNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        private int _buyPremiumPackNum;
        private int _buyNormalNum;
        //当日买了多少次高级挂
        public int TodayBuyPremiumPackNum
        {
            get {
                return this._todayBuyPremiumPackNum;
            }
            set {
                this._todayBuyPremiumPackNum=value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        private int _todayBuyPremiumPackNum;
        //当天可购买的高级挂最大次数
        public int BuyPremiumPackMax
        {
            // A base of 3 plus the VIP StaminaBuyTimeIncrease; CanBuyPhysicsPack compares
            // TodayBuyPremiumPackNum against it.
            get { return 3+Client.Ins.Player.Me.VipLevel.Data.StaminaBuyTimeIncrease; }
        }
        #endregion
        #region Cards

        public bool CanGetHpCard
        {
            get { return _canGetHpCard; }
            set
            {
                _canGetHpCard = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        
        private bool _canGetHpCard = true;
        public bool IsFirstAdGotToday;

        public bool HasReceiveCard
        {
            get { return hasReceiveCard; }
            set
            {
                hasReceiveCard = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        private bool hasReceiveCard;

        /// <summary>
        /// One entry per PhysicalCard row, in table order; GetCardDataByID's fast path relies on
        /// that order.
        /// </summary>
        private List<PhysicalCardData> physicalCardDatas = new List<PhysicalCardData>();
        private int _totalWeight;

        /// <summary>
        /// Hours that start each daily card window: 8–12, 12–18, and 18 until 8 the next day.
        /// </summary>
        private List<int> _dailyCardTime = new List<int> { 8, 12, 18 };
        /// <summary>
        /// Start and end stamps share an index, so entry i of each list describes the same window.
        /// </summary>
        private List<long> _dailyCardStartTimeStamp = new List<long>();
        private List<long> _dailyCardEndTimeStamp = new List<long>();
        private long _nextCardStartTime = 0;
        private long _currentCardStartTime = 0;
        private long _currentCardEndTime = 0;

        private long lastGetCardTime = 0;

        public long _lastGetCardTime
        {
            get { return this.lastGetCardTime; }
            set
            {
                lastGetCardTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }

        private long nextAdsTime = 0;

        public long _nextAdsTime
        {
            get { return this.nextAdsTime; }
            set
            {
                nextAdsTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        private bool _canGetAds = true;

        public bool CanGetAds
        {
            get { return _canGetAds; }
            set
            {
                this._canGetAds = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        /// <summary>
        /// Ids of the cards received today, in the order they were recorded. GetRemainCardData
        /// excludes them, GetReceivedCardData maps them back to card data, and OnRefreshInfo clears
        /// the list.
        /// </summary>
        private ObservableList<int> _dailyCardValue = new ObservableList<int>(ObserveType.Main_Physical);

        private int _GuideNoEnoughPhysical;

        public int GuideNoEnoughPhysical
        {
            get
            {
                return this._GuideNoEnoughPhysical;
            }
            set
            {
                this._GuideNoEnoughPhysical= value;
                // Caps the stored value at 2, so assigning 5 stores 2. InitJson and InitProtobuf
                // write the backing field and skip the cap.
                if (this._GuideNoEnoughPhysical >= 2)
                {
                    this._GuideNoEnoughPhysical = 2;
                }
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Physical);
            }
        }
        #endregion

        private long adsTime;
        private long cardTime;
        private string adsTimeString="";
        private string cardTimeString="";

        /// <summary>
        /// Loads every PhysicalCard row and adds its Weight to _totalWeight, then invokes cb. After
        /// that it registers OnRefreshInfo for the next-day event so daily resets happen while the
        /// game runs.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {

            TableReader reader = db["PhysicalCard"].GetReader();
            while (reader.Read())
            {
                PhysicalCardData phyCardData = new PhysicalCardData(reader);
                this.physicalCardDatas.Add(phyCardData);
                _totalWeight += phyCardData.Weight;
            }

            cb?.Invoke();

            GameModule.EventOnTomorrow.Register(OnRefreshInfo);
        }
        /// <summary>
        /// Missing keys read as 0, so most flags default to false. GetCard defaults to 1, so a save
        /// without it can still claim a card. Values read here are appended to _dailyCardValue and
        /// the window lists instead of replacing them.
        /// </summary>
        public void InitJson(JObject json)
        {
            _Guide_Free = json["Free"].OptInt() != 0;
            _Guide_Card = json["Card"].OptInt() != 0;
            _GuideNoEnoughPhysical= json["NotEnough"].OptInt();
            _buyPremiumPackNum = json["BuyPremiumNum"].OptInt();
            _buyNormalNum = json["BuyNormalNum"].OptInt();
            _canGetHpCard = json["GetCard"].OptInt(1) != 0;
            HasReceiveCard = json["Received"].OptInt() != 0;
            _canGetAds = json["GetAds"].OptInt() != 0;
            _nextAdsTime = json["NextAdsTime"].OptLong();
            _lastGetCardTime = json["LastCardTime"].OptLong();
            TodayBuyPremiumPackNum= json["TodayBuyPremiumPackNum"].OptInt();
            this.IsFirstAdGotToday=json["IsFirstAdGotToday"].OptInt()==1;
            foreach (JToken num in json["CardValue"].OptArray())
            {
                _dailyCardValue.Add(num.OptInt());
            }
            // Builds the window timestamps from the current clock, so it has to run after the
            // saved state is loaded.
            InitHpCardTime();
        }
        public void InitProtobuf(ByteString msg)
        {
            var mes = new Auth.PbPhysical();
            // Set only without a message, so with a null message every field keeps its default and
            // GetCard stays true, matching InitJson's default.
            mes.GetCard = msg == null;
            if (msg != null)
            {
                mes.MergeFrom(msg);
            }

            _Guide_Free = mes.Free;
            _Guide_Card = mes.Card;
            _GuideNoEnoughPhysical = mes.NotEnough;
            _buyPremiumPackNum = mes.BuyPremiumNum;
            _buyNormalNum = mes.BuyNormalNum;
            _canGetHpCard = mes.GetCard;
            HasReceiveCard = mes.Received;
            _canGetAds = mes.GetAds;
            _nextAdsTime = mes.NextAdsTime;
            _lastGetCardTime = mes.LastCardTime;
            // Like InitJson, this appends the saved card ids to whatever _dailyCardValue already
            // holds.
            if (mes.CardValue != null)
            {
                foreach (int num in mes.CardValue)
                {
                    _dailyCardValue.Add(num);
                }
            }
                
            TodayBuyPremiumPackNum=  mes.TodayBuyPremiumNum;
            this.IsFirstAdGotToday=mes.IsFirstAdGotToday==1;
            InitHpCardTime();
        }

        public void Destroy()
        {
        }


        public void Ready()
        {
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public string ToJsonKey()
        {
            return "Physical";
        }

        /// <summary>
        /// Uses the same keys that InitJson reads and stores booleans as 1 or 0, so a saved object
        /// reloads into the same state.
        /// </summary>
        public JObject ToJsonValue()
        {            
            JObject mes = new JObject();
            mes["Free"] = _Guide_Free ? 1 : 0;
            mes["Card"] = _Guide_Card ? 1 : 0;
            mes["NotEnough"] = GuideNoEnoughPhysical;
            mes["BuyPremiumNum"] = BuyPremiumPackNum;
            mes["BuyNormalNum"] = BuyNormalNum;
            mes["GetCard"] = CanGetHpCard ? 1 : 0;
            mes["Received"] = HasReceiveCard ? 1 : 0;
            mes["NextAdsTime"] = _nextAdsTime;
            mes["GetAds"] = CanGetAds ? 1 : 0;
            mes["LastCardTime"] = _lastGetCardTime;
            mes["TodayBuyPremiumPackNum"]=TodayBuyPremiumPackNum;
            mes["IsFirstAdGotToday"]=IsFirstAdGotToday?1:0;
            JArray jArray = new JArray();
            for (int i = 0; i < _dailyCardValue.Count; i++)
            {
                jArray.Add(_dailyCardValue[i]);
            }

            mes["CardValue"] = jArray;
            return mes;
        }

        /// <summary>
        /// Copies _dailyCardValue into a plain list because the repeated CardValue field is filled
        /// with a collection initializer.
        /// </summary>
        public IMessage ToProtobuf()
        {
            List<int> values = new List<int>();
            for (int i = 0; i < _dailyCardValue.Count; i++)
            {
                values.Add(_dailyCardValue[i]);
            }

            return new Auth.PbPhysical()
            {
                Free = _Guide_Free,
                Card = _Guide_Card,
                NotEnough=_GuideNoEnoughPhysical,
                BuyPremiumNum = _buyPremiumPackNum,
                BuyNormalNum = _buyNormalNum,
                GetCard = _canGetHpCard,
                Received = HasReceiveCard,
                NextAdsTime = _nextAdsTime,
                GetAds = _canGetAds,
                LastCardTime = _lastGetCardTime,
                CardValue = { values },
                TodayBuyPremiumNum=TodayBuyPremiumPackNum,
                IsFirstAdGotToday=IsFirstAdGotToday?1:0
            };
        }

        public void Clear()
        {
        }


        #region Functions
        #region Shops

        /// <summary>
        /// Number of stamina units the current coins can buy at the current tier price. For
        /// example, 100 coins with _buyPremiumPackNum 2 is 100 / 7 = 14.
        /// </summary>
        public int GetPhysicalByCoin()
        {
            if (_buyPremiumPackNum < 2)
            {
                return Client.Ins.Player.Coin / 5;
            }

            if (_buyPremiumPackNum < 3)
            {
                return Client.Ins.Player.Coin / 7;
            }

            if (_buyPremiumPackNum < 5)
            {
                return Client.Ins.Player.Coin / 9;
            }

            return Client.Ins.Player.Coin / 15;
        }

        /// <summary>
        /// Tier price per unit: 5 for 0–1 packs bought, 7 for 2, 9 for 3–4, and 15 from 5 onward.
        /// These are the same thresholds GetPhysicalByCoin uses.
        /// </summary>
        public int GetPhysicalPriceByCoin()
        {
            if (_buyPremiumPackNum < 2)
            {
                return 5;
            }

            if (_buyPremiumPackNum < 3)
            {
                return 7;
            }

            if (_buyPremiumPackNum < 5)
            {
                return 9;
            }

            return 15;
        }

        /// <summary>
        /// True only when the daily premium limit is not reached and the coins cover at least one
        /// unit but stay below that tier's premium pack price (350, 500, 700, 1050, as in
        /// GetPremiumPackPrice). At tier 0, 200 coins gives true and 400 coins gives false.
        /// </summary>
        public bool DetectNormalItem()
        {
            if (!CanBuyPhysicsPack())
            {
                return false;
            }
            if (_buyPremiumPackNum < 2)
            {
                if (5 <= Client.Ins.Player.Coin && Client.Ins.Player.Coin < 350)
                {
                    return true;
                }
            }
            else if(_buyPremiumPackNum<3)
            {
                if (7 <= Client.Ins.Player.Coin && Client.Ins.Player.Coin < 500)
                {
                    return true;
                }
            }
            else if(_buyPremiumPackNum<5)
            {
                if (9 <= Client.Ins.Player.Coin && Client.Ins.Player.Coin < 700)
                {
                    return true;
                }
            }
            else
            {
                if (15 <= Client.Ins.Player.Coin && Client.Ins.Player.Coin < 1050)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when BuyNormalNum exceeds 80 plus the VIP AdditionalStaminaBought.
        /// </summary>
        public bool CanBuyNormalItem()
        {
            return BuyNormalNum > GetEnergyAmount + Client.Ins.Player.Me.VipLevel.Data.AdditionalStaminaBought;
        }

        /// <summary>
        /// Goes through the BuyNormalNum property, so the upload-time call runs.
        /// </summary>
        public void AddBuyNurmal(int num)
        {
            BuyNormalNum += num;
        }
        public cint GetPremiumPackPrice()
        {
            if (_buyPremiumPackNum < 2)
            {
                return 350;
            }

            if (_buyPremiumPackNum < 3)
            {
                return 500;
            }

            if (_buyPremiumPackNum < 5)
            {
                return 700;
            }

            return 1050;
        }

        #endregion

        #region Ads

        /// <summary>
        /// The ad item is offered only from experience level 5 upward.
        /// </summary>
        public bool DetectAdsItemByLevel()
        {
            if (Client.Ins.Experience.NowLevel < 5)
            {
                return false;
            }

            return true;
        }

        public bool DetectCanGetAds()
        {
            return this._canGetAds;
        }

        /// <summary>
        /// Turns the ad off and starts a two-hour cooldown. GetNextAdsTime turns it back on when
        /// the cooldown ends.
        /// </summary>
        public void LookAdsHp()
        {
            _canGetAds = false;
            SetNewAdsTime();
        }

        


        public void SetNewAdsTime()
        {
            this._nextAdsTime = GameClient.SUtility.Stamp_TimeToStamp(DateTime.Now.AddHours(2.0));
        }

        public string GetNextAdsTime()
        {
            // Zero means no cooldown is running, so the ad is available.
            if (this._nextAdsTime == 0)
            {
                this._canGetAds = true;
                return LocalizedUtil.T("PHYSICALITEM_WatchAds");
            }

            adsTime = this._nextAdsTime- GameClient.SUtility.Stamp_NowDateTime;
           
            // When the cooldown ends, the time is reset to 0. Later calls then take the branch
            // above, so RefreshPhysicalAdsItem fires only once, at the transition.
            if ( adsTime<= 0)
            {
                this._canGetAds = true;
                this._nextAdsTime = 0;
                RefreshPhysicalAdsItem.Trigger();
                Debug.Log("广告倒计时结束，可以看广告了！");
                return LocalizedUtil.T("PHYSICALITEM_WatchAds");
            }

            adsTimeString = SUtility.Kit_NumToTimeFull(adsTime);
            return adsTimeString;
        }
        #endregion

        #region Card

        /// <summary>
        /// Appends today's three windows to the start and end lists without clearing them;
        /// ResetTime clears both lists first. The last window ends at 8 the next day through (i +
        /// 1) % Count.
        /// </summary>
        public void InitHpCardTime()
        {
            DateTime todayNow = DateTime.Now.Date;
            bool isLastCardTime = true;
            for (int i = 0; i < this._dailyCardTime.Count; i++)
            {
                if (DateTime.Now.Hour < this._dailyCardTime[i])
                {
                    isLastCardTime = false;
                    break;
                }
            }
            for (int i = 0; i < this._dailyCardTime.Count; i++)
            {
                this._dailyCardStartTimeStamp.Add(GameClient.SUtility.Stamp_TimeToStamp(todayNow.AddHours(this._dailyCardTime[i])));
                if (i < this._dailyCardTime.Count - 1)
                {
                    this._dailyCardEndTimeStamp.Add(GameClient.SUtility.Stamp_TimeToStamp(todayNow.AddHours(this._dailyCardTime[i + 1])));
                }
                else
                {
                    this._dailyCardEndTimeStamp.Add(GameClient.SUtility.Stamp_TimeToStamp(todayNow.AddDays(1).AddHours(this._dailyCardTime[(i + 1) % this._dailyCardTime.Count])));
                }
            }

            // From 18:00 onward, an extra entry with start and end both at 8 the next day gives
            // the 18–8 window a following start that SetCurrentCardTimeInfo can use.
            if (isLastCardTime)
            {
                this._dailyCardStartTimeStamp.Add(GameClient.SUtility.Stamp_TimeToStamp(todayNow.AddDays(1).AddHours(this._dailyCardTime[0])));
                this._dailyCardEndTimeStamp.Add(GameClient.SUtility.Stamp_TimeToStamp(todayNow.AddDays(1).AddHours(this._dailyCardTime[0])));
            }
        }

        /// <summary>
        /// Picks the first window whose end is still ahead. It stores that window's start and end,
        /// and stores as the next start either the following window's start (if now is already
        /// inside) or this window's own start (if it hasn't begun yet). At 06:00 the current window
        /// is 8–12 and the next start is 8.
        /// </summary>
        public void SetCurrentCardTimeInfo()
        {
            long now = GameClient.SUtility.Stamp_NowDateTime;
            for (int i = 0; i < this._dailyCardEndTimeStamp.Count; i++)
            {
                if (now < this._dailyCardEndTimeStamp[i])
                {
                    this._currentCardStartTime = this._dailyCardStartTimeStamp[i];
                    this._currentCardEndTime = this._dailyCardEndTimeStamp[i];
                    if (now >= this._dailyCardStartTimeStamp[i])
                    {
                        // Inside the last window there is no following start, so the lists are
                        // rebuilt. When the hour is 18 or later, InitHpCardTime adds the extra
                        // next-day entry, the last window is no longer last, and the recursive
                        // call finds a next start.
                        if (i == this._dailyCardEndTimeStamp.Count - 1)
                        {
                            ResetTime();
                            SetCurrentCardTimeInfo();
                        }
                        else
                        {
                            this._nextCardStartTime = this._dailyCardStartTimeStamp[i + 1];
                        }
                    }
                    else
                    {
                        this._nextCardStartTime = this._dailyCardStartTimeStamp[i];
                    }

                    Debug.Log("当前卡片开始时间：" + GameClient.SUtility.Stamp_StampToTime(_currentCardStartTime).ToString());
                    Debug.Log("当前卡片结束时间：" + GameClient.SUtility.Stamp_StampToTime(_currentCardEndTime).ToString());
                    break;
                }
            }
        }

        /// <summary>
        /// Decides whether the current window is still claimable. It is not claimable when the last
        /// claim time falls inside it (both ends included). A claim time of 0 means no card was
        /// ever claimed.
        /// </summary>
        public void SetCanGetCardByNewTime()
        {
            if (this._lastGetCardTime == 0)
            {
                 this._canGetHpCard = true;
                 this.HasReceiveCard = false;
            }
            else
            {
                Debug.Log("_currentCardStartTime：" + GameClient.SUtility.Stamp_StampToTime(this._currentCardStartTime).ToString());
                Debug.Log("_currentCardEndTime：" + GameClient.SUtility.Stamp_StampToTime(this._currentCardEndTime).ToString());
                Debug.Log("_lastGetCardTime：" + GameClient.SUtility.Stamp_StampToTime(this._lastGetCardTime).ToString());
                if (this._currentCardStartTime <= this._lastGetCardTime && this._lastGetCardTime <= this._currentCardEndTime)
                {
                    this._canGetHpCard = false;
                    return;
                }
                else
                {
                    this._canGetHpCard = true;
                    this.HasReceiveCard = false;
                }
            }
        }

        /// <summary>
        /// Stamps the claim with the current time. That stamp is what SetCanGetCardByNewTime and
        /// RrefreshMainRedDot compare against the windows.
        /// </summary>
        public void RecordGetCardTime()
        {
            this.HasReceiveCard = true;
            this._lastGetCardTime = GameClient.SUtility.Stamp_TimeToStamp(DateTime.Now);
        }

        public void RecordGetCardValue(int num)
        {
            this._dailyCardValue.Add(num);
        }

        /// <summary>
        /// Time left in the current window. Once it reaches zero, the card can't be claimed until
        /// GetNextCardCoutDown reopens it.
        /// </summary>
        public string GetCurrentCardCoutDown()
        {
            cardTime = this._currentCardEndTime - GameClient.SUtility.Stamp_NowDateTime;
            cardTimeString = SUtility.Kit_NumToTimeFull(cardTime);
            if (cardTime <= 0)
            {
                this._canGetHpCard = false;
            }
            return cardTimeString;
        }
        
        /// <summary>
        /// 获取下一个卡片刷新的时间,当时间到时，更改_canGetHpCard为true,HasReceiveCard为false，进而激活下一个卡片可点击状态。
        /// </summary>
        /// <returns></returns>
        public string GetNextCardCoutDown()
        {
            // Each call clears _canGetHpCard first, so the re-enable below holds only until the
            // next call.
            if (_canGetHpCard)
            {
                this._canGetHpCard = false;
            }
            cardTime = this._nextCardStartTime - GameClient.SUtility.Stamp_NowDateTime;
            cardTimeString = SUtility.Kit_NumToTimeFull(cardTime);
            // When the next start is reached, the current window is recomputed before claiming is
            // reopened, so _nextCardStartTime moves to the following window.
            if (cardTime <= 0)
            {
                this.SetCurrentCardTimeInfo();
                this._canGetHpCard = true;
                this.HasReceiveCard = false;
                RefreshPhysicalCardItem.Trigger();
            }
            return cardTimeString;
        }

        /// <summary>
        /// True only while now lies in the current window (start included, end excluded) and
        /// _canGetHpCard is set.
        /// </summary>
        public bool DetectCardTimeExpired()
        {
            if (GameClient.SUtility.Stamp_NowDateTime < this._currentCardStartTime)
            {
                return false;
            }

            if (GameClient.SUtility.Stamp_NowDateTime < this._currentCardEndTime&&this._canGetHpCard)
            {
                return true;
            }
            return false;
        }

        public bool DetectCanGetHPCard()
        {
            return true;
        }

        /// <summary>
        /// Fast path for a table whose row i holds CardId i + 1: id 3 is read from index 2.
        /// Otherwise it falls back to a linear search and returns null when the id is absent.
        /// </summary>
        public PhysicalCardData GetCardDataByID(int id)
        {
            if (id > 0 && id <= physicalCardDatas.Count&&physicalCardDatas[id-1].CardId==id)
            {
                return physicalCardDatas[id - 1];
            }
            Debug.LogWarning("ID和下标不对应");
            foreach (PhysicalCardData data in physicalCardDatas)
            {
                if (data.CardId==id)
                {
                    return data;

                }
            }
            Debug.LogError("未找到ID");
            return null;
        }
        
        /// <summary>
        /// 获取Hp卡片(去重)
        /// </summary>
        /// <returns></returns>

        public PhysicalCardData GetCardData()
        {
            List<PhysicalCardData> cards = GetRemainCardData();
            return GetRangeCardData(cards);
        }

        private PhysicalCardData GetRangeCardData(List<PhysicalCardData> cards)
        {
            float totalWeightCount = 0;
            foreach (PhysicalCardData data in cards)
            {
                totalWeightCount += data.Weight;
            }
            // Subtracts each weight until one exceeds the remainder. With weights 10, 30 and 60
            // and a draw of 45: 45 becomes 35, then 5, and the third card is returned. Unity's
            // float Range can return its maximum, which runs past every card and lands on the
            // cards[0] return.
            float random = Random.Range(0, totalWeightCount);
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].Weight > random)
                {
                    return cards[i];
                }
                random -= cards[i].Weight;
            }

            return cards[0];
        }

        /// <summary>
        /// Keeps the order of _dailyCardValue. Ids without a matching row are skipped, and a
        /// repeated id appears twice.
        /// </summary>
        public List<PhysicalCardData> GetReceivedCardData()
        {
            List<PhysicalCardData> tempList = new List<PhysicalCardData>();
            for (int i = 0; i < _dailyCardValue.Count; i++)
            {
                for (int j = 0; j < physicalCardDatas.Count; j++)
                {
                    if (physicalCardDatas[j].CardId == _dailyCardValue[i])
                    {
                        tempList.Add(physicalCardDatas[j]);
                        break;
                    }
                }
            }
            return tempList;
        }

        public List<PhysicalCardData> GetRemainCardData()
        {
            List<PhysicalCardData> tempList = new List<PhysicalCardData>();
            for (int i = 0; i < physicalCardDatas.Count; i++)
            {
                if (!_dailyCardValue.Contains(physicalCardDatas[i].CardId))
                {
                    tempList.Add(physicalCardDatas[i]);
                }
            }
            return tempList;
        }

        /// <summary>
        /// Removal works by reference, because the received entries are the same objects as those
        /// in physicalCardDatas. The remaining cards are then shuffled by Utility.ArrayRandomSort.
        /// </summary>
        public List<PhysicalCardData> GetTempAllCards()
        {
            List<PhysicalCardData> receivedList = GetReceivedCardData();
            List<PhysicalCardData> allList = new List<PhysicalCardData>();
            foreach (PhysicalCardData data in physicalCardDatas)
            {
                allList.Add(data);
            }
            for (int i = 0; i < receivedList.Count; i++)
            {
                if (allList.Contains(receivedList[i]))
                {
                    allList.Remove(receivedList[i]);
                }
            }

            allList =  Utility.ArrayRandomSort(allList);
            return allList;
        }

        /// <summary>
        /// 薅羊毛按钮红点
        /// </summary>
        /// <returns></returns>
        public bool RrefreshMainRedDot()
        {
            // Checks only the three base windows, not the extra next-day entry. True when now lies
            // in a window and the last claim falls outside it: at 13:00 with the last claim at
            // 10:00, the 12–18 window starts after the claim.
            for (int i = 0; i < this._dailyCardTime.Count; i++)
            {
                if (this._dailyCardStartTimeStamp[i] <= GameClient.SUtility.Stamp_NowDateTime &&
                    GameClient.SUtility.Stamp_NowDateTime< this._dailyCardEndTimeStamp[i]
                )
                {
                    if (this._dailyCardStartTimeStamp[i] > this._lastGetCardTime||this._lastGetCardTime>=this._dailyCardEndTimeStamp[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #endregion


        #region Event
        /// <summary>
        /// Runs on the next-day event. It zeroes the daily purchase counts and the first-ad flag,
        /// clears received cards and rebuilds the windows. These are field writes, so the setters'
        /// upload-time call does not run.
        /// </summary>
        private void OnRefreshInfo(ClientEvent args = null, object[] obj = null)
        {
            this._buyPremiumPackNum = 0;
            this._buyNormalNum = 0;
            this.IsFirstAdGotToday=false;
            this._dailyCardValue.Clear();
            ResetTime();
        }
        /// <summary>
        /// Clears the lists first because InitHpCardTime only appends, then recomputes the current
        /// window from the new stamps.
        /// </summary>
        void ResetTime()
        {
            this._dailyCardEndTimeStamp.Clear();
            this._dailyCardStartTimeStamp.Clear();
            this.InitHpCardTime();
            this.SetCurrentCardTimeInfo();
        }

        public bool CanBuyPhysicsPack()
        {
            return TodayBuyPremiumPackNum < BuyPremiumPackMax;
        }

        public void ResetToday()
        {
            // Goes through the property, so the upload-time call runs.
            TodayBuyPremiumPackNum = 0;
        }
        #endregion
    }
}
