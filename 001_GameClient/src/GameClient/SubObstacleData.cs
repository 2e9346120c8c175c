/*
 * Holds static side-island obstacle config and the live obstacle instances built on it.
 * ObstacleData parses one table row, turning '|' and ',' delimited strings into item-amount lists,
 * and adds an optional extra drop to the fixed drops each time DropItems is read. ObstacleInfo
 * binds that config to a tile position and derives its anchor points, covered tiles and neighbors.
 * It also tracks cut count, open progress, respawn timing, auto production and honey tree restore,
 * and its persisted setters call SetAndSaveLocalUploadTime on the side island. Subclasses add a
 * stamina reward for ad treasures, and level-based data swaps and upgrades for bonfires.
 * ObstacleRevive decides whether an obstacle's revive time has been reached.
 */
using System.Collections.Generic;
using System;
using UI;
using Util;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using System.Linq;

namespace GameClient
{
    public class ObstacleData
    {
        public int ID;
        public string Name;
        public SubIslandBuildType ObstacleType;
        public int Sprite;
        public int NeedStamina;
        /// <summary>
        /// Currency drops from Drop_item entries of type 1, stored as (currency type, amount)
        /// pairs.
        /// </summary>
        public List<(ItemType,int)> DropCoins;
        /// <summary>
        /// Item drops from Drop_item entries of type 2. This list is not null after construction,
        /// even when the column is empty.
        /// </summary>
        private List<SubItemAmount> fixedDropItems;
        public int NextBuildId;
        public bool CanRevive;
        public int ReviveInterval;
        public int ActionType;
        /// <summary>
        /// Set only as a side effect of SetAutoProduce, from the first value of AutoProduce; it
        /// stays 0 when that column is empty.
        /// </summary>
        public int AutoProduceInterval;
        public int Sound;
        public int CoverGridsCount;
        public SubItemAmount BreakCost;
        public List<SubItemAmount> BuildCost;
        public List<SubItemAmount> ProduceList;
        public List<SubItemAmount> OpenNeedItem;
        public List<SubItemAmount> RebuildNeedItem;
        public List<SubItemAmount> AutoProduce;
        public Vector3 FeetLocalPos;
        public ObstacleInfoType infoType;
        public List<SubItemAmount> FireExtraDropList;
        ExtraDropData extraDropData;
        /// <summary>
        /// Recomputed on every read. When no extra item is added, the returned list is
        /// fixedDropItems itself, not a copy.
        /// </summary>
        public List<SubItemAmount> DropItems { get => GetDropList(); }

        public ObstacleData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            Name = reader["Build_name"].AsString();
            ObstacleType = reader["Build_type"].AsEnum<SubIslandBuildType>();
            Sprite = reader["Build_res"].AsInt();
            NeedStamina = GALTAVIOUtil.GetTokenOptIntValue(reader["Stamina"]);
            NextBuildId = GALTAVIOUtil.GetTokenOptIntValue(reader["Next_build"]);
            CanRevive = reader["CanRevive"].AsInt() == 1;
            ReviveInterval = GALTAVIOUtil.GetTokenOptIntValue(reader["ReviveInterval"]);
            CoverGridsCount = reader["Land_cell"].AsInt();
            FeetLocalPos = GALTAVIOUtil.ParsePos(reader["Feet"].AsString());
            ActionType = reader["Action_type"].OptInt(1);
            Sound = reader["Sound"].OptInt(0);
            // One column fills both drop lists; SetList2 describes the entry format.
            SetList2(reader["Drop_item"].OptString(null), out fixedDropItems, out DropCoins);
            ParseSubItemAmount(reader["BreakCost"].OptString(null), out BreakCost);
            SetList(reader["BuildCost"].OptString(null), out BuildCost);
            SetList(reader["Produce"].OptString(null), out ProduceList);
            SetList(reader["OpenNeedItem"].OptString(null), out OpenNeedItem);
            SetList(reader["RebuildNeedItem"].OptString(null), out RebuildNeedItem);
            SetList(reader["FireDrop"].OptString(null), out FireExtraDropList);
            // Also sets AutoProduceInterval.
            SetAutoProduce(reader["AutoProduce"].OptString(null), out AutoProduce);
            infoType = (ObstacleInfoType)reader["Info_type"].OptInt(0);
            // Without ExtraDrop, extraDropData stays null and DropItems returns only the fixed
            // drops.
            var exDropStr = reader["ExtraDrop"].OptString();
            if (!string.IsNullOrEmpty(exDropStr))
            {
                this.extraDropData = new ExtraDropData(exDropStr);
            }
        }

        /// <summary>
        /// Parses "a,b|a,b" into SubItemAmount(a, b) entries; for example, "1001,5|1002,2" gives
        /// two entries. Fields past the second are ignored, and fewer than two throws. An empty
        /// string yields null rather than an empty list, so BuildCost, ProduceList, OpenNeedItem,
        /// RebuildNeedItem and FireExtraDropList must be null-checked.
        /// </summary>
        private void SetList(string str, out List<SubItemAmount> list)
        {
            if (!string.IsNullOrEmpty(str))
            {
                list = new List<SubItemAmount>();
                var strs = str.Split("|");
                for (int i = 0; i < strs.Length; i++)
                {
                    var strArr = strs[i].Split(",");
                    SubItemAmount subitem = new SubItemAmount((int.Parse(strArr[0])), (int.Parse(strArr[1])));
                    list.Add(subitem);
                }
                return;
            }
            list = null;
        }

        /// <summary>
        /// 解析掉落表：类型1为货币，类型2为物品
        /// </summary>
        private void SetList2(string str, out List<SubItemAmount> list, out List<(ItemType, int)> tuple)
        {
            // Both lists are created before the check, so empty input gives two empty lists rather
            // than null.
            list = new List<SubItemAmount>();
            tuple = new List<(ItemType, int)>();
            if (!string.IsNullOrEmpty(str))
            {
                var strs = str.Split("|");
                for (int i = 0; i < strs.Length; i++)
                {
                    var strArr = strs[i].Split(",");
                    // Each entry is "type,a,b". Type 1 adds (ItemType a, b) to the currency list,
                    // type 2 adds SubItemAmount(a, b) to the item list, and any other type is
                    // skipped. For example, "1,3,50|2,1001,2" gives currency (ItemType 3, 50) and
                    // item (1001, 2).
                    var type = int.Parse(strArr[0]);

                    if (type == 1)//货币
                    {
                        tuple.Add(((ItemType)(int.Parse(strArr[1])), int.Parse(strArr[2])));
                    }
                    else if (type == 2)//物品
                    {
                        SubItemAmount subitem = new SubItemAmount((int.Parse(strArr[1])), (int.Parse(strArr[2])));
                        list.Add(subitem);
                    }
                }
            }
        }

        private List<SubItemAmount> GetDropList()
        {
            // The extra drop is asked for on every read, so successive reads can differ if
            // GetExtraDrop does.
            if (extraDropData != null)
            {
                var dropItem = extraDropData.GetExtraDrop();
                if (dropItem != null)
                {
                    // Copies so the extra item is not appended to the shared fixed list.
                    var list = new List<SubItemAmount>(fixedDropItems);
                    list.Add(dropItem);
                    return list;
                }
            }
            //额外掉落为0
            return fixedDropItems;
        }

        private void SetAutoProduce(string str, out List<SubItemAmount> reward)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Format "interval,a,b" yields the interval and a one-entry reward list of
                // SubItemAmount(a, b); for example, "3600,1001,1" sets AutoProduceInterval to
                // 3600.
                var strArr = str.Split(",");
                AutoProduceInterval = int.Parse(strArr[0]);
                reward = new List<SubItemAmount>();
                reward.Add(new SubItemAmount((int.Parse(strArr[1])), (int.Parse(strArr[2]))));
                return;
            }
            reward = null;
        }


        /// <summary>
        /// Parses a single "a,b" pair; empty input leaves BreakCost null.
        /// </summary>
        private void ParseSubItemAmount(string str, out SubItemAmount amount)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var strArr = str.Split(",");
                amount = new SubItemAmount(int.Parse(strArr[0]), int.Parse(strArr[1]));
                return;
            }
            amount = null;
        }
    }

    /// <summary>
    /// An obstacle that carries a stamina reward list of (item type, amount) pairs.
    /// </summary>
    public class AdTreasureInfo : ObstacleInfo
    {
        public List<(ItemType, int)> reward = new List<(ItemType, int)>();

        public AdTreasureInfo(Vector3 _localPos, Vector3 _worldPos, Vector3Int _tilePos, Vector3 _rotation, ObstacleData _data, string _id, int _unlockid, string _extraParam, bool _canRespawn) : base(_localPos, _worldPos, _tilePos, _rotation, _data, _id, _unlockid, _extraParam, _canRespawn)
        {
            // Starts with a random SubStamina reward drawn from AdTreasureRewardRange. The int
            // overload of Random.Range excludes the upper bound, so a range of (5, 10) yields 5 to
            // 9.
            this.reward.Add((ItemType.SubStamina, UnityEngine.Random.Range(Client.Ins.SubIsland.AdTreasureRewardRange.Item1, Client.Ins.SubIsland.AdTreasureRewardRange.Item2)));
        }

        /// <summary>
        /// Replaces the random reward with a given amount, keeping a single SubStamina entry.
        /// </summary>
        public void InitReward(int amount)
        {
            reward.Clear();
            reward.Add((ItemType.SubStamina, amount));
        }
    }

    public class BonfireInfo : ObstacleInfo
    {
        /// <summary>
        /// 当前等级，如果是简单的蓝图形式的篝火，取1
        /// </summary>
        private int _superBonfireLevel;
        public int superBonfireLevel
        {
            get { return _superBonfireLevel; }
            // Private setter that marks the side island for saving on every change, including the
            // load in InitBonfire.
            private set
            {
                _superBonfireLevel = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }

        /// <summary>
        /// Looked up in BonfireDatas by the current level on each read; null when that level has no
        /// entry.
        /// </summary>
        public BonfireData currentLevelBonfireData
        {
            get
            {
                Client.Ins.SubIsland.BonfireDatas.TryGetValue(superBonfireLevel, out BonfireData data);
                return data;
            }
        }

        public BonfireInfo(Vector3 _localPos, Vector3 _worldPos, Vector3Int _tilePos, Vector3 _rotation, ObstacleData _data, string _id, int _unlockid, string _extraParam, bool _canRespawn) : base(_localPos, _worldPos, _tilePos, _rotation, _data, _id, _unlockid, _extraParam, _canRespawn)
        {
        }

        private JObject infoParam;

        public void InitBonfire(JObject json)
        {
            superBonfireLevel = json["Level"].OptInt();
            // Only obstacle data with ID 104 swaps its ObstacleData to the one named by the
            // level's bonfire data; other bonfires keep the data they were built with.
            if (Data.ID == 104) SetBonfire();
        }

        public void InitBonfire(Auth.PbSubBonfire pbBonfire)
        {
            superBonfireLevel = pbBonfire.Level;
            if (Data.ID == 104) SetBonfire();
        }

        /// <summary>
        /// Goes through SetData, so anchors, neighbors and open progress are rebuilt for the new
        /// data; nothing happens if the level has no bonfire data.
        /// </summary>
        public void SetBonfire()
        {
            if (currentLevelBonfireData != null)
            {
                SetData(Client.Ins.SubIsland.GetObstacleData(currentLevelBonfireData.dataId));
            }
        }

        public void UpgradeBonfire()
        {
            if (!CheckCanUpgrade()) return;
            // The level is raised locally first, and the new level is then passed to the side
            // island with this obstacle's ID. Obstacle data is not swapped here.
            superBonfireLevel++;
            Client.Ins.SubIsland.UpgradeBonfire(ID, superBonfireLevel);
        }

        public bool CheckCanUpgrade()
        {
            // Checks the current level's upgradeCostList against the bag, and the level against
            // the current map's cap. For example, with BonfireMaxLevel 3 and level 3, this returns
            // false even when materials suffice.
            if (currentLevelBonfireData == null || !Client.Ins.SubBag.HasEnoughSubMeterial(currentLevelBonfireData.upgradeCostList)
                || superBonfireLevel >= Client.Ins.SubIsland.CurrentMapData.BonfireMaxLevel)
                return false;
            return true;
        }
    }

    public class ObstacleInfo
    {
        /// <summary>
        /// States of an obstacle as the side-island code names them: Mature is an obstacle the hero can
        /// act on now (ObstacleState.CanCut).
        /// </summary>
        public static class State
        {
            public const ObstacleState Mature = ObstacleState.CanCut;
        }

        /// <summary>
        /// worldCenterPos and roundPos start at worldPos and are raised by SetData according to the
        /// footprint size.
        /// </summary>
        public Vector3 worldPos;
        public Vector3 localPos;
        public Vector3 worldCenterPos;
        public Vector3 roundPos;
        public Vector3 outputPos = Vector3.zero;

        public Vector3Int tilePos;
        public Vector3 rotation;
        private ObstacleData _data;
        /// <summary>
        /// Every assignment, including those from SetData and InitUpgrade, marks the side island
        /// for a local save.
        /// </summary>
        public ObstacleData Data
        {
            get { return _data;  }
            set
            {
                _data = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }

        /// <summary>
        /// Tiles around the footprint as returned by the side island; replaced on each
        /// InitNeighborPos.
        /// </summary>
        private HashSet<Vector3Int> neighborPos = new HashSet<Vector3Int>();
        /// <summary>
        /// Tiles the obstacle itself covers: a square with side floor(sqrt(CoverGridsCount))
        /// starting at tilePos.
        /// </summary>
        private HashSet<Vector3Int> selfCoverPos = new HashSet<Vector3Int>();

        public string ID;
        public int unlockID;
        private int _hasCutCount;
        /// <summary>
        /// Setter marks the side island for a local save on each change.
        /// </summary>
        public int hasCutCount
        {
            get { return _hasCutCount; }
            set
            {
                _hasCutCount = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }
        public ObstacleRevive revive;
        public AutoProduce autoProduce;
        public HoneyTreeRestore honeyTreeRestore;

        /// <summary>
        /// Looked up by ID in ObstacleBaseDic on every read; null when there is no entry.
        /// </summary>
        public ObstacleBase obstacleBase
        {
            get
            {
                ObstacleBase obs;
                Client.Ins.SubIsland.ObstacleBaseDic.TryGetValue(ID, out obs);
                return obs;
            }
        }

        /// <summary>
        /// Null means the obstacle has no open requirement. SetData sets it to 0 when OpenNeedItem
        /// exists, and InitInfo only restores non-null progress.
        /// </summary>
        private int? _openProgressPoint;
        public int? openProgressPoint
        {
            get { return _openProgressPoint; }
            set
            {
                _openProgressPoint = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }

        public string extraParam;
        public bool canRespawn;

        public bool noCloud
        {
            get
            {
                // The obstacle is clear when each covered tile either has its cloud removed or
                // lies with (p.x - tilePos.x) + (p.y - tilePos.y) above height, where height is
                // floor(FeetLocalPos.y / 0.375). For example, FeetLocalPos.y 0.8 gives height 2. A
                // 2x2 footprint has offsets 0, 1, 1 and 2, all within 2, so any tile whose cloud
                // remains makes it false.
                int height = (int)Mathf.Floor(Data.FeetLocalPos.y / 0.375f);
                foreach (var p in selfCoverPos)
                {
                    if (Client.Ins.SubIsland.HasRemovedCloud.Contains(GALTAVIOUtil.Vector3IntToId(p)))
                        continue;

                    if(p.y - tilePos.y + p.x - tilePos.x <= height)
                        return false;
                }
                return true;
            }
        }

        public ObstacleState CurrentState
        {
            get
            {
                // Reports Hide until the map area table exists, then reads the state of the cell
                // at tilePos (x, y).
                if (Client.Ins.SubIsland.mapAreaTable == null) return ObstacleState.Hide;
                return Client.Ins.SubIsland.mapAreaTable[tilePos.ToVector2Int()].currentState;
            }
        }

        public HashSet<Vector3Int> GetSelfCoverGrid() => selfCoverPos;
        public bool IsInNeighbor(ObstacleInfo other) => neighborPos.Contains(other.tilePos);

        public bool autoProduceDone => autoProduce != null && autoProduce.produceDone;
        /// <summary>
        /// Requires this instance's canRespawn flag, the data's CanRevive, a positive
        /// ReviveInterval and the island-wide obstacleCanRevive switch.
        /// </summary>
        public bool canCalcRespawn => canRespawn && Data.CanRevive && Data.ReviveInterval > 0 && Client.Ins.SubIsland.obstacleCanRevive;

        public ObstacleInfo(Vector3 _localPos, Vector3 _worldPos,Vector3Int _tilePos, Vector3 _rotation,ObstacleData _data, string _id, int _unlockid, string _extraParam,bool _canRespawn)
        {
            localPos = _localPos;
            worldPos = _worldPos;
            tilePos = _tilePos;
            rotation = _rotation;
            worldCenterPos = new Vector3(_worldPos.x,worldPos.y,worldPos.z);
            roundPos = new Vector3(_worldPos.x,worldPos.y,worldPos.z);
            ID = _id;
            unlockID = _unlockid;
            extraParam = _extraParam;
            canRespawn = _canRespawn;
            // SetData must run last because it reads worldPos and tilePos set above.
            SetData(_data);
        }

        public void SetData(ObstacleData data)
        {
            Data = data;
            if (Data.CoverGridsCount > 1)
            {
                // Offsets scale with the footprint side. CoverGridsCount 4 gives dis 2, so
                // worldCenterPos sits 0.75 and roundPos 0.375 above worldPos. A single tile uses
                // 0.375 and 0.1875 instead.
                var dis = (int)Math.Sqrt(Data.CoverGridsCount);
                worldCenterPos = new Vector3(worldPos.x, worldPos.y + 0.375f * dis, worldPos.z);
                roundPos = new Vector3(worldPos.x, worldPos.y + 0.375f * dis / 2, worldPos.z);
            }
            else
            {
                worldCenterPos = new Vector3(worldPos.x, worldPos.y + 0.375f, worldPos.z);
                roundPos = new Vector3(worldPos.x, worldPos.y + 0.1875f, worldPos.z);
            }

            // Every call with open requirements resets progress to 0, for example when SetBonfire
            // swaps data. Otherwise progress keeps its old value, including null.
            if (Data.OpenNeedItem != null)
            {
                openProgressPoint = 0;
            }
            // Footprint and neighbors depend on CoverGridsCount, so they are rebuilt after each
            // data change.
            InitNeighborPos();
        }

        void InitNeighborPos()
        {
            neighborPos = Client.Ins.SubIsland.GetNeighborPos(tilePos, Data.CoverGridsCount);
            var set = new HashSet<Vector3Int>();
            // Integer square root: a count of 4 covers 2x2 tiles from tilePos, a count of 3 covers
            // 1 tile, and 0 covers none.
            var width = (int)Mathf.Sqrt(Data.CoverGridsCount);
            for (int i = tilePos.x; i < tilePos.x + width; i++)
            {
                for (int j = tilePos.y; j < tilePos.y + width; j++)
                {
                    // The two-argument Vector3Int constructor leaves z at 0.
                    set.Add(new Vector3Int(i, j));
                }
            }
            selfCoverPos = set;
        }

        public void InitInfo(JObject json)
        {
            // Restores saved progress keyed by this obstacle's ID only when the obstacle has an
            // open requirement.
            if (openProgressPoint != null)
            {
                openProgressPoint = json[ID].OptInt();
            }
        }
        public void InitInfo(int value)
        {
            if (openProgressPoint != null)
            {
                openProgressPoint = value;
            }
        }

        public void InitHoneyTreeInfo(JObject json)
        {
            SetHoneyTreeRestore(json);
        }

        public void InitHoneyTreePb(Auth.PbSubIslandSpecial special)
        {
            SetHoneyTreeRestore(null, special);
        }

        public void SetHoneyTreeRestore(JObject json = null, Auth.PbSubIslandSpecial pb = null)
        {
            // Removes any earlier restore first, then builds one from JSON, else from protobuf,
            // else with defaults, so a call with no arguments still creates a fresh restore.
            RemoveHoneyTreeRestore();
            if (json != null)
            {
                honeyTreeRestore = new HoneyTreeRestore(json, this);
            }
            else if (pb != null)
            {
                honeyTreeRestore = new HoneyTreeRestore(pb, this);
            }
            else
            {
                honeyTreeRestore = new HoneyTreeRestore(this);
            }
        }
        public void RemoveHoneyTreeRestore()
        {
            if (honeyTreeRestore != null)
            {
                honeyTreeRestore.Destroy();
                honeyTreeRestore = null;
            }
        }

        public void SetRevive(long time)
        {
            // Creates the tracker on first use. The obstacle info is removed from the side island
            // by ID whenever CheckCanRespawn fails for the given time.
            if (revive == null)
            {
                revive = new ObstacleRevive(this);
            }
            revive.RefreshTime(time);
            if (!revive.CheckCanRespawn())
            {
                Client.Ins.SubIsland.RemoveObstacleInfo(ID);
            }
        }
        public void StartRevive()
        {
            if (canCalcRespawn)
            {
                // Revive time is TimeUtil.Timestamp plus ReviveInterval, so both use one unit.
                // Since the time is in the future, SetRevive removes the obstacle info.
                SetRevive(TimeUtil.Timestamp+ Data.ReviveInterval);
            }
            else
            {
                // With canCalcRespawn false, CheckCanRespawn fails, so this also removes the
                // obstacle info.
                SetRevive(0);
            }
        }

        public void Break()
        {
            StartRevive();
        }

        public void InitUpgrade(ObstacleData data)
        {
            // Records the upgrade in UpgradedBuild, then assigns Data directly rather than through
            // SetData, so anchors, neighbors and open progress are not recomputed.
            Client.Ins.SubIsland.UpgradedBuild.Add(ID, data.ID);
            Data = data;
        }

        public void InitAutoProduce(JObject json)
        {
            // Only the first call creates the producer; later calls keep the existing one.
            if (autoProduce == null)
            {
                autoProduce = new AutoProduce(this,json, OnProduceDone);
            }
        }
        public void InitAutoProduce(Auth.PbSubIslandAutoProduce pb)
        {
            if (autoProduce == null)
            {
                autoProduce = new AutoProduce(this, pb, OnProduceDone);
            }
        }

        public void OnProduceDone() { }
        public void StartAutoProduce() => autoProduce?.StartNewProduce();
        public void ForceProduceDone() => autoProduce?.ForceProduceDone();

        /// <summary>
        /// Calls GetEndTime on autoProduce directly, so InitAutoProduce must have run first;
        /// ToProtobuf has the same need.
        /// </summary>
        public JObject ToProduceJson()
        {
            return new JObject()
            {
                { "infoId",ID },
                { "endTime",autoProduce.GetEndTime() }
            };
        }

        public Auth.PbSubIslandAutoProduce ToProtobuf()
        {
            return new Auth.PbSubIslandAutoProduce()
            {
                ID = ID,
                EndTime = autoProduce.GetEndTime()
            };
        }

        public HashSet<Vector3Int> GetNeighborPos()
        {
            return neighborPos;
        }

        public void Clear()
        {
            // Destroys the honey tree restore and clears auto production; the revive tracker is
            // left as is.
            RemoveHoneyTreeRestore();
            autoProduce?.Clear();
        }

        private string LogCanRespawn()
        {
            // Joins the four canCalcRespawn conditions as text; for example, ReviveInterval 0 with
            // the other three true gives "TrueTrueFalseTrue".
            return canRespawn.ToString() + Data.CanRevive + (Data.ReviveInterval > 0) + Client.Ins.SubIsland.obstacleCanRevive;
        }
    }

    /// <summary>
    /// Stores one revive timestamp for its owning obstacle.
    /// </summary>
    public class ObstacleRevive
    {
        public long ReviveTime;
        ObstacleInfo info;

        public ObstacleRevive(ObstacleInfo _info)
        {
            info = _info;
        }

        public void RefreshTime(long time)
        {
            ReviveTime = time;
        }

        public bool CheckCanRespawn()
        {
            // True only when the owner can still respawn and the current timestamp has reached
            // ReviveTime; a ReviveTime of 0 passes the time test at once.
            if (info.canCalcRespawn && TimeUtil.Timestamp >= ReviveTime)
            {
                return true;
            }
            return false;
        }
    }
}
