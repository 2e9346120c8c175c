/*
 * Keeps the player's account record, avatar catalog and ownership, currency and stamina balances,
 * shop timers and decorate counters, and saves and restores them as JSON or protobuf. InitData
 * must run first: it loads the Misc, Avatar and SpecialValue tables, links the red-dot marks, and
 * seeds the pending-amount table. InitJson or InitProtobuf then restores owned avatars and
 * counters, and looks up avatar entries that InitData built. The Add…Fly methods credit the item
 * store at once. While the effect is still flying, the amount is held in the pending table, and
 * Coin, Diamond and GetStamina subtract it, so the shown figures rise when the effect lands. Most
 * property setters call Client.Ins.SetAndSaveLocalUploadTime after they write.
 */
using UI;
using FX;
using System;
using Auth;
using System.Linq;
using Google.Protobuf;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Cache;
using XPlugin.Data.Json;
using System.Collections.Generic;
using XPlugin.Security;
using UnityEngine.Events;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using XPlugin.Security.AntiCheatValue;
using Object = UnityEngine.Object;

namespace GameClient
{
    public class PlayerModule : BaseModule
    {
        /// <summary>
        /// Counter restored from the save data and written back by ToJsonValue and ToProtobuf.
        /// Writing it does not call the save hook.
        /// </summary>
        public int SubIslandStaminaTodayRestored = 0;
        /// <summary>
        /// Amounts already added to the item store but still travelling in a fly effect. InitData
        /// seeds keys for Diamond, Gold, Exp, Stamina and SubStamina. Reading or adding to any
        /// other type throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ItemType, float> _tempRes = new Dictionary<ItemType, float>();
        /// <summary>
        /// Set from the login JSON flag "newDevice" in InitInfo. It is read only through
        /// IsNewDevice.
        /// </summary>
        private bool _isNewDevice;
        /// <summary>
        /// Boundary between the two kinds of avatar ID. GetNewAvatar treats IDs below this as table
        /// row IDs and turns them into Heard image IDs. RefreshAvatar and LoadAvatarFrame use it as
        /// the threshold for real catalog items.
        /// </summary>
        private const int MIN_AVATARID = 900000;
        public bool FromAvatar;
        public int MaxRank;

        /// <summary>
        /// Clamps at zero, so Coin, Diamond or stamina shown as stored minus pending can never rise
        /// above the stored amount. Example: 30 pending minus 50 gives 0, not -20.
        /// </summary>
        void SubtracTempRes(ItemType type,float count)
        {
            if (_tempRes[type] > count)
            {
                _tempRes[type] -= count;
            }
            else
            {
                _tempRes[type] = 0;
            }
        }
        /// <summary>
        /// No clamp here. The indexer reads before it writes, so the type must already be a seeded
        /// key.
        /// </summary>
        void AddTempRes(ItemType type, float count)
        {
            _tempRes[type] += count;
        }


        #region 头像

        /// <summary>
        /// Every avatar row keyed by Heard. A duplicate Heard in the Avatar table throws during
        /// InitData's Add.
        /// </summary>
        private Dictionary<int, ItemAvatarData> _avatarMap = new Dictionary<int, ItemAvatarData>();
        /// <summary>
        /// Per-type maps filled in InitData's switch. GetAvatarType(int) tests Heard membership in
        /// them to sort an ID into common, frame or background.
        /// </summary>
        public Dictionary<int, ItemAvatarData> _avatarCommonMap = new Dictionary<int, ItemAvatarData>();
        public Dictionary<int, ItemAvatarData> _avatarFrameMap = new Dictionary<int, ItemAvatarData>();
        public Dictionary<int, ItemAvatarData> _avatarBGMap = new Dictionary<int, ItemAvatarData>();
        public Dictionary<int, ItemAvatarData> _avatarGradesMap = new Dictionary<int, ItemAvatarData>();
        //头像列表
        public List<ItemAvatarInfo> AvatarInfoList = new List<ItemAvatarInfo>();
        /// <summary>
        /// Rows flagged AvatarDefault, sorted by Type in InitData. Index 0, 1 and 2 are read as the
        /// default avatar, frame and background, so the table must yield one default per type in
        /// that sorted order.
        /// </summary>
        public List<ItemAvatarInfo> AvatarDefaultList = new List<ItemAvatarInfo>();
        /// <summary>
        /// Heard IDs parsed from the SpecialValue row "InitAvatar" and granted by UnlockAvatar.
        /// </summary>
        public List<int> AvatarInitList = new List<int>();
        public List<ItemAvatarInfo> AvatarCommonInfoList = new List<ItemAvatarInfo>();
        public List<ItemAvatarInfo> AvatarFrameInfoList = new List<ItemAvatarInfo>();
        public List<ItemAvatarInfo> AvatarBGInfoList = new List<ItemAvatarInfo>();
        public List<ItemAvatarInfo> AvatarGradesInfoList = new List<ItemAvatarInfo>(); //品阶
        /// <summary>
        /// Heard IDs the player owns, in the order they were added.
        /// </summary>
        private List<int> _gotAvatar = new List<int>();

        /// <summary>
        /// Only assigning a whole new list runs the save hook. Add and Remove on the returned list,
        /// as used throughout this class, do not.
        /// </summary>
        public List<int> GotAvatar
        {
            set
            {
                _gotAvatar = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
            get
            {
                return _gotAvatar;
            }
        }

        /// <summary>
        /// 获取头像列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetAvatar()
        {
            // The result mixes types: URL strings from bound accounts come first, then Heard ints
            // of unlocked common avatars, then the locked ones. Example: one bound photo, unlocked
            // 900001 and locked 900002 give [url, 900001, 900002].
            List<object> list = new List<object>();
            foreach (JToken avatar in Me.BindInfos)
            {
                // Bound accounts with an empty or missing photo are skipped.
                string url = avatar.OptObject()["photo"].OptString("");
                if (url != "")
                    list.Add(url);
            }
            List<int> downLine = new List<int>();
            foreach (var info in AvatarCommonInfoList)
            {
                if (info.IsUnlock)
                    list.Add(info.Data.Heard);
                else downLine.Add(info.Data.Heard);
            }
            // Locked IDs are collected separately and appended last, so unlocked avatars always
            // come before locked ones in the list.
            foreach (var downline in downLine)
            {
                list.Add(downline);

            }
            return list;
        }

        public bool AvatarIsUnlock(int avatarId)
        {
            // Needs both ownership and the entry's unlock flag. The && stops before the catalog
            // lookup when the ID is not owned.
            return GotAvatar.Contains(avatarId) && AvatarCommonInfoList.Find(info => info.Data.Heard == avatarId).IsUnlock;
        }

        /// <summary>
        /// Returns the "type" of the first bound account whose photo URL matches, or an empty
        /// string when none matches.
        /// </summary>
        public string GetAvatarType(string url)
        {
            foreach (JToken avatar in Me.BindInfos)
            {
                if (avatar.OptObject()["photo"].OptString("") == url)
                    return avatar["type"].OptString("");
            }
            return "";
        }

        public bool CheckAvatar(JToken avatar)
        {
            return avatar == Me.Avatar;
        }

        public ItemAvatarInfo GetAvatarInfo(ItemAvatarData data)
        {
            // Matches by reference to the data object. Returns null when no entry holds it.
            return AvatarInfoList.Find(info => info.Data == data);
        }

        public ItemAvatarInfo GetAvatarInfo(int ImgID)
        {
            // Returns null when no catalog entry has this Heard image ID.
            return AvatarInfoList.Find(info => info.Data.Heard == ImgID);
        }

        /// <summary>
        /// Converts a table row ID into its Heard image ID. GetNewAvatar uses it for IDs below
        /// MIN_AVATARID.
        /// </summary>
        public int GetAvatarHeadByID(int id)
        {
            var info = AvatarInfoList.Find(item => item.Data.ID == id);
            return info.Data.Heard;
        }

        /// <summary>
        /// Returns 0 for common, 1 for frame or grade, 2 for background and -1 for an unknown ID.
        /// Grade avatars count as frames, which matches InitData hanging their red marks under the
        /// frame mark.
        /// </summary>
        public int GetAvatarType(int imgID)
        {
            if (_avatarCommonMap.ContainsKey(imgID))
                return 0;
            if (_avatarFrameMap.ContainsKey(imgID)||_avatarGradesMap.ContainsKey(imgID))
                return 1;
            if (_avatarBGMap.ContainsKey(imgID))
                return 2;
            return -1;
        }


        public void GetNewAvatar(int ID)
        {
            // Example: a row ID of 12 is replaced by that row's Heard value, while 900123 is used
            // as it is.
            if (ID < MIN_AVATARID)
            {
                ID = GetAvatarHeadByID(ID);
            }
            var info = AvatarInfoList.Find(item => item.Data.Heard == ID);
            // A duplicate only logs an error and returns, so callers can grant the same avatar
            // again without side effects.
            if (GotAvatar.Contains(info.Data.Heard))
            {
                Debug.LogError("重复获取");
                return;
            }

            // New() is called before the ID is recorded. The red dot on the main dialog is
            // refreshed only if that dialog exists.
            info.New();
            GotAvatar.Add(info.Data.Heard);

            UI.MainDialog.Ins?.RefreshAvatarRed();
        }

        public void GetNewAvatar(AvatarID2Enum type)
        {
            // Looks up by table ID through the enum's numeric value, then records the Heard ID as
            // the int overload does.
            var info = AvatarInfoList.Find(item => item.Data.ID == (int)type);
            if (GotAvatar.Contains(info.Data.Heard))
            {
                Debug.LogError("重复获取");
                return;
            }

            info.New();
            GotAvatar.Add(info.Data.Heard);
            UI.MainDialog.Ins?.RefreshAvatarRed();
        }

        public void SortAvatarList()
        {
            AvatarCommonInfoList.Sort((a, b) => a.Data.TypeName.CompareTo(b.Data.TypeName));
            // The parameters are swapped in the lambda, so the comparison runs descending and
            // unlocked entries (true) sort ahead of locked ones. The frame, background and grade
            // lists get only this unlock ordering.
            AvatarCommonInfoList.Sort((b, a) => a.IsUnlock.CompareTo(b.IsUnlock));
            AvatarFrameInfoList.Sort((b, a) => a.IsUnlock.CompareTo(b.IsUnlock));
            AvatarBGInfoList.Sort((b, a) => a.IsUnlock.CompareTo(b.IsUnlock));
            AvatarGradesInfoList.Sort((b, a) => a.IsUnlock.CompareTo(b.IsUnlock));
        }

        public bool CheckAvatarByHeardID(int ImgID)
        {
            // Only checks ownership. The catalog unlock flag is not consulted.
            if (GotAvatar.Contains(ImgID))
                return true;
            return false;

        }

        //判断全部图片是否为空
        public bool CheckAllAvatarIsNull()
        {
            // Returns true as soon as any one of the equipped avatar, frame or background is
            // owned. It returns false only when none of them is. A URL avatar never counts.
            if (Me.Avatar.IsNumber && CheckAvatarByHeardID((int)Me.Avatar))
                return true;
            if (CheckAvatarByHeardID(Me.AvatarFrame))
                return true;
            if (CheckAvatarByHeardID(Me.AvatarBG))
                return true;
            return false;
        }

        /// <summary>
        /// 根据头像ID判断是否获取该头像并刷新头像
        /// </summary>
        /// <param name="img"></param>
        /// <param name="ImgID"></param>
        public void CheckAvatarByHeardIDAndLoadImg(Image img, int ImgID)
        {
            // When the ID is not owned, RefreshAvatar swaps any unowned equipped item for its
            // default and sends the change to the server. The requested ID is still loaded into
            // the image afterwards.
            bool isGotAvatar = CheckAvatarByHeardID(ImgID);
            if (isGotAvatar == false)
            {
                RefreshAvatar();
            }
            LoadAvatar(img, ImgID);
        }
        public void RefreshAvatarRank()
        {
            // The current world-tree rank's RankMain is the number of grade avatars to unlock. It
            // is clamped to the list size.
            int l = (int)Client.Ins.WorldTree.GetRankDataByRank(Client.Ins.WorldTree.CurRank).RankMain;
            if (l >= AvatarGradesInfoList.Count)
            {
                l = AvatarGradesInfoList.Count;
            }
            // Example: RankMain 3 with 5 grades unlocks and grants indices 0 to 2 and locks 3 and
            // 4. Grades already owned reach GetNewAvatar's duplicate branch, which logs and
            // returns.
            for (int i = 0; i < AvatarGradesInfoList.Count; i++)
            {
                if (i < l)
                {
                    var info = AvatarInfoList.Find(info => info.Data.Heard == AvatarGradesInfoList[i].Data.Heard);
                    info.Unlock();
                    GetNewAvatar(info.Data.Heard);
                }
                else
                {
                    var info = AvatarInfoList.Find(info => info.Data.Heard == AvatarGradesInfoList[i].Data.Heard);
                    // Locking only clears the flag. The Heard ID stays in GotAvatar.
                    info.Lock();
                }
            }

        }

        public void RefreshGotAvatar(int ImgID)
        {
            // Removes ownership only. It does not run the save hook and does not change the
            // catalog entry's flags.
            GotAvatar.Remove(ImgID);
        }
        /// <summary>
        /// 刷新头像
        /// </summary>
        public void RefreshAvatar()
        {
            // Marks IsUse on every entry whose Heard matches the equipped avatar (when numeric),
            // frame or background.
            foreach (var info in AvatarInfoList)
            {
                if (Me.Avatar.IsNumber)
                    info.IsUse = info.Data.Heard == Me.Avatar;
                info.IsUse = info.IsUse || info.Data.Heard == Me.AvatarFrame || info.Data.Heard == Me.AvatarBG;
            }
            // Each flag is true when the equipped item is not owned. A URL avatar is never
            // checked.
            var IsAvatarExit = Me.Avatar.IsNumber && !GotAvatar.Contains((int)Me.Avatar);
            var IsAvatarFrameExit = !GotAvatar.Contains(Me.AvatarFrame);
            var IsAvatarBGExit = !GotAvatar.Contains(Me.AvatarBG);
            if (IsAvatarExit)
            {
                // Falls back to the default avatar. The old entry's IsUse is cleared only when its
                // ID is above MIN_AVATARID, so it names a catalog item.
                AvatarInfoList.Find(info => info.Data.Heard == AvatarDefaultList[0].Data.Heard).IsUse = true;
                if ((int)Me.Avatar > MIN_AVATARID)
                {
                    AvatarInfoList.Find(info => info.Data.Heard == (int)Me.Avatar).IsUse = false;
                }
                Me.Avatar = AvatarDefaultList[0].Data.Heard;
            }
            if (IsAvatarFrameExit)
            {
                AvatarInfoList.Find(info => info.Data.Heard == AvatarDefaultList[1].Data.Heard).IsUse = true;
                if (Me.AvatarFrame> MIN_AVATARID)
                {
                    AvatarInfoList.Find(info => info.Data.Heard == Me.AvatarFrame).IsUse = false;
                }
                Me.AvatarFrame = AvatarDefaultList[1].Data.Heard;
            }
            if (IsAvatarBGExit)
            {
                AvatarInfoList.Find(info => info.Data.Heard == AvatarDefaultList[2].Data.Heard).IsUse = true;
                if (Me.AvatarBG > MIN_AVATARID)
                {
                    AvatarInfoList.Find(info => info.Data.Heard == Me.AvatarBG).IsUse = false;
                }
                Me.AvatarBG = AvatarDefaultList[2].Data.Heard;
            }
            // The change request is always sent, even when nothing was replaced. Me's fields were
            // already set locally just above.
            ChangeAvatar(IsAvatarExit ? AvatarDefaultList[0].Data.Heard : Me.Avatar, IsAvatarFrameExit ? AvatarDefaultList[1].Data.Heard : Me.AvatarFrame, IsAvatarBGExit ? AvatarDefaultList[2].Data.Heard : Me.AvatarBG);

        }
        /// <summary>
        /// 返回默认头像
        /// </summary>
        /// <returns></returns>
        public int BackDefaltAvatarCommon()
        {
            // These read the defaults through Client.Ins.Player rather than this instance. Index
            // 0, 1 and 2 follow AvatarDefaultList's sort by type.
            return Client.Ins.Player.AvatarDefaultList[0].Data.Heard;
        }
        /// <summary>
        /// 返回默认头像框
        /// </summary>
        /// <returns></returns>
        public int BackDefaltAvatarFrame()
        {
            return Client.Ins.Player.AvatarDefaultList[1].Data.Heard;
        }
        /// <summary>
        /// 返回默认背景
        /// </summary>
        /// <returns></returns>
        public int BackDefaltAvatarBG()
        {
            return Client.Ins.Player.AvatarDefaultList[2].Data.Heard;
        }
        /// <summary>
        /// 解锁头像
        /// </summary>
        public void UnlockAvatar()
        {
            // Runs only while the owned count equals the default count. After a restore, the
            // defaults are always added, so this holds when nothing beyond the defaults is owned
            // yet.
            if (GotAvatar.Count != AvatarDefaultList.Count)
                return;
            //全图解锁头像
            foreach (var heard in AvatarInitList)
            {
                GetNewAvatar(heard);
            }
            // Slots 1 to 4 of HumanOwned each grant one avatar when equal to 1, so the array needs
            // at least five entries. Slot 0 is not read.
            int[] owned = Client.Ins.MergeForest.HumanOwned;
            if (owned[1] == 1)
                GetNewAvatar(AvatarID2Enum.Pinocchio);
            if (owned[2] == 1)
                GetNewAvatar(AvatarID2Enum.Mermaid);
            if (owned[3] == 1)
                GetNewAvatar(AvatarID2Enum.Cinderella);
            if (owned[4] == 1)
                GetNewAvatar(AvatarID2Enum.Frog);

            int stage = Client.Ins.SubPlayer.PassedStage;
            // The stage checks stack up. Example: stage 2 grants both the stage-1 and stage-2
            // sets, and stage 3 grants all three. Every grant goes through GetNewAvatar, so
            // repeats are skipped.
            if (stage >= 1)
            {
                GetNewAvatar(AvatarID2Enum.SnowMonster);
                GetNewAvatar(AvatarID2Enum.Snowman1);
                GetNewAvatar(AvatarID2Enum.Monkey);
                GetNewAvatar(AvatarID2Enum.Merchant);
                GetNewAvatar(AvatarID2Enum.WolfWizard);
            }
            if (stage >= 2)
            {
                GetNewAvatar(AvatarID2Enum.SkierMan);
                GetNewAvatar(AvatarID2Enum.SkierWoman);
            }
            if (stage >= 3)
            {
                GetNewAvatar(AvatarID2Enum.Squirrel);
                GetNewAvatar(AvatarID2Enum.Eskimos);
                GetNewAvatar(AvatarID2Enum.Professor);
            }
            // Any purchase recorded for either month card grants that card's avatar. Owning VIP
            // package 6 grants BG1.
            if (Client.Ins.Shop.bMonthCardBuys.Count > 0)
            {
                GetNewAvatar(Client.Ins.Shop.BMonthCardAvatarID);
            }
            if (Client.Ins.Shop.sMonthCardBuys.Count > 0)
            {
                GetNewAvatar(Client.Ins.Shop.SMonthCardAvatarID);
            }

            if (Client.Ins.VIP.hasBoughtPackage.Contains(6))
            {
                GetNewAvatar(AvatarID2Enum.BG1);
            }
        }

        #endregion

        //账户信息
        private MeInfo _me = new MeInfo();

        /// <summary>
        /// Assigning a new record fires EventMineInfoChanged through SaveMyInfo. Changing fields on
        /// the existing record does not.
        /// </summary>
        public MeInfo Me
        {
            get { return _me; }
            set
            {
                _me = value;
                SaveMyInfo();
            }
        }

        /// <summary>
        /// InitData makes the common, frame and background marks children of AvatarMainRedMark.
        /// Each avatar's NewMark hangs under its type's mark, and grades share the frame mark.
        /// </summary>
        public NotifyMark AvatarMainRedMark = new NotifyMark();
        public NotifyMark AvatarCommonRedMark = new NotifyMark();
        public NotifyMark AvatarFrameRedMark = new NotifyMark();
        public NotifyMark AvatarBGRedMark = new NotifyMark();
        public static readonly ClientEvent EventOnBindAccount = new ClientEvent();


        public static readonly ClientEvent EventOnChangeAvatar = new ClientEvent();

        /// <summary>
        /// 保存player信息
        /// </summary>
        public void SaveMyInfo()
        {
            EventMineInfoChanged.Trigger();
        }

        public static readonly ClientEvent EventOnChangeLanguage = new ClientEvent();
        public static ClientEvent EventMineInfoChanged = new ClientEvent();
        public static readonly ClientEvent EventOnRefreshCoinDiamond = new ClientEvent();
        public static readonly ClientEvent EventRefreshKeys = new ClientEvent();

        /// <summary>
        /// The backing value is a clong. The setter writes only when the value differs.
        /// </summary>
        public long RemoveAdv
        {
            get { return (long)_removeAdv; }
            set
            {
                if (_removeAdv.Value == value) return;
                _removeAdv = value;
            }
        }

        private clong _removeAdv;

        private string _local;

        /// <summary>
        /// Returns a fixed fallback region string when nothing has been set or an empty string was
        /// set.
        /// </summary>
        public string Local
        {
            get
            {
                if (string.IsNullOrEmpty(_local))
                    return "全国";
                return _local;
            }
            set { _local = value; }
        }

        public int ID
        {
            get { return Me.ID; }
        }
        #region 等级
        /// <summary>
        /// 检查玩家的等级
        /// </summary>
        /// <param name="level"></param>
        public void CheckMyLevel(int level)
        {
            if (level > Me.Level)
            {
                ChangeLevel(level);
            }
        }

        #endregion


        /// <summary>
        /// Filled from the Misc table: column 0 is the key, column 1 the string value and column 2
        /// the int VIP exp. A duplicate key throws on Add.
        /// </summary>
        protected Dictionary<string, string> miscDict = new Dictionary<string, string>();
        protected Dictionary<string, int> dailyRewardVIPExpDic = new Dictionary<string, int>();



        //属性变量
        public bool NewAccount;
        private bool isLoginSuccessed = false;
        /// <summary>
        /// The login flag is persisted as 1 or 0 and restored from "LoginSuccess".
        /// </summary>
        public bool IsLoginSuccessed
        {
            get { return isLoginSuccessed; }
            set
            {
                isLoginSuccessed = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        /// <summary>
        /// Plain field, so writes do not run the save hook. It is still included in both
        /// serializers.
        /// </summary>
        public long unlockSubIslandTime;

        /// <summary>
        /// Starts true. InitJson replaces it with "FirstDecorateBox" != 0, and
        /// RenovateFirstOpenDecorateBox clears it.
        /// </summary>
        private bool isFirstOpenDecorateBox = true;
        /// <summary>
        /// false--装修并获得过回报
        /// </summary>
        public bool IsFirstOpenDecorateBox
        {
            get { return isFirstOpenDecorateBox; }
            set
            {
                isFirstOpenDecorateBox = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        /// <summary>
        /// These three counters start at 1. InitJson and InitProtobuf overwrite them with the saved
        /// value, so a save without the key or field resets them to 0.
        /// </summary>
        private int canGetNewDecorate = 1;
        public int CanGetNewDecorate
        {
            get { return canGetNewDecorate; }
            set
            {
                canGetNewDecorate = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        private int doubleDecorate = 1;
        public int DoubleDecorate
        {
            get { return doubleDecorate; }
            set
            {
                doubleDecorate = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        private int doubleDecorateTreasure = 1;
        public int DoubleDecorateTreasure
        {
            get { return doubleDecorateTreasure; }
            set
            {
                doubleDecorateTreasure = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        public bool canGetEnergy = true;
        private string _lock = "Lock";

        private long serverTime;

        /// <summary>
        /// Proxies the shared Utility clock. Every assignment in this class, including restores and
        /// timer refreshes, updates the value other modules read.
        /// </summary>
        private long ServerTime
        {
            get { return Utility.Ins.ServerTime; }
            set { Utility.Ins.ServerTime = value; }
        }

        public bool IsStrengthRest;
        /// <summary>
        /// Created by InitStrength. The stamina methods below dereference it, so InitStrength must
        /// run before any of them.
        /// </summary>
        public Strength _strength;
        private int energyRestoreTime;

        /// <summary>
        /// 容器上的Coin
        /// </summary>
        public int Coin => (int)Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount -
                           (int)_tempRes[ItemType.Gold];
        public int Diamond => (int)Client.Ins.Item.FindItemByType(ItemType.Diamond).NowAmount -
                              (int)_tempRes[ItemType.Diamond];
        /// <summary>
        /// Keys, strawberries, wood and stone have no pending entry, so these return the stored
        /// amount directly.
        /// </summary>
        public int Relic => (int)Client.Ins.Item.FindItemByType(ItemType.CurrencyKey).NowAmount;
        public int Strawberry => (int)Client.Ins.Item.FindItemByType(ItemType.Strawberry).NowAmount;
        public int Wood => (int)Client.Ins.Item.FindItemByType(ItemType.Wood).NowAmount;
        public int Stone => (int)Client.Ins.Item.FindItemByType(ItemType.Stone).NowAmount;


        /// <summary>
        /// 体力相关
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="time"></param>
        public void InitStrength(int amount, long time)
        {
            // The maximum comes from StrengthMax at creation time. Later changes arrive through
            // RefreshMaxPhysicalStrength.
            _strength = new Strength(true, StrengthMax, Client.Ins.Config.get_diamonds_count);
            //初始化体力值显示等信
            var initValue = amount >= 0 ? amount : StrengthMax;
            // The value is set only after a server time reply succeeds. If the request fails, the
            // callback never runs and the strength keeps its constructor state.
            GetServerTime(() => _strength.SetValue(initValue, time, true));
        }

        public JObject GetStrengthInfo()
        {
            return _strength.ToJson();
        }

        public PbBagInfo GetStrengthProtobuf()
        {
            return _strength.ToProtobuf();
        }


        public int StrengthMax
        {
            get
            {
                //等级上限
                var levelStrengthAdd = Client.Ins.Experience.GetLevelUpReward().Energy;
                //额外体力值上限
                var x = Client.Ins.Player.Me.VipLevel.Data.AdditionalStaminaLimit;
                // Level-up reward energy plus the VIP extra limit. Example: 100 from the level and
                // 20 from VIP gives a cap of 120.
                return levelStrengthAdd + x;
            }
        }

        /// <summary>
        /// Event-handler overload registered on ExpLevelUpEvent in InitData and removed in Destroy.
        /// </summary>
        public void RefreshMaxPhysicalStrength(ClientEvent clientEvent, object[] args)
        {
            RefreshMaxPhysicalStrength();
        }
        public void RefreshMaxPhysicalStrength()
        {
            _strength.SetMaxValue(StrengthMax);
        }
        /// <summary>
        /// Current stamina minus stamina still flying in an effect.
        /// </summary>
        public cint GetStamina() => _strength.NowValue - (int)_tempRes[ItemType.Stamina];

        public cint GetMaxStamina()
        {
            return _strength.MaxValue;
        }

        public bool SpendEnergy(int value)
        {
            // The check uses the raw stored value, not GetStamina, so stamina still flying can be
            // spent. On shortfall, nothing is deducted and the shop opens unless the guide handles
            // it or the shop is already open.
            if (_strength.NowValue < value)
            {
                if (!Client.Ins.Guide.CheckGuidByEnergy() && PhysicalShopDialog.Ins == null)
                {
                    PhysicalShopDialog.Show();
                }

                return false;
            }

            _strength.ChangeValue(-value);

            // The spent amount also feeds world-tree growth, but only while growth is not stopped
            // and the tree is owned.
            if (!Client.Ins.WorldTree.IsWorldTreeGrowStop())
            {
                if(Client.Ins.MergeForest.IsHaveWorldTree)
                {
                    Client.Ins.WorldTree.AddWorldTreeGrowPoint(value);
                    GameModule.EventWorldTreeGetExp?.Trigger();
                }
            }
            
            GameModule.EventOnRefreshStamina?.Trigger(value);

            Client.Ins.SweetInvention.TriggerTask(ESweetTaskType.Physical, value);
            return true;
        }

        public void AddEnergyFly(int value,bool fly = false, Transform nowTra = null,bool fromWord = true, Action cb = null)
        {
            // Stamina is credited immediately. With fly, the same amount is held as pending, and
            // only EnergyFly's completion callback releases it.
            _strength.ChangeValue(value);
            if (fly)
            {
                AddTempRes(ItemType.Stamina, value);
                if (nowTra != null)
                {
                    EnergyFly(value,nowTra, fromWord,cb);
                }
            }
            else 
            {
                GameModule.EventOnRefreshStamina?.Trigger();
            }
        }
        
        public void EnergyFly(int value,Transform createPos = null, bool fromWord = true, Action cb = null)
        {
            // When the effect finishes, the callback plays the sound, releases the pending amount,
            // refreshes the display and then runs the caller's callback, in that order.
            EffectManager.Ins.ShowEnergyEffect(createPos, value,fromWord, () =>
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.lockBreak);
                SubtracTempRes(ItemType.Stamina, value);
                GameModule.EventOnRefreshStamina?.Trigger();
                cb?.Invoke();
            });
            if (fromWord)
            {
                EffectManager.Ins.ShowGetTipEffectWord(CollectType.Energy,createPos,value,fromWord);
            }
        }

        public void ChangeStamina(int value)
        {
            _strength.ChangeValue(value);
            // Mirrors the shown stamina (stored minus pending) into the bag's Stamina item so both
            // agree.
            Client.Ins.Bag.AcquireItemInfo(ItemType.Stamina).Amount = GetStamina();
            GameModule.EventOnRefreshStamina?.Trigger();
        }

        public void SetStamina(int value, bool isPlayAni = false)
        {
            // Sets the value without firing the refresh event.
            _strength.SetValue(value, isPlayAni);
        }

        public int GetStaminaRestoreNextTime()
        {
            return _strength.RestoreNextTime;
        }
        public void ChangeGameBackGroundColor(Color color)
        {
            // Needs an object tagged "Plane" with a Renderer. It swaps in the PlaneColor material
            // and then tints the renderer's material.
            var plane = GameObject.FindWithTag("Plane");
            plane.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/PlaneColor");
            plane.GetComponent<Renderer>().material.color = color;
        }

        public void ChangeGameBackGroundToNormal()
        {
            var plane = GameObject.FindWithTag("Plane");
            plane.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/Plane");
        }




        /// <summary>
        /// 获得金币
        /// </summary>
        public void AddCoinFly(int coin, bool fly = false, Transform nowTra = null, bool fromWord = true, Action cb = null
            ,bool isCollectCoin = false)
        {
            // Gold is credited at once. With fly, the collect-task and refresh events fire inside
            // CoinFly, which runs only when a start transform is given. Without fly, they fire
            // here.
            Client.Ins.Item.FindItemByType(ItemType.Gold).ChangeAmount(coin);
            if (fly)
            {
                AddTempRes(ItemType.Gold, coin);
                if (nowTra != null)
                {
                    CoinFly(coin, nowTra, fromWord,cb,isCollectCoin);
                }
            }
            else
            {
                TaskEvent.EventOnCollectCoin?.Trigger(coin);
                EventOnRefreshCoinDiamond?.Trigger();
            }

            // The level/exp refresh fires on every call, whether or not the coins fly.
            HomeModel.EventOnRefreshLevelAndExp?.Trigger();
        }

        //金币飞入背包
        public void CoinFly(int coin, Transform createPos = null, bool fromWord = true, Action cb = null, bool isCollectCoin = false)
        {
            // The collect-task event fires before the effect starts. The pending gold is released
            // only in the completion callback.
            TaskEvent.EventOnCollectCoin?.Trigger(coin);
            EffectManager.Ins.ShowCoinEffect(createPos, coin, fromWord, () =>
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Gold);
                SubtracTempRes(ItemType.Gold, coin);
                EventOnRefreshCoinDiamond?.Trigger();
                cb?.Invoke();
            });
            if (fromWord)
            {
                EffectManager.Ins.ShowGetTipEffectWord(CollectType.Coin,createPos,coin,fromWord,isCollectCoin);
            }
        }

        public bool SpendCoin(int count)
        {
            // Compares against Coin, which excludes gold still flying. On shortfall, nothing is
            // deducted and the coin shop opens, after closing the diamond shop first if it is
            // showing.
            if (count > Coin)
            {
                if (DiamondShopDialog.Ins)
                {
                    DiamondShopDialog.Ins.OnClickBack(() =>
                    {
                        CoinShopDialog.Show();
                    });
                }
                else
                {
                    CoinShopDialog.Show();
                }

                return false;
            }

            Client.Ins.Item.FindItemByType(ItemType.Gold).ChangeAmount(-count);
            TaskEvent.EventOnUseCoin.Trigger(count);
            EventOnRefreshCoinDiamond?.Trigger();
            return true;
        }
        public void AddDiamondFly(int diamond, bool fly = false, Transform nowTra = null,bool fromWord = true , Action cb = null)
        {
            // Same flow as coins but with no task event. Pending diamonds are released by
            // DiamondFly's callback.
            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(diamond);
            if (fly)
            {
                AddTempRes(ItemType.Diamond, diamond);
                if (nowTra != null)
                {
                    DiamondFly(diamond,nowTra,fromWord,cb);
                }
            }
            else
            {
                EventOnRefreshCoinDiamond?.Trigger();
            }
        }

        //钻石飞入背包
        public void DiamondFly(int diamond, Transform createPos = null, bool fromWord = true, Action cb = null)
        {
            EffectManager.Ins.ShowDiamondEffect(createPos, diamond, fromWord, () =>
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Diamond);
                SubtracTempRes(ItemType.Diamond, diamond);
                EventOnRefreshCoinDiamond?.Trigger();
                cb?.Invoke();
            });
            if (fromWord)
            {
                EffectManager.Ins.ShowGetTipEffectWord(CollectType.Diamond,createPos, diamond, fromWord);
            }
        }

        public bool SpendDiamond(int diamondCount)
        {
            // Mirror of SpendCoin: checks the shown Diamond value, and on shortfall opens the
            // diamond shop, closing an open coin shop first.
            if (diamondCount > Diamond)
            {
                if (CoinShopDialog.Ins)
                {
                    CoinShopDialog.Ins.OnClickBack(() =>
                    {
                        DiamondShopDialog.Show();
                    });
                }
                else
                {
                    DiamondShopDialog.Show();
                }

                return false;
            }

            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(-diamondCount);
            TaskEvent.EventOnUseDiamond.Trigger(diamondCount);
            EventOnRefreshCoinDiamond?.Trigger();
            return true;
        }
        /// <summary>
        /// Same deduction and events as SpendDiamond, but a shortfall just returns false with no
        /// dialog.
        /// </summary>
        public bool SpendDiamondNotShowShop(int diamondCount)
        {
            if (diamondCount > Diamond)
            {
                return false;
            }
            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(-diamondCount);
            TaskEvent.EventOnUseDiamond.Trigger(diamondCount);
            EventOnRefreshCoinDiamond?.Trigger();
            return true;
        }
        
        /// <summary>
        /// 获得钥匙
        /// </summary>
        /// <param name="count"></param>
        public void AddRelic(int count, Transform createPos = null, bool fromWord = true)
        {
            // Keys have no pending entry, so the store is credited before the event. Without a
            // position, the refresh fires immediately with the count. Otherwise it fires when the
            // effect ends.
            Client.Ins.Item.FindItemByType(ItemType.CurrencyKey).ChangeAmount(count);
            if (createPos == null)
            {
                EventRefreshKeys?.Trigger(count);
                return;
            }

            EffectManager.Ins.ShowKeyEffect(createPos, count, fromWord, () =>
            {
                EventRefreshKeys?.Trigger(count);
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Key);
            });
            if (fromWord)
            {
                EffectManager.Ins.ShowGetTipEffectWord(CollectType.Key, createPos, count, fromWord);
            }
        }

        public bool SpendRelic(int count)
        {
            // On success the refresh event fires with no arguments, unlike AddRelic, which passes
            // the count.
            if (count > Relic)
                return false;
            Client.Ins.Item.FindItemByType(ItemType.CurrencyKey).ChangeAmount(-count);
            EventRefreshKeys?.Trigger();
            return true;
        }

        public void AddCandy(int count, Transform createPos = null)
        {
            // Candy, wheat, corn, tomato and strawberry adds fire no refresh event. The only
            // feedback is the order effect, and only when a position is given.
            Client.Ins.Item.FindItemByType(ItemType.Candy).ChangeAmount(count);
            EffectOrder(count,createPos);
        }

        /// <summary>
        /// Returns without any effect when no position is given.
        /// </summary>
        private void EffectOrder(int count, Transform createPos = null)
        {
            if (createPos == null)
            {
                return;
            }

            EffectManager.Ins.ShowOrderEffect(createPos, count, true, () =>
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.ClickElement);
            });
        }

        public void SpendCandy(int count)
        {
            // These spend methods do no balance check and fire no event. They only change the
            // stored amount.
            Client.Ins.Item.FindItemByType(ItemType.Candy).ChangeAmount(-count);
        }

        public void AddWheat(int count, Transform createPos = null)
        {
            Client.Ins.Item.FindItemByType(ItemType.Wheat).ChangeAmount(count);
            EffectOrder(count, createPos);
        }

        public void SpendWheat(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Wheat).ChangeAmount(-count);
        }

        public void AddCorn(int count, Transform createPos = null)
        {
            Client.Ins.Item.FindItemByType(ItemType.Corn).ChangeAmount(count);
            EffectOrder(count, createPos);
        }

        public void SpendCorn(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Corn).ChangeAmount(-count);
        }

        public void AddTomato(int count, Transform createPos = null)
        {
            Client.Ins.Item.FindItemByType(ItemType.Tomato).ChangeAmount(count);
            EffectOrder(count, createPos);
        }

        public void SpendTomato(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Tomato).ChangeAmount(-count);
        }

        public void AddStrawberry(int count, Transform createPos = null)
        {
            Client.Ins.Item.FindItemByType(ItemType.Strawberry).ChangeAmount(count);
            EffectOrder(count, createPos);
        }

        public void SpendStrawberry(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Strawberry).ChangeAmount(-count);
        }


        public void AddWood(int count, Transform createPos = null, bool fromWord = true)
        {
            // The level/exp refresh fires immediately without a position, or when the wood effect
            // ends.
            Client.Ins.Item.FindItemByType(ItemType.Wood).ChangeAmount(count);

            if (createPos == null)
            {
                HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                return;
            }

            EffectManager.Ins.ShowWoodEffect(createPos, count, fromWord, () =>
            {
                HomeModel.EventOnRefreshLevelAndExp?.Trigger();
            });
        }

        public void SpendWood(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Wood).ChangeAmount(-count);
        }

        /// <summary>
        /// 获得石头
        /// </summary>
        /// <param name="count"></param>
        /// <param name="createPos"></param>
        /// <param name="fromWord"></param>
        public void AddStone(int count, Transform createPos = null, bool fromWord = true)
        {
            // Same flow as AddWood, using the stone effect.
            Client.Ins.Item.FindItemByType(ItemType.Stone).ChangeAmount(count);

            if (createPos == null)
            {
                HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                return;
            }

            EffectManager.Ins.ShowStoneEffect(createPos, count, fromWord, () =>
            {
                HomeModel.EventOnRefreshLevelAndExp?.Trigger();
            });
        }

        public void SpendStone(int count)
        {
            Client.Ins.Item.FindItemByType(ItemType.Stone).ChangeAmount(-count);
        }

        public string GetMiscValue(string key)
        {
            // Returns an empty string for a missing key.
            if (miscDict.ContainsKey(key))
            {
                return miscDict[key];
            }
            return "";
        }
        public int GetDailyTaskVIPExp(string key)
        {
            // A missing key leaves value at its default, so 0 is returned.
            dailyRewardVIPExpDic.TryGetValue(key, out int value);
            return value;
        }
        public T GetMiscValue<T>(string key)
        {
            string value = GetMiscValue(key);
            try
            {
                // Example: a stored "5" read as int gives 5. A missing key gives "" here, and
                // converting "" to int throws, so the catch logs and returns 0. For string, ""
                // comes back without an error.
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception)
            {
                Debug.LogError("MiscValue: " + key + " not found!");
                return default;
            }
        }


        //商店刷新时间
        private int mainShop_BoxID;
        private long shopUpdataTime;
        private long shopUpdataTimeMy;
        /// <summary>
        /// InitJson and InitProtobuf append to this list without clearing it first.
        /// </summary>
        public ObservableList<int> MainShop_BoxID_Items = new ObservableList<int>(ObserveType.Main_Player);
        public int MainShop_BoxID
        {
            get { return mainShop_BoxID; }
            set
            {
                mainShop_BoxID = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        public long ShopUpdataTime
        {
            get { return shopUpdataTime; }
            set
            {
                shopUpdataTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        public long ShopUpdataEndTime
        {
            // When no time is stored, this lazily sets now plus six hours from the local clock.
            // The setter runs the save hook, so the getter can trigger a save.
            get
            {
                if (ShopUpdataTime == 0)
                {
                    ShopUpdataTime = SUtility.Stamp_TimeToStamp(DateTime.Now.AddHours(6));
                }

                return ShopUpdataTime;
            }
            set { ShopUpdataTime = value; }
        }

        public long ShopUpdataTimeMy
        {
            get { return shopUpdataTimeMy; }
            set
            {
                shopUpdataTimeMy = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        public long ShopUpdataEndTimeMy
        {
            // Same lazy six-hour default for the second shop timer.
            get
            {
                if (ShopUpdataTimeMy == 0)
                {
                    ShopUpdataTimeMy = SUtility.Stamp_TimeToStamp(DateTime.Now.AddHours(6));
                }

                return ShopUpdataTimeMy;
            }
            set { ShopUpdataTimeMy = value; }
        }

        /// <summary>
        /// 消耗物品
        /// </summary>
        /// <param name="item">物品类型 and 数量</param>
        /// <returns>消耗成功</returns>
        public bool SpendItem((int Type, int Count) item)
        {
            // Type codes: 1 is coin, 2 diamond, 3 key and 4 stamina. Any other code fails without
            // spending. Codes 1, 2 and 4 can open a shop on shortfall.
            switch (item.Type)
            {
                case 1:
                    return this.SpendCoin(item.Count);
                case 2:
                    return this.SpendDiamond(item.Count);
                case 3:
                    return this.SpendRelic(item.Count);
                case 4:
                    return this.SpendEnergy(item.Count);
                default:
                    return false;
            }
        }

        private string loginType;

        /// <summary>
        /// Written by both serializers but not read back by InitJson or InitProtobuf.
        /// </summary>
        public string LoginType
        {
            get { return loginType; }
            set
            {
                loginType = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }

        private Coin _coin;
        public Coin coin
        {
            get => _coin;
            set
            {
                //新的Coin为null，前一个Coin入栈
                if (_coin != null)
                {
                    // The current widget is pushed only when it is not already on top, so repeated
                    // assignments of the same widget do not stack duplicates.
                    if (coinStack.Count == 0 || coinStack.Peek() != _coin)
                        coinStack.Push(_coin);
                }

                //栈里拉出一个设为当前Coin
                if (value == null)
                {
                    value = coinStack.Pop();
                    coinStack.Clear();
                }

                _coin = value;
            }
        }

        private Stack<Coin> coinStack = new Stack<Coin>();

        private Diamond _diamond;
        public Diamond diamond
        {
            get => _diamond;
            set
            {
                //新的Diamond为null，前一个Diamond入栈
                if (_diamond != null)
                {
                    if (diamondStack.Count == 0 || diamondStack.Peek() != _diamond)
                        diamondStack.Push(_diamond);
                }

                //栈里拉出一个设为当前Diamond
                if (value == null)
                {
                    value = diamondStack.Pop();
                    diamondStack.Clear();
                }

                _diamond = value;
            }
        }

        private Stack<Diamond> diamondStack = new Stack<Diamond>();
        /// <summary>
        /// Material put on the energy add button's image when RefreshEnergy disables it.
        /// </summary>
        public Material GrayUI;

        /// <summary>
        /// 初始化玩家信息
        /// </summary>
        /// <param name="json"></param>
        public void InitInfo(JObject json)
        {
            // Month card time and server time are taken before Me is initialised. The VIP level
            // handler then keeps the stamina cap in step with VIP changes.
            FreeMonthRemainTime = json["monthCard"].OptInt(0);
            ServerTime = json["serverTime"].OptLong(0);
            Me.InitInfo(json);
            Me.VipLevel.OnLevelChange += OnVIPLevelChange;
            _isNewDevice = json["newDevice"].OptBool(false);
            // Player ID kept in AES-protected prefs. A stored nonzero ID that differs from this
            // account wipes local data. 0 means first run, so nothing is deleted before the
            // current ID is stored.
            int localPId = PlayerPrefsAES.GetInt("PlayerID", 0);
            if (Me.ID != localPId && localPId != 0)
            {
                Client.Ins.DeleteLocalData();
            }
            PlayerPrefsAES.SetInt("PlayerID", Me.ID);

            // The flag is replaced by whatever Client.Ins.Flag.CheckExitFlag returns for it. The
            // friend list request and the periodic server time sync start here.
            Me.Flag = Client.Ins.Flag.CheckExitFlag(Me.Flag);
            Client.Ins.Friend.GetFriendList();
            SyncServerTime();
        }
        /// <summary>
        /// JsonLiteDB初始化
        /// </summary>
        /// <param name="db"></param>
        /// <param name="json"></param>
        /// <param name="cb"></param>
        public void InitData(global::XPlugin.Data.JsonLiteDB.JsonLiteDB db, JObject json, System.Action cb)
        {
            // Each Misc row fills both lookups from the same key: column 1 as a string and column
            // 2 as an int.
            JsonLiteDB.Table MiscTable = db["Misc"];
            for (int i = 0; i < MiscTable.RowsCount; i++)
            {
                JArray obj1 = MiscTable.GetRow(i);
                miscDict.Add(obj1[0].AsString(), obj1[1].AsString());
                dailyRewardVIPExpDic.Add(obj1[0].AsString(), obj1[2].AsInt());
            }
            //头像
            var reader = db["Avatar"].GetReader();
            // Links the three type marks under the main mark before any avatar's NewMark is
            // attached below them.
            AvatarCommonRedMark.SetParentNotify(AvatarMainRedMark);
            AvatarFrameRedMark.SetParentNotify(AvatarMainRedMark);
            AvatarBGRedMark.SetParentNotify(AvatarMainRedMark);
            while (reader.Read())
            {
                var d = new ItemAvatarData(reader);
                _avatarMap.Add(d.Heard, d);
                ItemAvatarInfo info = new ItemAvatarInfo(d);
                // A default row is added to AvatarDefaultList and also to its type list, so it
                // shows in both.
                if (d.AvatarDefault)
                {
                    AvatarDefaultList.Add(info);
                }
                switch (d.Type)
                {
                    case AvatarType.Common:
                        _avatarCommonMap.Add(d.Heard, d);
                        info.NewMark.SetParentNotify(AvatarCommonRedMark);
                        AvatarCommonInfoList.Add(info);
                        break;
                    case AvatarType.Frame:
                        _avatarFrameMap.Add(d.Heard, d);
                        info.NewMark.SetParentNotify(AvatarFrameRedMark);
                        AvatarFrameInfoList.Add(info);
                        break;
                    case AvatarType.Background:
                        _avatarBGMap.Add(d.Heard, d);
                        info.NewMark.SetParentNotify(AvatarBGRedMark);
                        AvatarBGInfoList.Add(info);
                        break;
                    // Grade avatars keep their own map and list, but their red marks report
                    // through the frame mark.
                    case AvatarType.Grades:
                        _avatarGradesMap.Add(d.Heard, d);
                        info.NewMark.SetParentNotify(AvatarFrameRedMark);
                        AvatarGradesInfoList.Add(info);
                        break;
                }
                // Every row lands in AvatarInfoList, whatever its type.
                AvatarInfoList.Add(info);
            }
            // Sorting by type puts the avatar, frame and background defaults at index 0, 1 and 2,
            // the order BackDefalt* and RefreshAvatar read.
            AvatarDefaultList.Sort((a, b) => a.Data.Type.CompareTo(b.Data.Type));
            var reader1 = db["SpecialValue"].GetReader();
            while (reader1.Read())
            {
                if (reader1["Key"].AsString().Equals("InitAvatar"))
                {
                    // Pipe-separated Heard IDs, for example "900001|900002" gives two entries.
                    // int.Parse throws on any piece that is not a number.
                    string[] strs = reader1["Value"].OptString().Split('|');
                    foreach (var item in strs)
                    {
                        AvatarInitList.Add(int.Parse(item));
                    }
                    // Only the first InitAvatar row is used.
                    break;
                }
            }

            //注册升级更新上限
            ExperienceModule.ExpLevelUpEvent?.Register(RefreshMaxPhysicalStrength);

            GameModule.EventOnTomorrow.Register(OnRefreshInfo);

            // Resets every pending amount to zero. Anything still flying from before this call no
            // longer counts against the shown balance.
            _tempRes.Clear();
            _tempRes.Add(ItemType.Diamond,0);
            _tempRes.Add(ItemType.Gold,0);
            _tempRes.Add(ItemType.Exp,0);
            _tempRes.Add(ItemType.Stamina,0);
            _tempRes.Add(ItemType.SubStamina,0);
            cb?.Invoke();
        }
        public void SyncServerTime()
        {
            // Removing before adding keeps a single registration of this timer when SyncServerTime
            // is called again.
            Utility.Ins.RemoveUpdateTimer(600f, GetServerTime);
            Utility.Ins.AddUpdateTimer(600f, GetServerTime);
        }
        public void GetServerTime()
        {
            // On failure, ServerTime keeps its previous value.
            Client.Ins.NewNetWork.Req("User.getServerTime", null, false, (HttpResp ret) =>
            {
                if (ret.Success)
                {
                    ServerTime = ret.Ret.OptLong(0);
                }
            });
        }
        public void GetServerTime(Action cb)
        {
            Client.Ins.NewNetWork.Req("User.getServerTime", null, false, (HttpResp ret) =>
            {
                if (ret.Success)
                {
                    ServerTime = ret.Ret.OptLong(0);
                    // The callback runs only on success. A failed request never calls it.
                    cb();
                }
            });
        }

        /// <summary>
        /// 初始化Json
        /// </summary>
        /// <param name="json"></param>
        public void InitJson(JObject json)
        {
            //商店到期时间
            ShopUpdataTime = json["ShopEndTime"].OptLong(0);
            //岛屿协防商店到期时间
            ShopUpdataTimeMy = json["IslandEndTime"].OptLong(0);
            //主商人ID
            MainShop_BoxID = json["BoxID"].OptInt(0);
            //服务器时间
            ServerTime = json["ServerTime"].OptLong(0);
            //当日可获得的免费商店装修箱数量
            DoubleDecorate = json["Decorate"].OptInt(0);
            //当日可获得的免费商店装修箱数量
            DoubleDecorateTreasure = json["DecorateTreasure"].OptInt(0);
            //当日可获得的装修水晶箱数量
            CanGetNewDecorate = json["NewDecorate"].OptInt(0);

            //MainShopBoxIds刷新
            var BoxIdsArray = json["BoxIds"].OptArray();
            foreach (var boxID in BoxIdsArray)
            {
                MainShop_BoxID_Items.Add(boxID.AsInt());
            }

            MaxRank = json["MaxRank"].OptInt(0);

            //头像ID
            var GotAvatarArray = json["GotAvatar"].OptArray();
            foreach (var item in GotAvatarArray)
            {
                GotAvatar.Add(item.AsInt());
                // The entry for the ID just added is unlocked. Each saved ID must exist in the
                // Avatar table, because the looked-up entry is dereferenced.
                GetAvatarInfo(GotAvatar.Last()).Unlock();
            }
            // Defaults are always owned and unlocked after a restore, even if the save omitted
            // them. UnlockAvatar's count check relies on this.
            foreach (var avatar in AvatarDefaultList)
            {
                if (!GotAvatar.Contains(avatar.Data.Heard))
                {
                    GotAvatar.Add(avatar.Data.Heard);
                    GetAvatarInfo(avatar.Data.Heard).Unlock();
                }
            }
            // Resets any unowned equipped item to its default and sends the change to the server.
            // InitProtobuf does not make this call.
            RefreshAvatar();
            IsFirstOpenDecorateBox = json["FirstDecorateBox"].OptInt(0) != 0;
            IsLoginSuccessed = json["LoginSuccess"].OptInt(0) != 0;
            SubIslandStaminaTodayRestored = json["SubIslandStaminaTodayRestored"].OptInt(0);
            unlockSubIslandTime = json["UnlockSubIslandTime"].OptLong(0);
            // The coin/diamond and stamina refresh handlers are registered here and in
            // InitProtobuf, after the balances are restored.
            EventOnRefreshCoinDiamond?.Register(RefreshCoinDiamond);
            GameModule.EventOnRefreshStamina?.Register(RefreshEnergy);
        }

        public void InitProtobuf(ByteString msg)
        {
            var pBPlayer = new PbPlayer();
            // A null message leaves every field at protobuf's zero value. The restore then
            // proceeds as if nothing had been saved.
            if (msg != null)
                pBPlayer.MergeFrom(msg);
            //商店到期时间
            ShopUpdataTime = pBPlayer.ShopEndTime;
            //岛屿协防商店到期时间
            ShopUpdataTimeMy = pBPlayer.IslandEndTime;
            //主商人ID
            MainShop_BoxID = pBPlayer.BoxID;
            //服务器时间
            ServerTime = pBPlayer.ServerTime;
            //当日可获得的免费商店装修箱数量
            DoubleDecorate = pBPlayer.Decorate;
            //当日可获得的免费商店装修箱数量
            DoubleDecorateTreasure = pBPlayer.DecorateTreasure;
            //当日可获得的装修水晶箱数量
            CanGetNewDecorate = pBPlayer.NewDecorate;
            if (pBPlayer.BoxIds != null)
                foreach (var id in pBPlayer.BoxIds)
                {
                    MainShop_BoxID_Items.Add(id);
                }
            MaxRank = pBPlayer.MaxRank;
            if (pBPlayer.GotAvatar != null)
                foreach (var heardID in pBPlayer.GotAvatar)
                {
                    GotAvatar.Add(heardID);
                    GetAvatarInfo(heardID).Unlock();
                }

            // The defaults are always added and unlocked, as in InitJson.
            foreach (var avatar in AvatarDefaultList)
            {
                if (!GotAvatar.Contains(avatar.Data.Heard))
                {
                    GotAvatar.Add(avatar.Data.Heard);
                    GetAvatarInfo(avatar.Data.Heard).Unlock();
                }
            }
            IsFirstOpenDecorateBox = pBPlayer.FirstDecorateBox;
            IsLoginSuccessed = pBPlayer.LoginSuccess;
            SubIslandStaminaTodayRestored = pBPlayer.SubIslandStaminaTodayRestored;
            unlockSubIslandTime = pBPlayer.UnlockSubIslandTime;
            EventOnRefreshCoinDiamond?.Register(RefreshCoinDiamond);
            GameModule.EventOnRefreshStamina?.Register(RefreshEnergy);
        }

        public void InitJsonLiteDB(JsonLiteDB db, JObject json)
        {
        }

        public void Ready()
        {


        }

        /// <summary>
        /// Only the level-up handler is removed. The other event registrations in this class stay
        /// in place.
        /// </summary>
        public void Destroy()
        {
            ExperienceModule.ExpLevelUpEvent?.Remove(RefreshMaxPhysicalStrength);
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public string ToJsonKey()
        {
            return "Player";
        }

        /// <summary>
        /// The keys mirror those InitJson reads, plus LoginType. Booleans are written as 1 or 0 to
        /// match the OptInt(0) != 0 reads on load.
        /// </summary>
        public JObject ToJsonValue()
        {
            var jsonData = new JObject();
            jsonData["ShopEndTime"] = ShopUpdataTime;
            jsonData["IslandEndTime"] = ShopUpdataTimeMy;
            jsonData["BoxID"] = MainShop_BoxID;
            var BoxIDArray = new JArray();
            foreach (var BoxID in MainShop_BoxID_Items)
            {
                BoxIDArray.Add(BoxID);
            }
            jsonData["BoxIds"] = BoxIDArray;
            jsonData["MaxRank"] = MaxRank;
            var GotAvatarArray = new JArray();
            foreach (var item in GotAvatar)
            {
                GotAvatarArray.Add(item);
            }
            jsonData["GotAvatar"] = GotAvatarArray;

            jsonData["ServerTime"] = ServerTime;

            jsonData["NewDecorate"] = CanGetNewDecorate;

            jsonData["Decorate"] = DoubleDecorate;

            jsonData["DecorateTreasure"] = DoubleDecorateTreasure;

            jsonData["LoginType"] = LoginType;
            jsonData["FirstDecorateBox"] = IsFirstOpenDecorateBox ? 1 : 0;
            jsonData["LoginSuccess"] = IsLoginSuccessed ? 1 : 0;
            jsonData["SubIslandStaminaTodayRestored"] = SubIslandStaminaTodayRestored;
            jsonData["UnlockSubIslandTime"] = unlockSubIslandTime;
            return jsonData;
        }

        /// <summary>
        /// The repeated fields are filled through collection initializers from copied lists. The
        /// field set matches ToJsonValue.
        /// </summary>
        public IMessage ToProtobuf()
        {
            var boxIDArray = new List<int>();
            foreach (var BoxID in MainShop_BoxID_Items)
            {
                boxIDArray.Add(BoxID);
            }
            var GotAvatarArray = new List<int>();
            foreach (var item in GotAvatar)
            {
                GotAvatarArray.Add(item);
            }
            var msg = new PbPlayer
            {
                ShopEndTime = ShopUpdataTime,
                IslandEndTime = ShopUpdataTimeMy,
                BoxID = MainShop_BoxID,
                BoxIds = { boxIDArray },
                ServerTime = ServerTime,
                NewDecorate = CanGetNewDecorate,
                Decorate = DoubleDecorate,
                DecorateTreasure = DoubleDecorateTreasure,
                LoginType = LoginType,
                FirstDecorateBox = IsFirstOpenDecorateBox,
                LoginSuccess = IsLoginSuccessed,
                SubIslandStaminaTodayRestored = SubIslandStaminaTodayRestored,
                UnlockSubIslandTime = unlockSubIslandTime,
                GotAvatar = { GotAvatarArray },
                MaxRank = MaxRank,
            };
            return msg;
        }


        public void Clear()
        {
        }

        /// <summary>
        /// Writes the shown balances, which exclude amounts still flying, into whichever coin and
        /// diamond widgets are registered.
        /// </summary>
        public void RefreshCoinDiamond()
        {
            if (diamond != null)
            {
                diamond.text_Diamond.text = Diamond.ToString();
            }
            if (coin != null)
            {
                coin.text_Coin.text = Coin.ToString();
            }
        }

        /// <summary>
        /// Event-handler overload registered on EventOnRefreshCoinDiamond by InitJson and
        /// InitProtobuf.
        /// </summary>
        public void RefreshCoinDiamond(ClientEvent clientEvent, object[] arguments)
        {
            if (diamond != null)
            {
                diamond.text_Diamond.text = Diamond.ToString();
            }
            if (coin != null)
            {
                coin.text_Coin.text = Coin.ToString();
            }
        }

        public Energy energy;

        public void RefreshEnergy()
        {
            if (energy != null)
            {
                // The add button is enabled and ungrayed only while GuideNoEnoughPhysical is above
                // zero. Otherwise it is disabled and given GrayUI.
                if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
                {
                    energy.Energy_add.GetComponent<Button>().enabled = true;
                    energy.Energy_add.GetComponent<Image>().material = null;
                }
                else
                {
                    energy.Energy_add.GetComponent<Button>().enabled = false;
                    energy.Energy_add.GetComponent<Image>().material = GrayUI;
                }

                // Stamina above the cap is wrapped in a rich-text color tag. Example: 130 with cap
                // 120 shows the tagged 130 followed by "/120".
                if (Client.Ins.Player.GetStamina() > Client.Ins.Player.GetMaxStamina())
                {
                    energy.text_Energy.text = "<color=\"#69FF2A\">" + Client.Ins.Player.GetStamina() + "</color>/" + Client.Ins.Player.GetMaxStamina();
                }
                else
                {
                    energy.text_Energy.text = Client.Ins.Player.GetStamina() + "/" + Client.Ins.Player.GetMaxStamina();
                }

                energy.RefreshPowerTimeLeft();
            }
        }

        /// <summary>
        /// Event-handler overload registered on EventOnRefreshStamina. Its body repeats
        /// RefreshEnergy.
        /// </summary>
        public void RefreshEnergy(ClientEvent clientEvent, object[] arguments)
        {
            if (energy != null)
            {
                if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
                {
                    energy.Energy_add.GetComponent<Button>().enabled = true;
                    energy.Energy_add.GetComponent<Image>().material = null;
                }
                else
                {
                    energy.Energy_add.GetComponent<Button>().enabled = false;
                    energy.Energy_add.GetComponent<Image>().material = GrayUI;
                }

                if (Client.Ins.Player.GetStamina() > Client.Ins.Player.GetMaxStamina())
                {
                    energy.text_Energy.text = "<color=\"#69FF2A\">" + Client.Ins.Player.GetStamina() + "</color>/" + Client.Ins.Player.GetMaxStamina();
                }
                else
                {
                    energy.text_Energy.text = Client.Ins.Player.GetStamina() + "/" + Client.Ins.Player.GetMaxStamina();
                }
                energy.RefreshPowerTimeLeft();
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RenovateFirstOpenDecorateBox()
        {
            // Each of these writes goes through its property, so the save hook runs.
            IsFirstOpenDecorateBox = false;
        }

        public void RenovateCanGetNewDecorate()
        {
            CanGetNewDecorate = 1;
        }

        public void RenovateCanDoubleDecorate()
        {
            DoubleDecorate = 1;
        }

        /// <summary>
        /// 获得一个免费的装修水晶箱
        /// </summary>
        public void AddCanGetNewDecorate()
        {
            // += reads through the getter and writes through the setter, so every increment runs
            // the save hook.
            CanGetNewDecorate += 1;
        }

        public void AddCanDoubleDecorate()
        {
            DoubleDecorate += 1;
        }

        public void RenovateCanDoubleDecorateTreasure()
        {
            DoubleDecorateTreasure = 1;
        }

        /// <summary>
        /// 获得一个免费的装修水晶箱
        /// </summary>
        public void AddCanDoubleDecorateTreasure()
        {
            DoubleDecorateTreasure += 1;
        }

        /// <summary>
        /// Registered on GameModule.EventOnTomorrow in InitData.
        /// </summary>
        private void OnRefreshInfo(ClientEvent args = null, object[] obj = null)
        {
        }
        #region IO相关

        /// <summary>
        /// Read from "monthCard" in InitInfo.
        /// </summary>
        public int FreeMonthRemainTime;

        /// <summary>
        /// 加载头像
        /// </summary>
        /// <param name="image"></param>
        /// <param name="avatar"></param>
        /// <param name="act"></param>
        public void LoadAvatar(Image image, JToken avatar, Action<Sprite> act = null)
        {
            if (image == null) return;
            // A numeric token is an icon ID and a string token is a URL. Anything else only logs
            // an error. With a callback, the sprite goes to the callback and the image is left
            // untouched.
            if (avatar.IsNumber)
            {
                // A missing icon yields a null sprite through the null-conditional call.
                Sprite sprite = Client.Ins.Icon[avatar.OptInt(0)]?.GetIcon();
                if (act == null)
                {
                    image.sprite = sprite;
                }
                act?.Invoke(sprite);
            }
            else if (avatar.IsString)
            {
                Debug.LogWarning($"{avatar} 使用网络头像");
                Client.Ins.Player.LoadWebImage(avatar.OptString(), image, (Sprite sprite) =>
                 {
                     if (act == null)
                     {
                         image.sprite = sprite;
                     }
                     act?.Invoke(sprite);
                 });
            }
            else
            {
                Debug.LogError($"{avatar} 头像格式不正确 type {avatar.Type}");
            }
        }

        public void LoadAvatarFrame(Image image, int avatarFrame)
        {
            if (image == null) return;
            // IDs below MIN_AVATARID and the single listed ID fall back to the default frame at
            // normal scale. Any other frame loads its own icon at 1.2 scale.
            bool avatarF = avatarFrame < MIN_AVATARID || avatarFrame == 909721;
            image.sprite = avatarF ?
                Client.Ins.Icon[BackDefaltAvatarFrame()]?.GetIcon() :
                Client.Ins.Icon[avatarFrame]?.GetIcon();
            image.transform.localScale = !avatarF ? new Vector3(1.2f, 1.2f, 1.2f) : Vector3.one;
        }
        /// <summary>
        /// 加载网络图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="image"></param>
        /// <param name="act"></param>
        public void LoadWebImage(string url, Image image, Action<Sprite> act = null)
        {
            var width = image.rectTransform.rect.width;
            var height = image.rectTransform.rect.height;
            // The cache key is the URL's hash code as a string. The finished sprite covers the
            // whole texture with a centred pivot. The image is never assigned here: only act
            // receives the sprite.
            CacheImage.Cache().DownLoad(url, url.GetHashCode().ToString(), texture =>
            {
                var spriteFromXMessage = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                act?.Invoke(spriteFromXMessage);
            });
        }

        /// <summary>
        /// 删除账号
        /// </summary>
        public void ExitPlayer(Action<bool> act)
        {
            // The callback gets only the success flag of the server call.
            Client.Ins.NewNetWork.Req("User.deleteGameData", null, false, (ret) =>
            {
                act(ret.Success);
            });
        }

        public void LogoutPlayer(Action<bool> act)
        {
            Client.Ins.NewNetWork.Req("User.logout", null, false, (ret) =>
            {
                act(ret.Success);
            });
        }

        /// <summary>
        /// 替换头像
        /// </summary>
        public void ChangeAvatar([CanBeNull] JToken avatar, int? avatarFrame, int? avatarBG)
        {
            // Null frame or background values are still sent as null entries. On success only the
            // non-null parts are copied into Me, then EventOnChangeAvatar fires. On failure, Me is
            // not changed here.
            Client.Ins.NewNetWork.Req("User.changeAvatar", new JObject
                {
                    {"avatar", avatar},
                    {"avatarFrame", avatarFrame},
                    {"avatarBG", avatarBG}
                }, false,
                (ret) =>
                {
                    if (ret.Success)
                    {
                        if (avatar != null)
                            Me.Avatar = avatar;
                        if (avatarFrame != null)
                            Me.AvatarFrame = (int)avatarFrame;
                        if (avatarBG != null)
                            Me.AvatarBG = (int)avatarBG;
                        EventOnChangeAvatar.Trigger();
                    }
                });
        }
        #endregion
        private void ChangeLevel(int level)
        {
            // Checked again here because the level is applied only later, inside the server reply,
            // and only on success.
            if (level <= Me.Level)
                return;
            Client.Ins.NewNetWork.Req("User.changeLevel", new JObject
            {
                {"level", level}
            }, false, ret =>
            {
                if (ret.Success)
                {
                    Me.ChangeLevel(level);
                }
            });
        }

        public void UnlockFreeMonthCard(int time, Action<bool> act)
        {
            // On success a worker is added. The callback then runs with the success flag either
            // way.
            Client.Ins.NewNetWork.Req("User.UnlockFreeMonthCard", new JObject
            {
                {"time", time}
            }, false, ret =>
            {
                if (ret.Success)
                {
                    var userTime = ret.Ret.OptInt();
                    Client.Ins.Worker.AddWoker();
                }
                act?.Invoke(ret.Success);
            });
        }

        public bool IsNewDevice => _isNewDevice;

        /// <summary>
        /// Recomputes the stamina cap, because StrengthMax includes the VIP bonus.
        /// </summary>
        private void OnVIPLevelChange(int oldLevel, int newLevel)
        {
            RefreshMaxPhysicalStrength();
        }
    }
}
