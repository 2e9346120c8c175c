using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 点子墙. The manor's level map: ten levels a map page; a level is played by designing its
    /// room to its brief, and the first star on the frontier level (CurLevel) opens the next one.
    /// Levels are the rows of table HomeCallForIdeas (UI.HomeCallForIdeasData, whose
    /// UnlockConditions item must have been had before the level opens); the same row also holds
    /// the design brief (the StarDesignData columns) and the room designed (Room).
    /// The frontier stays on a starred level while the next one is still locked.
    /// Each page has three chests (table HomeCallForIdeasMap, Reward "id#num|id#num|id#num") at
    /// 10, 20 and 30 stars. The feature opens once every decorate spot of room 2 is restored.
    /// While its manager is in the scene it is the design module the decorate boards use.
    /// </summary>
    public class HomeCallForIdeasModules : BaseModule, IHomeStarDesignModule
    {
        private const int LevelsPerMap = 10;
        private const int UnlockRoomID = 2;

        public bool isUnLock;

        /// <summary>
        /// The frontier level: the first one without stars.
        /// </summary>
        public int CurLevel = 1;

        /// <summary>
        /// The level being designed (or last selected on the map).
        /// </summary>
        public int CurEditorLevel = 1;

        private readonly SortedDictionary<int, UI.HomeCallForIdeasInfo> _levels = new SortedDictionary<int, UI.HomeCallForIdeasInfo>();
        private readonly Dictionary<int, StarDesignData> _briefs = new Dictionary<int, StarDesignData>();
        private readonly Dictionary<int, int> _rooms = new Dictionary<int, int>();
        private readonly Dictionary<int, List<Vector2Int>> _mapRewards = new Dictionary<int, List<Vector2Int>>();
        private readonly HashSet<string> _gotMapRewards = new HashSet<string>();

        public RoomInfo CurActivityRoomInfo { get; set; }
        public Dictionary<int, DecorateItemBagInfo> ActivityDecorateBag { get; set; }
        public Dictionary<int, TrimBagInfo> ActivityTrimBag { get; set; }

        public int MaxLevel
        {
            get { return _levels.Count == 0 ? 0 : _levels.Keys.Last(); }
        }

        public int MaxMapID
        {
            get { return Math.Max(1, (MaxLevel + LevelsPerMap - 1) / LevelsPerMap); }
        }

        /// <summary>
        /// The page of the frontier level.
        /// </summary>
        public int CurMaxMapID
        {
            get { return Math.Min(MaxMapID, (CurLevel - 1) / LevelsPerMap + 1); }
        }

        /// <summary>
        /// The first level whose unlock item has not been had yet; levels from it on are locked.
        /// </summary>
        public int UnlockLevel
        {
            get
            {
                foreach (var info in _levels.Values)
                {
                    int item = info.data.UnlockConditions;
                    if (item > 0 && !Client.Ins.Book.HadGoodsItems.ContainsKey(item))
                    {
                        return info.Level;
                    }
                }
                return MaxLevel + 1;
            }
        }

        #region BaseModule

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["HomeCallForIdeas"].GetReader();
            while (reader.Read())
            {
                var data = new UI.HomeCallForIdeasData(reader);
                _levels[data.Level] = new UI.HomeCallForIdeasInfo(data);
                _briefs[data.Level] = new StarDesignData(reader);
                _rooms[data.Level] = reader["Room"].OptInt();
            }
            var mapReader = db["HomeCallForIdeasMap"].GetReader();
            while (mapReader.Read())
            {
                var list = new List<Vector2Int>();
                foreach (var pair in mapReader["Reward"].OptString().Split('|'))
                {
                    var parts = pair.Split('#');
                    if (parts.Length == 2 && int.TryParse(parts[0], out int id) && int.TryParse(parts[1], out int num))
                    {
                        list.Add(new Vector2Int(id, num));
                    }
                }
                _mapRewards[mapReader["MapID"].OptInt()] = list;
            }
            cb?.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public string ToJsonKey()
        {
            return "HomeCallForIdeas";
        }

        public EDataType GetDataType()
        {
            return EDataType.HomeData;
        }

        public void InitJson(JObject json)
        {
            ResetProgress();
            foreach (JToken t in json["Levels"].OptArray())
            {
                SetLevel(t["Level"].OptInt(), t["StarNum"].OptInt(), t["ReceiveCount"].OptInt(), t["TotalScore"].OptInt());
            }
            foreach (JToken t in json["MapReward"].OptArray())
            {
                _gotMapRewards.Add(t.OptString());
            }
            AfterLoad(json["IsUnLock"].OptBool());
        }

        public void InitProtobuf(ByteString msg)
        {
            ResetProgress();
            var pb = new PbHomeCallForIdeas();
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            foreach (var info in pb.MapInfos)
            {
                SetLevel(info.Level, info.StarNum, info.ReceiveCount, info.TotalScore);
            }
            foreach (var key in pb.MapReward)
            {
                _gotMapRewards.Add(key);
            }
            AfterLoad(false);
        }

        public JObject ToJsonValue()
        {
            var levels = new JArray();
            foreach (var info in PlayedLevels())
            {
                levels.Add(new JObject
                {
                    ["Level"] = info.Level,
                    ["StarNum"] = info.StarNum,
                    ["ReceiveCount"] = info.ReceiveCount,
                    ["TotalScore"] = info.TotalScore,
                });
            }
            var rewards = new JArray();
            foreach (var key in _gotMapRewards)
            {
                rewards.Add(key);
            }
            return new JObject
            {
                ["IsUnLock"] = isUnLock,
                ["Levels"] = levels,
                ["MapReward"] = rewards,
            };
        }

        public IMessage ToProtobuf()
        {
            var pb = new PbHomeCallForIdeas();
            foreach (var info in PlayedLevels())
            {
                pb.MapInfos.Add(new PbHomeCallForIdeasMapInfo
                {
                    Level = info.Level,
                    StarNum = info.StarNum,
                    ReceiveCount = info.ReceiveCount,
                    TotalScore = info.TotalScore,
                });
            }
            pb.MapReward.AddRange(_gotMapRewards);
            return pb;
        }

        public void Clear()
        {
        }

        #endregion

        #region Levels

        public UI.HomeCallForIdeasInfo GetLevelInfo(int level)
        {
            _levels.TryGetValue(level, out var info);
            return info;
        }

        public UI.HomeCallForIdeasData GetLevelData(int level)
        {
            return GetLevelInfo(level)?.data;
        }

        public UI.HomeCallForIdeasInfo GetCurEditorLevelInfo()
        {
            return GetLevelInfo(CurEditorLevel);
        }

        /// <summary>
        /// The frontier moves to the next level, if that one exists and is open.
        /// </summary>
        public void AddLevel()
        {
            if (CurLevel < MaxLevel && CurLevel + 1 < UnlockLevel)
            {
                CurLevel++;
            }
            Save();
        }

        /// <summary>
        /// The frontier level.
        /// </summary>
        public UI.HomeCallForIdeasInfo GetNewestLevelInfo()
        {
            return GetLevelInfo(CurLevel);
        }

        /// <summary>
        /// Re-reads what opens the feature and its levels (the room's spots, the items had).
        /// </summary>
        public void RefreshUnlock()
        {
            CheckUnlock();
        }

        /// <summary>
        /// Opens the feature once every decorate spot of room 2 is restored.
        /// </summary>
        public void CheckUnlock()
        {
            if (isUnLock)
            {
                return;
            }
            var home = Client.Ins.Home;
            if (!home.Config.RoomDataDict.TryGetValue(UnlockRoomID, out var roomData))
            {
                return;
            }
            var room = home.GetRoomInfo(UnlockRoomID);
            if (room == null || !room.IsUnlock)
            {
                return;
            }
            foreach (var posId in roomData.DecoratePosID)
            {
                if (!room.DecoratePosInfoDict.TryGetValue(posId, out var pos) || !pos.IsUnlock)
                {
                    return;
                }
            }
            isUnLock = true;
            Save();
        }

        /// <summary>
        /// The three chests of a map page.
        /// </summary>
        public List<Vector2Int> GetRewardByMap(int mapId)
        {
            _mapRewards.TryGetValue(mapId, out var list);
            return list ?? new List<Vector2Int>();
        }

        public bool GetIsGetReward(int mapId, int index)
        {
            return _gotMapRewards.Contains(RewardKey(mapId, index));
        }

        public void SetReward(int mapId, int index)
        {
            _gotMapRewards.Add(RewardKey(mapId, index));
            Save();
        }

        private static string RewardKey(int mapId, int index)
        {
            return mapId + "_" + index;
        }

        private IEnumerable<UI.HomeCallForIdeasInfo> PlayedLevels()
        {
            return _levels.Values.Where(i => i.StarNum > 0 || i.ReceiveCount > 0 || i.TotalScore > 0);
        }

        private void SetLevel(int level, int starNum, int receiveCount, int totalScore)
        {
            var info = GetLevelInfo(level);
            if (info == null)
            {
                return;
            }
            info.StarNum = starNum;
            info.ReceiveCount = receiveCount;
            info.TotalScore = totalScore;
        }

        private void ResetProgress()
        {
            foreach (var info in _levels.Values)
            {
                info.StarNum = 0;
                info.ReceiveCount = 0;
                info.TotalScore = 0;
            }
            _gotMapRewards.Clear();
            isUnLock = false;
            CurLevel = 1;
        }

        /// <summary>
        /// The frontier is the first level without stars; having played at all means the feature
        /// was open.
        /// </summary>
        private void AfterLoad(bool unlocked)
        {
            CurLevel = 1;
            while (CurLevel < MaxLevel && GetLevelInfo(CurLevel) != null && GetLevelInfo(CurLevel).StarNum > 0 &&
                   CurLevel + 1 < UnlockLevel)
            {
                CurLevel++;
            }
            CurEditorLevel = CurLevel;
            isUnLock = unlocked || PlayedLevels().Any();
            if (!isUnLock)
            {
                CheckUnlock();
            }
        }

        private void Save()
        {
            Client.Ins.SetAndSaveLocalUploadTime(this);
        }

        #endregion

        #region IHomeStarDesignModule

        /// <summary>
        /// The brief of the level being designed.
        /// </summary>
        public StarDesignData GetCurActivityData()
        {
            _briefs.TryGetValue(CurEditorLevel, out var brief);
            return brief;
        }

        /// <summary>
        /// Levels are local: any opened level may be designed again.
        /// </summary>
        public void IsCanDesiRoom(Action<bool> callBack)
        {
            callBack?.Invoke(CurEditorLevel < UnlockLevel);
        }

        public RoomInfo CreateRoomInfo()
        {
            _rooms.TryGetValue(CurEditorLevel, out int room);
            CurActivityRoomInfo = new RoomInfo(room > 0 ? room : UnlockRoomID);
            return CurActivityRoomInfo;
        }

        public WallInfo GetWallInfo(int wallID)
        {
            if (CurActivityRoomInfo.WallInfoDict.TryGetValue(wallID, out var wall))
            {
                return wall;
            }
            wall = new WallInfo(wallID);
            CurActivityRoomInfo.WallInfoDict.Add(wallID, wall);
            wall.IsUnlock = true;
            return wall;
        }

        /// <summary>
        /// A spot seen for the first time gets its default item from the design bag.
        /// </summary>
        public DecoratePosInfo GetDecoratePosInfo(int decoratePosID)
        {
            if (CurActivityRoomInfo.DecoratePosInfoDict.TryGetValue(decoratePosID, out var pos))
            {
                return pos;
            }
            pos = new DecoratePosInfo(decoratePosID);
            CurActivityRoomInfo.DecoratePosInfoDict.Add(decoratePosID, pos);
            var bag = GetDecorateItemBagInfo(Client.Ins.Home.GetDecoratePosData(decoratePosID).DefaultItem);
            if (bag.LeftNum == 0)
            {
                bag.CreateActivityDefaultNum();
            }
            else
            {
                bag.ChangeLeftNum(-1);
            }
            pos.IsUnlock = true;
            pos.DecorateItemID = bag.DecorateItemID;
            return pos;
        }

        public void ChangeDecoratePosItem(int decotatePosID, int decorateItemID)
        {
            var pos = GetDecoratePosInfo(decotatePosID);
            int old = pos.DecorateItemID;
            pos.DecorateItemID = decorateItemID;
            GetDecorateItemBagInfo(old).ChangeLeftNum(1);
            GetDecorateItemBagInfo(decorateItemID).ChangeLeftNum(-1);
            var board = UI.HomeStarDecorateBoard.Ins;
            if (board != null)
            {
                board.CheckTargetPreferenceUse(decorateItemID);
                board.CheckTargetPreferenceRemove(old);
            }
        }

        /// <summary>
        /// The design bags start as full copies of the manor's own stock.
        /// </summary>
        public void CreateActivityBag()
        {
            ActivityDecorateBag = new Dictionary<int, DecorateItemBagInfo>();
            foreach (var kv in Client.Ins.Home.Vo.DecorateItemBagInfoDict)
            {
                var bag = new DecorateItemBagInfo(kv.Value);
                bag.LeftNum = bag.TotalNum;
                ActivityDecorateBag.Add(kv.Key, bag);
            }
            ActivityTrimBag = new Dictionary<int, TrimBagInfo>();
            foreach (var kv in Client.Ins.Home.Vo.TrimBagInfoDict)
            {
                var bag = new TrimBagInfo(kv.Value);
                bag.LeftNum = bag.TotalNum;
                ActivityTrimBag.Add(kv.Key, bag);
            }
        }

        public DecorateItemBagInfo GetDecorateItemBagInfo(int decorateID)
        {
            if (ActivityDecorateBag.TryGetValue(decorateID, out var bag))
            {
                return bag;
            }
            bag = new DecorateItemBagInfo(decorateID);
            ActivityDecorateBag.Add(decorateID, bag);
            return bag;
        }

        public TrimBagInfo GetTrimItemBagInfo(int trimID)
        {
            if (ActivityTrimBag.TryGetValue(trimID, out var bag))
            {
                return bag;
            }
            bag = new TrimBagInfo(trimID);
            ActivityTrimBag.Add(trimID, bag);
            return bag;
        }

        #endregion
    }
}
