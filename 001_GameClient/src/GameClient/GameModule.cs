/*
 * Holds one player's game state and settings, and drives the daily rollover. Saved fields such as
 * ad removal, praise flags, play-day counters, sweet-activity counters, shown merge gifts and
 * camera size are loaded by InitJson or InitProtobuf and written back by ToJsonValue or
 * ToProtobuf. Audio and dialog switches live in PlayerPrefsAES under their own keys and are read
 * in InitData. Most saved properties call Client.Ins.SetAndSaveLocalUploadTime from their setters,
 * so Client.Ins must exist whenever they are assigned, including during loading. Both load paths
 * schedule CheckTomorrow every 2 seconds and CheckNetStatus every second; a new day resets many
 * other modules and fires EventOnTomorrow.
 */
using XPlugin.Data.Json;
using System;
using NaughtyAttributes;
using UnityEngine;
using UI;
using XPlugin.Data.JsonLiteDB;
using System.Collections.Generic;
using Google.Protobuf;
using XPlugin.Security;

using XUI;
using XPlugin.Update;

namespace GameClient
{
    /// <summary>
    /// A MonoBehaviour, so Update and the OnApplicationPause/OnApplicationQuit handlers run from
    /// Unity on the attached object.
    /// </summary>
    public class GameModule : MonoBehaviour, BaseModule
    {
        /// <summary>
        /// Last reachability value seen; CheckNetStatus compares the current value against it to
        /// detect changes.
        /// </summary>
        NetworkReachability _netStatus;
        /// <summary>
        /// Stamp taken at load time; IsNewPlayer measures elapsed session time from it.
        /// </summary>
        public long RunAppTime;
        /// <summary>
        /// AddPlayNum raises this together with LevelPlayNumInter; IsNewPlayer compares it with the
        /// configured safe level.
        /// </summary>
        public int PlayNum;
        public int LevelPlayNumInter;
        /// <summary>
        /// Music and sound default to on, collect to on and fruit collect to off when no
        /// PlayerPrefs value exists; the two audio switches are set before InitAudio is called.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            SwitchBGMusic = PlayerPrefsAES.GetBool("Music", true);
            SwitchSoundEffect = PlayerPrefsAES.GetBool("Sound", true);
            Singleton<AudioManager>.Ins.InitAudio();
            SwitchCollect = PlayerPrefsAES.GetBool("Collect", true);
            SwitchFruitCollect = PlayerPrefsAES.GetBool("Fruit", false);
            _netStatus = Application.internetReachability;
            cb?.Invoke();
        }
        public void InitJson(JObject json)
        {
            var b = PlayerPrefsAES.GetBool("IsNewPlayer", true);
            // Makes OnRefreshInfo run on each daily rollover; InitProtobuf registers it the same
            // way.
            EventOnTomorrow.Register(OnRefreshInfo);
            // Flags are stored as 0/1 integers; a missing key yields the default, so FillX is on
            // (1) for old saves that lack it while the other flags are off.
            IsNoADS = json["NoAD"].OptInt(0) != 0;
            IsFirstPraise = json["FirstPraise"].OptInt(0) != 0;
            IsAlreadyPraise = json["AlreadyPraise"].OptInt(0) != 0;
            IsAutoFillX = json["FillX"].OptInt(1) != 0;
            FirstOpenGameTime = json["FirstTime"].OptLong(0);
            // A missing Date gives 1, matching the playedDate getter, which never reports 0.
            playedDate = json["Date"].OptInt(1);
            playedDateReal = json["playedDateReal"].OptInt(0);
            SweetActivityOpenTimes = json["SweetActivityOpenTimes"].OptLong(1);
            SweetActivityFirstTime = json["SweetActivityFirstTime"].OptInt(0);
            SweetActivityIsOpen = json["SweetActivityIsOpen"].OptBool(false);
            SweetActivityIsFristEnterAuge = json["SweetActivityIsFristEnterAuge"].OptBool(true);
            IsTotalDay = json["IsTotalDay"].OptBool(false);
            // With no stored day end, today's 23:59:59 stamp is used, so the first CheckTomorrow
            // does not treat this load as a new day.
            TodayTime235959 = json["TodayEnd"].OptLong(SUtility.Stamp_Today_23_59_59);
            RunAppTime = SUtility.Stamp_NowDateTime;
            // Zero entries are skipped, and entries are appended to MergeGiftShownList without
            // clearing it first.
            JArray jarray = json["MergeGiftShown"].OptArray(null);
            if (jarray != null)
            {
                foreach (var ii in jarray)
                {
                    if (ii.OptInt(0)!=0)
                    {
                        MergeGiftShownList.Add(ii.OptInt(0));
                    }
                }
            }
            // A stored 0 means the first-open time was never recorded, so the current time becomes
            // the first open.
            if (FirstOpenGameTime == 0)
            {
                FirstOpenGameTime = System.DateTime.Now.ToTimeStamp();
            }
            // This is only the loaded value; saving writes UpdateManager.CameraSize instead.
            SavedCameraSize = json["CameraSize"].OptFloat(0f);
            // Each timer is removed before it is added, so a second init leaves one registration
            // as long as removal matches by interval and callback.
            Singleton<Utility>.Ins.RemoveUpdateTimer(2f, CheckTomorrow);
            Singleton<Utility>.Ins.AddUpdateTimer(2f, CheckTomorrow);
            Singleton<Utility>.Ins.RemoveUpdateTimer(1f, CheckNetStatus);
            Singleton<Utility>.Ins.AddUpdateTimer(1f, CheckNetStatus);
        }

        /// <summary>
        /// Mirrors InitJson, but protobuf fields read as false or 0 when absent, so each non-zero
        /// default is applied explicitly below.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            var pb = new Auth.PbGame();
            // Set before MergeFrom so it acts as the default when msg is null or does not carry the
            // field.
            pb.Date = 1;
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            EventOnTomorrow.Register(OnRefreshInfo);
            IsNoADS = pb.NoAD;
            IsFirstPraise = pb.FirstPraise;
            IsAlreadyPraise = pb.AlreadyPraise;
            // With no message FillX becomes true; otherwise the stored value is used, so a saved
            // false stays false.
            IsAutoFillX = msg == null || pb.FillX;
            FirstOpenGameTime = (pb.FirstTime);
            playedDate = pb.Date;
            playedDateReal = pb.PlayerDaysReal;
            // 0 is treated as unset and mapped to 1, the same default the JSON path and the
            // property getter use.
            SweetActivityOpenTimes = pb.SweetActOpenTimes == 0 ? 1 : pb.SweetActOpenTimes;
            SweetActivityFirstTime = pb.SweetActFirstTime;
            SweetActivityIsOpen = pb.SweetActIsOpen;
            SweetActivityIsFristEnterAuge = msg == null || pb.SweetActFristEnterAuge;
            IsTotalDay = pb.IsTotalDay;
            // A non-positive stored day end falls back to today's 23:59:59 stamp.
            TodayTime235959 = pb.TodayEnd > 0 ? pb.TodayEnd : SUtility.Stamp_Today_23_59_59;
            RunAppTime = SUtility.Stamp_NowDateTime;
            // Unlike the JSON path, zero ids are not filtered out here, and the list is appended
            // to, not replaced.
            if( pb.MergeGiftShown != null )
            {
                foreach( var i in pb.MergeGiftShown )
                {
                    MergeGiftShownList.Add( i );
                }
            }
            if (FirstOpenGameTime == 0)
            {
                FirstOpenGameTime = System.DateTime.Now.ToTimeStamp();
            }
            SavedCameraSize = pb.CameraSize;
            Singleton<Utility>.Ins.RemoveUpdateTimer( 2f, CheckTomorrow );
            Singleton<Utility>.Ins.AddUpdateTimer( 2f, CheckTomorrow );
            Singleton<Utility>.Ins.RemoveUpdateTimer( 1f, CheckNetStatus );
            Singleton<Utility>.Ins.AddUpdateTimer( 1f, CheckNetStatus );
        }
        
        //在游戏初始化后初始
        public void InitForGame(JObject json) { }

        public void Ready() { }

        /// <summary>
        /// Drops every listener attached to the static GameReset event.
        /// </summary>
        public void Destroy() => GameReset.RemoveAll();

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        /// <summary>
        /// Key under which ToJsonValue's object is stored; InitJson receives that same object back.
        /// </summary>
        public string ToJsonKey()
        {
            return "Game";
        }

        public JObject ToJsonValue()
        {
            var j = new JObject();
            // The first four flags are written as 0/1 integers because InitJson reads them with
            // OptInt; the later booleans are written as JSON booleans and read with OptBool.
            j["NoAD"] = IsNoADS ? 1 : 0;
            j["FirstPraise"] = IsFirstPraise ? 1 : 0;
            j["AlreadyPraise"] = IsAlreadyPraise ? 1 : 0;
            j["FillX"] = IsAutoFillX ? 1 : 0;
            j["FirstTime"] = FirstOpenGameTime;
            // Reads through the getter, so a zero backing value is saved as 1.
            j["Date"] = playedDate;
            j["playedDateReal"] = playedDateReal;
            j["SweetActivityOpenTimes"] = SweetActivityOpenTimes;
            j["SweetActivityFirstTime"] = SweetActivityFirstTime;
            j["SweetActivityIsOpen"] = SweetActivityIsOpen;
            j["SweetActivityIsFristEnterAuge"] = SweetActivityIsFristEnterAuge;
            j["IsTotalDay"] = IsTotalDay;
            j["TodayEnd"] = TodayTime235959;
            // Saves the live camera zoom from UpdateManager, not SavedCameraSize.
            j["CameraSize"] = UpdateManager.CameraSize;//记录相机缩放值
            {
                var arr = new JArray();
                foreach (var g in MergeGiftShownList)
                {
                    arr.Add(g);
                }
                j["MergeGiftShown"] = arr;
            }
            return j;
        }

        public IMessage ToProtobuf()
        {
            List<int> array = new List<int>();
            for (int i = 0; i < MergeGiftShownList.Count; i++)
            {
                array.Add(MergeGiftShownList[i]);
            }

            // Field names differ from the JSON keys, for example Date/PlayerDaysReal and the
            // SweetAct* fields; InitProtobuf reads them back under these names.
            var msg = new Auth.PbGame
            {
                NoAD = IsNoADS,
                FirstPraise = IsFirstPraise,
                AlreadyPraise = IsAlreadyPraise,
                FillX = IsAutoFillX,
                FirstTime = FirstOpenGameTime,
                Date = playedDate,
                PlayerDaysReal = playedDateReal,
                SweetActOpenTimes = SweetActivityOpenTimes,
                SweetActFirstTime = SweetActivityFirstTime,
                SweetActIsOpen = SweetActivityIsOpen,
                SweetActFristEnterAuge = SweetActivityIsFristEnterAuge,
                IsTotalDay = IsTotalDay,
                TodayEnd = TodayTime235959,
                CameraSize = UpdateManager.CameraSize,//记录相机缩放
                MergeGiftShown = {array}
            };
            return msg;
        }

        public void Clear() { }

        public void AddPlayNum(int num)
        {
            PlayNum += num;
            LevelPlayNumInter += num;
        }

        /// <summary>
        /// Stays true only while the stored flag is true, PlayNum is below Config.is_safe_level and
        /// the session is younger than Config.is_safe_time. Example: with is_safe_level 5 and
        /// PlayNum 5 the result is false and the flag is saved as false, so it never turns true
        /// again. Without Client.Ins the stored flag is returned unchanged.
        /// </summary>
        public bool IsNewPlayer
        {
            get {
                var b = PlayerPrefsAES.GetBool("IsNewPlayer", true);
                if (b && Client.Ins != null)
                {
                    b = PlayNum < Client.Ins.Config.is_safe_level && SUtility.Stamp_NowDateTime - RunAppTime< Client.Ins.Config.is_safe_time;
                    if (!b)
                    {
                        PlayerPrefsAES.SetBool("IsNewPlayer", false);
                    }
                }
                
                return b;
            }
        }
        /// <summary>
        /// Kept in PlayerPrefsAES rather than the save data, and its setter does not mark the save
        /// as changed; OnRefreshInfo sets it back to true each new day.
        /// </summary>
        public bool FirstInEachTime
        {
            get => PlayerPrefsAES.GetBool("FirstInEachTime", true);
            set => PlayerPrefsAES.SetBool("FirstInEachTime", value);
        }

        long todayTime235959;
        /// <summary>
        /// End-of-day stamp for the current game day; CheckTomorrow detects a new day once this
        /// falls at or before today's midnight.
        /// </summary>
        public long TodayTime235959 {
            get => todayTime235959;
            set { todayTime235959 = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        long firstOpenGameTime;
        public long FirstOpenGameTime
        {
            get => firstOpenGameTime;
            set { firstOpenGameTime = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        int _playedDate = 0;
        public int playedDate
        {
            // A zero backing value is reported as 1, so callers never see day 0.
            get => _playedDate != 0 ? _playedDate : 1;
            set {_playedDate = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        /// <summary>
        /// Counts whole days between the first open and now. Example: first open 3 days and 5 hours
        /// ago gives 3; on the same day it gives 0, which the getter reports as 1. It writes the
        /// backing field directly, so no upload-time save is triggered.
        /// </summary>
        public void CalcPlayDays()
        {
            DateTime oldDateTime = TimestampConverter.ConvertTimestampToDateTime(FirstOpenGameTime == 0 ? System.DateTime.Now.ToTimeStamp() : FirstOpenGameTime);
            DateTime nowDateTime = TimestampConverter.ConvertTimestampToDateTime(System.DateTime.Now.ToTimeStamp());
            TimeSpan timeSpan = nowDateTime - oldDateTime;
            _playedDate = timeSpan.Days;
        }

        private bool _IsTotalDay = false;
        public bool IsTotalDay
        {
            get => _IsTotalDay;
            set { _IsTotalDay = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        private int _playedDateReal = 0;
        public int playedDateReal
        {
            get => _playedDateReal;
            set { _playedDateReal = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        /// <summary>
        /// Adds at most one real play day per game day: _IsTotalDay guards the increment and is
        /// cleared only by CheckTomorrow. Backing fields are written directly, so no upload-time
        /// save is triggered.
        /// </summary>
        public void CalcPlayDaysReal()
        {
            if (_IsTotalDay)
            {
                return;
            }
            _playedDateReal += 1;
            _IsTotalDay = true;
        }

        private bool sweetActivityIsFristEnterAuge = true;
        public bool SweetActivityIsFristEnterAuge
        {
            get => sweetActivityIsFristEnterAuge;
            set { sweetActivityIsFristEnterAuge = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        private bool sweetActivityIsOpen = false;
        public bool SweetActivityIsOpen
        {
            get => sweetActivityIsOpen;
            set { sweetActivityIsOpen = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        private long sweetActivityFirstTime = 0;
        public long SweetActivityFirstTime
        {
            get => sweetActivityFirstTime;
            set { sweetActivityFirstTime = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        private long sweetActivityOpenTimes = 1;
        public long SweetActivityOpenTimes
        {
            // A stored 0 is reported as 1, so the count starts at 1.
            get => sweetActivityOpenTimes != 0 ? sweetActivityOpenTimes : 1;
            set { sweetActivityOpenTimes = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        /// <summary>
        /// Skips when the activity is already open or the player is below level 8. Both stamps are
        /// cut to midnight and compared. On the same day only the first time is refreshed; on a
        /// later day the count rises and the first time is refreshed. Example: count 2 and last
        /// stamp yesterday gives 3, which calls SweetInvention.InitData. An earlier day changes
        /// nothing, and a zero first time counts as today.
        /// </summary>
        public void CalcSweetDays()
        {
            if (SweetActivityIsOpen || Client.Ins.Experience.NowLevel<8)
            {
                return;
            }
            DateTime oldDateTime = TimestampConverter.ConvertTimestampToDateTime(SweetActivityFirstTime == 0 ? System.DateTime.Now.ToTimeStamp() : SweetActivityFirstTime);
            DateTime nowDateTime = TimestampConverter.ConvertTimestampToDateTime(System.DateTime.Now.ToTimeStamp());
            var oldTime = SUtility.Stamp_TimeToStamp(new DateTime(oldDateTime.Year, oldDateTime.Month, oldDateTime.Day, 0, 0, 0));
            var nowTime = SUtility.Stamp_TimeToStamp(new DateTime(nowDateTime.Year, nowDateTime.Month, nowDateTime.Day, 0, 0, 0));
            if (nowTime == oldTime)
            {
                SweetActivityFirstTime = System.DateTime.Now.ToTimeStamp();
            }
            else if (nowTime!=oldTime && nowTime > oldTime)
            {
                SweetActivityOpenTimes += 1;
                SweetActivityFirstTime = System.DateTime.Now.ToTimeStamp();
                if (SweetActivityOpenTimes>=3)
                {
                    Client.Ins.SweetInvention.InitData();
                }
            }
        }

        /// <summary>
        /// 次日判定
        /// </summary>
        public void CheckTomorrow()
        {
            // True once the saved day end lies at or before today's midnight stamp. The new day
            // end is stored first, so later calls the same day, whether from the 2-second timer or
            // from pause and quit, do not repeat the resets.
            if (TodayTime235959 <= SUtility.Stamp_Today_00_00_00)
            {
                Debug.LogError("新的一天来了");
                TodayTime235959 = SUtility.Stamp_Today_23_59_59;
                Client.Ins.Activity.CheckOpenActive();
                ActivityModule.RefreshSevenDayEvent?.Trigger();
                Client.Ins.Tasks.ResetDailyTask();
                Client.Ins.Tasks.GetDailyTask();
                Client.Ins.Shop.NewDay = true;
                Client.Ins.SubPlayer.ResetToday();
                Client.Ins.WorldTree.ResetTheTreeTask();
                SingleUiBehaviour<MonthCardDialog>.Ins?.Fresh();
                Client.Ins.Shop.ShopLotteryTimes = 0;
                Client.Ins.Shop.ShopBuyTimes = 0;
                Client.Ins.Shop.ShopWatchTimes = 0;
                // Re-arms CalcPlayDaysReal so it can count the new day.
                _IsTotalDay = false;
                Client.Ins.Shop.MainShopWatchTimes = 0;
                Client.Ins.Shop.HomeShopWatchTimes = 0;
                CalcSweetDays();
                Client.Ins.Physical.ResetToday();
                Client.Ins.VIP.ResetToday();
                // Runs the handlers registered on EventOnTomorrow, including OnRefreshInfo.
                EventOnTomorrow?.Trigger();
                // The weekly reset only happens when the rollover is detected on a day for which
                // GetDayOfWeek returns 1.
                if (System.DateTime.Today.GetDayOfWeek() == 1)
                {
                    OnNextWeek();
                }
            }
        }

        public void OnNextWeek()
        {
            Client.Ins.SubStamina.ResetWeek();
        }
        
        /// <summary>
        /// Runs every second from the timer set in the init paths and fires EventNetStatusChange
        /// only when reachability changed.
        /// </summary>
        private void CheckNetStatus()
        {
            var status = Application.internetReachability;
            if (_netStatus != status)
            {
                _netStatus = status;
                EventNetStatusChange.Trigger();
            }
        }
        
        /// <summary>
        /// Ad cooldown counter. Update lowers it by a fixed 0.02 per frame, not by elapsed time, so
        /// a value of 1 lasts 50 frames whatever the frame rate.
        /// </summary>
        [ReadOnly] public float AdsColdTime = 0;

        public bool IsCanWatchVideo()
        {
            // Needs the cooldown to be exactly 0; Update clamps the value at 0 so it reaches that
            // value.
            return AdsColdTime == 0 && Client.Ins.Ads.IsVideoReady();
        }

        private void Update()
        {
            if (AdsColdTime > 0)
            {
                AdsColdTime -= 0.02f;
                AdsColdTime = Mathf.Max(0, AdsColdTime);
            }
        }

        /// <summary>
        /// Daily handler: the first-entry flag comes back on and the first-praise flag is cleared.
        /// </summary>
        void OnRefreshInfo(ClientEvent args = null, object[] obj = null)
        {
            FirstInEachTime = true;
            IsFirstPraise = false;
        }
        
        private bool isFirstPraise;
        public bool IsFirstPraise
        {
            get => isFirstPraise;
            set { isFirstPraise = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }
        
        private bool isAlreadyPraise;
        public bool IsAlreadyPraise
        {
            get => isAlreadyPraise;
            set { isAlreadyPraise = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }
        public long StampFirstPraise;

        /// <summary>
        /// Only on pausing: if the strength restore time is positive, schedules a local "energy
        /// full" notification that many seconds ahead; then runs the day check and saves local
        /// data.
        /// </summary>
        public void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                Debug.Log($"GameModule Application    ");
                if (Client.Ins != null && Client.Ins.Player != null) {

                    int restoreTime = Client.Ins.Player._strength.RestoreAllTime;

                    if (restoreTime > 0  && Client.Ins.Notification != null)
                    {
                        Debug.Log(restoreTime + "   time===");
                        Client.Ins.Notification.Send(
                            new NotificationInfo()
                            {
                                Title = LocalizedUtil.T("GamePush_Title_EnergyFull"),
                                Message = LocalizedUtil.T("GamePush_Specify_EnergyFull"),
                                Time = new NotificationTime()
                                {
                                    AddSecond = restoreTime
                                }
                            }
                        );
                    }
                }
                else
                {
                    Debug.LogError("Conot find Client Instance This object not reference");
                }

                CheckTomorrow();
                Client.Ins.SaveLocalGameData();
            }
        }

        /// <summary>
        /// Same day check and save as on pause, so a rollover that happened while running is
        /// recorded before exit.
        /// </summary>
        public void OnApplicationQuit()
        {
            CheckTomorrow();
            Client.Ins.SaveLocalGameData();
        }

        private bool isNoADS;
        public bool IsNoADS
        {
            get => isNoADS;
            set { isNoADS = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }
        
        /// <summary>
        /// Static events shared by all users of this module, so their listeners outlive any single
        /// GameModule instance.
        /// </summary>
        public static readonly ClientEvent EventOnScene = new ClientEvent();
        public static readonly ClientEvent EventOnRefreshCoin = new ClientEvent();
        public static readonly ClientEvent EventOnRefreshStamina = new ClientEvent();
        public static readonly ClientEvent GameReset = new ClientEvent();
        public static readonly ClientEvent ToggleGoldShop = new ClientEvent();
        public static readonly ClientEvent ToggleDiamondShop = new ClientEvent();
        public static readonly ClientEvent EventNetStatusChange = new ClientEvent();
        public static readonly ClientEvent EventDownloadedRemoteMD5 = new ClientEvent();
        public static readonly ClientEvent EventWorldTreeGetExp = new ClientEvent();
        public static readonly ClientEvent EventOnTomorrow = new ClientEvent();
        public static readonly ClientEvent EventOnRefreshRemoveAds = new ClientEvent();
        private bool isAutoFillX;
        public bool IsAutoFillX
        {
            get => isAutoFillX;
            set { isAutoFillX = value; Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game); }
        }

        /// <summary>
        /// Merge gift ids; both load paths append to it and both save paths write it out.
        /// </summary>
        public List<int> MergeGiftShownList = new List<int>();
        
        public int VibrationDuration = 10;
        public int VibrationAmplitude = 1;
        /// <summary>
        /// Notifies listeners and hides the banner; IsNoADS is not changed here.
        /// </summary>
        public void RemoveAds()
        {
            EventOnRefreshRemoveAds?.Trigger();
            Utility.Ads_HideBanner();
        }
        public bool SwitchBGMusic = true;
        public bool SwitchSoundEffect = true;

        /// <summary>
        /// Flips the flag, saves it under the key InitData reads, then tells AudioManager to apply
        /// it.
        /// </summary>
        public void SwitchMusicBtn()
        {
            SwitchBGMusic = !SwitchBGMusic;
            PlayerPrefsAES.SetBool("Music",SwitchBGMusic);
            Singleton<AudioManager>.Ins.SetBGMusic();
        }
        public void SwitchSoundEffectBtn()
        {
            SwitchSoundEffect = !SwitchSoundEffect;
            PlayerPrefsAES.SetBool("Sound", SwitchSoundEffect);
            Singleton<AudioManager>.Ins.SetVoiceMusic();
        }
        public bool SwitchCollect = true;
        public bool SwitchFruitCollect = false;
        public float SavedCameraSize = 0f;
        /// <summary>
        /// 对话框开关
        /// </summary>
        public void SwitchCollectBtn()
        {
            SwitchCollect =!SwitchCollect;
            PlayerPrefsAES.SetBool("Collect", SwitchCollect);
            if (!SwitchCollect)
            {
                StatEvent.Confirm_Close.Trigger();
            }
        }
        /// <summary>
        /// 对话框果实数量开关
        /// </summary>
        public void SwitchFruitCollectBtn()
        {
            // Saves under the "Fruit" key; the stat event fires only when the switch is turned
            // off.
            SwitchFruitCollect = !SwitchFruitCollect;
            PlayerPrefsAES.SetBool("Fruit", SwitchFruitCollect);
            if(!SwitchFruitCollect)
            {
                StatEvent.Crop_All_Close.Trigger();
            }
            
        }
        /// <summary>
        /// 对话框果实数量开关 事件
        /// </summary>
        public void SetFruitCollectState(bool state)
        {
            SwitchFruitCollect = state;
            PlayerPrefsAES.SetBool("Fruit", SwitchFruitCollect);

        }
    }
}
