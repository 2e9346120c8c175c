/*
 * Keeps the player's shop and purchase state: catalog rows read from database tables, a randomly
 * stocked home decoration shop, a three-tier first-charge pack, a limited pack that cycles open
 * and closed, two month-card types with trial windows, and a continuous-recharge track. InitData
 * must run first, because the home shop goods that InitJson or InitProtobuf rebuild are drawn from
 * the catalog it loads. Saved state comes in through InitJson or InitProtobuf and goes out through
 * ToJsonValue or ToProtobuf, which share one field layout. Most property setters call
 * Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop) on every assignment, and purchase and
 * claim methods also call Client.Ins.SaveLocalGameData. Daily resets run from the
 * GameModule.EventOnTomorrow handler, and level thresholds unlock features from the experience
 * level-up handler.
 */
using System;
using FX;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Game;
using Google.Protobuf;
using XPlugin.Update;
using UI;

namespace GameClient
{
    /// <summary>
    /// Nearly every persisted property below calls SetAndSaveLocalUploadTime in its setter, so the
    /// loaders trigger that call once per assigned field. Plain fields such as
    /// NewPlayerDiamondStartTime, PromotionCount, IsBuy199, WatchADMonthCard,
    /// TryOutMonthCardEndTime and TodayHaveShowMonthCard, and the IsMonthCardFirstCharge setter,
    /// skip it, so changing only those waits for some other save.
    /// </summary>
    public class ShopModule : BaseModule
    {
        /// <summary>
        /// Month card states under the names the recharge items use: No is not bought.
        /// </summary>
        public static class BuyState
        {
            /// <summary>
            /// Same value that GetMonthSCardState and GetMonthBCardState return by default when no
            /// purchase or trial is active.
            /// </summary>
            public const MonthCardState No = MonthCardState.canBuy;
        }

        public static int FreeMonthTime = 1800;
        /// <summary>
        /// Sentinel values: 0 means not yet decided, and CheckNewPlayer turns 0 into -1 when Guide1
        /// has ended or 1 otherwise. OnRefreshInfo runs its monthly reset only when the value is
        /// -1.
        /// </summary>
        public  long NewPlayerDiamondStartTime = 0;
        
        
        /// <summary>
        /// Holds the year and month joined by a colon, as OnRefreshInfo writes them, with no zero
        /// padding. OnRefreshInfo splits on the colon and parses both halves as int, so any other
        /// format throws there.
        /// </summary>
        public string FirstBuyDiamondYearMonth
        {
            get => firstBuyDiamondYearMonth;
            set
            {
                firstBuyDiamondYearMonth = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        private string firstBuyDiamondYearMonth = "";

        /// <summary>
        /// Indices bought since the last monthly clear in OnRefreshInfo. BuyDiamondCurMonth keeps
        /// it free of duplicates, but the loaders append stored values without clearing, so they
        /// expect the list to start empty.
        /// </summary>
        public List<int> HaveBuyIndex = new List<int>();
        
        /// <summary>
        /// True means the index is already in HaveBuyIndex, that is, it was bought since the last
        /// monthly clear, despite the method name.
        /// </summary>
        public bool GetIsFirstBuyDiamondCurMonth(int index)
        {
           return HaveBuyIndex.Contains(index);
        }

        /// <summary>
        /// Adds the index only once. This method makes no save call, so the new entry reaches
        /// storage with the next save that serializes the module.
        /// </summary>
        public void BuyDiamondCurMonth(int index)
        {
            if (!HaveBuyIndex.Contains(index))
            {
                HaveBuyIndex.Add(index);
            }
        }
        /// <summary>
        /// Plain flag stored under the top-level IsBuy199 key in both the JSON and protobuf forms.
        /// </summary>
        public bool IsBuy199 = false;
        
        /// <summary>
        /// Stored inside the firstCharge block in both formats, but read and written only by the
        /// loaders and serializers here.
        /// </summary>
        public int PromotionCount = 0;

        /// <summary>
        /// Filled once by InitData from the Shop table; nothing here clears it, so a second
        /// InitData call appends duplicates.
        /// </summary>
        public List<ShopData> ShopDatas = new List<ShopData>();
        public List<CoinShopData> CoinShopDatas = new List<CoinShopData>();
        /// <summary>
        /// Full catalog of home-shop decorations, built from the TrimItem and DecorateItem tables,
        /// holding only rows whose currency is known. Every random draw for the home shop picks
        /// from this list.
        /// </summary>
        public List<DecorateShopData> DecorateShopDatas = new List<DecorateShopData>();
        /// <summary>
        /// Goods currently on display, rebuilt from DecrateShopState on load and always kept sorted
        /// by SetHomeShopGoodsInOrder: diamond goods first, then decorate-point goods, each by
        /// ascending price.
        /// </summary>
        public List<DecorateShopData> DecorateShopGoods = new List<DecorateShopData>();
        /// <summary>
        /// Triggered by RefreshHomeShop after the displayed goods are regenerated.
        /// </summary>
        public static readonly ClientEvent EventOnHomeShopRefreshGoods = new ClientEvent();
        /// <summary>
        /// InitData registers OnCoinBuyEngery on this event.
        /// </summary>
        public static readonly ClientEvent EventOnCoinBuyEngery = new ClientEvent();
        /// <summary>
        /// Keys are the IDs of the decorations on display and values are how many times each was
        /// bought (BuyHomeShopGood adds 1). Only this dictionary is persisted, so its key set
        /// decides which goods InitHomeShopGoods shows after a reload.
        /// </summary>
        public ObservableDictionary<int, int> DecrateShopState = new ObservableDictionary<int, int>(ObserveType.Main_Shop);
        
        public bool NewDay = false;
        /// <summary>
        /// Not persisted. Set by CreateHomeShopGoods callers RefreshHomeShop and
        /// SetHomeShopRefreshTime, cleared by SetHomeShopRedDotHide, and read by
        /// RrefreshMainRedDot.
        /// </summary>
        private bool homeShopRedDot = false;
        private long decrateShopRefreshTime = 0;
        
        /// <summary>
        /// Stamp of the next home-shop refresh. 0 means none is scheduled, and
        /// SetHomeShopRefreshTime then schedules one six hours ahead.
        /// </summary>
        private long DecrateShopRefreshTime
        {
            get => decrateShopRefreshTime;
            set
            {
                decrateShopRefreshTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        /// <summary>
        /// Time left until DecrateShopRefreshTime, computed only inside SetHomeShopRefreshTime, so
        /// HomeShopRefreshTime shows the value from the last call to that method, not a live
        /// countdown.
        /// </summary>
        private long coutDownTime = 0;
        public string HomeShopRefreshTime => TimeUtil.FormatCountDown(coutDownTime);
        /// <summary>
        /// Number of diamond-priced slots for the current home level. It is read again on every
        /// access, so it can grow as the home level rises, which CreateLevelGoods checks for.
        /// </summary>
        public int HomeDiamondGoodAmount => Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level).ShopDiamondItemNum;
        private bool homeDecorateRedTip = false;

        public bool HomeDecorateRedTip
        {
            get => homeDecorateRedTip;
            set
            {
                homeDecorateRedTip = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        /// <summary>
        /// Number of decorate-point slots for the current home level, read again on every access
        /// like HomeDiamondGoodAmount.
        /// </summary>
        public int HomeDecoratePointGoodAmount => Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level).ShopPointItemNum;

        #region 首充
        private bool _isOpenFirstCharge = false;
        /// <summary>
        /// Set to true by UnlockFirstCharge, which UnlockMonthCard calls when the player reaches
        /// level 4.
        /// </summary>
        public bool isOpenFirstCharge
        {
            get => _isOpenFirstCharge;
            set
            {
                _isOpenFirstCharge = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        /// <summary>
        /// One stamp per claimed first-charge tier, appended by GetFirstChargeReward. Its Count (0
        /// to 3) tells GetChargeItemType how many tiers are claimed, and CorrectStopBuy starts the
        /// limited pack when it reaches 3.
        /// </summary>
        public ObservableList<long> firstChargeGetTime = new ObservableList<long>(ObserveType.Main_Shop);

        private int _firstChargeRes = 0;
        /// <summary>
        /// Set to 3 by BuyFirstChargeSuccess and lowered by 1 for each tier GetFirstChargeReward
        /// claims.
        /// </summary>
        public int firstChargeRes
        {
            get => _firstChargeRes;
            set
            {
                _firstChargeRes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        private bool _isMonthCardFirstCharge = false;
        /// <summary>
        /// This setter does not call SetAndSaveLocalUploadTime, unlike the other first-charge
        /// properties.
        /// </summary>
        public bool IsMonthCardFirstCharge
        {
            get => _isMonthCardFirstCharge;
            set
            {
                _isMonthCardFirstCharge = value;
            }
        }

        private long _firstChargeBuyTime = 0;
        /// <summary>
        /// 0 means the first-charge pack is not bought. Once set, it is day 0 for the calendar-day
        /// unlocking in GetChargeItemType, and BuyMonthCardFirstChargeSuccess uses it to grant the
        /// pack only once.
        /// </summary>
        public long firstChargeBuyTime
        {
            get => _firstChargeBuyTime;
            set
            {
                _firstChargeBuyTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        #endregion

        #region 限购礼包

        /// <summary>
        /// Three limited-pack purchase slots. BuyStopBuyChargeSuccess sets the lowest false slot to
        /// true, and CloseBuyStopCharge and CorrectStopBuy reset them all.
        /// </summary>
        public bool[] stopBuyCharges = new bool[3];

        /// <summary>
        /// Per-slot state of the extra reward that comes with each limited-pack purchase: cannot
        /// until bought, can after BuyStopBuyChargeSuccess, haveGet after GetStopBuyChargeExtra.
        /// </summary>
        public ChargeItemType[] stopBuyExtras =
        {
            ChargeItemType.cannot, ChargeItemType.cannot ,ChargeItemType.cannot
        };

        private long _stopBuyChargeStartTime = 0;
        /// <summary>
        /// Together with stopBuyChargeEndTime this encodes the limited-pack phase: both 0 means
        /// never started, start set with end 0 means running, start 0 with end set means ended or
        /// resting. CorrectStopBuy reads and moves between these phases.
        /// </summary>
        public long stopBuyChargeStartTime
        {
            get => _stopBuyChargeStartTime;
            set
            {
                _stopBuyChargeStartTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        private long _stopBuyChargeEndTime = 0;
        public long stopBuyChargeEndTime { 
            get => _stopBuyChargeEndTime;
            set
            {
                _stopBuyChargeEndTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        #endregion
        #region 双倍礼包
        /// <summary>
        /// These counters are only restored and serialized here; other code changes them through
        /// the setters, which call SetAndSaveLocalUploadTime each time.
        /// </summary>
        private int _shopLotteryTimes = 0;

        public int ShopLotteryTimes
        {
            get => _shopLotteryTimes;
            set
            {
                _shopLotteryTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        private int _shopBuyTimes = 0;
        public int ShopBuyTimes
        {
            get => _shopBuyTimes;
            set
            {
                _shopBuyTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        private int _shopWatchTimes = 0;
        public int ShopWatchTimes
        {
            get => _shopWatchTimes;
            set
            {
                _shopWatchTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        private int mainShopWatchTimes = 0;
        public int MainShopWatchTimes
        {
            get => mainShopWatchTimes;
            set
            {
                mainShopWatchTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private int homeShopWatchTimes = 0;
        public int HomeShopWatchTimes
        {
            get => homeShopWatchTimes;
            set
            {
                homeShopWatchTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        

        #endregion

        #region VIP年卡
        /// <summary>
        /// Cache for BMonthCardAvatarID; -1 until the first read.
        /// </summary>
        private int bAvatarID = -1;
        /// <summary>
        /// Parses the second comma-separated entry of SpecialValueDic["MonthlyAvatar"], so the
        /// value must hold at least two integers. The result is cached only when it is positive; a
        /// parsed 0 or negative value is parsed again on every read.
        /// </summary>
        public int BMonthCardAvatarID
        {
            get
            {
                if (bAvatarID > 0)
                {
                    return bAvatarID;
                }
                else
                {
                    bAvatarID = int.Parse(Client.Ins.SubIsland.SpecialValueDic["MonthlyAvatar"].Split(",")[1]);
                    return bAvatarID;
                }
            }
        }
        
        private int sAvatarID = -1;
        /// <summary>
        /// Same as BMonthCardAvatarID but takes the first comma-separated entry, at index 0.
        /// </summary>
        public int SMonthCardAvatarID
        {
            get
            {
                if (sAvatarID > 0)
                {
                    return sAvatarID;
                }
                else
                {
                    sAvatarID = int.Parse(Client.Ins.SubIsland.SpecialValueDic["MonthlyAvatar"].Split(",")[0]);
                    
                    return sAvatarID;
                }
            }
        }
        
        private bool _isBuy2BCard;
        /// <summary>
        /// When true, every B-card window check uses 60 days instead of 30. CorrectMonthCard sets
        /// it back to false once the window has passed.
        /// </summary>
        public bool isBuy2BCard
        {
            get => _isBuy2BCard;
            set
            {
                _isBuy2BCard = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private bool _isBuy2SCard;
        /// <summary>
        /// When true, every S-card window check uses 60 days instead of 30. CorrectMonthCard sets
        /// it back to false once the window has passed.
        /// </summary>
        public bool isBuy2SCard
        {
            get => _isBuy2SCard;
            set
            {
                _isBuy2SCard = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private int _loginDay = 1;
        /// <summary>
        /// Starts at 1, is incremented once per day by OnRefreshInfo, and has a private setter, so
        /// only the loaders and that handler change it. Each assignment is logged through
        /// Debug.LogError.
        /// </summary>
        public int LoginDay
        {
            get => _loginDay;
            private set
            {
                _loginDay = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
                Debug.LogError("登录天数" + _loginDay);
            }
        }

        /// <summary>
        /// Reset to 0 each day by OnRefreshInfo.
        /// </summary>
        public int WatchADMonthCard = 0;

        /// <summary>
        /// Stamp when the trial period ends. AddMagnetTime extends it and GetMonthCardTryOut
        /// compares it with DateTimeExt.ToTimeStamp(DateTime.Now) rather than
        /// SUtility.Stamp_NowDateTime.
        /// </summary>
        public long TryOutMonthCardEndTime = 0;

        private int _trySignDay = 0;
        /// <summary>
        /// Incremented once per claim by GetTryBCardReward.
        /// </summary>
        public int TrySignDay
        {
            get => _trySignDay;
            set
            {
                _trySignDay = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        private long _trySignTime = 0;
        /// <summary>
        /// Stamp of the last trial claim. GetMonthBCardState compares it with now by calendar day
        /// to decide between canGet and haveGet during a trial.
        /// </summary>
        public long TrySignTime
        {
            get => _trySignTime;
            set
            {
                _trySignTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        /// <summary>
        /// Reset to false each day by OnRefreshInfo.
        /// </summary>
        public bool TodayHaveShowMonthCard = false;
        
        private bool _isOpenMonthCard = false;
        /// <summary>
        /// Set by UnlockMonthCard; OnExpLevelUpEvent checks it so the unlock and its dialog happen
        /// only once.
        /// </summary>
        public bool isOpenMonthCard
        {
            get => _isOpenMonthCard;
            set
            {
                _isOpenMonthCard = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private ChargeEnum _sMonthCardDecorate = ChargeEnum.Null;
        /// <summary>
        /// Decoration handed out by the next S-card purchase. ChargeEnum.Null is replaced by the
        /// first entry of smonthCardDecorates in CorrectMonthCard, and CorrectMonthCard moves it
        /// forward when a card period ends.
        /// </summary>
        public ChargeEnum sMonthCardDecorate
        {
            get => _sMonthCardDecorate;
            set
            {
                _sMonthCardDecorate = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        /// <summary>
        /// Each buy list holds one stamp per purchase, and its last element starts the active
        /// period. Each get list holds one stamp per daily claim; only its last element is compared
        /// with today. CorrectMonthCard replaces a get list with a new empty instance when its card
        /// expires.
        /// </summary>
        public ObservableList<long> sMonthCardBuys = new ObservableList<long>(ObserveType.Main_Shop);
        public ObservableList<long> sMonthCardGets = new ObservableList<long>(ObserveType.Main_Shop);
        public ObservableList<long> bMonthCardBuys = new ObservableList<long>(ObserveType.Main_Shop);
        public ObservableList<long> bMonthCardGets = new ObservableList<long>(ObserveType.Main_Shop);
        
        /// <summary>
        /// Indexed by the number of past purchases when a period ends: after the first S-card
        /// period the decoration at index 1 is offered, after the second index 2, and once the
        /// count reaches the length of 3 the cycle restarts at index 0.
        /// </summary>
        public ChargeEnum[] smonthCardDecorates =
            {ChargeEnum.catTeaserStick, ChargeEnum.clothesHanger, ChargeEnum.bookshelf};
        public ChargeEnum[] monthCardDecorates =
            {ChargeEnum.puzzleGrid, ChargeEnum.blueTeaTrolley,ChargeEnum.lightMusicalInstrument};
        
        
        
        private long _bMonthCardTrialEnd = 0;
        /// <summary>
        /// 0 means never set; the purchase methods change 0 to -2. A positive value is the trial
        /// end stamp. GetMonthBCardState with its default argument treats any positive value as a
        /// trial, without comparing it with now. The storage keys are crossed with the property
        /// names: this one is saved as BMonthCardTrialEndNew.
        /// </summary>
        public long bMonthCardTrialEnd
        {
            get => _bMonthCardTrialEnd;
            set
            {
                _bMonthCardTrialEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        private long _bMonthCardTrialEnd15Min = 0;

        /// <summary>
        /// Second B-card trial window, read only by GetMonthBCardIsOpen, and saved under the
        /// bMonthCardTrialEnd key.
        /// </summary>
        public long BMonthCardTrialEnd15Min
        {
            get => _bMonthCardTrialEnd15Min;
            set
            {
                _bMonthCardTrialEnd15Min = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private long _combinationCardEnd = 0;
        /// <summary>
        /// Only restored and serialized in this class.
        /// </summary>
        public long CombinationCardEnd
        {
            get => _combinationCardEnd;
            set
            {
                _combinationCardEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        

        private ChargeEnum _bMonthCardDecorate = ChargeEnum.Null;
        public ChargeEnum bMonthCardDecorate
        {
            get => _bMonthCardDecorate;
            set
            {
                _bMonthCardDecorate = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        
        private bool monthCardUsingEnd = false;
        public bool MonthCardUsingEnd
        {
            get => monthCardUsingEnd;
            set
            {
                monthCardUsingEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        /// <summary>
        /// Extends the trial by t. Worked example: with the end at 900 and now at 1000, the trial
        /// has lapsed and the new end is 1000 + t; with the end at 1200, t is added to 1200, so
        /// unused time carries over.
        /// </summary>
        public void AddMagnetTime(int t)
        {
            long stamp = DateTimeExt.ToTimeStamp(DateTime.Now);
            if (stamp >= TryOutMonthCardEndTime)
            {
                TryOutMonthCardEndTime = stamp + t;
            }
            else
            {
                TryOutMonthCardEndTime += t;
            }
        }

        #endregion

        #region 连续充值

        /// <summary>
        /// Rows of the ContinuousRecharge table in table order; CurRechargeIndex points at the
        /// current step.
        /// </summary>
        private List<ContinuousRechargeData> continuousRechargeDatas = new List<ContinuousRechargeData>();

        private long rechargeStarTime = 0;
        /// <summary>
        /// 0 means the track has not started. CheckAndOpenContinuousRecharge sets it once, which
        /// also stops that method from opening the track again.
        /// </summary>
        public long RechargeStarTime
        {
            get => rechargeStarTime;
            set
            {
                rechargeStarTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }
        private int _curRechargeIndex = 0;
        public int CurRechargeIndex
        {
            get => _curRechargeIndex;
            set
            {
                _curRechargeIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
            }
        }

        public int ContinuousRechargeCount => continuousRechargeDatas.Count;

        /// <summary>
        /// Returns null when the index is past the end, as it is once CurRechargeIndex reaches
        /// ContinuousRechargeCount.
        /// </summary>
        public ContinuousRechargeData GetContinuousRechargeData(int index)
        {
            if (index >= continuousRechargeDatas.Count)
            {
                return null;
            }
            return continuousRechargeDatas[index];
        }

        /// <summary>
        /// Opens the track only at level 6 or above and only if it has never started: it resets the
        /// step to 0, stamps the start and shows the dialog.
        /// </summary>
        public void CheckAndOpenContinuousRecharge()
        {
            if (Client.Ins.Experience.NowLevel >= 6 && Client.Ins.Shop.RechargeStarTime <= 0)
            {
                CurRechargeIndex = 0;
                Client.Ins.Shop.RechargeStarTime = SUtility.Stamp_NowDateTime;
                ContinuousRechargeDialog.Show();
            }
        }
        
        /// <summary>
        /// Once CurRechargeIndex reaches the row count this turns false, but RechargeStarTime stays
        /// positive, so CheckAndOpenContinuousRecharge does not restart the track.
        /// </summary>
        public bool IsOpenRecharge => Client.Ins.Shop.RechargeStarTime > 0 && CurRechargeIndex < ContinuousRechargeCount;

        /// <summary>
        /// Picks the rule from the current step's UnlockType. MonthCard steps light up when either
        /// card is in any state other than canBuy; the B card is checked with trials excluded. Free
        /// steps light up unless their LevelUnlock is above the current level. Other steps light up
        /// only at index 1 when the first-charge pack was bought after the track started.
        /// </summary>
        public bool GetIsShowRechargeRed()
        {
            ContinuousRechargeData rechargeData = GetContinuousRechargeData(CurRechargeIndex);
            UnlockType unlockType = rechargeData.UnlockType;
            int curLevel = Client.Ins.Experience.NowLevel;
            bool isShowRed = false;
            if (unlockType == UnlockType.MonthCard)
            {
                if (GetMonthBCardState(false) != MonthCardState.canBuy || GetMonthSCardState() != MonthCardState.canBuy)
                {
                    isShowRed = true;
                }
            }
            else if (unlockType == UnlockType.Free)
            {
                isShowRed = true;
                if (rechargeData.LevelUnlock > 0 && curLevel < rechargeData.LevelUnlock)
                {
                    isShowRed = false;
                }
            }
            else
            {
                // Comparing with RechargeStarTime means a first-charge purchase made before the
                // track opened does not count for this step.
                if (CurRechargeIndex == 1 && firstChargeBuyTime > 0 && firstChargeBuyTime > Client.Ins.Shop.RechargeStarTime)
                {
                    isShowRed = true;
                }
            }

            return isShowRed;
        }
        #endregion
        
        /// <summary>
        /// Loads the catalog tables, then registers the level-up, coin-energy and day-change
        /// handlers and calls cb synchronously. Only continuousRechargeDatas is cleared first; the
        /// other catalog lists are appended to.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Shop"].GetReader();
            while (reader.Read())
            {
                var item = new ShopData(reader);
                ShopDatas.Add(item);
            }
            
            var coinReader = db["CoinShop"].GetReader();
            while (coinReader.Read())
            {
                var item = new CoinShopData(coinReader);
                CoinShopDatas.Add(item);
            }

            var trimReader = db["TrimItem"].GetReader();
            while (trimReader.Read())
            {
                DecorateShopData decorateShop = new DecorateShopData();
                decorateShop.BindDecorateShopDataByTrimItem(trimReader);
                // Rows whose currency is Unknown are left out, so they are never drawn into the
                // home shop.
                if (decorateShop.Currency != ItemType.Unknown)
                {
                    DecorateShopDatas.Add(decorateShop);
                }
            }

            var decorateReader = db["DecorateItem"].GetReader();
            while (decorateReader.Read())
            {
                DecorateShopData decorateShop = new DecorateShopData();
                decorateShop.BindDecorateShopDataByDecorateItem(decorateReader);
                if (decorateShop.Currency != ItemType.Unknown)
                {
                    DecorateShopDatas.Add(decorateShop);
                }
            }
            
            var continuousRechargeReader = db["ContinuousRecharge"].GetReader();
            continuousRechargeDatas.Clear();
            while (continuousRechargeReader.Read())
            {
                continuousRechargeDatas.Add(new ContinuousRechargeData(continuousRechargeReader));
            }
            
            ExperienceModule.ExpLevelUpEvent?.Register(OnExpLevelUpEvent);
            EventOnCoinBuyEngery?.Register(OnCoinBuyEngery);
            GameModule.EventOnTomorrow.Register(OnRefreshInfo);
            cb?.Invoke();
        }
        
        

        /// <summary>
        /// Restores state from the save JSON. The Opt* readers return defaults for missing keys, so
        /// an empty object yields a fresh state. Lists and DecrateShopState are appended to, not
        /// replaced, so they must start empty.
        /// </summary>
        public void InitJson(JObject json)
        {
            JObject HomeShop = json["HomeShop"].OptObject();
            DecrateShopRefreshTime = HomeShop["DecrateShopRefreshTime"].OptLong();
            foreach (var item in HomeShop["HomeShopStat"].OptObject())
            {
                // JSON object names are strings, so the IDs written by ToJsonValue as text are
                // parsed back to int here.
                DecrateShopState.Add(int.Parse(item.Name), item.AsInt());
            }

            // Without saved goods a new random selection is drawn and recorded in
            // DecrateShopState; otherwise the display list is rebuilt from the saved IDs, keeping
            // the same goods after a restart.
            if (DecrateShopState.Count == 0)
            {
                CreateHomeShopGoods();
            }
            else
            {
                InitHomeShopGoods();
            }
            HomeDecorateRedTip = json["HomeDecorateRedTip"].OptBool();
            #region 首充
            JObject firstCharge = json["firstCharge"].OptObject();
            foreach (var getTime in firstCharge["firstChargeGetTime"].OptArray())
            {
                firstChargeGetTime.Add(getTime.AsLong());
            }
            firstChargeRes = firstCharge["firstChargeRes"].OptInt(0);
            firstChargeBuyTime = firstCharge["firstChargeBuyTime"].OptLong(0);
            isOpenFirstCharge = firstCharge["isOpenFirstCharge"].OptBool();
            IsMonthCardFirstCharge = firstCharge["IsMonthCardFirstCharge"].OptBool();
            FirstBuyDiamondYearMonth = firstCharge["FirstBuyDiamondYearMonth"].OptString();
            NewPlayerDiamondStartTime = firstCharge["NewPlayerDiamondStartTime"].OptLong();
            // Runs after NewPlayerDiamondStartTime is loaded, so a missing or 0 value becomes -1
            // or 1 from the current Guide1 state.
            CheckNewPlayer();
            PromotionCount = firstCharge["PromotionCount"].OptInt();
            #endregion
            #region 限购
            JObject stopBuyCharge = json["stopBuyCharge"].OptObject();
            var stopBuyChargesData = stopBuyCharge["stopBuyCharges"].OptArray();
            // Copies stored element i into slot i; slots with no stored element keep their current
            // value.
            for (int i = 0; i < stopBuyChargesData.Count; i++)
            {
                stopBuyCharges[i] = stopBuyChargesData[i].OptBool();
            }
            var stopBuyExtraData = stopBuyCharge["stopBuyExtras"].OptArray();
            for (int i = 0; i < stopBuyExtraData.Count; i++)
            {
                // Entries that are missing or can't be read become ChargeItemType.show.
                stopBuyExtras[i] = stopBuyExtraData[i].OptEnum<ChargeItemType>(ChargeItemType.show);
            }
            stopBuyChargeStartTime = stopBuyCharge["stopBuyChargeStartTime"].OptLong();
            stopBuyChargeEndTime = stopBuyCharge["stopBuyChargeEndTime"].OptLong();
            #endregion
            
            #region VIP
            JObject monthCard = json["monthCard"].OptObject();
            isOpenMonthCard = monthCard["isOpenMonthCard"].OptBool();
            TodayHaveShowMonthCard = monthCard["TodayHaveShowMonthCard"].OptBool();
            
            MonthCardUsingEnd = monthCard["MonthCardUsingEnd"].OptBool();
            // The storage keys are crossed: the BMonthCardTrialEndNew key feeds bMonthCardTrialEnd
            // and the bMonthCardTrialEnd key feeds BMonthCardTrialEnd15Min, matching ToJsonValue.
            bMonthCardTrialEnd = monthCard["BMonthCardTrialEndNew"].OptLong(); 
            BMonthCardTrialEnd15Min = monthCard["bMonthCardTrialEnd"].OptLong(); 
            // A missing LoginDay defaults to 1, the same as the field's initial value.
            LoginDay = monthCard["LoginDay"].OptInt(1);
            TrySignDay = monthCard["TrySignDay"].OptInt(0);
            TrySignTime = monthCard["TrySignTime"].OptLong();
            CombinationCardEnd = monthCard["CombinationCardEnd"].OptLong();
            foreach (var buy in monthCard["sMonthCardBuys"].OptArray())
            {
                sMonthCardBuys.Add(buy.AsLong());
            }
            foreach (var buy in monthCard["sMonthCardGets"].OptArray())
            {
                sMonthCardGets.Add(buy.AsLong());
            }
            sMonthCardDecorate = monthCard["sMonthCardDecorate"].OptEnum<ChargeEnum>();
            foreach (var buy in monthCard["bMonthCardBuys"].OptArray())
            {
                bMonthCardBuys.Add(buy.AsLong());
            }
            foreach (var buy in monthCard["bMonthCardGets"].OptArray())
            {
                bMonthCardGets.Add(buy.AsLong());
            }
            
            foreach (var buy in monthCard["HaveBuyIndex"].OptArray())
            {
                HaveBuyIndex.Add(buy.AsInt());
            }
            
            bMonthCardDecorate = monthCard["bMonthCardDecorate"].OptEnum<ChargeEnum>();
            
            WatchADMonthCard = monthCard["WatchADMonthCard"].OptInt();

            TryOutMonthCardEndTime = monthCard["TryOutMonthCardEndTime"].OptLong();

            isBuy2BCard = monthCard["isBuy2BCard"].OptBool();
            
            isBuy2SCard = monthCard["isBuy2SCard"].OptBool();
            #endregion
            
            JObject continuousRecharge = json["continuousRecharge"].OptObject();
            CurRechargeIndex = continuousRecharge["CurRechargeIndex"].OptInt();
            RechargeStarTime = continuousRecharge["RechargeStarTime"].OptLong();

            ShopLotteryTimes = json["ShopLotteryTimes"].OptInt();
            ShopBuyTimes = json["ShopBuyTimes"].OptInt();
            ShopWatchTimes = json["ShopWatchTimes"].OptInt();
            MainShopWatchTimes = json["MainShopWatchTimes"].OptInt();
            HomeShopWatchTimes = json["HomeShopWatchTimes"].OptInt();

            IsBuy199 = json["IsBuy199"].OptBool();
        }

        /// <summary>
        /// Protobuf counterpart of InitJson. A null msg leaves every field at its protobuf default,
        /// so the home shop is stocked from scratch. A null sub-message leaves its fields
        /// untouched, while top-level scalars are always overwritten.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            PbShop shopPb = new PbShop();
            if (msg != null)
            {
                shopPb.MergeFrom(msg);    
            }
                    
            #region 码头商店数据
            HomeDecorateRedTip = shopPb.HomeDecorateRedTip;
            if (shopPb.HomeShop != null)
            {
                PbShopHomeShop shopHomeShop = shopPb.HomeShop;
                DecrateShopRefreshTime = shopHomeShop.DecrateShopRefreshTime;
                if (shopHomeShop.HomeShopStat != null)
                {
                    foreach (var item in shopHomeShop.HomeShopStat)
                    {
                        // Map keys are strings, written by ToProtobuf from the int IDs.
                        DecrateShopState.Add(int.Parse(item.Key), item.Value);
                    }
                }
            }
            
            if (DecrateShopState.Count == 0)
            {
                CreateHomeShopGoods();
            }
            else
            {
                InitHomeShopGoods();
            }

            #endregion
            
            #region 首充
            if (shopPb.FirstCharge != null)
            {
                PbShopFirstCharge firstCharge = shopPb.FirstCharge;
                if (firstCharge.FirstChargeGetTime != null)
                {
                    foreach (var item in firstCharge.FirstChargeGetTime)
                    {
                        firstChargeGetTime.Add(item);
                    }
                }
                firstChargeRes = firstCharge.FirstChargeRes;
                firstChargeBuyTime = firstCharge.FirstChargeBuyTime;
                FirstBuyDiamondYearMonth = firstCharge.FirstBuyDiamondYearMonth;
                NewPlayerDiamondStartTime = firstCharge.NewPlayerDiamondStartTime;
                PromotionCount = firstCharge.PromotionCount;
                isOpenFirstCharge = firstCharge.IsOpenFirstCharge;
                IsMonthCardFirstCharge = firstCharge.IsMonthCardFirstCharge;
                
            }
            // Runs even when FirstCharge is absent, so NewPlayerDiamondStartTime still leaves the
            // 0 state.
            CheckNewPlayer();
            #endregion
            
            #region 限购
            if (shopPb.StopBuyCharge != null)
            {
                PbShopStopBuyCharge stopBuyCharge = shopPb.StopBuyCharge;
                stopBuyChargeStartTime = stopBuyCharge.StopBuyChargeStartTime;
                stopBuyChargeEndTime = stopBuyCharge.StopBuyChargeEndTime;
                if (stopBuyCharge.StopBuyCharges != null)
                {
                    var stopBuyChargesData = stopBuyCharge.StopBuyCharges;
                    for (int i = 0; i < stopBuyChargesData.Count; i++)
                    {
                        stopBuyCharges[i] = stopBuyChargesData[i];
                    }
                }

                if (stopBuyCharge.StopBuyExtras != null)
                {
                    var stopBuyExtraData = stopBuyCharge.StopBuyExtras;
                    for (int i = 0; i < stopBuyExtraData.Count; i++)
                    {
                        // Stored as int; cast back to the enum with no range check.
                        stopBuyExtras[i] = (ChargeItemType) stopBuyExtraData[i];
                    }
                }
            }
            #endregion
            
            #region 年卡
            if (shopPb.MonthCard != null)
            {
                PbShopMonthCard monthCard = shopPb.MonthCard;
                isOpenMonthCard = monthCard.IsOpenMonthCard;
                TodayHaveShowMonthCard = monthCard.TodayHaveShowMonthCard;
                MonthCardUsingEnd = monthCard.MonthCardUsingEnd;
                bMonthCardTrialEnd = monthCard.BMonthCardTrialEndNew; 
                // The same crossed naming as InitJson: BMonthCardTrialEndNew holds
                // bMonthCardTrialEnd and BMonthCardTrialEnd feeds BMonthCardTrialEnd15Min.
                BMonthCardTrialEnd15Min = monthCard.BMonthCardTrialEnd; 
                // Unlike InitJson, no default of 1 is applied, so an absent value loads as 0.
                LoginDay = monthCard.LoginDay;
                TrySignDay = monthCard.TrySignDay;
                TrySignTime = monthCard.TrySignTime;
                CombinationCardEnd = monthCard.CombinationCardEnd;
                
                sMonthCardDecorate = (ChargeEnum) monthCard.SMonthCardDecorate;
                
                bMonthCardDecorate = (ChargeEnum) monthCard.BMonthCardDecorate;
                
                WatchADMonthCard = monthCard.WatchADMonthCard;
                
                TryOutMonthCardEndTime = monthCard.TryOutMonthCardEndTime;

                isBuy2BCard = monthCard.IsBuy2BCard;
                isBuy2SCard = monthCard.IsBuy2SCard;
                
                if (monthCard.SMonthCardBuys != null)
                {
                    foreach (var buy in monthCard.SMonthCardBuys)
                    {
                        sMonthCardBuys.Add(buy);
                    }
                }
                if (monthCard.SMonthCardGets != null)
                {
                    foreach (var buy in monthCard.SMonthCardGets)
                    {
                        sMonthCardGets.Add(buy);
                    }
                }

                if (monthCard.BMonthCardBuys != null)
                {
                    foreach (var buy in monthCard.BMonthCardBuys)
                    {
                        bMonthCardBuys.Add(buy);
                    }
                }

                if (monthCard.BMonthCardGets != null)
                {
                    foreach (var buy in monthCard.BMonthCardGets)
                    {
                        bMonthCardGets.Add(buy);
                    }
                }
                
                if (monthCard.HaveBuyIndex != null)
                {
                    foreach (var buy in monthCard.HaveBuyIndex)
                    {
                        HaveBuyIndex.Add(buy);
                    }
                }
            }
            #endregion

            if (shopPb.Recharge != null)
            {
                PbShopRecharge pbShopRecharge = shopPb.Recharge;
                CurRechargeIndex = pbShopRecharge.CurRechargeIndex;
                RechargeStarTime = pbShopRecharge.RechargeStarTime;
            }

            ShopLotteryTimes = shopPb.ShopLotteryTimes;
            ShopBuyTimes = shopPb.ShopBuyTimes;
            ShopWatchTimes = shopPb.ShopWatchTimes;
            MainShopWatchTimes = shopPb.MainWatchTimes;
            HomeShopWatchTimes = shopPb.HomeWatchTimes;
            IsBuy199 = shopPb.IsBuy199;
        }
        

        /// <summary>
        /// Acts only while the value is still 0: -1 when Guide1 has already ended at load time, 1
        /// when it has not. Only -1 enables the monthly reset in OnRefreshInfo.
        /// </summary>
        private void CheckNewPlayer()
        {
            if (NewPlayerDiamondStartTime == 0)
            {
                //刷新时间没有
                if (Client.Ins.Guide.Guide1.isEnd)
                {
                    //引导已经结束
                    NewPlayerDiamondStartTime = -1; 
                }
                else
                {
                    NewPlayerDiamondStartTime = 1;
                }
            }
        }

        public void Ready()
        {
            
        }

        public void Destroy()
        {
            
        }
        
        /// <summary>
        /// Day-change handler registered in InitData; both parameters are optional so it can be
        /// called directly. It runs the monthly HaveBuyIndex reset and then the daily resets.
        /// </summary>
        private void OnRefreshInfo(ClientEvent args = null, object[] obj = null)
        {
            //台子活动购买刷新
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            // The monthly check needs both the -1 sentinel and a non-empty stored year and month;
            // otherwise FirstBuyDiamondYearMonth is left as it is and HaveBuyIndex is never
            // cleared here.
            if (NewPlayerDiamondStartTime == -1 && !String.IsNullOrEmpty(FirstBuyDiamondYearMonth))
            {
                string[] str = FirstBuyDiamondYearMonth.Split(":");
                int y = int.Parse(str[0]);
                int m = int.Parse(str[1]);
                // Example: with month 2 stored and the current month 3, the stored text is
                // rewritten to the current year and month, and HaveBuyIndex is cleared so every
                // index can be bought again.
                if (y != year || m != month)
                {
                    FirstBuyDiamondYearMonth ="" + year + ":" + month;
                    HaveBuyIndex.Clear();
                }
            }

            WatchADMonthCard = 0;
            //保证每日刷新
            TodayHaveShowMonthCard = false;
            // Goes through the private setter, so the new count is logged and
            // SetAndSaveLocalUploadTime is called.
            ++LoginDay;
            if (XUI.SingleUiBehaviour<MainDialog>.Ins != null)
            {
                XUI.SingleUiBehaviour<MainDialog>.Ins.ShowMonthCardUsed72();
            }
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public string ToJsonKey()
        {
            return "Shop";
        }

        /// <summary>
        /// Builds the save JSON in the same nested layout InitJson reads. Runtime-only values such
        /// as homeShopRedDot, coutDownTime and the catalog lists are not written.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject ret = new JObject();
            JObject HomeShopJson = new JObject();
            JObject HomeShopStatJson = new JObject();
            JObject firstChargeJson = new JObject();
            JObject stopBuyChargeJson = new JObject();
            JObject monthCardJson = new JObject();
            JObject continuousRechargeJson = new JObject();
            foreach (var item in DecrateShopState)
            {
                // IDs become strings because JSON object names must be strings; InitJson parses
                // them back with int.Parse.
                HomeShopStatJson.Add(item.Key.ToString(), item.Value);
            }
            HomeShopJson["HomeShopStat"] = HomeShopStatJson;
            HomeShopJson["DecrateShopRefreshTime"] = DecrateShopRefreshTime;
            
            #region 首充
            firstChargeJson["firstChargeRes"] = firstChargeRes;
            firstChargeJson["firstChargeBuyTime"] = firstChargeBuyTime;
            firstChargeJson["FirstBuyDiamondYearMonth"] = FirstBuyDiamondYearMonth;
            firstChargeJson["NewPlayerDiamondStartTime"] = NewPlayerDiamondStartTime;
            firstChargeJson["IsMonthCardFirstCharge"] = IsMonthCardFirstCharge;
            firstChargeJson["PromotionCount"] = PromotionCount;
            JArray firstChargeGetTimeData = new JArray();
            foreach (var time in firstChargeGetTime)
            {
                firstChargeGetTimeData.Add(time);
            }
            firstChargeJson["firstChargeGetTime"] = firstChargeGetTimeData;
            firstChargeJson["isOpenFirstCharge"] = isOpenFirstCharge;
            #endregion

            #region 限购
            stopBuyChargeJson["stopBuyChargeEndTime"] = stopBuyChargeEndTime;
            stopBuyChargeJson["stopBuyChargeStartTime"] = stopBuyChargeStartTime;
            JArray stopBuyChargesData = new JArray();
            for (int i = 0; i < stopBuyCharges.Length; i++)
            {
                stopBuyChargesData.Add(stopBuyCharges[i]);
            }
            stopBuyChargeJson["stopBuyCharges"] = stopBuyChargesData;
            JArray stopBuyExtrasData = new JArray();
            for (int i = 0; i < stopBuyExtras.Length; i++)
            {
                // Enums are written as their int values and read back by InitJson through OptEnum.
                stopBuyExtrasData.Add((int) stopBuyExtras[i]);
            }
            stopBuyChargeJson["stopBuyExtras"] = stopBuyExtrasData;
            #endregion

            #region VIP年卡
            monthCardJson["isOpenMonthCard"] = isOpenMonthCard;
            monthCardJson["TodayHaveShowMonthCard"] = TodayHaveShowMonthCard;
            JArray sMonthCardBuysData = new JArray();
            for (int i = 0; i < sMonthCardBuys.Count; i++)
            {
                sMonthCardBuysData.Add(sMonthCardBuys[i]);
            }
            monthCardJson["sMonthCardBuys"] = sMonthCardBuysData;
                
            JArray sMonthCardGetsData = new JArray();
            for (int i = 0; i < sMonthCardGets.Count; i++)
            {
                sMonthCardGetsData.Add(sMonthCardGets[i]);
            }
            monthCardJson["sMonthCardGets"] =sMonthCardGetsData;
            monthCardJson["sMonthCardDecorate"] = (int) sMonthCardDecorate;

            JArray bMonthCardBuysData = new JArray();
            for (int i = 0; i < bMonthCardBuys.Count; i++)
            {
                bMonthCardBuysData.Add(bMonthCardBuys[i]);
            }
            monthCardJson["bMonthCardBuys"] = bMonthCardBuysData;
            // Keys are crossed with the property names to match InitJson.
            monthCardJson["BMonthCardTrialEndNew"] = bMonthCardTrialEnd;
            monthCardJson["bMonthCardTrialEnd"] = BMonthCardTrialEnd15Min;
            monthCardJson["MonthCardUsingEnd"] = MonthCardUsingEnd;
            monthCardJson["LoginDay"] = LoginDay;
            monthCardJson["TrySignDay"] = TrySignDay;
            monthCardJson["TrySignTime"] = TrySignTime;
            monthCardJson["CombinationCardEnd"] = CombinationCardEnd;

            JArray HaveBuyIndexJson = new JArray();
            foreach (var VARIABLE in HaveBuyIndex)
            {
                HaveBuyIndexJson.Add(VARIABLE);
            }
            monthCardJson["HaveBuyIndex"] = HaveBuyIndexJson;
            
            JArray bMonthCardGetsData = new JArray();
            for (int i = 0; i < bMonthCardGets.Count; i++)
            {
                bMonthCardGetsData.Add(bMonthCardGets[i]);
            }

            monthCardJson["bMonthCardGets"] = bMonthCardGetsData;
            monthCardJson["bMonthCardDecorate"] = (int) bMonthCardDecorate;

            monthCardJson["WatchADMonthCard"] = WatchADMonthCard;
            
            monthCardJson["TryOutMonthCardEndTime"] = TryOutMonthCardEndTime;

            monthCardJson["isBuy2BCard"] = isBuy2BCard; 
            monthCardJson["isBuy2SCard"] = isBuy2SCard; 
            
            #endregion
            
            #region 连续充值
            continuousRechargeJson["CurRechargeIndex"] = CurRechargeIndex;
            continuousRechargeJson["RechargeStarTime"] = RechargeStarTime;
            
            #endregion
            
            ret["HomeShop"] = HomeShopJson;
            ret["firstCharge"] = firstChargeJson;
            ret["stopBuyCharge"] = stopBuyChargeJson;
            ret["HomeDecorateRedTip"] = HomeDecorateRedTip;
            ret["monthCard"] = monthCardJson;
            ret["continuousRecharge"] = continuousRechargeJson;

            ret["ShopLotteryTimes"] = ShopLotteryTimes;
            ret["ShopBuyTimes"] = ShopBuyTimes;
            ret["ShopWatchTimes"] = ShopWatchTimes;
            ret["MainShopWatchTimes"] = MainShopWatchTimes;
            ret["HomeShopWatchTimes"] = HomeShopWatchTimes;
            
            ret["IsBuy199"] = IsBuy199;

            return ret;
        }
        
        /// <summary>
        /// Same data as ToJsonValue in the PbShop message. Every sub-message is created, even when
        /// empty, so InitProtobuf's null checks pass on its own output.
        /// </summary>
        public IMessage ToProtobuf()
        {
            PbShop shopPb = new PbShop();

            shopPb.HomeShop = new PbShopHomeShop();
            foreach (var item in DecrateShopState)
            {
                // The protobuf map uses string keys, so the int IDs are converted; InitProtobuf
                // parses them back.
                shopPb.HomeShop.HomeShopStat.Add(item.Key.ToString(), item.Value);
            }

            shopPb.HomeShop.DecrateShopRefreshTime = DecrateShopRefreshTime;
            
            shopPb.FirstCharge = new PbShopFirstCharge();
            shopPb.FirstCharge.FirstChargeRes = firstChargeRes;
            shopPb.FirstCharge.FirstChargeBuyTime = firstChargeBuyTime;
            shopPb.FirstCharge.IsMonthCardFirstCharge = IsMonthCardFirstCharge;
            shopPb.FirstCharge.FirstBuyDiamondYearMonth = FirstBuyDiamondYearMonth;
            shopPb.FirstCharge.NewPlayerDiamondStartTime = NewPlayerDiamondStartTime;
            shopPb.FirstCharge.PromotionCount = PromotionCount;

            foreach (var item in firstChargeGetTime)
            {
                shopPb.FirstCharge.FirstChargeGetTime.Add(item);
            }
            shopPb.FirstCharge.IsOpenFirstCharge = isOpenFirstCharge;
            
            shopPb.StopBuyCharge = new PbShopStopBuyCharge();
            shopPb.StopBuyCharge.StopBuyChargeEndTime = stopBuyChargeEndTime;
            shopPb.StopBuyCharge.StopBuyChargeStartTime = stopBuyChargeStartTime;
            for (int i = 0; i < stopBuyCharges.Length; i++)
            {
                shopPb.StopBuyCharge.StopBuyCharges.Add(stopBuyCharges[i]);
            }
            for (int i = 0; i < stopBuyExtras.Length; i++)
            {
                shopPb.StopBuyCharge.StopBuyExtras.Add((int) stopBuyExtras[i]);
            }
            
            
            shopPb.MonthCard = new PbShopMonthCard();
            shopPb.MonthCard.IsOpenMonthCard = isOpenMonthCard;
            shopPb.MonthCard.TodayHaveShowMonthCard = TodayHaveShowMonthCard;
            
            for (int i = 0; i < sMonthCardBuys.Count; i++)
            {
                shopPb.MonthCard.SMonthCardBuys.Add(sMonthCardBuys[i]);
            }
                
            for (int i = 0; i < sMonthCardGets.Count; i++)
            {
                shopPb.MonthCard.SMonthCardGets.Add(sMonthCardGets[i]);
            }
            shopPb.MonthCard.SMonthCardDecorate = (int) sMonthCardDecorate;

            for (int i = 0; i < bMonthCardBuys.Count; i++)
            {
                shopPb.MonthCard.BMonthCardBuys.Add(bMonthCardBuys[i]);
            }
            shopPb.MonthCard.BMonthCardTrialEndNew = bMonthCardTrialEnd;
            shopPb.MonthCard.BMonthCardTrialEnd = BMonthCardTrialEnd15Min;
            shopPb.MonthCard.LoginDay = LoginDay;
            shopPb.MonthCard.TrySignDay = TrySignDay;
            shopPb.MonthCard.TrySignTime = TrySignTime;
            shopPb.MonthCard.CombinationCardEnd = CombinationCardEnd;
            
            shopPb.MonthCard.MonthCardUsingEnd = MonthCardUsingEnd;

            for (int i = 0; i < bMonthCardGets.Count; i++)
            {
                shopPb.MonthCard.BMonthCardGets.Add(bMonthCardGets[i]);
            }

            foreach (var VARIABLE in HaveBuyIndex)
            {
                shopPb.MonthCard.HaveBuyIndex.Add(VARIABLE);
            }
            
            shopPb.MonthCard.BMonthCardDecorate = (int) bMonthCardDecorate;
            
            shopPb.MonthCard.WatchADMonthCard = WatchADMonthCard;
            
            shopPb.MonthCard.TryOutMonthCardEndTime = TryOutMonthCardEndTime;

            shopPb.MonthCard.IsBuy2BCard = isBuy2BCard;
            
            shopPb.MonthCard.IsBuy2SCard = isBuy2SCard;

            shopPb.Recharge = new PbShopRecharge();
            shopPb.Recharge.CurRechargeIndex = CurRechargeIndex;
            shopPb.Recharge.RechargeStarTime = RechargeStarTime;

            shopPb.HomeDecorateRedTip = HomeDecorateRedTip;

            shopPb.ShopLotteryTimes = ShopLotteryTimes;
            shopPb.ShopBuyTimes = ShopBuyTimes;
            shopPb.ShopWatchTimes = ShopWatchTimes;
            shopPb.MainWatchTimes = MainShopWatchTimes;
            shopPb.HomeWatchTimes = HomeShopWatchTimes;
            shopPb.IsBuy199 = IsBuy199;

            return shopPb;
        }

        public void Clear()
        {
            
        }
        
        /// <summary>
        /// 获得物品Id对应的商品
        /// </summary>
        public void GetGoods(int itemId, int amount, Transform CreatePos = null)
        {
            // An ID the item table can't resolve to an ItemData makes this a no-op.
            ItemData item = Client.Ins.Item[itemId];
            if (item == null)
            {
                return;
            }

            // Only gold and diamond are paid out; any other item type is ignored. The fly
            // animation runs only when CreatePos is given.
            switch (item.ItemType)
            {
                case ItemType.Gold:
                    Client.Ins.Player.AddCoinFly(amount, CreatePos != null,CreatePos);
                    break;
                case ItemType.Diamond:
                    Client.Ins.Player.AddDiamondFly(amount,  CreatePos != null,CreatePos);
                    break;
            }
        }


        /// <summary>
        /// 获得物品(带参数暴露)
        /// </summary>
        public void GetGoods(ItemType itemType, int amount, Transform createPos, bool fromWord = false)
        {
            switch (itemType)
            {
                case ItemType.Gold:
                    Client.Ins.Player.AddCoinFly(amount,createPos!=null,createPos, fromWord);
                    break;
                case ItemType.Diamond:
                    Client.Ins.Player.AddDiamondFly(amount,createPos!=null,createPos, fromWord);
                    break;
                case ItemType.CurrencyKey:
                    Client.Ins.Player.AddRelic(amount,createPos, fromWord);
                    break;
                case ItemType.Stamina:
                    Client.Ins.Player.AddEnergyFly(amount,createPos!=null,createPos, fromWord);
                    break;
                case ItemType.Exp:
                    Client.Ins.Experience.AddExpFly(amount,createPos!=null, createPos, fromWord);
                    break;
                case ItemType.Candy:
                    Client.Ins.Player.AddCandy(amount, createPos);
                    break;
                case ItemType.Wheat:
                    Client.Ins.Player.AddWheat(amount, createPos);
                    break;
                case ItemType.Strawberry:
                    Client.Ins.Player.AddStrawberry(amount, createPos);
                    break;
                case ItemType.Corn:
                    Client.Ins.Player.AddCorn(amount, createPos);
                    break;
                case ItemType.Tomato:
                    Client.Ins.Player.AddTomato(amount, createPos);
                    break;
            }
        }

        #region 游戏事件
        
        /// <summary>
        /// Only logs the event.
        /// </summary>
        public void OnCoinBuyEngery(ClientEvent clientEvent, object[] args)
        {
           Debug.LogError("金币购买体力");
        }
        
        /// <summary>
        /// args[0] must be the new level as a boxed int. The three thresholds are checked one after
        /// another, so a jump from level 3 to 7 unlocks the month card, opens the recharge track
        /// and queues the guide in one call.
        /// </summary>
        public void OnExpLevelUpEvent(ClientEvent clientEvent, object[] args)
        {
            if (args[0] != null)
            {
                int level = (int) args[0];
                if (level >= 4)
                {
                    // isOpenMonthCard keeps the unlock, its save and its dialog from running again
                    // on later level-ups.
                    if (!isOpenMonthCard)
                    {
                        //解锁vip年卡
                        UnlockMonthCard();
                    }
                }

                if (level >= 6)
                {
                    if (!IsOpenRecharge)
                    {
                        CheckAndOpenContinuousRecharge();
                    }
                }

                // Queued through DialogQueue rather than run directly, so the guide check waits
                // its turn behind other dialogs; it keeps being queued on every level-up at 7 or
                // above until Guide23 ends.
                if (!Client.Ins.Guide.Guide23.IsEnd && level >= 7)
                {
                    Client.Ins.DialogQueue.Enqueue(delegate
                    {
                        Client.Ins.Guide.JudgeIsGuiding(22);
                    }, DialogType.Guide, "副岛引导");
                }
                
            }
        }
        #endregion
        #region 内购逻辑

        //首充
        public void UnlockFirstCharge()
        {
            // Saves at once, not only through the setter's SetAndSaveLocalUploadTime.
            isOpenFirstCharge = true;
            Client.Ins.SaveLocalGameData(false);
        }

        public void BuyFirstChargeSuccess()
        {
            // Three claimable tiers; GetFirstChargeReward lowers this by one per claim.
            firstChargeRes = 3;
            // This stamp is calendar day 0 for tier unlocking in GetChargeItemType.
            firstChargeBuyTime = SUtility.Stamp_NowDateTime;
            Client.Ins.SaveLocalGameData(false);
            
            StatEvent.First_Charge_Pack_Buy_Success.Trigger();
        }
        
        public void BuyMonthCardFirstChargeSuccess()
        {
            // A month-card purchase counts as the first-charge purchase only when the pack has not
            // been bought yet, so the pack is granted once at most.
            if (firstChargeBuyTime != 0)
                return;
            BuyFirstChargeSuccess();
            IsMonthCardFirstCharge = true;
        }
        
        public bool GetIsBuyFirstChargeByMoney()
        {
            // Always returns false.
            return false;
        }
        
        /// <summary>
        /// Claims every tier GetChargeItemType marks as can, in one call. Tier i pays out Goods[i]
        /// of the product and flies its rewards from createPoses[i], so createPoses needs one entry
        /// per tier. Items MergeForest.IsItem accepts are gathered and handed out together in a
        /// single reward dialog; the rest are paid out one by one.
        /// </summary>
        public void GetFirstChargeReward(Transform[] createPoses)
        {
            List<ChargeItemType> chargeItemTypes = GetChargeItemType();
            List<ChargeEnum> exitsList = new List<ChargeEnum>();
            List<int> exitNumList = new List<int>();
            
            for (int i = 0; i < chargeItemTypes.Count; i++)
            {
                if (chargeItemTypes[i] == ChargeItemType.can)
                {
                    firstChargeRes -= 1;
                    firstChargeGetTime.Add(SUtility.Stamp_NowDateTime);
                    // Each entry of a Goods array is a pair: element 0 is the ChargeEnum and
                    // element 1 the amount.
                    JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_special_offer_9_99).Goods[i].OptArray();
                    for (int j = 0; j < json.Count; j++)
                    {
                        ChargeEnum chargeEnum = json[j][0].OptEnum<ChargeEnum>();
                        int amount = json[j][1].OptInt();
                        if (!Client.Ins.MergeForest.IsItem((int) chargeEnum))
                        {
                            GiveOutRewards(chargeEnum, amount, createPoses[i]);
                        }
                        else
                        {
                            exitsList.Add(chargeEnum);
                            exitNumList.Add(amount);
                        }
                    }
                }
            }
            if (exitsList.Count > 0)
            {
                GiveOutItemRewards(exitsList, exitNumList);
            }
           
            
            StatEvent.First_Charge_Pack_Reward.Trigger();
            // Runs after the claims so that, once the third tier is claimed, CorrectStopBuy can
            // start the limited pack.
            CorrectStopBuy();
            
            Client.Ins.SaveLocalGameData(false);
          
        }
        
        
        /// <summary>
        /// Returns three tier states. Before purchase all are show. After purchase each tier starts
        /// as can and is then downgraded: already claimed tiers become haveGet, every other tier
        /// becomes cannot if something was claimed today, and tier i stays cannot while fewer than
        /// i calendar days have passed since purchase.
        /// </summary>
        public List<ChargeItemType> GetChargeItemType()
        {
            List<ChargeItemType> curChargeItemTypes = new List<ChargeItemType>();
            if (firstChargeBuyTime == 0) //还没有买过第一档
            {
                curChargeItemTypes.Add(ChargeItemType.show);
                curChargeItemTypes.Add(ChargeItemType.show);
                curChargeItemTypes.Add(ChargeItemType.show);
            }
            else
            {
                for (int i = 0; i < 3; ++i)
                {
                    ChargeItemType chargeItemType = ChargeItemType.can;
                    // The first Count tiers are the claimed ones, because tiers are always claimed
                    // from the lowest index up.
                    if (firstChargeGetTime.Count != 0 && i < firstChargeGetTime.Count)
                    {
                        chargeItemType = ChargeItemType.haveGet;
                    }
                    else if (firstChargeGetTime.Count>0&& compare2Day(SUtility.Stamp_NowDateTime, firstChargeGetTime[firstChargeGetTime.Count - 1]))
                    {
                        chargeItemType = ChargeItemType.cannot;
                    }
                    else if (firstChargeGetTime.Count > 0 && diffIn2Day2(SUtility.Stamp_NowDateTime, 
                        Client.Ins.Shop.firstChargeBuyTime) < i)
                    {
                        chargeItemType = ChargeItemType.cannot;
                    }
                    else if (firstChargeGetTime.Count ==0&& i != 0 && 
                             diffIn2Day2(SUtility.Stamp_NowDateTime, Client.Ins.Shop.firstChargeBuyTime) < i)
                    {
                        chargeItemType = ChargeItemType.cannot;
                    }
                    curChargeItemTypes.Add(chargeItemType);
                }
            }

            return curChargeItemTypes;
        }
        
        /// <summary>
        /// Marks the lowest unbought slot as bought and its extra as claimable, then pays out the
        /// pack goods. When all three slots are already true the loop marks nothing, but the goods
        /// are still paid out.
        /// </summary>
        public void BuyStopBuyChargeSuccess(Transform[] createPoses)
        {
            for (int i = 0; i < stopBuyCharges.Length; i++)
            {
                if (!stopBuyCharges[i])
                {
                    stopBuyCharges[i] = true;
                    stopBuyExtras[i] = ChargeItemType.can;
                    break;
                }
            }
            GiveOutStopBuyChargeGoods(createPoses);
            
            StatEvent.Limited_Edition_Pack_Buy_Success.Trigger();
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
        }
        
        
        /// <summary>
        /// Pays out entry j of Goods[0] from createPoses[j], so createPoses must be at least as
        /// long as that entry list. Items MergeForest.IsItem accepts are gathered into one
        /// GiveOutItemRewards call.
        /// </summary>
        private void GiveOutStopBuyChargeGoods(Transform[] createPoses)
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_limited_pack_4_99).Goods[0].OptArray();
            List<ChargeEnum> exitsList = new List<ChargeEnum>();
            List<int> exitNumList = new List<int>();
            for (int j = 0; j < json.Count; j++)
            {
                ChargeEnum chargeEnum = json[j][0].OptEnum<ChargeEnum>();
                int amount = json[j][1].OptInt();
                if (!Client.Ins.MergeForest.IsItem((int) chargeEnum))
                {
                    GiveOutRewards(chargeEnum, amount, createPoses[j]);
                }
                else
                {
                    exitsList.Add(chargeEnum);
                    exitNumList.Add(amount);
                }
            }
            if (exitsList.Count > 0)
            {
                GiveOutItemRewards(exitsList, exitNumList);
            }
        }
        
        /// <summary>
        /// Moves the limited pack to the ended phase, start 0 with end now, and locks all slots and
        /// extras again.
        /// </summary>
        public void CloseBuyStopCharge()
        {
            stopBuyChargeStartTime = 0;
            stopBuyChargeEndTime = SUtility.Stamp_NowDateTime;
            for (int i = 0; i < stopBuyCharges.Length; i++)
            {
                stopBuyCharges[i] = false;
                stopBuyExtras[i] = ChargeItemType.cannot;
            }
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
        }
        
        /// <summary>
        /// Pays out one reward and returns the JSON key of the module whose data it changed. Gold
        /// and power return the Player key; diamond breaks out of the switch and so returns
        /// "Other", as does any unlisted value.
        /// </summary>
        public string  GiveOutRewards(ChargeEnum chargeEnum, int amount, Transform createPos = null)
        {
            List<int> rewardItems = new List<int>();
            switch (chargeEnum)
            {
                case ChargeEnum.gold:
                    Client.Ins.Player.AddCoinFly(amount, createPos != null, createPos);
                    return Client.Ins.Player.ToJsonKey();
                case ChargeEnum.diamond:
                    Client.Ins.Player.AddDiamondFly(amount,  createPos != null,createPos);
                    break;
                case ChargeEnum.power:
                    Client.Ins.Player.AddEnergyFly(amount, createPos != null,createPos);
                    return Client.Ins.Player.ToJsonKey();
                case ChargeEnum.gold6:
                case ChargeEnum.diamond4:
                case ChargeEnum.diamond5:
                case ChargeEnum.boxSeed1:
                case ChargeEnum.boxSeed2:
                case ChargeEnum.boxSeed3:
                case ChargeEnum.boxTreasure1:
                case ChargeEnum.boxTreasure2:
                case ChargeEnum.heroBox:
                case ChargeEnum.magicCrystal2:
                case ChargeEnum.magicCrystal3:
                case ChargeEnum.fastWorker:
                case ChargeEnum.boxchipAdornmentNormal2:
                case ChargeEnum.boxAdornmentNormal:
                case ChargeEnum.boxAdornmentRare:
                    // Bubble items go to MergeForest, and the dialog list gets one entry per unit,
                    // so an amount of 3 shows the item three times.
                    Client.Ins.MergeForest.AddBubbleItem((int) chargeEnum, amount);
                    for (int i = 0; i < amount; i++)
                    {
                        rewardItems.Add((int) chargeEnum);
                    }
                    ShowGetRewardInShopDialog.Show(rewardItems);
                    return Client.Ins.MergeForest.ToJsonKey();
                case ChargeEnum.gorgeousStaircase:
                case ChargeEnum.catTeaserStick:
                case ChargeEnum.puzzleGrid:
                case ChargeEnum.cello:
                case ChargeEnum.clothesHanger:
                case ChargeEnum.piano:
                case ChargeEnum.blueTeaTrolley:
                case ChargeEnum.lightMusicalInstrument:
                case ChargeEnum.frame3:
                case ChargeEnum.bookshelf:
                    // Decorations are added once whatever amount is passed, and show no reward
                    // dialog here.
                    Client.Ins.Home.AddUnknownTypeDecorate((int) chargeEnum);
                    return Client.Ins.Home.ToJsonKey();
            }

            return "Other";
        }

        
        /// <summary>
        /// The two lists run in parallel: entry i pays amount[i] of chargeEnum[i]. When their
        /// lengths differ nothing is added, but the dialog is still shown, with an empty list.
        /// Amounts of 0 or less are skipped.
        /// </summary>
        public void GiveOutItemRewards(List<ChargeEnum> chargeEnum, List<int> amount)
        {
            Debug.Log("物品奖励：" + chargeEnum.Count);
            List<int> rewardItems = new List<int>();
            if (chargeEnum.Count == amount.Count)
            {
                for (int i = 0; i < chargeEnum.Count; i++)
                {
                    if (amount[i] > 0)
                    {
                        Client.Ins.MergeForest.AddBubbleItem((int) chargeEnum[i], amount[i]);
                        for (int j = 0; j < amount[i]; j++)
                        {
                            rewardItems.Add((int) chargeEnum[i]);
                        }
                        
                    }
                }
            }
            //发送物品过去
            ShowGetRewardInShopDialog.Show(rewardItems);
        }
       
        
        /// <summary>
        /// True only when all three slots are bought and all three extras are claimed; a local a
        /// counts the bought slots and b the claimed extras.
        /// </summary>
        public bool CheckStopBuyFinish()
        {
            bool isfinish = false;
            int a = 0;
            for (int j = 0; j < stopBuyCharges.Length; j++)
            {
                if (stopBuyCharges[j])
                {
                    a++;
                }
            }
            int b = 0;
            for (int j = 0; j < stopBuyExtras.Length; j++)
            {
                if (stopBuyExtras[j] == ChargeItemType.haveGet)
                {
                    b++;
                }
            }

            if (a == stopBuyCharges.Length && b == stopBuyExtras.Length)
            {
                isfinish = true;
            }
            return isfinish;
        }
        
        /// <summary>
        /// Claims the extra for one slot and pays its diamonds. When that completes all three, it
        /// closes the dialog, ends the pack and runs CorrectStopBuy: with the end now equal to the
        /// current time, that lands in the resting branch and resets the slots again.
        /// </summary>
        public void GetStopBuyChargeExtra(int index, int amount, Transform createPos)
        {
            stopBuyExtras[index] = ChargeItemType.haveGet;
            Client.Ins.Player.AddDiamondFly(amount, createPos != null,createPos);
            if (CheckStopBuyFinish())
            {
                if (StopBuyChargeDialog.Ins)
                {
                    StopBuyChargeDialog.Ins.CloseAnim();
                }
                CloseBuyStopCharge();
                CorrectStopBuy();
            }
            
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
        }
        
        /// <summary>
        /// Brings the limited pack in line with the clock on a five-day cycle: three days open,
        /// then two days resting. Stamps are seconds, as closeTime is one day. Each branch handles
        /// one phase of the start and end pair: never started, running, or ended.
        /// </summary>
        public void CorrectStopBuy()
        {
            Debug.Log("进行限购礼包矫正");
            long closeTime = 1 * 24 * 60 * 60;
            if (stopBuyChargeStartTime == 0 && stopBuyChargeEndTime == 0)
            {
                //玩家从未开启过此活动
                Debug.Log("从未开启过活动");
                // The pack first opens on the call after the third first-charge tier is claimed.
                if (firstChargeGetTime.Count == 3)
                {
                    //玩家已经领完了第三档的奖励
                    stopBuyChargeStartTime = SUtility.Stamp_NowDateTime;
                }
            }
            else if (stopBuyChargeStartTime != 0 && stopBuyChargeEndTime == 0)
            {
                Debug.Log("->活动开启中");
                // Running for three days or more: the open period ended at start + 3 days, and
                // whole 5-day cycles are skipped from there to find where now falls.
                if (SUtility.Stamp_NowDateTime - stopBuyChargeStartTime >= closeTime * 3)
                {
                    Debug.Log("->已经过了开启时间");
                    //玩家还未关闭此礼包
                    stopBuyChargeEndTime = stopBuyChargeStartTime + closeTime * 3;
                    // Example: start S and now S + 9 days gives end S + 3 days and chooseTime 1,
                    // so end moves to S + 8 days; now is 1 day past it, which is resting. At now S
                    // + 6 days, chooseTime is 0 and now is 3 days past the end, so a new open
                    // period starts at S + 5 days.
                    int chooseTime = Mathf.FloorToInt((SUtility.Stamp_NowDateTime - stopBuyChargeEndTime) / (closeTime * 5));
                    stopBuyChargeEndTime = stopBuyChargeEndTime + closeTime * 5 * chooseTime;
                    Debug.Log("经历" + chooseTime + "次循环");
                    // The first two days after an end are resting: the pack stays closed and the
                    // slots are reset.
                    if (SUtility.Stamp_NowDateTime- stopBuyChargeEndTime <= closeTime * 2)
                    {
                        Debug.Log("->休息中");
                        stopBuyChargeStartTime = 0;
                        for (int i = 0; i < stopBuyCharges.Length; i++)
                        {
                            stopBuyCharges[i] = false;
                            stopBuyExtras[i] = ChargeItemType.cannot;
                        }
                        
                        Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
                    }
                    else if (SUtility.Stamp_NowDateTime - stopBuyChargeEndTime <= closeTime * 5)
                    {
                        Debug.Log("->进行中");
                        // Days 2 to 5 after an end fall in the next open period, which began 2
                        // days after that end; the branch for a running pack handles it from the
                        // next call on.
                        stopBuyChargeStartTime = stopBuyChargeEndTime + closeTime * 2;
                        stopBuyChargeEndTime = 0;
                        for (int i = 0; i < stopBuyCharges.Length; i++)
                        {
                            stopBuyCharges[i] = false;
                            stopBuyExtras[i] = ChargeItemType.cannot;
                        }
                        Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
                    }
                }
                else
                {
                    int haveGetCount = 0;
                    for (int i = 0; i < stopBuyExtras.Length; i++)
                    {
                        if (stopBuyExtras[i] == ChargeItemType.haveGet)
                        {
                            haveGetCount++;
                        }
                    }

                    // A running pack closes early once all three extras are claimed.
                    if (haveGetCount == 3 || SUtility.Stamp_NowDateTime  >= stopBuyChargeStartTime + ( 3* 24 * 60 * 60))
                    {
                        Debug.Log("->活动结束 额外3次奖励已领/开启时间已到");
                        CloseBuyStopCharge();
                    }
                }
               
            }
            else if (stopBuyChargeStartTime == 0 && stopBuyChargeEndTime != 0)
            {
                // Same cycle arithmetic as the running branch, counted from the stored end.
                // Example: end E and now E + 7 days gives chooseTime 1, so end becomes E + 5 days;
                // 2 days past that is still resting. At E + 3 days the pack reopens with start E +
                // 2 days.
                long endTime =SUtility.Stamp_NowDateTime - stopBuyChargeEndTime;
                int chooseTime = Mathf.FloorToInt((endTime) / (closeTime * 5));
                stopBuyChargeEndTime = stopBuyChargeEndTime + closeTime * 5 * chooseTime;
                Debug.Log(string.Format("活动已结束，已结束:{0}，经历{1}次循环", endTime,chooseTime));
                if (SUtility.Stamp_NowDateTime - stopBuyChargeEndTime <= closeTime * 2)
                {
                    Debug.Log("->休息中");
                    stopBuyChargeStartTime = 0;
                    for (int i = 0; i < stopBuyCharges.Length; i++)
                    {
                        stopBuyCharges[i] = false;
                        stopBuyExtras[i] = ChargeItemType.cannot;
                    }
                    
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
                }
                else if (SUtility.Stamp_NowDateTime - stopBuyChargeEndTime <= closeTime * 5)
                {
                    Debug.Log("->进行中");
                    stopBuyChargeStartTime = stopBuyChargeEndTime + closeTime * 2;
                    stopBuyChargeEndTime = 0;
                    for (int i = 0; i < stopBuyCharges.Length; i++)
                    {
                        stopBuyCharges[i] = false;
                        stopBuyExtras[i] = ChargeItemType.cannot;
                    }
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Shop);
                }
            }
        }

        /// <summary>
        /// 比较同年同月同日
        /// </summary>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public bool compare2Day(long time1, long time2)
        {
            bool isEqual = false;
            DateTime dateTime = SUtility.Stamp_StampToTime(time1);
            DateTime dateTime1 = SUtility.Stamp_StampToTime(time2);
            if (dateTime.Year == dateTime1.Year && dateTime.Month == dateTime1.Month &&
                dateTime.Day == dateTime1.Day)
            {
                isEqual = true;
            }

            return isEqual;
        }
        
        /// <summary>
        /// 计算距离了几天
        /// </summary>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public int diffIn2Day(long time1, long time2)
        {
            return Mathf.CeilToInt(Mathf.Abs(time1 - time2) / (24 * 60 * 60.0f));
        }
        
        /// <summary>
        /// 计算距离了几天(不考滤时分秒)
        /// </summary>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public int diffIn2Day2(long time1, long time2)
        {
            DateTime dateTime = SUtility.Stamp_StampToTime(time1);
            DateTime dateTime1 = SUtility.Stamp_StampToTime(time2);
            DateTime day1 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
            DateTime day2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 0, 0, 0);
            TimeSpan dif1 = new TimeSpan(day1.Ticks);
            TimeSpan dif2 = new TimeSpan(day2.Ticks);
            TimeSpan dif3 = dif1.Subtract(dif2).Duration(); //得到差距
            return dif3.Days;
        }

       
        
        
        #endregion
        #region 月卡逻辑

        /// <summary>
        /// Saves, then also unlocks the first-charge pack, which saves again. The month-card dialog
        /// opens only when EffectManager reports the TileScene.
        /// </summary>
        public void UnlockMonthCard()
        {
            isOpenMonthCard = true;
            Client.Ins.SaveLocalGameData(false);
            UnlockFirstCharge();
            if (Singleton<EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                MonthCardDialog.Show(true);
            }
        }

        /// <summary>
        /// Fills in missing decorations, then ends any card whose last purchase is more than 30
        /// days old (60 with the 2x flag), clearing that card's claims and choosing the next
        /// decoration. The state methods use &lt; against the same window, so at exactly the window
        /// length they already report canBuy while this method has not yet ended the card.
        /// </summary>
        public void CorrectMonthCard()
        {
            if (sMonthCardDecorate == ChargeEnum.Null)
            {
                Debug.Log("->无装饰物，确定装饰物0");
                sMonthCardDecorate = smonthCardDecorates[0];
            }
            
            if (bMonthCardDecorate == ChargeEnum.Null)
            {
                Debug.Log("->无装饰物，确定装饰物1");
                bMonthCardDecorate = monthCardDecorates[0];
            }

            if (sMonthCardBuys.Count > 0)
            {
                long time = sMonthCardBuys[sMonthCardBuys.Count - 1];
                if (diffIn2Day(time, SUtility.Stamp_NowDateTime) > 
                    (isBuy2SCard ? 60 : 30))
                {
                    //小月卡过期了
                    isBuy2SCard = false;
                    // A new empty list instance replaces the claim list rather than clearing the
                    // old one.
                    sMonthCardGets = new ObservableList<long>(ObserveType.Main_Shop);
                    int count = sMonthCardBuys.Count;
                    Debug.Log("->小月卡结束了," + count);
                    // The number of purchases picks the next decoration: 1 purchase gives index 1
                    // and 2 give index 2. At 3 or more the purchase history is cut down to the
                    // last stamp, which keeps the card counted as bought, and the decoration
                    // restarts at index 0.
                    if (smonthCardDecorates.Length <= count)
                    {
                        //无装饰物了
                        sMonthCardBuys = new ObservableList<long>(ObserveType.Main_Shop);
                        sMonthCardBuys.Add(time);
                        sMonthCardDecorate = smonthCardDecorates[0];
                    }
                    else
                    {
                        sMonthCardDecorate = smonthCardDecorates[count];
                    }
                }
            }
            
            if (bMonthCardBuys.Count > 0)
            {
                long time = bMonthCardBuys[bMonthCardBuys.Count - 1];
                if (diffIn2Day(time, SUtility.Stamp_NowDateTime) >
                 (isBuy2BCard ? 60 : 30))
                {
                    //大月卡过期了
                    isBuy2BCard = false;
                    bMonthCardGets = new ObservableList<long>(ObserveType.Main_Shop);
                    int count = bMonthCardBuys.Count;
                    Debug.Log("->大月卡结束了," + count);
                    if (monthCardDecorates.Length <= count)
                    {
                        //无装饰物了
                        bMonthCardBuys = new ObservableList<long>(ObserveType.Main_Shop);
                        bMonthCardBuys.Add(time);
                        bMonthCardDecorate = monthCardDecorates[0];
                    }
                    else
                    {
                        bMonthCardDecorate = monthCardDecorates[count];
                    }
                    
                    // Takes back one worker, the counterpart of the AddWoker(1) call in the B-card
                    // purchase methods.
                    Client.Ins.Worker.RecWoker(1);
                }
            }
            Client.Ins.SaveLocalGameData(false);

        }

        /// <summary>
        /// canBuy unless the last purchase is within the 30 or 60 day window; inside it, canGet
        /// when no claim was made on today's calendar date, otherwise haveGet. Example: bought 10
        /// days ago with the last claim yesterday gives canGet.
        /// </summary>
        public MonthCardState GetMonthSCardState()
        {
            MonthCardState isBuy = MonthCardState.canBuy;
            if (sMonthCardBuys.Count > 0)
            {
                long time = sMonthCardBuys[sMonthCardBuys.Count - 1];
                if (Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime) <
                    (isBuy2SCard ? 60 : 30))
                {
                    if (sMonthCardGets.Count == 0 ||
                        !Client.Ins.Shop.compare2Day(SUtility.Stamp_NowDateTime,
                            sMonthCardGets[sMonthCardGets.Count - 1]))
                    {
                        isBuy = MonthCardState.canGet;
                    }
                    else
                    {
                        isBuy = MonthCardState.haveGet;
                    }
                }
            }
            return isBuy;
        }
        
        /// <summary>
        /// The same window test as GetMonthSCardState without the claim check.
        /// </summary>
        public bool GetMonthSCardIsOpen()
        {
            bool isBuy = false;
            if (sMonthCardBuys.Count > 0)
            {
                long time = sMonthCardBuys[sMonthCardBuys.Count - 1];
                if (Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime) <
                    (isBuy2SCard ? 60 : 30))
                {
                    isBuy = true;
                }
            }
            
            return isBuy;
        }

        /// <summary>
        /// True during either card's window, a B-card trial window, or the magnet trial from
        /// TryOutMonthCardEndTime.
        /// </summary>
        public bool CanUseMagnet()
        {
            return GetMonthBCardIsOpen() || GetMonthSCardIsOpen() || GetMonthCardTryOut();
        }
        
        /// <summary>
        /// The magnet trial counts only when no card is open, so this returns false while a card or
        /// B-card trial is active even if TryOutMonthCardEndTime is in the future.
        /// </summary>
        public bool GetMonthCardTryOut()
        {
            if (GetMonthBCardIsOpen() || GetMonthSCardIsOpen())
            {
                return false;
            }
            return DateTimeExt.ToTimeStamp(DateTime.Now) < TryOutMonthCardEndTime;
        }
        
        /// <summary>
        /// Days left in the S-card window, or the full window when no card is bought or the last
        /// one has run out. Example: a 30-day window bought 12 days ago gives 18; bought earlier
        /// today, diffIn2Day gives 1, so it reports 29.
        /// </summary>
        public int GetMonthSCardResTime()
        {
            int baseDay = isBuy2SCard ? 60 : 30;
            int resTime = 0;
            if (sMonthCardBuys.Count == 0)
            {
                resTime =  baseDay;
            }
            else
            {
                long time = sMonthCardBuys[sMonthCardBuys.Count - 1];
                int diffDay = Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime);
                if (diffDay < baseDay)
                {
                    resTime =  baseDay - diffDay;
                }
                else
                {
                    resTime = baseDay;
                }
            }
            return resTime;
        }


        /// <summary>
        /// With trials included (the default), any positive bMonthCardTrialEnd decides the result
        /// from TrySignTime alone: canGet if the last trial claim is on an earlier day, otherwise
        /// haveGet. The -2 that purchases leave behind is not positive, so purchased cards use the
        /// window check below.
        /// </summary>
        public MonthCardState GetMonthBCardState(bool isIncludeTrial = true)
        {
            MonthCardState isBuy = MonthCardState.canBuy;
            if (isIncludeTrial && bMonthCardTrialEnd > 0)
            {
                if (!Client.Ins.Shop.compare2Day(SUtility.Stamp_NowDateTime, TrySignTime) &&
                    TrySignTime < SUtility.Stamp_NowDateTime)
                {
                    isBuy = MonthCardState.canGet;
                }
                else
                {
                    isBuy = MonthCardState.haveGet;
                }

                return isBuy;
            }
            
            if (bMonthCardBuys.Count > 0)
            {
                long time = bMonthCardBuys[bMonthCardBuys.Count - 1];
                if (Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime) <
                    (isBuy2BCard ? 60 : 30))
                {
                    if (bMonthCardGets.Count == 0 ||
                        !Client.Ins.Shop.compare2Day(SUtility.Stamp_NowDateTime,
                            bMonthCardGets[bMonthCardGets.Count - 1]))
                    {
                        isBuy = MonthCardState.canGet;
                    }
                    else
                    {
                        isBuy = MonthCardState.haveGet;
                    }
                }
            }
            return isBuy;
        }

        /// <summary>
        /// Uses the default that includes trials, so a positive bMonthCardTrialEnd also makes this
        /// true.
        /// </summary>
        public bool GetMonthBCardBoughtNotTrial()
        {
            return GetMonthBCardState() != MonthCardState.canBuy;
        }

        /// <summary>
        /// Any B-card purchase history takes priority: once bMonthCardBuys has an entry, the two
        /// trial windows are never checked, even after that purchase has expired.
        /// </summary>
        public bool GetMonthBCardIsOpen()
        {
            bool isBuy = false;
            int baseDay = isBuy2BCard ? 60 : 30;
            if (bMonthCardBuys.Count > 0)
            {
                long time = bMonthCardBuys[bMonthCardBuys.Count - 1];
                if (Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime) <
                    baseDay)
                {
                    isBuy = true;
                }
            }
            else if (bMonthCardTrialEnd >= SUtility.Stamp_NowDateTime)
            {
                isBuy = true;
            }
            else if (BMonthCardTrialEnd15Min >= SUtility.Stamp_NowDateTime)
            {
                isBuy = true;
            }

            return isBuy;
        }
        
        /// <summary>
        /// Purchase window only; trials never count here.
        /// </summary>
        public bool GetIsBuyBCard()
        {
            bool isBuy = false;
            int baseDay = isBuy2BCard ? 60 : 30;
            if (bMonthCardBuys.Count > 0)
            {
                long time = bMonthCardBuys[bMonthCardBuys.Count - 1];
                if (Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime) <
                    baseDay)
                {
                    isBuy = true;
                }
            }

            return isBuy;
        }

        /// <summary>
        /// Days left in the B-card window, computed as in GetMonthSCardResTime.
        /// </summary>
        public int GetMonthBCardResTime()
        {
            int baseDay = isBuy2BCard ? 60 : 30;
            int resTime = 0;
            if (bMonthCardBuys.Count == 0)
            {
                resTime =  baseDay;
            }
            else
            {
                long time = bMonthCardBuys[bMonthCardBuys.Count - 1];
                int diffDay = Client.Ins.Shop.diffIn2Day(time, SUtility.Stamp_NowDateTime);
                if (diffDay < baseDay)
                {
                    resTime = baseDay - diffDay;
                }
                else
                {
                    resTime = baseDay;
                }
            }
            return resTime;
        }

        /// <summary>
        /// Handles an S-card purchase. On the first purchase ever, it grants the avatar and pays
        /// the gift from Goods[1] when the avatar dialog's callback runs. It always records the
        /// purchase stamp and pays the current sMonthCardDecorate, which CorrectMonthCard moves
        /// forward only after the period ends.
        /// </summary>
        public void BuySCardSuccess()
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_vip_3_99).Goods[1].OptArray();
            int giftId = json[0][0].OptInt();
            //购买月卡赠送皮肤
            if (sMonthCardBuys.Count == 0)
            {

                Client.Ins.Player.GetNewAvatar(SMonthCardAvatarID);
                GetAvatarDialog.Show(SMonthCardAvatarID,() =>
                {
                    GiveOutRewards((ChargeEnum) giftId, 1);
                });
            }
            
            sMonthCardBuys.Add(SUtility.Stamp_NowDateTime);
            GiveOutRewards(sMonthCardDecorate, 1);
            // Moves bMonthCardTrialEnd off its unset value of 0; -2 is not positive, so
            // GetMonthBCardState doesn't treat it as a trial.
            if (bMonthCardTrialEnd == 0)
            {
                bMonthCardTrialEnd = -2;
            }
            Client.Ins.SaveLocalGameData(false);
            
            StatEvent.Vip_Small_Buy_Success?.Trigger();
        }
        
        /// <summary>
        /// Pays entry i of Goods[0] from createPoses[i] and records today's claim, which turns the
        /// state into haveGet for the rest of the calendar day. It doesn't check the state itself,
        /// so callers must check canGet first.
        /// </summary>
        public void GetSCardReward(Transform[] createPoses)
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_vip_3_99).Goods[0].OptArray();
            for (int i = 0; i < json.Count; i++)
            {
                ChargeEnum chargeEnum = json[i][0].OptEnum<ChargeEnum>();
                int amount = json[i][1].OptInt();
                GiveOutRewards(chargeEnum, amount, createPoses[i]);
            }
            sMonthCardGets.Add(SUtility.Stamp_NowDateTime);
            Client.Ins.SaveLocalGameData(false);
        }
        
        /// <summary>
        /// B-card purchase: same avatar, gift, stamp and decoration steps as BuySCardSuccess, plus
        /// speed-ups for building and orders, two triggered events and one extra worker, which
        /// CorrectMonthCard takes back when the card ends.
        /// </summary>
        public void BuyBCardSuccess()
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Goods[1].OptArray();
            int giftId = json[0][0].OptInt();
            //购买月卡赠送皮肤
            if (bMonthCardBuys.Count == 0)
            {
                Client.Ins.Player.GetNewAvatar(BMonthCardAvatarID);
                GetAvatarDialog.Show(BMonthCardAvatarID,() =>
                {
                    GiveOutRewards((ChargeEnum) giftId, 1);
                });
            }
            //购买装饰物
            bMonthCardBuys.Add(SUtility.Stamp_NowDateTime);

            //减少建造时间
            Client.Ins.TerrainBuilding.VIPSpeedUp();
            Client.Ins.Order.VIPSpeedUp();

            MineralDepMoudle.MineralRepairingSpeedEvent?.Trigger();
            
            MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Trigger();
            
            GiveOutRewards(bMonthCardDecorate, 1);
            //购买车子
            Client.Ins.Worker.AddWoker(1);
            if (bMonthCardTrialEnd == 0)
            {
                bMonthCardTrialEnd = -2;
            }
            Client.Ins.SaveLocalGameData(false);
            
            StatEvent.Vip_Big_Buy_Success?.Trigger();
        }
        
        /// <summary>
        /// B-card counterpart of GetSCardReward, using the Goods[0] list of the B-card product and
        /// recording the claim in bMonthCardGets.
        /// </summary>
        public void GetBCardReward(Transform[] createPoses)
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Goods[0].OptArray();
            for (int i = 0; i < json.Count; i++)
            {
                ChargeEnum chargeEnum = json[i][0].OptEnum<ChargeEnum>();
                int amount = json[i][1].OptInt();
                GiveOutRewards(chargeEnum, amount, createPoses[i]);
            }
            bMonthCardGets.Add(SUtility.Stamp_NowDateTime);
            Client.Ins.SaveLocalGameData(false);
        }
        
        /// <summary>
        /// Records a trial claim; the stamp makes GetMonthBCardState report haveGet until the
        /// calendar day changes.
        /// </summary>
        public void GetTryBCardReward()
        {
            TrySignDay++;
            TrySignTime = SUtility.Stamp_NowDateTime;
            Client.Ins.SaveLocalGameData(false);
        }
        
        /// <summary>
        /// Like BuyBCardSuccess, but first moves an unexpired trial end to one second ago, so the
        /// trial window no longer counts as open. The value stays positive, so the -2 step below
        /// does not apply to it.
        /// </summary>
        public void BuyPassBCardSuccess()
        {
            JArray json = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Goods[1].OptArray();
            int giftId = json[0][0].OptInt();
            //购买月卡赠送皮肤
            if (bMonthCardBuys.Count == 0)
            {
                Client.Ins.Player.GetNewAvatar(BMonthCardAvatarID);
                GetAvatarDialog.Show(BMonthCardAvatarID,() =>
                {
                    GiveOutRewards((ChargeEnum) giftId, 1);
                });
            }
            
            if (bMonthCardTrialEnd >= SUtility.Stamp_NowDateTime)
            {
                bMonthCardTrialEnd = SUtility.Stamp_NowDateTime - 1;
            }
            
            //购买装饰物
            bMonthCardBuys.Add(SUtility.Stamp_NowDateTime);

            //减少建造时间
            Client.Ins.TerrainBuilding.VIPSpeedUp();
            Client.Ins.Order.VIPSpeedUp();
            MineralDepMoudle.MineralRepairingSpeedEvent?.Trigger();
            
            MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Trigger();
            
            GiveOutRewards(bMonthCardDecorate, 1);
            //购买车子
            Client.Ins.Worker.AddWoker(1);
            if (bMonthCardTrialEnd == 0)
            {
                bMonthCardTrialEnd = -2;
            }
            Client.Ins.SaveLocalGameData(false);
            
            StatEvent.Vip_Big_Buy_Success?.Trigger();
        }

        #endregion

        #region 家园商店刷新

        /// <summary>
        /// Schedules the first refresh six hours ahead when none is set, recomputes the countdown
        /// and refreshes when due. Example: due at T and called at T + 10 gives a countdown of -10
        /// and calls RefreshHomeShop; coutDownTime keeps that value until the next call.
        /// </summary>
        public void SetHomeShopRefreshTime()
        {
            if (DecrateShopRefreshTime == 0)
            {
                DecrateShopRefreshTime = SUtility.Stamp_TimeToStamp(DateTime.Now.AddHours(6));
                homeShopRedDot = true;
            }
            coutDownTime = DecrateShopRefreshTime - SUtility.Stamp_NowDateTime;
            if (coutDownTime <= 0)
            {
                RefreshHomeShop();
            }
        }

        public void SetHomeShopRedDotHide()
        {
            if (homeShopRedDot)
            {
                homeShopRedDot = false;
            }
        }
        
        /// <summary>
        /// 创建商店界面
        /// </summary>
        public void InitHomeShopGoods()
        {
            for (int i = 0; i < DecorateShopDatas.Count; i++)
            {
                if (DecrateShopState.ContainsKey(DecorateShopDatas[i].ID))
                {
                    DecorateShopGoods.Add(DecorateShopDatas[i]);
                }
            }

            SetHomeShopGoodsInOrder();
        }

        /// <summary>
        /// 获得商店界面
        /// </summary>
        public void CreateHomeShopGoods()
        {
            //获取不同货币分类的列表
            List<DecorateShopData> goodByDiamond = GetHomeShopGoodsByType(ItemType.Diamond);
            List<DecorateShopData> goodByDecoratePoint = GetHomeShopGoodsByType(ItemType.DecoratePoint);
            //随机抽取不同货币的商品数量
            List<DecorateShopData> retDiamondGood = GetRangeInList(goodByDiamond, HomeDiamondGoodAmount);
            List<DecorateShopData> retDecoratePointGood = GetRangeInList(goodByDecoratePoint, HomeDecoratePointGoodAmount);
            for (int i = 0; i < retDiamondGood.Count; i++)
            {
                DecorateShopGoods.Add(retDiamondGood[i]);
                DecrateShopState.Add(retDiamondGood[i].ID, 0);
            }

            // Until Guide9 ends, the decorate-point goods must include the fixed ID checked below:
            // when the draw missed it, it replaces the first drawn good. If the draw returned the
            // whole candidate list, this write goes into the list that GetHomeShopGoodsByType
            // built for this call.
            if (!Client.Ins.Guide.Guide9.IsEnd)
            {
                //引导阶段，生成内容中需要包括引导内容，理论上只要引导条件不变，内容就不变
                bool isContains = false;
                for (int i = 0; i < retDecoratePointGood.Count; i++)
                {
                    if (retDecoratePointGood[i].ID == 1100101)
                    {
                        isContains = true;
                        break;
                    }
                }
                
                if (!isContains)
                {
                    DecorateShopData decorateShopData = null;
                    for (int i = 0; i < DecorateShopDatas.Count; i++)
                    {
                        if (DecorateShopDatas[i].ID == 1100101)
                        {
                            decorateShopData = DecorateShopDatas[i];
                            break;
                        }
                    }

                    if (decorateShopData != null)
                    {
                        retDecoratePointGood[0] = decorateShopData;
                    }
                }
            }
            
            for (int i = 0; i < retDecoratePointGood.Count; i++)
            {
                DecorateShopGoods.Add(retDecoratePointGood[i]);
                DecrateShopState.Add(retDecoratePointGood[i].ID, 0);
            }

            SetHomeShopGoodsInOrder();
        }

        /// <summary>
        /// Tops up the shop after the home level rises without redrawing existing goods. It returns
        /// early when the displayed count already equals the combined slot count, and otherwise
        /// sorts existing goods into the shared scratch lists that AddNewHomeShopGoods reads,
        /// clearing them afterwards.
        /// </summary>
        public void CreateLevelGoods()
        {
            //检测商品列表中各种货币类型商品的数量是否达到商店等级要求，如果没达到需要追加
            if (DecorateShopGoods.Count == HomeDiamondGoodAmount + HomeDecoratePointGoodAmount) return;
            //获得商店列表中已经存在的不同栏位数量
            diamondGoodsInShopData.Clear();
            decoratePointGoodsInShopData.Clear();
            for (int i = 0; i < DecorateShopGoods.Count; i++)
            {
                if (DecorateShopGoods[i].Currency == ItemType.Diamond)
                {
                    diamondGoodsInShopData.Add(DecorateShopGoods[i]);
                }

                if (DecorateShopGoods[i].Currency == ItemType.DecoratePoint)
                {
                    decoratePointGoodsInShopData.Add(DecorateShopGoods[i]);
                }
            }

            if (diamondGoodsInShopData.Count < HomeDiamondGoodAmount)
            {
                AddNewHomeShopGoods(ItemType.Diamond);
            }
            
            if (decoratePointGoodsInShopData.Count < HomeDecoratePointGoodAmount)
            {
                AddNewHomeShopGoods(ItemType.DecoratePoint);
            }
            
            //添加已有商品状态
            diamondGoodsInShopData.Clear();
            decoratePointGoodsInShopData.Clear();
            SetHomeShopGoodsInOrder();

        }
        
        /// <summary>
        /// Must run after CreateLevelGoods has filled the scratch lists. It draws only the
        /// shortfall from unlocked goods of that currency that aren't already displayed. Example: 4
        /// diamond slots with 3 displayed draws 1 more. With no candidates left it adds nothing.
        /// </summary>
        public void AddNewHomeShopGoods(ItemType itemType)
        {
            int num = 0; //需要的数量
            //获取数量
            if (itemType == ItemType.Diamond)
            {
                num = HomeDiamondGoodAmount - diamondGoodsInShopData.Count;
            }
            if (itemType == ItemType.DecoratePoint)
            {
                num = HomeDecoratePointGoodAmount - decoratePointGoodsInShopData.Count;
            }
            List<DecorateShopData> goodByItemType = GetHomeShopGoodsByType(itemType);

            List<DecorateShopData> resList = new List<DecorateShopData>();//随机列表
            //随机剔除已有列表
            for (int i = 0; i < goodByItemType.Count; i++)
            {
                if (itemType == ItemType.Diamond && !diamondGoodsInShopData.Contains(goodByItemType[i]))
                {
                    resList.Add(goodByItemType[i]);
                }
                
                if (itemType == ItemType.DecoratePoint && !decoratePointGoodsInShopData.Contains(goodByItemType[i]))
                {
                    resList.Add(goodByItemType[i]);
                }
            }
            if (resList.Count == 0)
            {
                return;
            }
            List<DecorateShopData> retGoood = GetRangeInList(resList, num);
            DecorateShopGoods.AddRange(retGoood);
            for (int i = 0; i < retGoood.Count; i++)
            {
                DecrateShopState.Add(retGoood[i].ID, 0);
            }
        }

        /// <summary>
        /// 获得当前解锁的栏位类型商品
        /// </summary>
        /// <param name="currency"></param>
        /// <returns></returns>
        public List<DecorateShopData> GetHomeShopGoodsByType(ItemType currency)
        {
            List<DecorateShopData> goodByDiamond = new List<DecorateShopData>();
            foreach (var decorateShopData in DecorateShopDatas)
            {
                if (Client.Ins.Home.Vo.Level >= decorateShopData.UnLockLevel && decorateShopData.Currency == currency)
                {
                    goodByDiamond.Add(decorateShopData);
                }
            }

            return goodByDiamond;
        }
        
        /// <summary>
        /// 随机抽取一定数量的商品
        /// </summary>
        /// <param name="goods"> 原商品列表</param>
        /// <param name="num"> 随机抽取的数量</param>
        /// <returns></returns>
        public List<DecorateShopData> GetRangeInList(List<DecorateShopData> goods, int num)
        {
            List<DecorateShopData> retGoods = new List<DecorateShopData>();
            retGoods.Capacity = num;
            int RandomMaxAmount = 0;
            for (int i = 0; i < goods.Count; i++)
            {
                RandomMaxAmount += goods[i].Probability;
            }

            if (goods.Count <= num)
            {
                return goods;
            }
            for (int i = 0; i < num;)
            {
                DecorateShopData randomShopData= GetGoodsByProbability(goods, RandomMaxAmount);
                if (!retGoods.Contains(randomShopData))
                {
                    retGoods.Add(randomShopData);
                    ++i;
                }
            }
            return retGoods;
        }
        
        /// <summary>
        /// 根据概率选择对应商品
        /// </summary>
        /// <param name="goods">商品</param>
        /// <param name="Probability">最大概率数和</param>
        public DecorateShopData GetGoodsByProbability(List<DecorateShopData> goods, int Probability)
        {
            int num = UnityEngine.Random.Range(0, Probability); //产生随机数

            for (int i = 0; i < goods.Count; i++)
            {
                //找到对应的概率数量
                if (num <= goods[i].Probability)
                {
                    return goods[i];
                }

                num -= goods[i].Probability;
            }

            return null;
        }
        
        /// <summary>
        /// Orders the display as diamond goods then decorate-point goods, each by ascending price.
        /// Goods with any other currency are dropped from DecorateShopGoods, though not from
        /// DecrateShopState.
        /// </summary>
        public void SetHomeShopGoodsInOrder()
        {
            //混杂的需要按价格排序
            List<DecorateShopData> tempDiamond = new List<DecorateShopData>();
            List<DecorateShopData> tempDecoratePoint = new List<DecorateShopData>();
            for (int i = 0; i < DecorateShopGoods.Count; i++)
            {
                if (DecorateShopGoods[i].Currency == ItemType.Diamond)
                {
                    tempDiamond.Add(DecorateShopGoods[i]);
                }

                if (DecorateShopGoods[i].Currency == ItemType.DecoratePoint)
                {
                    tempDecoratePoint.Add(DecorateShopGoods[i]);
                }
            }

            SetPriceInOrder(ref tempDiamond);
            SetPriceInOrder(ref tempDecoratePoint);
            DecorateShopGoods.Clear();
            DecorateShopGoods.AddRange(tempDiamond);
            DecorateShopGoods.AddRange(tempDecoratePoint);
        }

        /// <summary>
        /// Bubble sort on Price in place; goods with equal prices keep their relative order. The
        /// list passed in is the one sorted and returned.
        /// </summary>
        private List<DecorateShopData> SetPriceInOrder(ref List<DecorateShopData> shopDatas)
        {
            for (int i = 0; i < shopDatas.Count - 1; i++)
            {
                for (int j = 0; j < shopDatas.Count - 1 - i; j++)
                {
                    if (shopDatas[j].Price > shopDatas[j + 1].Price)
                    {
                        DecorateShopData temp = shopDatas[j];
                        shopDatas[j] = shopDatas[j + 1];
                        shopDatas[j + 1] = temp;
                    }
                }
            }
            return shopDatas;
        }

        /// <summary>
        /// Adds one to the purchase count of a displayed good; an ID not on display is ignored, but
        /// the decoration tip flag is still set.
        /// </summary>
        public void BuyHomeShopGood(DecorateShopData decorateShopData)
        {
            if (DecrateShopState.ContainsKey(decorateShopData.ID))
            {
                DecrateShopState[decorateShopData.ID] += 1;
            }
            HomeDecorateRedTip = true;
        }
        
        /// <summary>
        /// The next refresh is six hours from now, not from the old due time. Both the state and
        /// the display list are cleared before the new draw, because CreateHomeShopGoods adds to
        /// both.
        /// </summary>
        public void RefreshHomeShop()
        {
            DecrateShopRefreshTime = SUtility.Stamp_TimeToStamp(DateTime.Now.AddHours(6));
            DecrateShopState.Clear();
            DecorateShopGoods.Clear();
            CreateHomeShopGoods();
            homeShopRedDot = true;
            EventOnHomeShopRefreshGoods?.Trigger();
        }

        /// <summary>
        /// Reports the red-dot flag set by a refresh and cleared by SetHomeShopRedDotHide.
        /// </summary>
        public bool RrefreshMainRedDot()
        {
            return homeShopRedDot;
        }
        
        /// <summary>
        /// Regenerates the goods like RefreshHomeShop, but leaves the refresh time, the red dot and
        /// the refresh event unchanged.
        /// </summary>
        private void OnRefreshHomeShopGoods(ClientEvent clientEvent, object[] args)
        {
            DecrateShopState.Clear();
            DecorateShopGoods.Clear();
            CreateHomeShopGoods();
        }

        #endregion
        
        /// <summary>
        /// Scratch lists for CreateLevelGoods and AddNewHomeShopGoods; empty outside a
        /// CreateLevelGoods call.
        /// </summary>
        private List<DecorateShopData> diamondGoodsInShopData = new List<DecorateShopData>(); //获取已经存在的钻石类型商品
        private List<DecorateShopData> decoratePointGoodsInShopData = new List<DecorateShopData>(); //获取已经存在的装饰点类型商品
    }
}
