/*
 * Holds the runtime state of one sub-island stage and drives play on it. InitData loads the static
 * tables once, and the Init* helpers read the per-stage map CSVs. InitJson or InitProtobuf then
 * restores saved progress, and ToJsonValue or ToProtobuf writes it back, so InitData must have run
 * and CurrentStage must be set before either restore. Obstacles are tracked as data in
 * ObstaclesInfos and RemovedObstacleInfos (by cell id) and in CellToBuildDic (by grid cell), and
 * as scene objects in ObstacleBaseDic. Clicks go through ClickCell and ClickBuild into pathing,
 * destroy, upgrade and production flows whose drops feed SubBag and call SaveDataSub; Clear
 * empties all per-stage state and listeners and sets CurrentStage back to -1.
 */
using Auth;
using Coffee.UIParticle;
using DG.Tweening;
using Game;
using Pathfinding;
using Google.Protobuf;
using Google.Protobuf.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Update;
using XUI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using HybridCLR;
using UI;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Tilemaps;
using _Game.Scripts.SubIsland;
using DG.Tweening.Core;


namespace GameClient
{
    /// <summary>
    /// The per-stage collections below are filled on entering a stage and emptied by Clear. The
    /// tables filled by InitData (ObstacleDatas, MapDataDic, SpecialValueDic, BonfireDatas,
    /// FireDropConditions, ZiplinePathDic, stageMerchatItemIdList, ShellPropIdList) are not touched
    /// by Clear, so later stages reuse them without reloading.
    /// </summary>
    public class SubIslandModule : BaseModule
    {
        /// <summary>
        /// Child index of a two-state tab button (UI.State): 0 not selected, 1 selected.
        /// </summary>
        public static class STATE
        {
            public const int NOT_SELECTED = 0;
            public const int SELECTED = 1;
        }

        /// <summary>
        /// The same tag is passed to every Observable* collection this module creates.
        /// </summary>
        private static readonly ObserveType ObserveType = ObserveType.Subisland;
        /// <summary>
        /// These events are static, so they outlive a module instance and its stage. Clear calls
        /// RemoveAll on most of them, but not on HeroEnterCell, RemoveCloud, ChangeUnlockedArea or
        /// OnPassStage; ChangeUnlockedArea is instead subscribed in Ready and unsubscribed in
        /// Destroy.
        /// </summary>
        public static ClientEvent OnAutoProduceDone = new ClientEvent();
        public static ClientEvent ProduceDoneEvent = new ClientEvent();
        public static ClientEvent HeroEnterCell = new ClientEvent();
        public static ClientEvent RefreshPropManager = new ClientEvent();
        /// <summary>
        /// ItemChange subscribes to this at the end of both restore paths and casts args[0] and
        /// args[1] to int, so triggers must pass two boxed ints.
        /// </summary>
        public static ClientEvent itemChangeEvent = new ClientEvent();
        public static ClientEvent ObstacleCheckState = new ClientEvent();
        public static ClientEvent StoryEnd = new ClientEvent();
        public static ClientEvent ChatEnd = new ClientEvent();
        /// <summary>
        /// UseFire triggers this with the burnt obstacle's tile position once its fire animation
        /// ends.
        /// </summary>
        public static ClientEvent ObstacleOnFire = new ClientEvent();
        public static ClientEvent RemoveCloud = new ClientEvent();
        public static ClientEvent LoadMapDataDone = new ClientEvent();
        /// <summary>
        /// UpgradeBuild triggers this with the area id found in a building's extra params;
        /// OnObmevikUnlockedArea listens between Ready and Destroy.
        /// </summary>
        public static ClientEvent ChangeUnlockedArea = new ClientEvent();
        public static ClientEvent OnPassStage = new ClientEvent();

        #region 火烧动画配置

        /// <summary>
        /// Keyed by item id; GetFireExtraDropList keeps an extra fire drop only when an entry
        /// exists for that item and its Check passes.
        /// </summary>
        public Dictionary<int, FireDropCondition> FireDropConditions = new Dictionary<int, FireDropCondition>();

        #endregion

        #region 火堆配置

        /// <summary>
        /// Keyed by bonfire level; UpgradeBonfire reads both the target level and the level below
        /// it.
        /// </summary>
        public Dictionary<int, BonfireData> BonfireDatas = new Dictionary<int, BonfireData>();

        #endregion

        #region 装饰物配置

        /// <summary>
        /// Keyed by world position, so two Ornament rows with the same position make Add throw
        /// during InitOrnaments.
        /// </summary>
        public Dictionary<Vector3, OrnamentInfo> OrnamentDic = new Dictionary<Vector3, OrnamentInfo>(); //装饰物信息，静态数据，从表格读取

        #endregion

        #region 地图配置表

        /// <summary>
        /// Keyed by map id; both restore paths index it with CurrentStage and throw if that stage
        /// has no row.
        /// </summary>
        public Dictionary<int, SubIslandMapData> MapDataDic = new Dictionary<int, SubIslandMapData>();

        #endregion

        #region 贝壳配置表

        /// <summary>
        /// Parsed from the comma-separated SpecialValue entry Land2AutoRefreshItem; every id here
        /// gets a ShellPropInfo in every stage.
        /// </summary>
        public List<int> ShellPropIdList = new List<int>(); //贝壳出现的itemId

        #endregion

        /// <summary>
        /// Keyed by build id from the Land2Build table; used to build ObstacleInfos, to apply saved
        /// upgrades and to resolve NextBuildId.
        /// </summary>
        private Dictionary<int, ObstacleData> ObstacleDatas = new Dictionary<int, ObstacleData>(); //障碍物数据，静态数据，从表格读取

        /// <summary>
        /// Live obstacles keyed by the cell id string from column 1 of the Up CSV.
        /// RemoveObstacleInfo and AddObstacleInfo move an entry between this and
        /// RemovedObstacleInfos, and GetObstacleInfo searches both, live first.
        /// </summary>
        public Dictionary<string, ObstacleInfo>
            ObstaclesInfos = new Dictionary<string, ObstacleInfo>(); //障碍格子数据(存活)

        public Dictionary<string, ObstacleInfo>
            RemovedObstacleInfos = new Dictionary<string, ObstacleInfo>(); //障碍格子数据(移除)

        /// <summary>
        /// Cell id to the build id it was upgraded to; written by UpgradeBuild, saved as "Upgrade"
        /// and reapplied through InitUpgrade on load.
        /// </summary>
        public ObservableDictionary<string, int>
            UpgradedBuild = new ObservableDictionary<string, int>(ObserveType); //升级的建筑记录

        /// <summary>
        /// Holds ids from Vector3IntToId. CellHasCloud treats every cell missing from this set as
        /// clouded, including cells that never had a cloud.
        /// </summary>
        public ObservableHashSet<string> HasRemovedCloud = new ObservableHashSet<string>(ObserveType); //已经移除的云

        /// <summary>
        /// Filled by InitMapArea from the Area CSV; GetCellAreaId reports both a missing cell and
        /// area id 0 as null.
        /// </summary>
        public Dictionary<Vector3Int, int> CellAreaDic = new Dictionary<Vector3Int, int>(); //区域划分表

        /// <summary>
        /// Read by GetCellUnlockId, which returns 0 for cells with no entry.
        /// </summary>
        public Dictionary<Vector3Int, int> CellUnlockAreaDic = new Dictionary<Vector3Int, int>(); //区域划分表

        /// <summary>
        /// Reverse lookup from each grid cell an obstacle covers (GetSelfCoverGrid) to that
        /// obstacle; CellToBuildDicAddInfo throws if two live obstacles claim the same cell.
        /// </summary>
        private Dictionary<Vector3Int, ObstacleInfo> CellToBuildDic = new Dictionary<Vector3Int, ObstacleInfo>(); //格子->建筑反向查找表

        /// <summary>
        /// Only the head entry is producing. CheckProduce starts an entry that arrives in an empty
        /// queue, and ProdunceDone dequeues the head and starts the next one.
        /// </summary>
        public Queue<ProduceInfo> ProduceQueue = new Queue<ProduceInfo>(); //点击后的生产队列

        /// <summary>
        /// Finished products not yet collected. The list is shared by all production buildings, and
        /// clicking any ProductBuild collects all of it at that building's output position.
        /// </summary>
        public ObservableList<ProduceInfo> NotRewardedProducts = new ObservableList<ProduceInfo>(ObserveType); //生产完成但未领取的生产数据

        public bool loadMapDone = false;
        /// <summary>
        /// -1 means no stage is loaded; currentStagePassed is then false, and Clear resets it to
        /// -1.
        /// </summary>
        public int CurrentStage = -1; //当前关卡
        public SubIslandMapData CurrentMapData;

        /// <summary>
        /// Zipline index (1 to 4) to the path points parsed in InitData from the SpecialValue keys
        /// Land2Zipline{i}Par.
        /// </summary>
        public Dictionary<int, List<Vector3>> ZiplinePathDic = new Dictionary<int, List<Vector3>>(); //滑索路径

        /// <summary>
        /// Prop bar slot index (0 to 4) to its prop; AddPropList fills the lowest free slot and the
        /// save formats use the slot index as key.
        /// </summary>
        public ObservableDictionary<int, SubProp>
            CurPropList = new ObservableDictionary<int, SubProp>(ObserveType); //主界面道具栏 index:其中的一个index

        public Dictionary<string, string> SpecialValueDic = new Dictionary<string, string>();

        public Dictionary<string, string> MiscDic = new Dictionary<string, string>();

        public bool mapTableLogEnable = false;
        public string lastClick = "-1";

        public float SavedCameraSize = 0f;
        /// <summary>
        /// Distance in world units at or beyond which ClickCell and Move2CellRound jump the hero
        /// behind a fade instead of walking.
        /// </summary>
        public float TeleportDistance = 3.75f;
        public ObservableDictionary<int, Game.NpcInfo>
            NpcInfoList = new ObservableDictionary<int, Game.NpcInfo>(ObserveType); //场景内的npc信息

        /// <summary>
        /// Stored as (first, second + 1) from Land2EnergyBoxAD; for example "5,10" becomes (5, 11).
        /// </summary>
        public System.ValueTuple<int, int>
            AdTreasureRewardRange; //获得体力宝箱奖励体力范围            

        /// <summary>
        /// Candidate cells from the stage's Merchant CSV; GetRandomMerchantPos draws from a copy,
        /// so this list is never consumed.
        /// </summary>
        public List<Vector3Int> merchantItemAreaList = new List<Vector3Int>(); //货郎可出现的格子
        public ObservableDictionary<int, MerchantPropInfo>
            merchantInfoList = new ObservableDictionary<int, MerchantPropInfo>(ObserveType); //所有货郎物品信息

        public Dictionary<int, List<int>>
            stageMerchatItemIdList = new Dictionary<int, List<int>>(); //每个关卡可以获得的货郎物品

        public ObservableDictionary<int, ShellPropInfo>
            shellPropInfoList = new ObservableDictionary<int, ShellPropInfo>(ObserveType); //贝壳出现的道具信息

        /// <summary>
        /// Tile positions already holding a merchant or shell item. LoadMerchantItem skips infos at
        /// these positions and GetRandomMerchantPos never returns them.
        /// </summary>
        public HashSet<Vector3Int>
            merchantItemPosList = new HashSet<Vector3Int>(); //已生成的货郎物品的pos，排除重复生成货郎物品情况

        /// <summary>
        /// Task props lying on the island keyed by tile; SpawnTaskProp adds a record only when none
        /// exists and PickTaskProp removes it after the pickup flight.
        /// </summary>
        public ObservableDictionary<Vector3Int, _Game.SubTaskPropInfo>
            subTaskPropInfoList = new ObservableDictionary<Vector3Int, _Game.SubTaskPropInfo>(ObserveType);

        /// <summary>
        /// Scene components keyed by cell id. ClearCell removes entries, and FindCellIdOutCloud and
        /// FindCellIdInCloud search here rather than in ObstaclesInfos.
        /// </summary>
        public Dictionary<string, ObstacleBase>
            ObstacleBaseDic = new Dictionary<string, ObstacleBase>(); //实际的障碍格子字典

        /// <summary>
        /// Repair bubbles keyed by cell id. CheckBuildRepair looks each bubble's id up in
        /// ObstaclesInfos directly, so a bubble's building must still be live whenever that runs.
        /// </summary>
        public Dictionary<string, BuildBubble> buildBubbles = new Dictionary<string, BuildBubble>();
        public Dictionary<string, BuildOutputBubble> buildOutputBubbles = new Dictionary<string, BuildOutputBubble>();
        public List<MerchantItem> merchantItemInstanceList = new List<MerchantItem>();
        public Dictionary<Vector3Int, GameObject> showingArrowTipList = new Dictionary<Vector3Int, GameObject>();
        public Dictionary<Vector3Int, GameObject> showingItemList = new Dictionary<Vector3Int, GameObject>();

        public readonly float taskRewardDialogDelay = 1f;

        public int currentOpenStage = 3; //为保证上岛时cloud正常计算逻辑，需要先记录岛屿背景变化

        /// <summary>
        /// One-shot callback fired and cleared by OnTargetReached. Move2Position replaces it only
        /// when given a callback, so a move without one leaves an earlier callback pending.
        /// </summary>
        public Action moveCb;
        /// <summary>
        /// One-shot callback run and cleared by LaborEnd; DestroyBuild and UseFire set it to finish
        /// their action.
        /// </summary>
        public Action LaborCb;
        /// <summary>
        /// Set during fade teleports and destroy or fire actions. ClickCell, ClickBuild,
        /// DestroyBuild and UseFire return early while it is set; it is cleared by the fade-out
        /// callback or the LaborCb.
        /// </summary>
        public bool lockAction;
        /// <summary>
        /// Set while a HalfBuild click zooms the camera and cleared when the zoom finishes and the
        /// repair dialog opens.
        /// </summary>
        public bool lockClick;
        /// <summary>
        /// The building currently faded for a destroy prompt; ClearFadeAnim sets it to null before
        /// it calls fadeFin.
        /// </summary>
        public GameObject oldSelect;
        /// <summary>
        /// The destroy tip currently shown; ClearDestroyTips sets it to null before it sends
        /// ScaleBack.
        /// </summary>
        public GameObject oldTips;

        public bool currentStagePassed
        {
            get
            {
                // With CurrentStage 3 and PassedStage 3 this is true, with PassedStage 2 it is
                // false, and it is always false while no stage is loaded.
                return CurrentStage != -1 && GetStageHasPassed(CurrentStage);
            }
        }

        public bool obstacleCanRevive
        {
            get
            {
                // Reports exactly the same value as currentStagePassed.
                return currentStagePassed;
            }
        }


        #region 存档相关

        private Vector3 _savedHeroPos;

        public Vector3 SavedHeroPos
        {
            get { return _savedHeroPos; }
            set
            {
                // Calls SetAndSaveLocalUploadTime only when the position actually changes, so
                // repeated saves of the same position do not call it.
                if (_savedHeroPos != value) Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
                _savedHeroPos = value;
            }
        }

        private Quaternion _savedHeroRotation;

        public Quaternion SavedHeroRotation
        {
            get { return _savedHeroRotation; }
            set
            {
                // Calls SetAndSaveLocalUploadTime only when the rotation actually changes.
                if (_savedHeroRotation != value) Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
                _savedHeroRotation = value;
            }
        }

        private int _unlockedAreaId;

        public int UnlockedAreaId
        {
            get { return _unlockedAreaId; }
            set
            {
                // Unlike the hero setters this calls SetAndSaveLocalUploadTime on every
                // assignment, including the assignments in the restore paths and ones that keep
                // the same value.
                _unlockedAreaId = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }

        /// <summary>
        /// Read from the ItemRefreshTime entry in InitData; a missing key or a non-integer value
        /// throws there.
        /// </summary>
        public int merchantItemRefreshTime;

        private bool _firstProduceDone;

        public bool firstProduceDone
        {
            get { return _firstProduceDone; }
            set
            {
                // Every assignment calls SetAndSaveLocalUploadTime, including the restore and
                // ProdunceDone writes.
                _firstProduceDone = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        } //首次生产是否完成

        /// <summary>
        /// GetValidProduceSlotIndex returns -1 once the queue holds this many entries, and slot
        /// indexes cycle from 0 to this value minus one.
        /// </summary>
        private int maxProductCount = 2; //最大可生产个数

        /// <summary>
        /// Read from the save; the value 2 combined with PassedStage 0 makes the restore paths set
        /// PassedStage to 1.
        /// </summary>
        public int UnlockedStage; //已解锁的关卡

        /// <summary>
        /// Parsed from the HoneyRestoreTime entry in InitData, which throws if the key is absent.
        /// </summary>
        public int honeyRetoreTime; //蜂蜜恢复时间
        public FishingBubble fishingBubble;

        public Game.MapAreaTable mapAreaTable;
        public SubGuideMgr subGuideMgr;
        public UnlockMgr unlockMgr;
        public SubNPCMgr SubNpcMgr;
        public SubislandMapMgr MapMgr;
        public AILerp aILerp;
        public GameObject heroModel;
        public CharacterState characterState;
        public Tilemap floorMap;
        public Tilemap upMap;
        public Tilemap cloudMap;
        public SubIslandStageMgr stageMgr;
        public HeroMgr heroMgr;
        public Transform tips;
        public HeroNode heroNode;
        public BonfireInfo stageBonfireInfo;
        public FishingHero fishingHero;
        

        private void OnObmevikUnlockedArea(ClientEvent e, params object[] args)
        {
            // Only ever raises UnlockedAreaId: with 3 unlocked, a trigger with 2 is ignored and
            // one with 4 sets 4. Further arguments are ignored, and a first argument that is not a
            // boxed int makes the cast throw.
            if (args.Length > 0)
            {
                var stage = (int) args[0];
                if (UnlockedAreaId < stage)
                {
                    UnlockedAreaId = stage;
                }
            }
        }

        #endregion

        #region 数据处理

        #region 读写存档

        /// <summary>
        /// Restores a JSON save. CurrentStage must be set and InitData must have run. The map CSV
        /// loaders run first because the sections below look up the ObstacleInfos, merchant infos
        /// and shell infos they create; absent keys fall back through the Opt* defaults, and ids
        /// with no matching obstacle are mostly skipped through ?. calls.
        /// </summary>
        public void InitJson(JObject json)
        {
            // Throws KeyNotFoundException when MapDataDic has no row for CurrentStage.
            CurrentMapData = MapDataDic[CurrentStage];

            // InitUnlockMgr makes a fresh UnlockMgr, so the saved "Unlock" section below is
            // applied to an empty manager.
            InitUnlockMgr();
            InitObstacleInfo();
            InitMapArea();
            InitMerchantItem();
            InitOrnaments();

            // A save without this key starts with area 1 unlocked.
            UnlockedAreaId = json["UnlockedArea"].OptInt(1);
            var tmpUnlockJson = json["Unlock"].OptObject();
            unlockMgr.Init(tmpUnlockJson);

            // Each entry maps a cell id to the build id it was upgraded to; build ids missing from
            // ObstacleDatas and cell ids with no obstacle are skipped.
            foreach (var token in json["Upgrade"].OptObject())
            {
                var id = token.Name;
                var buildId = token.OptInt(0);
                if (ObstacleDatas.ContainsKey(buildId))
                {
                    GetObstacleInfo(id)?.InitUpgrade(ObstacleDatas[buildId]);
                }
            }

            // Auto-production entries are matched to obstacles by their "infoId" field.
            foreach (JObject tmpProduceJson in json["AutoProduce"].OptArray())
            {
                var id = tmpProduceJson["infoId"].AsString();
                GetObstacleInfo(id)?.InitAutoProduce(tmpProduceJson);
            }

            // ToJsonValue writes uncollected products and queued ones into this single array; all
            // of them are queued again here in saved order, and the first one starts producing.
            var produceArrayJson = json["Produce"].OptArray();
            InitProduce(produceArrayJson);

            var openJson = json["Open"].OptObject();
            // The whole Open object is passed to each matching obstacle's InitInfo, not just that
            // obstacle's value.
            foreach (var id in openJson.Keys)
            {
                GetObstacleInfo(id)?.InitInfo(openJson);
            }

            var heroJson = json["Hero"].OptObject(null);
            // The saved hero transform is used only while the stage is not passed; otherwise, or
            // when no Hero object was saved, the map's default position and rotation are used.
            if (heroJson != null && !currentStagePassed)
            {
                SavedHeroPos = Util.GALTAVIOUtil.ParsePos(heroJson["pos"].AsString());
                SavedHeroRotation = Util.GALTAVIOUtil.ParseRotation(heroJson["rotation"].AsString());
            }
            else
            {
                SavedHeroPos = CurrentMapData.DefaultHeroPos;
                SavedHeroRotation = CurrentMapData.DefaultHeroRotation;
            }

            var cloudArray = json["cloud"].OptArray(null);
            if (cloudArray != null)
            {
                foreach (var token in cloudArray)
                {
                    // Each saved cloud id marks a cell as cloud-free for CellHasCloud.
                    HasRemovedCloud.Add(token.AsString());
                }
            }

            var miscJson = json["Misc"].OptObject(null);
            if (miscJson != null)
            {
                foreach (var key in miscJson.Keys)
                {
                    // Add throws on an existing key, so Clear, which empties MiscDic, must run
                    // between two loads.
                    MiscDic.Add(key, miscJson[key].AsString());
                }
            }

            // OptObject is given an empty default, so the null check always passes and an absent
            // section simply fills no slots.
            var propJObject = json["Prop"].OptObject(new JObject());
            if (propJObject != null)
            {
                // Only the slot keys "0" to "4" are read; slots with no object stay empty.
                for (int i = 0; i < 5; i++)
                {
                    SubProp tmpSubProp = null;
                    var tmpPropListObj = propJObject[i.ToString()].OptObject(null);
                    if (tmpPropListObj != null)
                    {
                        tmpSubProp = new SubProp(tmpPropListObj);
                        CurPropList.Add(i, tmpSubProp);
                    }
                }
            }

            var npcArray = json["Npc"].OptArray(null);
            if (npcArray != null)
            {
                foreach (var token in npcArray)
                {
                    var npcInfo = new Game.NpcInfo(token.OptObject());
                    // NPCs are keyed by Id, and a duplicate id in the save makes Add throw.
                    NpcInfoList.Add(npcInfo.Id, npcInfo);
                }
            }

            var honeyTreeArray = json["SpecialInfo"].OptArray(null);
            if (honeyTreeArray != null)
            {
                // Honey tree entries are applied without a null check on GetObstacleInfo, so every
                // saved ID must belong to an obstacle in this stage.
                foreach (JObject token in honeyTreeArray)
                {
                    if (token != null)
                    {
                        (GetObstacleInfo(token["ID"].AsString())).InitHoneyTreeInfo(token);
                    }
                }
            }

            var merchantArray = json["Merchant"].OptArray();
            if (merchantArray != null)
            {
                foreach (var token in merchantArray)
                {
                    var itemId = token["ItemId"].AsInt();
                    if (merchantInfoList.ContainsKey(itemId))
                    {
                        // Only items configured for this stage have a MerchantPropInfo from
                        // InitMerchantItem; saved entries for other items are ignored.
                        merchantInfoList[itemId].InitJson(token as JObject);
                    }
                }
            }

            var shellArray = json["Shell"].OptArray();
            if (shellArray != null)
            {
                foreach (var token in shellArray)
                {
                    var itemId = token["ItemId"].AsInt();
                    // Shell entries apply only to ids from Land2AutoRefreshItem that
                    // InitMerchantItem created.
                    if (shellPropInfoList.TryGetValue(itemId, out var info))
                    {
                        info.InitJson(token as JObject);
                    }
                }
            }

            firstProduceDone = json["FirstProduce"].OptBool(false);
            //老存档兼容处理
            UnlockedStage = json["UnlockedStage"].OptInt(0);
            // A save with UnlockedStage 2 and no passed stage is given PassedStage 1, which makes
            // currentStagePassed true for stage 1.
            if (UnlockedStage == 2 && Client.Ins.SubPlayer.PassedStage == 0)
            {
                Client.Ins.SubPlayer.PassedStage = 1;
            }

            // 任务道具放置于岛内
            var taskPropArray = json["TaskProp"].OptArray();
            // Task props are keyed by their parsed tile position, so two saved props on one tile
            // make Add throw.
            if (taskPropArray != null)
            {
                foreach (var token in taskPropArray)
                {
                    _Game.SubTaskPropInfo info = new _Game.SubTaskPropInfo
                    {
                        tilePos = Util.GALTAVIOUtil.ParsePosInt(token["Pos"].AsString()),
                        propItemId = token["Id"].OptInt(0)
                    };
                    subTaskPropInfoList.Add(info.tilePos, info);
                }
            }

            //岛内已捡起的任务道具 - 优先级比岛内放置的任务道具 低
            var bagPropArray = json["BagProp"].OptArray();
            // Entries overwrite SubBag.itemList by item id, so a later entry for the same id
            // replaces an earlier one.
            if (bagPropArray != null)
            {
                foreach (var token in bagPropArray)
                {
                    var info = new SubBagInfo(token["ItemId"].OptInt(0), token["Amount"].OptInt(0));
                    (Client.Ins.SubBag.itemList)[info.Data.Id] = info;
                }
            }

            JObject bonfireJson = json["Bonfire"].OptObject(null);
            // ToJsonValue always writes a Bonfire object, which is empty when the stage has no
            // bonfire, hence the IsEmpty check; a non-empty one must name a BonfireInfo cell or
            // the cast fails.
            if (bonfireJson != null && !bonfireJson.IsEmpty())
            {
                string id = bonfireJson["Id"].AsString();
                ((BonfireInfo) GetObstacleInfo(id)).InitBonfire(bonfireJson);
            }

            //页游免费宝箱
            var adTreasureArray = json["AdTreasure"].OptArray();
            // Only entries that resolve to an AdTreasureInfo get their saved reward amount; other
            // ids are skipped by the pattern match.
            if (adTreasureArray.IsValid)
            {
                foreach (var token in adTreasureArray)
                {
                    var infoId = token["Id"].OptString();
                    if (GetObstacleInfo(infoId) is AdTreasureInfo info)
                    {
                        info.InitReward(token["Amount"].OptInt(0));
                    }
                }
            }

            // 0 is stored when the save has no camera size.
            SavedCameraSize = json["CameraSize"].OptFloat(0);
            // Clear calls RemoveAll on itemChangeEvent, so this registration is dropped when the
            // stage is left.
            itemChangeEvent.Register(ItemChange);
        }

        /// <summary>
        /// Restores the same state as InitJson from a PbSubIsland message, with the same ordering
        /// requirement. A null msg is a fresh island: UnlockedAreaId becomes 1, UnlockedStage keeps
        /// its current value, and every section below sees the defaults of an empty message.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            CurrentMapData = MapDataDic[CurrentStage];

            InitUnlockMgr();
            InitObstacleInfo();
            InitMapArea();
            InitMerchantItem();
            InitOrnaments();

            // When msg is null, data stays an empty message, so the repeated and map fields below
            // iterate nothing and the message-typed fields are null.
            var data = new PbSubIsland();
            if (msg != null)
            {
                data.MergeFrom(msg);
                UnlockedAreaId = data.UnlockedAreaId;
                UnlockedStage = data.UnlockedStage;
                // The same legacy rule as the JSON path: UnlockedStage 2 with no passed stage sets
                // PassedStage to 1.
                if (UnlockedStage == 2 && Client.Ins.SubPlayer.PassedStage == 0)
                {
                    Client.Ins.SubPlayer.PassedStage = 1;
                }
            }
            else
            {
                UnlockedAreaId = 1;
            }

            if (data.Unlock != null)
            {
                unlockMgr.Init(data.Unlock);
            }

            if (data.Upgrade != null)
            {
                // Applies saved upgrades the same way as the JSON path, skipping unknown build ids
                // and cells.
                foreach (var kv in data.Upgrade)
                {
                    var buildId = kv.Value;
                    if (ObstacleDatas.ContainsKey(buildId))
                    {
                        GetObstacleInfo(kv.Key)?.InitUpgrade(ObstacleDatas[buildId]);
                    }
                }
            }

            if (data.AutoProduce != null)
            {
                foreach (PbSubIslandAutoProduce tmpProduceJson in data.AutoProduce)
                {
                    var id = tmpProduceJson.ID;
                    GetObstacleInfo(id)?.InitAutoProduce(tmpProduceJson);
                }
            }

            if (data.Produce != null)
            {
                // Uncollected and queued products come back in one list, and InitProduce queues
                // all of them in order.
                InitProduce(data.Produce);
            }

            if (data.Open != null)
            {
                foreach (var kv in data.Open)
                {
                    GetObstacleInfo(kv.Key)?.InitInfo(kv.Value);
                }
            }

            // A fresh or empty message has no Hero, so the map's default transform is used, as it
            // is once the stage is passed.
            if (data.Hero != null && !currentStagePassed)
            {
                PbSubIslandHero savedHero = data.Hero;
                SavedHeroPos = Util.GALTAVIOUtil.ParsePos(savedHero.Pos);
                SavedHeroRotation = Util.GALTAVIOUtil.ParseRotation(savedHero.Rotation);
            }
            else
            {
                SavedHeroPos = CurrentMapData.DefaultHeroPos;
                SavedHeroRotation = CurrentMapData.DefaultHeroRotation;
            }

            if (data.Cloud != null)
            {
                foreach (var token in data.Cloud)
                {
                    HasRemovedCloud.Add(token);
                }
            }

            var miscJson = data.Misc;
            if (data.Misc != null)
            {
                foreach (var misc in data.Misc)
                {
                    MiscDic.Add(misc.Key, misc.Value);
                }
            }

            if (data.Prop != null)
            {
                var propJObject = data.Prop;
                {
                    // Prop slots are looked up by the string keys "0" to "4".
                    for (int i = 0; i < 5; i++)
                    {
                        SubProp tmpSubProp = null;
                        var key = i.ToString();
                        if (data.Prop.ContainsKey(key))
                        {
                            tmpSubProp = new SubProp(data.Prop[key]);
                            CurPropList.Add(i, tmpSubProp);
                        }
                    }
                }
            }

            if (data.Npc != null)
            {
                foreach (var token in data.Npc)
                {
                    var npcInfo = new Game.NpcInfo(token);
                    NpcInfoList.Add(npcInfo.Id, npcInfo);
                }
            }

            if (data.SpecialInfo != null)
            {
                foreach (var token in data.SpecialInfo)
                {
                    (GetObstacleInfo(token.ID)).InitHoneyTreePb(token);
                }
            }

            if (data.Merchant != null)
            {
                foreach (var token in data.Merchant)
                {
                    var itemId = token.ItemID;
                    if (merchantInfoList.ContainsKey(itemId))
                    {
                        // Merchant entries apply only to items this stage created in
                        // InitMerchantItem.
                        merchantInfoList[itemId].InitProtobuf(token);
                    }
                }
            }

            if (data.Shell != null)
            {
                foreach (var token in data.Shell)
                {
                    var itemId = token.ItemID;
                    if (shellPropInfoList.ContainsKey(itemId))
                    {
                        shellPropInfoList[itemId].InitProtobuf(token);
                    }
                }
            }

            firstProduceDone = data.FirstProduceDone;

            // 任务道具放置于岛内
            if (data.TaskProp != null)
            {
                // Task props are keyed by tile, so duplicate positions make Add throw.
                foreach (var token in data.TaskProp)
                {
                    _Game.SubTaskPropInfo info = new _Game.SubTaskPropInfo
                    {
                        tilePos = Util.GALTAVIOUtil.ParsePosInt(token.Pos),
                        propItemId = token.ID
                    };
                    subTaskPropInfoList.Add(info.tilePos, info);
                }
            }

            //岛内已捡起的任务道具 - 优先级比岛内放置的任务道具 低
            if (data.SubBagProp != null)
            {
                foreach (var token in data.SubBagProp)
                {
                    // Bag entries overwrite by item id, so the last entry for an id wins.
                    Client.Ins.SubBag.itemList[token.ItemId] = new SubBagInfo(token.ItemId, token.Amount);
                }
            }

            // ToProtobuf sets Bonfire only when a BonfireInfo exists, so null here means the stage
            // has no saved bonfire.
            if (data.Bonfire != null)
            {
                ((BonfireInfo) GetObstacleInfo(data.Bonfire.Id)).InitBonfire(data.Bonfire);
            }

            //页游免费宝箱
            if (data.AdTreasure != null)
            {
                foreach (var token in data.AdTreasure)
                {
                    // Only AdTreasureInfo obstacles receive the saved reward amount.
                    if (GetObstacleInfo(token.Id) is AdTreasureInfo info)
                    {
                        info.InitReward(token.Amount);
                    }
                }
            }

            SavedCameraSize = data.CameraSize;
            itemChangeEvent.Register(ItemChange);
        }

        /// <summary>
        /// Builds the JSON save that InitJson reads, under the same keys. Per-obstacle sections
        /// come only from live obstacles in ObstaclesInfos, so entries in RemovedObstacleInfos are
        /// not written.
        /// </summary>
        public JObject ToJsonValue()
        {
            var json = new JObject();

            // unlockMgr is null until a restore runs; "Unlock" is then left out, and InitJson
            // falls back to an empty object for it.
            if (unlockMgr != null)
            {
                json.Add("Unlock", unlockMgr.ToSubJsonValue());
            }

            var tmpUpgradedBuildJson = new JObject();
            foreach (var kv in UpgradedBuild)
            {
                tmpUpgradedBuildJson.Add(kv.Key, kv.Value);
            }

            json.Add("Upgrade", tmpUpgradedBuildJson);


            var tmpProduceArray = new JArray();
            var tmpOpenJson = new JObject();

            var tmpFireJson = new JObject();
            var tmpAdTreasureArray = new JArray();
            var tmpSpecialInfoArray = new JArray();
            // A single pass over live obstacles fills the bonfire, auto-produce, open-progress,
            // special-info and ad-treasure sections together.
            foreach (var obstacleInfo in ObstaclesInfos.Values)
            {
                #region 火堆

                // tmpFireJson stays empty when the stage has no bonfire, which InitJson detects
                // with IsEmpty.
                if (obstacleInfo is BonfireInfo bonfireInfo)
                {
                    tmpFireJson.Add("Id", bonfireInfo.ID);
                    tmpFireJson.Add("Level", bonfireInfo.superBonfireLevel);
                }

                #endregion

                #region 生产

                // The entries written by ToProduceJson are matched back by their "infoId" field in
                // InitJson.
                if (obstacleInfo.autoProduce != null)
                {
                    tmpProduceArray.Add(obstacleInfo.ToProduceJson());
                }

                #endregion

                #region 可解锁区域

                // Only obstacles with an open progress value are written, as cell id to value.
                if (obstacleInfo.openProgressPoint != null)
                {
                    tmpOpenJson.Add(obstacleInfo.ID, obstacleInfo.openProgressPoint.Value);
                }

                #endregion

                #region 斩杀物收集物信息

                // Only obstacles cut at least once are written, and EndTime is added only when a
                // honey tree restore timer exists.
                if (obstacleInfo.hasCutCount > 0)
                {
                    var tmpEntryJobj = new JObject();
                    tmpEntryJobj.Add("ID", obstacleInfo.ID);
                    tmpEntryJobj.Add("Cut", obstacleInfo.hasCutCount);
                    tmpEntryJobj.Add("Data", obstacleInfo.Data.ID);
                    if (obstacleInfo.honeyTreeRestore != null)
                    {
                        tmpEntryJobj.Add("EndTime", obstacleInfo.honeyTreeRestore.EndTime);
                    }

                    tmpSpecialInfoArray.Add(tmpEntryJobj);
                }

                #endregion

                #region 页游免费宝箱信息

                if (obstacleInfo is AdTreasureInfo tmpAdTreasureObstacleInfo)
                {
                    // Only the amount of the first reward entry is saved, so each ad treasure
                    // needs at least one reward entry.
                    var jObj = new JObject
                    {
                        { "Id", tmpAdTreasureObstacleInfo.ID },
                        { "Amount", tmpAdTreasureObstacleInfo.reward[0].Item2 }
                    };
                    tmpAdTreasureArray.Add(jObj);
                }

                #endregion
            }

            json.Add("AutoProduce", tmpProduceArray);
            json.Add("Open", tmpOpenJson);
            json.Add("SpecialInfo", tmpSpecialInfoArray);
            json.Add("Bonfire", tmpFireJson);
            json.Add("AdTreasure", tmpAdTreasureArray);

            JArray tmpProduceQueueJson = new JArray();

            // Uncollected products are written before queued ones into the same array; InitJson
            // puts them all back into ProduceQueue in this order.
            foreach (var produce in NotRewardedProducts)
            {
                var jObj = new JObject();
                jObj.Add("Reward", produce.reward.Data.Id);
                jObj.Add("Amount", produce.reward.Amount);
                jObj.Add("EndTime", produce.EndTime);
                jObj.Add("BuildId", produce.buildId);
                tmpProduceQueueJson.Add(jObj);
            }

            foreach (var produce in ProduceQueue)
            {
                var jObj = new JObject();
                jObj.Add("BuildId", produce.buildId);
                jObj.Add("Reward", produce.reward.Data.Id);
                jObj.Add("Amount", produce.reward.Amount);
                jObj.Add("EndTime", produce.EndTime);
                tmpProduceQueueJson.Add(jObj);
            }

            json.Add("Produce", tmpProduceQueueJson);


            // Position and rotation are saved as their ToString text and parsed back by
            // Util.GALTAVIOUtil.ParsePos and ParseRotation.
            JObject heroJson = new JObject();
            heroJson.Add("pos", SavedHeroPos.ToString());
            heroJson.Add("rotation", SavedHeroRotation.ToString());
            json.Add("Hero", heroJson);


            var tmpCloudArray = new JArray();
            foreach (var id in HasRemovedCloud)
            {
                tmpCloudArray.Add(id);
            }

            json.Add("cloud", tmpCloudArray);

            // Misc always holds only firstUnlock set to "true"; other keys loaded into MiscDic are
            // not written back.
            var miscJson = new JObject();
            miscJson.Add("firstUnlock", "true");
            json.Add("Misc", miscJson);

            #region 道具列表

            var tmpPropListJson = new JObject();

            // Null slots are skipped, and each saved key is the slot index as text.
            foreach (var kvPair in CurPropList)
            {
                var propListPos = new JObject();
                if (kvPair.Value != null)
                {
                    propListPos.Add("EndTime", kvPair.Value.EndTime);
                    propListPos.Add("ID", kvPair.Value.Data.Id);
                    tmpPropListJson.Add(kvPair.Key.ToString(), propListPos);
                }
            }

            json.Add("Prop", tmpPropListJson);

            #endregion

            JArray npcArray = new JArray();
            foreach (var npcInfo in NpcInfoList.Values)
            {
                var npcJson = new JObject();
                npcJson.Add("Id", npcInfo.Id);
                npcJson.Add("Rotation", npcInfo.Rotation.ToString());
                npcJson.Add("Angry", npcInfo.Angry);
                npcJson.Add("Pos", npcInfo.Pos.ToString());
                npcJson.Add("CanAttack", npcInfo.CanAttack);
                npcJson.Add("Satisfaction", npcInfo.Satisfaction);
                // Each NPC's bubble state is nested through bubbleInfo.ToJson.
                npcJson.Add("Bubble", npcInfo.bubbleInfo.ToJson());
                npcArray.Add(npcJson);
            }

            json.Add("Npc", npcArray);


            json.Add("UnlockedArea", UnlockedAreaId);

            JArray tmpMerchantList = new JArray();

            foreach (var merchantInfo in merchantInfoList.Values)
            {
                var merchantInfoJson = new JObject();
                merchantInfoJson.Add("ItemId", merchantInfo.itemId);
                merchantInfoJson.Add("RespawnTime", merchantInfo.respawnTime);
                merchantInfoJson.Add("IsShowing", merchantInfo.isShowing);
                merchantInfoJson.Add("pos", merchantInfo.tilePos.ToString());
                tmpMerchantList.Add(merchantInfoJson);
            }

            json.Add("Merchant", tmpMerchantList);

            JArray tmpShellList = new JArray();

            foreach (var info in shellPropInfoList.Values)
            {
                var infoJson = new JObject();
                infoJson.Add("ItemId", info.itemId);
                infoJson.Add("RespawnTime", info.respawnTime);
                infoJson.Add("IsShowing", info.isShowing);
                infoJson.Add("pos", info.tilePos.ToString());
                tmpShellList.Add(infoJson);
            }

            json.Add("Shell", tmpShellList);

            json.Add("FirstProduce", firstProduceDone);

            //岛内任务道具
            JArray tmpTaskPropArray = new JArray();
            // Task props still lying on the island are saved by tile position.
            foreach (var info in subTaskPropInfoList.Values)
            {
                var infoJson = new JObject();
                infoJson.Add("Pos", info.tilePos.ToString());
                infoJson.Add("Id", info.propItemId);
                tmpTaskPropArray.Add(infoJson);
            }

            json.Add("TaskProp", tmpTaskPropArray);

            //已拾取的 - 优先级比未拾取的 低
            JArray tmpBagPropList = new JArray();
            // The bag list saved here is read back by InitJson's BagProp section.
            foreach (var info in Client.Ins.SubBag.GetSubBagPropList())
            {
                var infoJson = new JObject();
                infoJson.Add("ItemId", info.Data.Id);
                infoJson.Add("Amount", info.Amount.Value);
                tmpBagPropList.Add(infoJson);
            }

            json.Add("BagProp", tmpBagPropList);
            json.Add("CameraSize", SavedCameraSize);
            return json;
        }

        /// <summary>
        /// Builds the protobuf save that InitProtobuf reads, mirroring ToJsonValue. It also sets
        /// Tag to CurrentStage, writes the Misc key as "FirstUnlock" where the JSON uses
        /// "firstUnlock", and always sets Hero.
        /// </summary>
        public IMessage ToProtobuf()
        {
            var data = new PbSubIsland();
            data.Tag = CurrentStage;
            if (unlockMgr != null)
            {
                data.Unlock = unlockMgr.ToProtobuf();
            }

            foreach (var kv in UpgradedBuild)
            {
                data.Upgrade.Add(kv.Key, kv.Value);
            }

            // As in the JSON writer, only live obstacles contribute per-obstacle entries.
            foreach (var obstacleInfo in ObstaclesInfos.Values)
            {
                #region 生产

                if (obstacleInfo.autoProduce != null)
                {
                    data.AutoProduce.Add(obstacleInfo.ToProtobuf());
                }

                #endregion

                #region 可解锁区域

                if (obstacleInfo.openProgressPoint != null)
                {
                    data.Open.Add(obstacleInfo.ID, obstacleInfo.openProgressPoint.Value);
                }

                #endregion

                #region 斩杀物收集物信息

                if (obstacleInfo.hasCutCount > 0)
                {
                    // EndTime stays 0 when the obstacle has no honey tree restore timer.
                    long endTime = 0;

                    if (obstacleInfo.honeyTreeRestore != null)
                    {
                        endTime = obstacleInfo.honeyTreeRestore.EndTime;
                    }

                    PbSubIslandSpecial special = new PbSubIslandSpecial
                    {
                        ID = obstacleInfo.ID,
                        HasCutCount = obstacleInfo.hasCutCount,
                        DataID = obstacleInfo.Data.ID,
                        EndTime = endTime
                    };
                    data.SpecialInfo.Add(special);
                }

                #endregion

                #region 火堆

                if (obstacleInfo is BonfireInfo bonfireInfo)
                {
                    // If several BonfireInfo obstacles exist, the last one enumerated replaces the
                    // earlier ones.
                    data.Bonfire = new PbSubBonfire
                    {
                        Id = bonfireInfo.ID,
                        Level = bonfireInfo.superBonfireLevel
                    };
                }

                #endregion

                #region 页游免费宝箱信息

                if (obstacleInfo is AdTreasureInfo tmpAdTreasureObstacleInfo)
                {
                    var info = new PbSubAdTreasure
                    {
                        Id = tmpAdTreasureObstacleInfo.ID,
                        Amount = tmpAdTreasureObstacleInfo.reward[0].Item2
                    };
                    data.AdTreasure.Add(info);
                }

                #endregion
            }

            // Uncollected products first, then queued ones, into the single Produce field.
            foreach (var produce in NotRewardedProducts)
            {
                data.Produce.Add(new PbSubIslandProduce()
                {
                    Reward = produce.reward.Data.Id,
                    Amount = produce.reward.Amount,
                    EndTime = produce.EndTime,
                    BuildID = produce.buildId,
                });
            }

            foreach (var produce in ProduceQueue)
            {
                data.Produce.Add(new PbSubIslandProduce()
                {
                    Reward = produce.reward.Data.Id,
                    Amount = produce.reward.Amount,
                    EndTime = produce.EndTime,
                    BuildID = produce.buildId,
                });
            }

            data.Hero = new PbSubIslandHero
            {
                Pos = SavedHeroPos.ToString(),
                Rotation = SavedHeroRotation.ToString()
            };
            foreach (var id in HasRemovedCloud)
            {
                data.Cloud.Add(id);
            }

            // The key here is "FirstUnlock", while the JSON writer uses "firstUnlock";
            // InitProtobuf copies whatever key it finds into MiscDic.
            data.Misc.Add(new PbSubIslandMisc()
            {
                Key = "FirstUnlock",
                Value = "true",
            });

            #region 道具列表

            foreach (var kvPair in CurPropList)
            {
                if (kvPair.Value != null)
                {
                    var pbSubIslandProp = new PbSubIslandProp()
                    {
                        EndTime = kvPair.Value.EndTime,
                        ID = kvPair.Value.Data.Id
                    };
                    // Prop slots are keyed by the slot index as text, matching the "0" to "4"
                    // lookup on load.
                    data.Prop.Add(kvPair.Key.ToString(), pbSubIslandProp);
                }
            }

            #endregion

            foreach (var npcInfo in NpcInfoList.Values)
            {
                data.Npc.Add(new PbSubIslandNpc
                {
                    ID = npcInfo.Id,
                    Rotation = npcInfo.Rotation.ToString(),
                    Angry = npcInfo.Angry,
                    Pos = npcInfo.Pos.ToString(),
                    CanAttack = npcInfo.CanAttack,
                    Satisfaction = npcInfo.Satisfaction,
                    Bubble = npcInfo.bubbleInfo.ToProtobuf()
                });
            }

            data.UnlockedAreaId = UnlockedAreaId;

            foreach (var merchantInfo in merchantInfoList.Values)
            {
                data.Merchant.Add(new PbSubIslandMerchant()
                {
                    ItemID = merchantInfo.itemId,
                    RespawnTime = merchantInfo.respawnTime,
                    IsShowing = merchantInfo.isShowing,
                    Pos = merchantInfo.tilePos.ToString(),
                });
            }

            foreach (var info in shellPropInfoList.Values)
            {
                data.Shell.Add(new PbSubIslandShell()
                {
                    ItemID = info.itemId,
                    RespawnTime = info.respawnTime,
                    IsShowing = info.isShowing,
                    Pos = info.tilePos.ToString(),
                });
            }

            data.FirstProduceDone = firstProduceDone;

            // 任务道具放置于岛内
            foreach (var info in subTaskPropInfoList.Values)
            {
                data.TaskProp.Add(new PbSubInlandTaskProp
                {
                    Pos = info.tilePos.ToString(),
                    ID = info.propItemId
                });
            }

            // 已拾取的优先级较低
            foreach (var info in Client.Ins.SubBag.GetSubBagPropList())
            {
                PbSubBagProp prop = new PbSubBagProp
                {
                    ItemId = info.Data.Id,
                    Amount = info.Amount.Value
                };
                data.SubBagProp.Add(prop);
            }

            data.CameraSize = SavedCameraSize;
            return data;
        }

        /// <summary>
        /// Loads the static tables from the JsonLiteDB and calls cb synchronously once done.
        /// SpecialValue must be read before the entries parsed from it below. A missing
        /// ItemRefreshTime, HoneyRestoreTime, Land2EnergyBoxAD or Land2AutoRefreshItem key, a
        /// non-integer value, or a duplicate table id throws and stops the load before cb runs.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Land2Build"].GetReader();
            while (reader.Read())
            {
                var info = new ObstacleData(reader);
                // Obstacle data is keyed by ID, and a duplicate ID makes Add throw.
                ObstacleDatas.Add(info.ID, info);
            }

            var reader2 = db["SpecialValue"].GetReader();
            while (reader2.Read())
            {
                SpecialValueDic.Add(reader2["Key"].OptString(), reader2["Value"].OptString());
            }

            merchantItemRefreshTime = int.Parse(SpecialValueDic["ItemRefreshTime"]);

            // Only ziplines 1 to 4 are read, and missing keys are skipped. Line breaks are removed
            // and the value is split on '|', so a value with three '|'-separated positions becomes
            // a three-point path.
            for (int i = 1; i < 5; i++)
            {
                SpecialValueDic.TryGetValue($"Land2Zipline{i}Par", out var value);
                if (value != null)
                {
                    value = value.Replace("\n", "");
                    var vArray = value.Split('|');
                    List<Vector3> path = new List<Vector3>();
                    foreach (var item in vArray)
                    {
                        var position = Util.GALTAVIOUtil.ParsePos(item);
                        path.Add(position);
                    }
                    ZiplinePathDic.Add(i, path);
                }
            }

            honeyRetoreTime = int.Parse(SpecialValueDic["HoneyRestoreTime"]);

            var _rewardRandomRange = SpecialValueDic["Land2EnergyBoxAD"].Split(',');
            // The second bound is stored one higher than the table value; "5,10" gives (5, 11).
            AdTreasureRewardRange = (int.Parse(_rewardRandomRange[0]), int.Parse(_rewardRandomRange[1]) + 1);

            JsonLiteDB.TableReader tmpReader;
            //货郎可以生成的货郎itemid
            tmpReader = db["MerchantItem"].GetReader();
            // Each row maps a MapId to its '|'-separated merchant item ids; an empty Items cell
            // gives an empty list, and a repeated MapId makes Add throw.
            while (tmpReader.Read())
            {
                int mapId = tmpReader["MapId"].AsInt();
                string items = tmpReader["Items"].OptString();
                List<int> itemIdList = new List<int>();
                if (!string.IsNullOrEmpty(items))
                {
                    foreach (var itemStr in items.Split('|'))
                    {
                        var itemId = int.Parse(itemStr);
                        itemIdList.Add(itemId);
                    }
                }

                stageMerchatItemIdList.Add(mapId, itemIdList);
            }

            // Shell item ids are comma-separated, and every entry must parse as an int.
            foreach (var itemStr in SpecialValueDic["Land2AutoRefreshItem"].Split(','))
            {
                var itemId = int.Parse(itemStr);
                ShellPropIdList.Add(itemId);
            }

            //地图数据
            tmpReader = db["Fudao_Map"].GetReader();
            // Map rows are keyed by Id, which is the stage number that the restore paths look up.
            while (tmpReader.Read())
            {
                SubIslandMapData info = new SubIslandMapData(tmpReader);
                MapDataDic.Add(info.Id, info);
            }

            tmpReader = db["Fudao_Produce"].GetReader();
            while (tmpReader.Read())
            {
                BonfireData bonfireData = new BonfireData(tmpReader);
                // Bonfire rows are keyed by level, which UpgradeBonfire and GetBonfireData use.
                BonfireDatas.Add(bonfireData.level, bonfireData);
            }

            var fireDropConditionReader = db["FireExtraDrop"].GetReader();
            while (fireDropConditionReader.Read())
            {
                var dropCondition = new FireDropCondition(fireDropConditionReader);
                // Extra fire drops are keyed by item id, and GetFireExtraDropList looks items up
                // here.
                FireDropConditions.Add(dropCondition.ItemId, dropCondition);
            }

            if (cb != null) cb();
        }

        public void Ready()
        {
            // Pairs with Destroy, which removes the same handler, so unlock-area triggers raise
            // UnlockedAreaId only in between.
            ChangeUnlockedArea.Register(OnObmevikUnlockedArea);
        }

        /// <summary>
        /// Tears down the current stage so that another one can be loaded. Queued productions get
        /// RemoveProduce before the queue is emptied, and each obstacle info gets Clear before the
        /// dictionaries are cleared. MapMgr, stageMgr and SubNpcMgr are called without null checks,
        /// so they must exist. The InitData tables are kept.
        /// </summary>
        public void Clear()
        {
            // Marks the sub-island data type as not initialised in the client's module table.
            Client.Ins.moduleInitedDic[GetDataType()] = false;

            foreach (var produce in ProduceQueue)
            {
                produce.RemoveProduce();
            }

            foreach (var info in ObstaclesInfos.Values)
            {
                info.Clear();
            }

            showingArrowTipList.Clear();
            showingItemList.Clear();
            Client.Ins.SubBag.ClearBagProp();
            MapMgr.Clear();
            ProduceQueue.Clear();
            ObstaclesInfos.Clear();
            RemovedObstacleInfos.Clear();
            UpgradedBuild.Clear();
            HasRemovedCloud.Clear();
            CellAreaDic.Clear();
            CellUnlockAreaDic.Clear();
            CellToBuildDic.Clear();
            NotRewardedProducts.Clear();
            CurPropList.Clear();
            MiscDic.Clear();
            ObstacleBaseDic.Clear();
            buildBubbles.Clear();
            buildOutputBubbles.Clear();
            merchantItemAreaList.Clear();
            merchantInfoList.Clear();
            shellPropInfoList.Clear();
            subTaskPropInfoList.Clear();

            loadMapDone = false;

            // Listeners of these static events are dropped so that the next stage's objects can
            // register fresh ones.
            OnAutoProduceDone.RemoveAll();
            ProduceDoneEvent.RemoveAll();
            RefreshPropManager.RemoveAll();
            itemChangeEvent.RemoveAll();
            ObstacleCheckState.RemoveAll();
            StoryEnd.RemoveAll();
            ChatEnd.RemoveAll();
            ObstacleOnFire.RemoveAll();
            LoadMapDataDone.RemoveAll();
            mapAreaTable = null;
            NpcInfoList.Clear();
            stageMgr.Clear();
            OrnamentDic.Clear();
            SubNpcMgr.Clear();
            merchantItemPosList.Clear();
            merchantItemInstanceList.Clear();
            stageBonfireInfo = null;
            fishingHero = null;
            fishingBubble = null;
            CurrentStage = -1;
        }

        public void Destroy()
        {
            ChangeUnlockedArea.Remove(OnObmevikUnlockedArea);
        }

        public EDataType GetDataType()
        {
            return EDataType.SubIsland;
        }


        public string ToJsonKey()
        {
            return "ModSub";
        }

        public void ItemChange(ClientEvent e, object[] args)
        {
            // Both arguments are unboxed as int, so triggers must pass two ints. The handler
            // re-evaluates every repair bubble and refreshes the package view if it is open.
            var itemId = (int) args[0];
            var amount = (int) args[1];
            CheckBuildRepair();
            PackageDialog.Ins?.FreshPackageView();
        }

        #endregion

        #region 关岛相关

        /// <summary>
        /// First step of leaving: blocks menu dialogs, stores the hero transform, marks the map as
        /// not loaded and shows the leave dialog; LeaveSubIsland2 re-enables dialogs after the
        /// scene load.
        /// </summary>
        public void LeaveSubIsland1()
        {
            ModMenu.ChangeCanShowDialogEvent.Trigger(false);
            SaveHeroTransInfo();
            Client.Ins.SubIsland.loadMapDone = false;
            SubIslandOutDialog.Show();
           
        }

        /// <summary>
        /// Saves the sub-island, leaves it, returns the tip UI stack to the root and loads
        /// TileScene. The completion callback runs cb and re-enables dialogs whether or not the
        /// load reports success.
        /// </summary>
        public void LeaveSubIsland2(Action cb = null)
        {
            Client.Ins.SaveDataSub();
            Client.Ins.LeaveSubIsland();
            UIMod<ModTip>.Ins.BackTo(null, true);
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("TileScene", LoadingScene.TileScene, (isSuccess) =>
            {
                cb?.Invoke();
                ModMenu.ChangeCanShowDialogEvent.Trigger(true);
            }, 1, true);
        }

        #endregion

        #region 内部初始化

        /// <summary>
        /// Reads the stage's Area CSV: row 1 is a header, column 1 the area id and column 2
        /// '|'-separated cells. A row with id 2 and two cells maps both cells to area 2; a cell
        /// listed twice throws, and without the file no cell has an area.
        /// </summary>
        private void InitMapArea()
        {
            var areaFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Area");
            if (areaFile != null)
            {
                var areMapReader = new CsvStreamReader(areaFile, Encoding.UTF8);
                for (var i = 2; i <= areMapReader.RowCount; i++)
                {
                    var id = int.Parse(areMapReader[i, 1]);
                    var posArray = areMapReader[i, 2].Split('|');
                    foreach (var pos in posArray)
                    {
                        var posintvec = Util.GALTAVIOUtil.StringToVector3Int(pos);
                        CellAreaDic.Add(posintvec, id);
                    }
                }
            }
        }

        /// <summary>
        /// Reads candidate merchant cells from the stage's Merchant CSV (column 1 from row 2), then
        /// creates a MerchantPropInfo for each item configured for this stage and a ShellPropInfo
        /// for each shell id. The save sections applied afterwards only update these infos.
        /// </summary>
        private void InitMerchantItem()
        {
            var areaFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Merchant");
            if (areaFile != null)
            {
                var areMapReader = new CsvStreamReader(areaFile, Encoding.UTF8);
                for (var i = 2; i <= areMapReader.RowCount; i++)
                {
                    var posintvec = Util.GALTAVIOUtil.StringToVector3Int(areMapReader[i, 1]);
                    merchantItemAreaList.Add(posintvec);
                }
            }

            if (stageMerchatItemIdList.TryGetValue(CurrentStage, out var itemIdList))
            {
                foreach (var itemId in itemIdList)
                {
                    MerchantPropInfo info = new MerchantPropInfo(itemId);
                    merchantInfoList.Add(itemId, info);
                }
            }

            foreach (var itemId in ShellPropIdList)
            {
                ShellPropInfo info = new ShellPropInfo(itemId);
                shellPropInfoList.Add(itemId, info);
            }
        }

        /// <summary>
        /// Each Ornament row gives an item id, a world position and a JSON extra-params cell, which
        /// JObject.Parse must accept. data is null when the item id has no ObstacleData.
        /// </summary>
        private void InitOrnaments()
        {
            var ornamentFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Ornament");
            if (ornamentFile != null)
            {
                var ornamentReader = new CsvStreamReader(ornamentFile, Encoding.UTF8);
                for (var i = 2; i <= ornamentReader.RowCount; i++)
                {
                    var itemId = int.Parse(ornamentReader[i, 1]);
                    var worldPos = Util.GALTAVIOUtil.StringToVector3(ornamentReader[i, 2]);
                    var exParam = JObject.Parse(ornamentReader[i, 3]);
                    var info = new OrnamentInfo()
                    {
                        itemId = itemId,
                        worldPos = worldPos,
                        exParam = exParam,
                        data = GetObstacleData(itemId)
                    };
                    OrnamentDic.Add(worldPos, info);
                }
            }
        }

        /// <summary>
        /// Reads the stage's Up CSV from row 2. Columns 1 to 7 are required, column 8 (extra
        /// params) and column 9 (respawn flag) are read only when the file has that many columns,
        /// and rows whose data id has no ObstacleData are skipped.
        /// </summary>
        private void InitObstacleInfo()
        {
            var upFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Up");
            if (upFile != null)
            {
                var upMapReader = new CsvStreamReader(upFile, Encoding.UTF8);
                for (var i = 2; i <= upMapReader.RowCount; i++)
                {
                    var id = upMapReader[i, 1];
                    var dataId = int.Parse(upMapReader[i, 2]);
                    var localPos = Util.GALTAVIOUtil.StringToVector3(upMapReader[i, 3]);
                    var tilePos = Util.GALTAVIOUtil.StringToVector3Int(upMapReader[i, 4]);
                    var rotation = Util.GALTAVIOUtil.StringToVector3(upMapReader[i, 5]);
                    var unlockId = int.Parse(upMapReader[i, 6]);
                    var worldPos = Util.GALTAVIOUtil.StringToVector3(upMapReader[i, 7]);
                    var extraParam = "";
                    // Columns are 1-based, so more than 7 columns means column 8 exists; a file
                    // with exactly 8 columns gets extra params while canRespawn stays false.
                    if (upMapReader.ColCount > 7)
                    {
                        extraParam = upMapReader[i, 8];
                    }

                    var canRespawn = false;
                    if (upMapReader.ColCount > 8)
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case, so any
                        // other text in column 9 throws.
                        canRespawn = bool.Parse(upMapReader[i, 9]);
                    }

                    var data = GetObstacleData(dataId);
                    if (data != null)
                    {
                        CreateObstacleInfo(localPos, worldPos, tilePos, rotation, data, id, unlockId, extraParam,
                            canRespawn);
                    }
                }
            }
        }

        private void CreateObstacleInfo(Vector3 _localPos, Vector3 _worldPos, Vector3Int _tilePos, Vector3 _rotation,
            ObstacleData _data, string _id, int _unlockid, string _extraParam, bool _canRespawn)
        {
            // The info class follows the data's infoType. A type with no case here leaves info
            // null and the row is dropped, and for a Bonfire the last one created becomes
            // stageBonfireInfo.
            ObstacleInfo info = null;
            switch (_data.infoType)
            {
                case ObstacleInfoType.Normal:
                    info = new ObstacleInfo(_localPos, _worldPos, _tilePos, _rotation, _data, _id, _unlockid,
                        _extraParam, _canRespawn);
                    break;
                case ObstacleInfoType.Bonfire:
                    info = new BonfireInfo(_localPos, _worldPos, _tilePos, _rotation, _data, _id, _unlockid,
                        _extraParam, _canRespawn);
                    stageBonfireInfo = (BonfireInfo) info;
                    break;
                case ObstacleInfoType.AdTreasure:
                    info = new AdTreasureInfo(_localPos, _worldPos, _tilePos, _rotation, _data, _id, _unlockid,
                        _extraParam, _canRespawn);
                    break;
            }

            if (info != null)
            {
                // Add throws on a repeated cell id, and CellToBuildDicAddInfo throws when the new
                // obstacle overlaps a cell already claimed.
                ObstaclesInfos.Add(_id, info);
                CellToBuildDicAddInfo(info);
            }
        }

        public bool InitObstacleRevive(string id, long time)
        {
            // Looks in both the live and the removed dictionaries; an unknown id is logged and
            // reported as false without changing anything.
            var info = GetObstacleInfo(id);
            if (info == null)
            {
                Debug.LogError("InfoNull:" + id);
                return false;
            }

            info.SetRevive(time);
            return true;
        }

        /// <summary>
        /// Always creates a new UnlockMgr. A missing Unlock CSV is logged but still leaves an empty
        /// manager, and the Up CSV is read a second time to give it its object list.
        /// </summary>
        private void InitUnlockMgr()
        {
            unlockMgr = new UnlockMgr();
            var unlockFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Unlock");
            if (unlockFile != null)
            {
                var unlockReader = new CsvStreamReader(unlockFile, Encoding.UTF8);
                unlockMgr.SetUnlockAreaData(unlockReader);
            }
            else
            {
                Debug.LogError("unlockMapNull????");
            }

            var upFile = Util.GALTAVIOUtil.MakeMapPath("map" + CurrentStage, "Up");
            if (upFile != null)
            {
                var upReader = new CsvStreamReader(upFile, Encoding.UTF8);
                unlockMgr.SetUnlockObjList(upReader);
            }
        }

        /// <summary>
        /// Instantiates the hero model under parent with a fixed local transform, then applies the
        /// saved position to Hero.Ins and the saved rotation to the model. Stage 1 may move the
        /// hero before the component references are read, and the first-start story is triggered
        /// after 0.2 seconds.
        /// </summary>
        public void InitHeroSpawn(Transform parent)
        {
            var prefab = Util.GALTAVIOUtil.Load<GameObject>("xiaohongmao");
            heroModel = Object.Instantiate(prefab, parent);
            heroModel.transform.localPosition = new Vector3(0f, -0.5480078f, 5.38f);
            heroModel.transform.localScale = new Vector3(20f, 20f, 20f);
            heroModel.transform.eulerAngles = new Vector3(19.32f, 174.99f, 0f);
            Hero.Ins.transform.position = SavedHeroPos;
            heroModel.transform.rotation = SavedHeroRotation;
            if (CurrentStage == 1)
            {
                // GetCellAreaId returns int?, and a null area also compares unequal to 3, so a
                // hero on an unmapped cell is moved as well.
                if (GetCellAreaId(Hero.Ins.CurrentCellPosition) != 3 && UnlockedAreaId == 3 &&
                    !Client.Ins.SubStory.GetStory(23).HasDone)
                {
                    var pos = CellToWorld(new Vector3Int(14, -15, 0));
                    Hero.Ins.transform.position = pos;
                    // The moved position is written back at once so that the next save uses it.
                    SaveHeroTransInfo();
                }
            }

            characterState = heroModel.GetComponent<CharacterState>();
            heroNode = heroModel.GetComponent<HeroNode>();
            Utility.Ins.Delay(() =>
            {
                Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.storyFirstStart);
            }, 0.2f);
        }

        /// <summary>
        /// Requires fishingHero to be set, as SpawnFishingHero does before calling this. The
        /// fishing model gets its own 1024x1024 render texture with a 24-bit depth and 8-bit
        /// stencil buffer, which the fishing camera renders into.
        /// </summary>
        public void InitFishingHeroModel(Transform parent)
        {
            var model = Object.Instantiate(Util.GALTAVIOUtil.Load<GameObject>("xiaohongmao_fishing"), parent);
            model.transform.localPosition = new Vector3(0f, -0.5480078f, 5.38f);
            model.transform.localScale = new Vector3(16.5f, 16.5f, 16.5f);
            model.transform.eulerAngles = new Vector3(19.32f, 174.99f, 0f);
            fishingHero.model = model;
            fishingHero.state = model.GetComponent<CharacterFishingState>();
            var descriptor = new RenderTextureDescriptor(1024, 1024, RenderTextureFormat.ARGB32, 24)
            {
                depthStencilFormat = GraphicsFormat.D24_UNorm_S8_UInt,
                autoGenerateMips = false
            };
            var rt = new RenderTexture(descriptor);
            // Falls back to the platform's default format when ARGB32 render textures are not
            // supported.
            if (!SystemInfo.SupportsRenderTextureFormat(rt.format))
            {
                rt.format = RenderTextureFormat.Default;
            }

            rt.name = "FishingHeroRT";
            heroMgr.fishingHeroCamera.targetTexture = rt;
            fishingHero.Init(rt);
            // When the model signals the harvest-leave action, DeSpawnFishingHero hides the
            // fishing hero again.
            fishingHero.state.OnFishHarvestLeaveAction += DeSpawnFishingHero;
        }

        public void InitStageMgr()
        {
            stageMgr = new SubIslandStageMgr();
        }

        public SubTaskProp SpawnTaskProp(Vector3Int pos, int itemId)
        {
            var propObj = Object.Instantiate(XPlugin.Update.UResources.Load<GameObject>("SubTaskProp"));
            var prop = propObj.GetComponent<SubTaskProp>();
            propObj.transform.position = CellToWorld(pos);
            prop.tilePos = pos;
            prop.Fresh(itemId);
            // A record already at this tile, such as one restored from the save, is kept
            // unchanged.
            if (!Client.Ins.SubIsland.subTaskPropInfoList.ContainsKey(pos))
            {
                var info = new _Game.SubTaskPropInfo()
                {
                    tilePos = pos,
                    propItemId = itemId
                };
                Client.Ins.SubIsland.subTaskPropInfoList.Add(pos, info);
            }

            return prop;
        }

        public int? GetPropIndex(int itemId)
        {
            // Returns the lowest slot from 0 to 4 holding this item id, or null when no slot holds
            // it.
            for (int i = 0; i < 5; i++)
            {
                Client.Ins.SubIsland.CurPropList.TryGetValue(i, out var value);
                if (value != null)
                {
                    if (itemId == value.Data.Id)
                    {
                        return i;
                    }
                }
            }

            return null;
        }

        public void OnCreateNpc(SubNpc npc)
        {
            var tmpNpcInfo = new Game.NpcInfo(npc);
            // The first info for an NPC id is kept, so an NPC restored from the save keeps its
            // saved data when its object is created.
            if (!NpcInfoList.ContainsKey(npc.NpcId))
            {
                NpcInfoList.Add(npc.NpcId, tmpNpcInfo);
            }
        }

        public void OnDestroyNpc(int id)
        {
            NpcInfoList.Remove(id);
        }

        public void RefreshNpcInfo(int id)
        {
            NpcInfoList.TryGetValue(id, out var npcInfo);

            SubNpcMgr.NpcDic.TryGetValue(id, out var npcOb);
            // Refreshes only when both the saved info and the scene NPC exist.
            if (npcInfo != null && npcOb != null)
                npcInfo.RefreshInfo(npcOb);
        }

        public Game.NpcInfo GetNpcInfo(int id)
        {
            NpcInfoList.TryGetValue(id, out var npcInfo);
            return npcInfo;
        }

        public void NpcPlayAni(int id, NpcAniState type)
        {
            if (SubNpcMgr != null)
                SubNpcMgr.NpcPlayAni(id, type);
        }

        public void NpcFaceTo(int id, Vector3 targetPos)
        {
            var npc = SubNpcMgr[id];
            if (npc != null)
            {
                var actor = SubNpcMgr[id].transform;
                var rotationObj = npc.Model.transform;
                var aim = targetPos - actor.position;
                // z is zeroed so the direction lies in the map plane, and a zero direction is
                // skipped because it gives no facing.
                aim.z = 0;
                if (aim != Vector3.zero)
                {
                    Quaternion rota = Quaternion.LookRotation(aim, Vector3.back);
                    // Only the y and w components of the look rotation are kept, which gives a
                    // turn about the y axis.
                    rotationObj.rotation = new Quaternion(0, rota.y, 0, rota.w);
                }
            }
        }

        public void NpcAddSatisfaction(int id, int dif)
        {
            GetNpcInfo(id)?.AddSatisfaction(dif);
        }

        public Sprite GetNpcFullBodyImg(int npcId)
        {
            var humanData = Client.Ins.MergeForest.GetHumanDataByItemID(npcId);
            // Returns null when the item has no human data.
            if (humanData != null)
            {
                return Utility.Ins.GetSpriteByID(humanData.BodyImgId);
            }

            return null;
        }

        public string GetBuildLocalizedName(int dataId)
        {
            // The name helpers each build a localization key from a fixed prefix and the id;
            // dataId 5 gives "SubBuild_5".
            return LocalizedUtil.T("SubBuild_" + dataId);
        }

        public string GetSubItemLocalizedName(int dataId)
        {
            return LocalizedUtil.T("SubItem_" + dataId);
        }

        public string GetSubIslandMapLocalizedName(int dataId)
        {
            return LocalizedUtil.T("SubMapName_" + dataId);
        }

        public string GetSubStageDescLocalizedName(int dataId)
        {
            return LocalizedUtil.T("SubMapDesc_" + dataId);
        }

        public string GetNpcLocalizedName(int npcId)
        {
            return LocalizedUtil.T("ITEM_" + npcId);
        }

        #endregion

        #region 火堆数据相关

        public BonfireData GetBonfireData(int level)
        {
            // Returns null for a level with no row.
            BonfireDatas.TryGetValue(level, out var data);
            return data;
        }

        public List<SubItemData> GetBonfireProductList(int level)
        {
            var data = GetBonfireData(level);
            if (data != null)
            {
                // Products are listed per stage; the result is null when either the level or the
                // current stage has no entry.
                data.products.TryGetValue(CurrentStage, out var list);
                return list;
            }

            return null;
        }

        public void UpgradeBonfire(string infoId, int targetLevel)
        {
            // Replaces the bonfire cell with the target level's dataId, then refreshes sorting,
            // plays the upgrade effect and sound and reports a GetBuild task. Nothing happens when
            // the target level has no row, and the level below must also have one.
            BonfireDatas.TryGetValue(targetLevel, out var data);
            if (data != null)
            {
                // The cost is the level left's (the one CheckCanUpgrade checks), taken here without
                // checking amounts, so the caller must make sure the bag can pay.
                Client.Ins.SubBag.ConsumeItem(BonfireDatas[targetLevel - 1].upgradeCostList);
                var go = Client.Ins.SubIsland.ReplaceCell(infoId, data.dataId);
                go.GetComponent<ObstacleBase>()?.InitSortingOrder();
                go.GetComponent<ObstacleBase>()?.InstantiateFx("BuildingUpgrade");
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Land2BuildFinish);
                Client.Ins.SubTask.TriggerCurTask(ESubTargetType.GetBuild, data.dataId, 1);
            }
        }

        #endregion

        #endregion

        #region 岛屿相关

        #region 格子内部信息相关

        public void ReviveDone(ObstacleInfo info, long time)
        {
            // The tile is reset through MapMgr when one exists, and pathing is refreshed in either
            // case.
            if (Client.Ins.SubIsland.MapMgr != null)
            {
                Client.Ins.SubIsland.MapMgr.SetTile(info);
            }

            PathRefresh(true);
        }

        public ObstacleData GetObstacleData(int id)
        {
            ObstacleDatas.TryGetValue(id, out var data);
            return data;
        }

        public void RemoveObstacleInfo(string id)
        {
            // The info moves to RemovedObstacleInfos, where GetObstacleInfo still finds it, and
            // its cells are freed from the reverse lookup; the id must exist in one of the
            // dictionaries.
            ObstacleInfo info = GetObstacleInfo(id);
            RemovedObstacleInfos[id] = info;
            ObstaclesInfos.Remove(id);
            CellToBuildDicRemoveInfo(info);
        }

        public void AddObstacleInfo(string id)
        {
            // The reverse of RemoveObstacleInfo, meant for an id that is currently removed;
            // calling it for an obstacle that is already live throws, because its cells are
            // already in CellToBuildDic.
            ObstacleInfo info = GetObstacleInfo(id);
            ObstaclesInfos[id] = info;
            RemovedObstacleInfos.Remove(id);
            CellToBuildDicAddInfo(info);
        }

        public ObstacleInfo GetObstacleInfo(string id)
        {
            // Live obstacles are checked first, then removed ones, and null means the id is
            // unknown to both.
            if (ObstaclesInfos.TryGetValue(id, out var info))
            {
                return info;
            }

            if (RemovedObstacleInfos.TryGetValue(id, out info))
            {
                return info;
            }

            return null;
        }

        public ObstacleInfo GetActiveObstacleInfo(string id)
        {
            // Unlike GetObstacleInfo, this ignores removed obstacles.
            ObstaclesInfos.TryGetValue(id, out var info);
            return info;
        }

        public ObstacleBase GetObstacleBase(string id)
        {
            ObstacleBaseDic.TryGetValue(id, out var info);
            return info;
        }

        public ObstacleInfo GetObstacleInfo(int buildId)
        {
            // A linear scan for the first obstacle with this build id, live ones before removed
            // ones; when several match, dictionary order decides which is returned.
            foreach (var info in ObstaclesInfos.Values)
            {
                if (info.Data.ID == buildId)
                {
                    return info;
                }
            }

            foreach (var info in RemovedObstacleInfos.Values)
            {
                if (info.Data.ID == buildId)
                {
                    return info;
                }
            }

            return null;
        }

        public void RemoveCloudNoFresh(List<Vector3Int> posList)
        {
            // These two helpers pass straight to unlockMgr in its no-refresh variants, so the
            // caller must refresh afterwards.
            unlockMgr.RemoveCloudWithPositionsNoFresh(posList);
        }

        public void AddCloudNoFresh(Vector3Int pos)
        {
            unlockMgr.AddCloudNoFresh(pos);
        }

        public string GetSpecialValue(string key)
        {
            // Returns null when the key is absent.
            SpecialValueDic.TryGetValue(key, out var value);
            return value;
        }


        #endregion

        #region 岛屿相关方法

        public void PathRefresh(bool withMapTable = true)
        {
            // Does nothing while no map manager is attached.
            if (MapMgr != null)
            {
                MapMgr.PathRefresh(withMapTable);
            }
        }

        public List<Vector3> GetCirclePoints(float r, Vector3 pos, int count, float randomScope)
        {
            // Spreads count points around pos. Each angle is i*step plus step/5 times a random
            // value from -0.5 to 1, and x and y scale the radius by separate random factors from
            // randomScope to 1. With count 4, step is 90 and point 1 lies between 81 and 108
            // degrees; count 0 returns an empty list.
            var points = new List<Vector3>();
            float step = 360f / count;
            for (int i = 0; i < count; i++)
            {
                float angle = i * step + step / 5f * Random.Range(-0.5f, 1f);
                float x = pos.x + r * Mathf.Cos((float) (angle / 180f * Math.PI)) * Random.Range(randomScope, 1f);
                float y = pos.y + r * Mathf.Sin((float) (angle / 180f * Math.PI)) * Random.Range(randomScope, 1f);
                points.Add(new Vector3(x, y, 0f));
            }

            return points;
        }

        public Vector3[] GetCircleIntersectionPoints(Vector3 circleCenter, float circleRadius, Vector3 pointOutside)
        {
            Vector3[] result;
            // Returns at most one point: the point on the circle facing pointOutside when the 2D
            // distance is at least the radius, otherwise an empty array. With centre (0,0), radius
            // 1 and point (3,0), the result is (1,0).
            var direction = (pointOutside - circleCenter).normalized;
            float distance = Vector2.Distance(circleCenter, pointOutside);
            if (distance >= circleRadius)
            {
                result = new[] { circleCenter + circleRadius * direction };
            }
            else
            {
                result = new Vector3[0];
            }

            return result;
        }

        #endregion

        #region 拾取物相关

        public List<SubItemAmount> GetFireExtraDropList(ObstacleData data) //获取火堆的额外掉落物
        {
            // Drops that have no FireDropCondition entry are left out, as are those whose
            // condition fails.
            List<SubItemAmount> result = new List<SubItemAmount>();

            if (data.FireExtraDropList != null)
            {
                foreach (var item in data.FireExtraDropList)
                {
                    if (FireDropConditions.TryGetValue(item.Data.Id, out var condition))
                    {
                        if (condition.Check())
                        {
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }


        #endregion

        #region 移动、查询等方法

        public void LoadMerchantItem()
        {
            // Spawns visible shells not yet placed, then visible merchant items only once the
            // stage is passed. The profiler sample is ended on the early return as well, so Begin
            // and End stay paired.
            UnityEngine.Profiling.Profiler.BeginSample("UpdateMerchantItem");

            #region 载入可见的材料

            //岛屿上的原本就存在的货郎物品
            var shells = shellPropInfoList.Values
                .Where(merchantInfo => merchantInfo.isShowing)
                .Where(merchantInfo => !merchantItemPosList.Contains(merchantInfo.tilePos));
            foreach (var shell in shells)
            {
                shell.Spawn();
            }

            //岛屿上货郎生成的货郎物品
            if (currentStagePassed == false)
            {
                // Merchant items appear only after the stage is passed; shells appear regardless.
                UnityEngine.Profiling.Profiler.EndSample();
                return;
            }
            
            var merchants = merchantInfoList.Values
                .Where(merchantInfo => merchantInfo.isShowing)
                .Where(merchantInfo => !merchantItemPosList.Contains(merchantInfo.tilePos));
            foreach (var merchant in merchants)
            {
                merchant.Spawn();
            }
            
            #endregion

            UnityEngine.Profiling.Profiler.EndSample();
        }

        public void RefreshMerchantItem()
        {
            // Collects infos whose respawn time has come and that are not showing. Merchant items
            // count only after the stage is passed and are put in front, so when free cells run
            // short they are placed before shells; with 3 due items and 2 free cells, the first
            // two spawn and the third waits for a later refresh.
            List<MerchantPropInfo> values = null;
            if (currentStagePassed)
            {
                values = merchantInfoList.Values
                    .Where(merchantInfo => TimeUtil.Timestamp >= merchantInfo.respawnTime && !merchantInfo.isShowing)
                    .ToList();
            }
            
            var merchants = shellPropInfoList.Values
                .Where(shellInfo => TimeUtil.Timestamp >= shellInfo.respawnTime && !shellInfo.isShowing)
                .Cast<MerchantPropInfo>().ToList();

            if (values != null)
            {
                merchants.InsertRange(0, values);
            }

            if (merchants.Count > 0)
            {
                var posList = GetRandomMerchantPos(merchants.Count);
                var count = Mathf.Min(merchants.Count, posList.Count);
                for (int i = 0; i < count; i++)
                {
                    merchants[i].Spawn(posList[i]);
                }
            }
        }

        private List<Vector3Int> GetRandomMerchantPos(int n)
        {
            // Draws random candidates from a copy of the merchant cell list, keeping those not
            // occupied and not obstacles in mapAreaTable. Each drawn candidate is removed whether
            // kept or not, so the loop ends when n cells are found or the copy is empty, and fewer
            // than n may be returned.
            var targetPosList = new List<Vector3Int>();

            var merchantItemAreaList = new List<Vector3Int>(this.merchantItemAreaList);

            if (merchantItemAreaList.Count == 0)
            {
                return targetPosList;
            }

            do
            {
                int index = UnityEngine.Random.Range(0, merchantItemAreaList.Count - 1);
                var pos = merchantItemAreaList[index];
                var cellData = mapAreaTable.GetCellData(pos);
                if (!merchantItemPosList.Contains(pos) && !cellData.isObstacle)
                {
                    targetPosList.Add(pos);
                }

                merchantItemAreaList.RemoveAt(index);
            } while (merchantItemAreaList.Count != 0 && n > targetPosList.Count);

            return targetPosList;
        }

        public void CheckMerchantItemShow()
        {
            // Items under a cloud are hidden and the others shown, using the HasRemovedCloud rule.
            for (int i = 0; i < merchantItemInstanceList.Count; i++)
            {
                var item = merchantItemInstanceList[i];
                item.gameObject.SetActive(!CellHasCloud(item.tilePos));
            }
        }

        public void LaborEnd()
        {
            Debug.Log("劳动结束");
            // LaborCb is cleared before it runs, so the callback can set a new one without losing
            // it.
            var tmpCb = LaborCb;
            LaborCb = null;
            if (tmpCb != null)
                tmpCb();
        }

        public void Any2Idle()
        {
            // Stops the path follower and sends the reach event, which returns the character's
            // state machine to idle.
            aILerp.canMove = false;
            characterState?.fsm.processEvent(CharacterFSM.Event.Reach_position);
        }

        public void HeroModelFaceTo(Transform targetTrans)
        {
            // Zeroes z and skips a zero offset, then keeps only the y and w components of the look
            // rotation so the model turns about its y axis, as in NpcFaceTo.
            var pos = targetTrans.position - Hero.Ins.transform.position;
            pos.z = 0;
            if (pos != Vector3.zero)
            {
                Quaternion target = Quaternion.LookRotation(pos, Vector3.back);
                heroModel.transform.rotation = new Quaternion(0, target.y, 0, target.w);
            }
        }

        public void HeroModelFaceTo(Vector3 targetPos)
        {
            var pos = targetPos - Hero.Ins.transform.position;
            pos.z = 0;
            if (pos != Vector3.zero)
            {
                Quaternion target = Quaternion.LookRotation(pos, Vector3.back);
                heroModel.transform.rotation = new Quaternion(0, target.y, 0, target.w);
            }
        }

        public bool CellHasCloud(Vector3Int pos)
        {
            // A cell counts as clouded unless its id was recorded as removed.
            return !HasRemovedCloud.Contains(Util.GALTAVIOUtil.Vector3IntToId(pos));
        }

        /// <summary>
        /// Uses the reverse lookup, so any cell covered by a live obstacle's footprint counts, not
        /// only its anchor tile.
        /// </summary>
        public bool CellHasObstacle(Vector3Int pos)
        {
            return GetCellToBuildInfo(pos) != null;
        }

        public Vector3 GetCellCenterWorld(Vector3Int pos)
        {
            // z is forced to 0 and half a cell height is added to the point CellToWorld gives.
            pos.z = 0;
            return upMap.CellToWorld(pos) + new Vector3(0, upMap.cellSize.y / 2, 0);
        }

        public Vector3Int WorldToCell(Vector3 pos)
        {
            pos.z = 0;
            return upMap.WorldToCell(pos);
        }

        public int GetCellUnlockId(Vector3Int pos)
        {
            if (CellUnlockAreaDic.TryGetValue(pos, out var unlockId))
            {
                return unlockId;
            }

            return 0;
        }

        public Vector3 CellToWorld(Vector3Int pos)
        {
            pos.z = 0;
            return upMap.CellToWorld(pos);
        }

        public int? GetCellAreaId(Vector3Int pos)
        {
            CellAreaDic.TryGetValue(pos, out var areaId);
            // An area id of 0 and a missing cell both come back as null, so 0 cannot be used as a
            // real area id.
            return areaId == 0 ? null : areaId;
        }

        public int? GetCellAreaId(Vector3 pos)
        {
            var newWorldPos = WorldToCell(pos);
            return GetCellAreaId(newWorldPos);
        }

        public string Pos2CellId(Vector3 pos)
        {
            return Pos2CellId(upMap.WorldToCell(pos));
        }

        public string Pos2CellId(Vector3Int pos)
        {
            // Returns an empty string when no tile object exists at pos or it has no ObstacleBase.
            string cellId = "";
            var tmpGo = upMap.GetInstantiatedObject(pos);
            if (tmpGo != null)
            {
                var ob = tmpGo.GetComponent<ObstacleBase>();
                if (ob == null)
                {
                    return cellId;
                }

                cellId = ob._info.ID;
            }

            return cellId;
        }

        public GameObject CreateBuild(ObstacleInfo info)
        {
            // Places the RuleTile named after the data ID at the obstacle's tile, then initialises
            // the ObstacleBase on the object the tilemap instantiates for it and sets its sorting
            // order.
            Debug.Log("创建建筑" + info.Data.ID);
            var tmpTile = UResources.Load<RuleTile>("RuleTiles/" + info.Data.ID);
            var actualPos = info.tilePos;
            upMap.SetTile(actualPos, tmpTile);
            var ob = upMap.GetInstantiatedObject(actualPos).GetComponent<ObstacleBase>();
            if (ob != null)
            {
                ob.Init(info);
                ob.InitSortingOrder();
            }

            return ob.gameObject;
        }

        public GameObject GetCell(string id)
        {
            // Returns null when the id is unknown or no tile object exists at its position.
            GameObject cell = null;
            var info = GetObstacleInfo(id);
            if (info != null)
            {
                cell = upMap.GetInstantiatedObject(info.tilePos);
            }

            return cell;
        }

        public GameObject DisCell(string id)
        {
            // Disables the cell's own collider, its EventTrigger and the collider on its
            // "realBody" child so it no longer reacts, then refreshes pathing without the map
            // table; the result may be null, yet DestroyBuild and UseFire use it directly.
            Debug.Log("禁用格子" + id);
            var cell = GetCell(id);
            if (cell != null)
            {
                cell.GetComponent<PolygonCollider2D>().enabled = false;
                cell.GetComponent<EventTrigger>().enabled = false;
                cell.transform.Find("realBody").GetComponent<PolygonCollider2D>().enabled = false;
            }

            PathRefresh(false);
            return cell;
        }

        public GameObject RecoverDisCell(string id)
        {
            // Undoes DisCell and resets the sprite colour to white, which removes the 0.3 alpha
            // set by DestroyBuild and UseFire.
            Debug.Log("恢复禁用的格子" + id);
            var cell = GetCell(id);
            if (cell != null)
            {
                cell.GetComponent<PolygonCollider2D>().enabled = true;
                cell.GetComponent<EventTrigger>().enabled = true;
                cell.transform.Find("realBody").GetComponent<PolygonCollider2D>().enabled = true;
                cell.GetComponent<ObstacleBase>().SRenderer.color = Color.white;
            }

            PathRefresh(false);
            return cell;
        }

        public void ClearCell(string id, Action onDone = null)
        {
            // onDone runs in every case, including an unknown id.
            Debug.Log("清除格子" + id);
            var info = GetObstacleInfo(id);
            if (info == null)
            {
                if (onDone != null) onDone();
                return;
            }

            info.Break();
            ObstacleBaseDic.Remove(id);
            // GetCell reads the tile's instantiated object, so it must run before the tile is set
            // to null.
            Object.Destroy(GetCell(id));
            upMap.SetTile(info.tilePos, null);

            // Pathing is refreshed here only when unlockMgr.BreakObstacle returns false; the data
            // is saved either way.
            if (!unlockMgr.BreakObstacle(info))
                PathRefresh();

            Client.Ins.SaveDataSub();

            if (onDone != null) onDone();
        }

        public GameObject ReplaceCell(string id, int buildId)
        {
            // Returns null when no tilemap is attached. Otherwise the old object is destroyed, the
            // info takes the new data and is stored under the same id in ObstaclesInfos, and a
            // fresh object is built; buildId must exist in ObstacleDatas.
            Debug.Log("替换格子" + id);
            if (upMap == null) return null;
            var info = GetObstacleInfo(id);
            Object.Destroy(GetCell(id));
            info.SetData(ObstacleDatas[buildId]);
            ObstaclesInfos[id] = info;
            return CreateBuild(info);
        }

        public void Move2CellRound(string id, Action cb = null)
        {
            // When the round position is at least TeleportDistance away or in a reachable other
            // area, the hero jumps there and cb runs at once. Otherwise the hero walks to the
            // point 1 unit from it toward the hero, or to it directly when already within 1 unit,
            // and cb runs on arrival via moveCb; a hero 2 units east walks to the point 1 unit
            // east.
            var info = GetObstacleInfo(id);
            if (info != null)
            {
                var heroPos = WorldToCell(Hero.Ins.transform.position);
                var pos = info.roundPos;
                if (Vector3.Distance(Hero.Ins.transform.position, pos) >= TeleportDistance ||
                    CanArriveCrossArea(pos)
                   )
                {
                    aILerp.canMove = false;
                    aILerp.destination = pos;
                    aILerp.SearchPath();
                    Hero.Ins.transform.position = aILerp.destination;
                    SaveHeroTransInfo();
                    if (cb != null && cb != null)
                        cb();
                    return;
                }

                var tmpPoints = GetCircleIntersectionPoints(pos, 1, Hero.Ins.transform.position);
                Debug.Log("操作点：" + tmpPoints.Length);
                if (tmpPoints.Length == 0)
                {
                    Move2Position(pos, cb);
                }
                else
                {
                    Move2Position(tmpPoints[0], cb);
                }
            }
        }

        public SubExchangeShopSearchResult FindBuildForShopDialog(int itemId)
        {
            // Chooses where the exchange shop points for an item. Fish go to this map's fish spot
            // or else to the first map with one in dictionary order; rebirth items try another
            // source map, then a visible merchant item, then a mature building. Shells need a
            // visible shell, and all other items use a reachable building, else another source
            // map.
            var result = new SubExchangeShopSearchResult();
            var itemData = Client.Ins.SubItem[itemId];
            switch (itemData.SubItemType)
            {
                case SubItemType.Fish:
                    if (CurrentMapData.FishIconPos != null)
                    {
                        result.SetTargetLocPos(CurrentMapData.FishIconPos.Value);
                    }
                    else
                    {
                        foreach (KeyValuePair<int, SubIslandMapData> mapDataPair in Client.Ins.SubIsland.MapDataDic)
                        {
                            if (mapDataPair.Value.FishIconPos != null)
                            {
                                result.SetTargetMapId(mapDataPair.Key);
                                break;
                            }
                        }
                    }

                    break;
                case SubItemType.RebirthItem:
                    if (result.locType == SubExchangeShopSearchResult.LocType.None)
                    {
                        if (!itemData.FromMap.Contains(CurrentStage))
                        {
                            // FromMap[0] is read when the current stage is not a source, so
                            // rebirth items need at least one source map.
                            result.SetTargetMapId(itemData.FromMap[0]);
                        }
                    }

                    if (merchantInfoList.TryGetValue(itemId, out var info))
                    {
                        // A merchant item counts only while it is showing and not under a cloud.
                        if (info.isShowing && !CellHasCloud(info.tilePos))
                        {
                            result.SetTargetLocPos(info.tilePos);
                        }
                    }

                    if (result.locType == SubExchangeShopSearchResult.LocType.None)
                    {
                        var cellIdList = FindCellIdOutCloud(itemId);
                        if (!Util.GALTAVIOUtil.IsNullOrEmpty(cellIdList))
                        {
                            result.SetTargetCellId(cellIdList);
                        }
                    }


                    break;
                case SubItemType.Shell:
                    if (shellPropInfoList.TryGetValue(itemId, out var shellInfo))
                    {
                        // Only a showing, cloud-free shell gives a location; otherwise the result
                        // keeps no location.
                        if (shellInfo.isShowing && !CellHasCloud(shellInfo.tilePos))
                        {
                            result.SetTargetLocPos(shellInfo.tilePos);
                        }
                    }

                    break;
                default:
                    var cellId = FindCellIdOutCloud(itemId);
                    if (!Util.GALTAVIOUtil.IsNullOrEmpty(cellId))
                    {
                        result.SetTargetCellId(cellId);
                    }
                    else if (itemData.FromMap.Count > 0)
                    {
                        if (!itemData.FromMap.Contains(CurrentStage))
                        {
                            result.SetTargetMapId(itemData.FromMap[0]);
                        }
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// 定位到生产材料的建筑
        /// </summary>
        /// <param name="itemId"></param>
        public void FindBuild(int itemId)
        {
            // Fish are always located through a fish spot and return early. Other items use their
            // FromPos when set, else a mature reachable building, falling back to any unfinished
            // building of a producing type.
            var itemData = Client.Ins.SubItem[itemId];
            if (itemData.SubItemType == SubItemType.Fish)
            {
                if (CurrentMapData.FishIconPos != null)
                {
                    LocPos(CurrentMapData.FishIconPos.Value);
                }
                else
                {
                    foreach (KeyValuePair<int, SubIslandMapData> mapDataPair in Client.Ins.SubIsland.MapDataDic)
                    {
                        if (mapDataPair.Value.FishIconPos != null)
                        {
                            LocPos(mapDataPair.Value.FishIconPos.Value);
                            break;
                        }
                    }
                }

                return;
            }

            if (itemData.FromPos != "")
            {
                LocPos(itemData.GetOutPos());
            }
            else
            {
                var cellId = FindCellIdOutCloud(itemId);
                if (string.IsNullOrEmpty(cellId))
                {
                    cellId = FindCellIdInCloud(itemId);
                }

                if (!string.IsNullOrEmpty(cellId))
                {
                    LocBuild(cellId);
                }
            }
        }

        public void LocPos(Vector3Int pos)
        {
            // After a 0.3 second camera move, a mature destroyable building at the cell is clicked
            // unless its data id is 117 or 118. An unfinished one gets a place tip at its centre,
            // and a cell with no obstacle gets a place tip at the cell.
            SubIslandCamera.Ins.Move2Position(CellToWorld(pos), 0.3f, () =>
            {
                var cellId = Pos2CellId(pos);
                if ((cellId != null && cellId != ""))
                {
                    var targetInfo = GetObstacleInfo(cellId);
                    if (targetInfo.CurrentState == ObstacleInfo.State.Mature &&
                        targetInfo.Data.ObstacleType == SubIslandBuildType.NeedDestroyBuild)
                    {
                        if (targetInfo.Data.ID != 117 && targetInfo.Data.ID != 118)
                        {
                            ClickBuild(cellId);
                        }
                    }
                    else if (targetInfo.CurrentState != ObstacleInfo.State.Mature)
                    {
                        ShowPlaceTip(targetInfo.worldCenterPos);
                    }
                }
                else
                {
                    ShowPlaceTip(CellToWorld(pos));
                }
            });
        }

        public void LocBuild(int buildId)
        {
            // Uses the first obstacle with this build id, live before removed, and does nothing
            // when none exists.
            var info = GetObstacleInfo(buildId);
            if (info != null)
            {
                LocBuild(info.ID);
            }
        }

        public void LocBuild(string cellId)
        {
            // The id must resolve to an obstacle, because info is used without a null check. After
            // the camera move, a mature building with a scene object is clicked unless its data id
            // is 117 or 118; all other cases show a place tip.
            var info = GetObstacleInfo(cellId);
            SubIslandCamera.Ins.Move2Position(info.worldCenterPos, 0.3f, () =>
            {
                if (info.CurrentState == ObstacleInfo.State.Mature)
                {
                    if (info.obstacleBase != null && info.Data.ID != 117 && info.Data.ID != 118)
                    {
                        info.obstacleBase.OnClick();
                    }
                    else
                    {
                        ShowPlaceTip(info.worldCenterPos);
                    }
                }
                else
                {
                    ShowPlaceTip(info.worldCenterPos);
                }
            });
        }

        public string FindCellIdOutCloud(int itemId)
        {
            // Returns the id of the first mature, reachable building whose data ID is among the
            // item's FromBuild ids, or "" when none exists; dictionary order decides among
            // several. SubBag must have an entry for itemId.
            var fromBuildArray = Client.Ins.SubBag[itemId].Data.FromBuild;
            var result = "";
            
            foreach (var obstacleBase in ObstacleBaseDic.Values)
            {
                var info = obstacleBase._info;
                var data = obstacleBase._info.Data;
                if (info.CurrentState == ObstacleInfo.State.Mature && CheckBuildPathway(info.ID))
                {
                    for (var i = 0; i < fromBuildArray.Count; i++)
                    {
                        if (fromBuildArray[i] == data.ID)
                        {
                            result = obstacleBase._info.ID;
                            break;
                        }
                    }

                    if (result != "")
                    {
                        break;
                    }
                }
            }

            return result;
        }

        public string FindCellIdInCloud(int itemId)
        {
            // The counterpart for unfinished buildings: the first non-mature building of a
            // matching type, with no reachability check, or "".
            var fromBuildArray = Client.Ins.SubBag[itemId].Data.FromBuild;
            var result = "";
            foreach (var obstacleBase in ObstacleBaseDic.Values)
            {
                var info = obstacleBase._info;
                var data = obstacleBase._info.Data;
                if (info.CurrentState != ObstacleInfo.State.Mature)
                {
                    for (var i = 0; i < fromBuildArray.Count; i++)
                    {
                        if (fromBuildArray[i] == data.ID)
                        {
                            result = obstacleBase._info.ID;
                            break;
                        }
                    }

                    if (result != "")
                    {
                        break;
                    }
                }
            }

            return result;
        }

        public bool IsCellInView(Vector3Int pos)
        {
            // Checks the cloud tilemap of MapMgr rather than HasRemovedCloud.
            return !MapMgr.cloudMap.HasTile(pos);
        }

        public void ShowClickTip()
        {
            // Drops a click marker at the mouse's world position and destroys it after 5 seconds.
            var click = Object.Instantiate(Resources.Load("TipsPrefab/Click") as GameObject, tips.transform);
            var mpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            click.transform.position = new Vector3(mpos.x, mpos.y, 0f);
            Utility.Ins.Delay(() => { Object.Destroy(click); }, 5f);
        }

        public void ClickCell(Action cb = null)
        {
            // Resetting lastClick means the next click on a destroyable building shows its tip
            // again instead of confirming.
            lastClick = "-1";

            var heroPos = WorldToCell(Hero.Ins.transform.position);
            Vector3 inputScreenPosition = Input.mousePosition;
            Vector3 inputWorldPosition = Camera.main.ScreenToWorldPoint(inputScreenPosition);
            inputWorldPosition.z = 0;

            var newWorldPos = WorldToCell(inputWorldPosition);
            // Clicks on cells missing from mapAreaTable or under a cloud are ignored before any
            // marker is shown.
            var cellData = mapAreaTable.GetCellData((Vector2Int) newWorldPos);
            if (cellData == null || cellData.hasCloud)
            {
                return;
            }

            // The marker shows even when lockAction or the character state then stops the move.
            ShowClickTip();
            if (lockAction == false)
            {
                // Only idle, running or standing-idle heroes accept a new move; other states such
                // as labour ignore the click.
                if (characterState.currentState == CharacterFSM.State.Idle
                    || characterState.currentState == CharacterFSM.State.Run
                    || characterState.currentState == CharacterFSM.State.StandIdle)
                {
                    ClearDestroyTips();
                    ClearFadeAnim();

                    //走到当前格子需要经过下一个岛
                    if (CanArriveCrossArea(inputWorldPosition))
                    {
                        // Stays locked until the fade-out finishes, so clicks during the teleport
                        // are ignored.
                        lockAction = true; //锁定跨区域寻路操作

                        aILerp.canMove = true;
                        characterState?.fsm.processEvent(CharacterFSM.Event.Run_to_position);
                        aILerp.destination = inputWorldPosition;
                        aILerp.SearchPath();

                        // Fade in, wait 0.2 seconds, stop, snap to the path destination, then fade
                        // out and unlock.
                        HeroMgr.Ins.FadeIn(() =>
                        {
                            Utility.Ins.Delay(() =>
                            {
                                Any2Idle();
                                Hero.Ins.transform.position = aILerp.destination;
                                HeroMgr.Ins.FadeOut(() => { lockAction = false; });
                            }, 0.2f);
                        });
                    }
                    else
                    {
                        // MapMgr decides reachability; an unreachable target does nothing, a near
                        // one is walked to and a far one uses the fade teleport.
                        MapMgr.SearchPath(inputWorldPosition, (canArrive) =>
                        {
                            if (canArrive)
                            {
                                //是否传送
                                if (Vector3.Distance(Hero.Ins.transform.position, inputWorldPosition) >=
                                    TeleportDistance)
                                {
                                    // Same locking teleport as the cross-area branch, used when
                                    // the target is at least TeleportDistance away.
                                    lockAction = true; //锁定跨区域寻路操作

                                    aILerp.canMove = true;
                                    characterState?.fsm.processEvent(CharacterFSM.Event.Run_to_position);
                                    aILerp.destination = inputWorldPosition;
                                    aILerp.SearchPath();

                                    HeroMgr.Ins.FadeIn(() =>
                                    {
                                        Utility.Ins.Delay(() =>
                                        {
                                            Any2Idle();
                                            Hero.Ins.transform.position = aILerp.destination;
                                            HeroMgr.Ins.FadeOut(() => { lockAction = false; });
                                        }, 0.2f);
                                    });
                                }
                                else
                                {
                                    aILerp.canMove = true;
                                    characterState?.fsm.processEvent(CharacterFSM.Event.Run_to_position);
                                    aILerp.destination = inputWorldPosition;
                                }
                            }
                        }, null);
                    }
                }
            }
        }

        //格子是否跨区域
        public bool CanArriveCrossArea(Vector3 pos)
        {
            // True only when both cells have areas, the areas differ and the target's area is
            // within UnlockedAreaId. With the hero in area 1 and the target in area 3,
            // UnlockedAreaId 2 gives false and 3 gives true; within one area it is false, leaving
            // normal pathfinding.
            int? area1 = GetCellAreaId(Hero.Ins.CurrentCellPosition);
            int? area2 = GetCellAreaId(WorldToCell(pos));

            if (area1 != null && area2 != null && area1 != area2)
            {
                return UnlockedAreaId >= area2;
            }

            return false;
        }

        public bool IsCrossArea(Vector3 pos)
        {
            // Like CanArriveCrossArea but ignores what has been unlocked.
            int? area1 = GetCellAreaId(Hero.Ins.CurrentCellPosition);
            int? area2 = GetCellAreaId(WorldToCell(pos));

            if (area1 != null && area2 != null && area1 != area2)
            {
                return true;
            }

            return false;
        }

        public void ClickBuild(string id)
        {
            // Dispatches a building click by type. The old fade and tip are cleared and the click
            // sound plays before the null, lock and state checks, so even an ignored click
            // dismisses the previous selection.
            Debug.Log("点击建筑" + id);
            var info = GetObstacleInfo(id);
            ClearFadeAnim();
            ClearDestroyTips();

            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Land2ClickBuild);

            if (info == null) return;
            if (lockClick || lockAction) return;
            if (
                characterState.currentState == CharacterFSM.State.Idle ||
                characterState.currentState == CharacterFSM.State.Run ||
                characterState.currentState == CharacterFSM.State.StandIdle
            )
            {
                // Buildings the hero cannot reach ignore the click silently.
                if (!CheckBuildPathway(id))
                {
                    return;
                }

                var type = info.Data.ObstacleType;

                // Destroyable buildings use a two-click flow tracked by lastClick: the first click
                // on an id shows the destroy tip and fade, and a second click on the same id
                // confirms through ClickDestroyTip.
                if (type == SubIslandBuildType.NeedDestroyBuild && lastClick != id) //可拆的建筑
                {
                    Debug.Log("障碍物建筑");
                    ShowDestroyTip(id);
                    ClearFadeAnim();
                    var cell = GetCell(id);
                    oldSelect = cell;
                    var ob = cell.GetComponent<ObstacleBase>();
                    ob?.fadeStart();
                    ob?.ClickAnimate(false);
                    lastClick = id;
                }
                else if (type == SubIslandBuildType.NeedDestroyBuild && lastClick == id) //点击提示
                {
                    ClickDestroyTip(id, info.Data.NeedStamina);
                }
                else if (type == SubIslandBuildType.HalfBuild) //半成品建筑
                {
                    Debug.Log("半成品建筑");
                    lastClick = "-1";
                    lockClick = true;
                    float distance =
                        Vector2.Distance
                        (
                            new Vector2(SubIslandCamera.Ins.transform.position.x,
                                SubIslandCamera.Ins.transform.position.y),
                            new Vector2(info.worldCenterPos.x, info.worldCenterPos.y)
                        );
                    var oldZoom = SubIslandCamera.Ins.mainCamera.orthographicSize;
                    // The indexer throws when no repair bubble is registered for this id, so each
                    // HalfBuild needs one.
                    buildBubbles[id]?.gameObject.SetActive(false);

                    // A camera already exactly on the building skips the move and only zooms.
                    if (distance == 0)
                    {
                        SubIslandCamera.Ins.Scale2(SubIslandCamera.Ins.zoomDefault, 0.3f, () =>
                        {
                            lockClick = false;
                            BuildRepairDialog.Show(info.ID, oldZoom);
                        });
                    }
                    else
                    {
                        SubIslandCamera.Ins.Move2Position(info.worldCenterPos, 0.3f, null);
                        SubIslandCamera.Ins.Scale2(SubIslandCamera.Ins.zoomDefault, 0.3f, () =>
                        {
                            lockClick = false;
                            BuildRepairDialog.Show(info.ID, oldZoom);
                        });
                    }
                }
                else if (type == SubIslandBuildType.ProductBuild) //生产类建筑
                {
                    Debug.Log("生产类建筑");
                    lastClick = "-1";
                    // Any uncollected product, from whichever building, is collected here instead
                    // of opening the output dialog.
                    if (NotRewardedProducts.Count > 0)
                    {
                        CollectBuildOutput(id);
                    }
                    else
                    {
                        BuildOutputDialog.Show(info.ID);
                    }
                }
                else if (type == SubIslandBuildType.treasureChest) //宝箱
                {
                    Debug.Log("宝箱");
                    lastClick = "-1";
                    // The chest is cleared before its drops are spawned, and the clean task counts
                    // one.
                    ClearCell(id);
                    DropItems(info.Data.DropItems, info.Data.DropCoins,
                        info.worldCenterPos, AudioManager.Ins.Land2CutDown);
                    Client.Ins.SubTask.TriggerCurTask(ESubTargetType.Clean, info.Data.ID, 1);
                }
                else if (type == SubIslandBuildType.AdTreasureChest) //广告宝箱
                {
                    Debug.Log("广告宝箱");
                    lastClick = "-1";
                    var adInfo = info as AdTreasureInfo;
                    if (adInfo != null)
                    {
                        // Only a successful dialog result clears the chest and drops its reward
                        // list.
                        SubAdTreasureDialog.Show(adInfo, (success) =>
                        {
                            if (success)
                            {
                                ClearCell(id);

                                DropItems(adInfo.Data.DropItems, adInfo.reward,
                                    adInfo.worldCenterPos, AudioManager.Ins.Land2CutDown);
                                Client.Ins.SubTask.TriggerCurTask(ESubTargetType.Clean,
                                    adInfo.Data.ID,
                                    1);
                            }
                        });
                    }
                }
            }
        }

        public void CollectBuildOutput(string id) //收取建筑产出
        {
            // The list is emptied before FallItems adds the items to the bag, and the output
            // bubble hides only while the output dialog is closed; buildOutputBubbles must contain
            // id.
            if (NotRewardedProducts.Count > 0)
            {
                var info = GetObstacleInfo(id);
                //产品领取
                var items = new List<SubItemAmount>();
                foreach (var item in NotRewardedProducts)
                {
                    items.Add(item.reward);
                }

                NotRewardedProducts.Clear();
                FallItems(items, info.outputPos);
                var bubble = buildOutputBubbles[id];
                if (bubble != null)
                {
                    if (SingleUiBehaviour<BuildOutputDialog>.Ins == null)
                    {
                        bubble.Hide();
                    }
                }
            }
        }

        public bool CheckBuildPathway(string id) //检查建筑是否跨区域
        {
            // The id must resolve to an obstacle. A target in another area must be unlocked, and
            // in every case mapAreaTable.IsCanArrive decides.
            var worldPos = GetObstacleInfo(id).worldPos;
            if (IsCrossArea(worldPos))
            {
                if (!CanArriveCrossArea(worldPos))
                {
                    return false;
                }

                return mapAreaTable.IsCanArrive(id);
            }
            else
            {
                return mapAreaTable.IsCanArrive(id);
            }
        }

        public ObstacleInfo GetObInfoWithCellPos(Vector3Int pos)
        {
            // Finds only the obstacle whose tile sits at exactly pos, whereas GetCellToBuildInfo
            // covers every cell of its footprint.
            var go = upMap.GetInstantiatedObject(pos);
            if (go != null)
            {
                var ob = go.GetComponent<ObstacleBase>();
                if (ob != null)
                {
                    return ob._info;
                }
            }

            return null;
        }

        public Vector3? GetCellWithMaterial(SubItemData data)
        {
            // Returns the centre of the first live obstacle that drops this item and is not under
            // the cloud tilemap, or null.
            foreach (var ob in ObstaclesInfos.Values)
            {
                if (ob.Data.DropItems != null)
                {
                    foreach (var subItem in ob.Data.DropItems)
                    {
                        if (subItem.ItemId == data.Id)
                        {
                            if (IsCellInView(ob.tilePos))
                            {
                                return ob.worldCenterPos;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public GameObject GetCloudCell(Vector3Int pos)
        {
            return cloudMap.GetInstantiatedObject(pos);
        }

        public HashSet<Vector3Int> GetNeighborPos(Vector3Int pos, int coverGrid = 1, bool withCorner = false)
        {
            // Treats the footprint as a square of side floor(sqrt(coverGrid)) starting at pos,
            // with every z set to 0. Without corners it returns the side cells only: coverGrid 4
            // at (0,0) gives 8 cells from (0,-1) to (2,1). With corners it returns the whole
            // square from (-1,-1) to (2,2), 16 cells including the footprint itself.
            int width = (int) Mathf.Sqrt(coverGrid);
            int height = (int) Mathf.Sqrt(coverGrid);
            var aroundPos = new HashSet<Vector3Int>();
            if (!withCorner)
            {
                for (int x = pos.x; x < pos.x + width; x++)
                {
                    aroundPos.Add(new Vector3Int(x, pos.y - 1, 0));
                    aroundPos.Add(new Vector3Int(x, pos.y + height, 0));
                }

                for (int y = pos.y; y < pos.y + height; y++)
                {
                    aroundPos.Add(new Vector3Int(pos.x - 1, y, 0));
                    aroundPos.Add(new Vector3Int(pos.x + width, y, 0));
                }
            }
            else
            {
                for (int x = pos.x - 1; x <= pos.x + width; x++)
                {
                    for (int y = pos.y - 1; y <= pos.y + height; y++)
                    {
                        aroundPos.Add(new Vector3Int(x, y, 0));
                    }
                }
            }


            return aroundPos;
        }

        public void CellToBuildDicRemoveInfo(ObstacleInfo info)
        {
            // Every cell of the footprint is freed, which keeps this table in step with
            // ObstaclesInfos.
            foreach (var pos in info.GetSelfCoverGrid())
            {
                CellToBuildDic.Remove(pos);
            }
        }

        public void CellToBuildDicAddInfo(ObstacleInfo info)
        {
            foreach (var pos in info.GetSelfCoverGrid())
            {
                // Add throws if another obstacle already claims one of these cells.
                CellToBuildDic.Add(pos, info);
            }
        }

        public ObstacleInfo GetCellToBuildInfo(Vector3Int pos)
        {
            CellToBuildDic.TryGetValue(pos, out var info);
            return info;
        }

        public string GetCellToBuildId(Vector3Int pos)
        {
            CellToBuildDic.TryGetValue(pos, out var info);
            return info?.ID;
        }

        public void ClearDestroyTips()
        {
            // The tip's component type is resolved by name, and ScaleBack is sent to it after
            // oldTips is cleared.
            if (oldTips != null)
            {
                var tmpObj = oldTips;
                oldTips = null;
                var type = Util.GALTAVIOUtil.GetType("", "DestroyTips");

                tmpObj.GetComponent(type).SendMessage("ScaleBack");
            }
        }

        public void ShowDestroyTip(string id)
        {
            // Shows one destroy tip at a time, placed 0.6 image heights above the building. The id
            // must be in ObstacleBaseDic, because ob is used unchecked; a missing type or
            // component is logged instead of sent "Pop".
            var info = GetObstacleInfo(id);
            ClearDestroyTips();
            var tmpObj = Util.GALTAVIOUtil.Load<GameObject>("DestroyTips");
            oldTips = Object.Instantiate(tmpObj, tips.transform);
            ObstacleBaseDic.TryGetValue(id, out var ob);
            float height = ob.GetImageHeight();
            oldTips.transform.position = new Vector3(info.worldPos.x, info.worldPos.y + height * 0.6f,
                info.worldPos.z);
            var type = Util.GALTAVIOUtil.GetType("", "DestroyTips");
            if (type != null)
            {
                var component = oldTips.GetComponent(type);
                if (component != null)
                {
                    component.SendMessage("Pop", id);
                }
                else
                {
                    Debug.LogError("DestroyTips->Component 为空");
                }
            }
            else
            {
                Debug.LogError("DestroyTips->Type 为空");
            }
        }

        public void ShowPlaceTip(Vector3 worldPos)
        {
            // The tip is placed 0.2 above the point and is not destroyed here.
            var tmp = Object.Instantiate(Resources.Load("TipsPrefab/PlaceTips") as GameObject, tips.transform);
            tmp.transform.position = new Vector3(worldPos.x, worldPos.y + 0.2f, worldPos.z);
        }

        public void ClickDestroyTip(string cellId, int energyNeed)
        {
            lastClick = "-1";
            ClearDestroyTips();
            ClearFadeAnim();
            // Needing 5 stamina with 3 available opens the stamina shop and stops; otherwise the
            // cell plays its click animation and DestroyBuild starts.
            int curStamina = Client.Ins.SubPlayer.GetStamina();
            if (energyNeed > curStamina)
            {
                //体力不足弹出体力商店
                SubPhysicalShopDialog.Show();
                return;
            }

            var tmpOb = GetCell(cellId).GetComponent<ObstacleBase>();
            if (tmpOb != null)
            {
                tmpOb.ClickAnimate(true);
            }

            Client.Ins.SubIsland.DestroyBuild(cellId, energyNeed);
        }

        #endregion

        #region 移动寻路

        public void InitaILerp()
        {
            // Hooks the path follower's reach and rotation callbacks; StopLerp removes them, and
            // calling this twice without StopLerp subscribes twice.
            aILerp.rotateObj = heroModel.transform;
            Hero.Ins.transform.position = aILerp.transform.position;
            aILerp.onReachDestination += OnTargetReached;
            aILerp.onCalcRotation += OnCalcRotation;
        }

        public void StopLerp()
        {
            aILerp.onReachDestination -= OnTargetReached;
            aILerp.onCalcRotation -= OnCalcRotation;
        }

        private void OnTargetReached()
        {
            // Stops the character and clears moveCb before invoking it, so the callback can start
            // another move with its own callback; the new transform is saved first.
            characterState.fsm.processEvent(CharacterFSM.Event.Reach_position);
            aILerp.canMove = false;

            var tmpCb = moveCb;
            moveCb = null;
            SaveHeroTransInfo();


            if (tmpCb != null)
                tmpCb();
        }

        private void OnCalcRotation(Quaternion q)
        {
            heroModel.transform.rotation = q;
        }


        private void OnCompletePath(Path path)
        {
            Debug.Log("正常寻路");
        }

        private void OnCompletePath2(Path path)
        {
            // The hero snaps to the destination only when the finished path ends exactly there.
            if ((path as ABPath).endPoint == aILerp.destination)
            {
                Hero.Ins.transform.position = aILerp.destination;
            }
        }

        public void Move2Position(Vector3 pos, Action cb = null)
        {
            // Starts a walk toward pos; cb replaces moveCb only when given.
            aILerp.canMove = true;
            characterState?.fsm.processEvent(CharacterFSM.Event.Run_to_position);
            aILerp.destination = pos;
            if (cb != null)
            {
                moveCb = cb;
            }
        }

        #endregion

        #region 修建

        public void CheckBuildRepair()
        {
            // A bubble shows for a mature building with an upgrade target, in state 1 when every
            // cost line is affordable and state 0 otherwise. With costs of 3 wood and 2 stone and
            // a bag of 5 wood and 1 stone, one line of two passes, giving state 0; all other
            // bubbles are hidden.
            foreach (var bubble in buildBubbles.Values)
            {
                if (bubble != null)
                {
                    var info = ObstaclesInfos[bubble.GetId()];
                    if (info.Data.NextBuildId != 0 && info.CurrentState == ObstacleInfo.State.Mature)
                    {
                        var cost = info.Data.BuildCost;
                        var isBuild = 0;
                        for (int i = 0; i < cost.Count; i++)
                        {
                            var item = cost[i].ItemId;
                            var amount = cost[i].Amount;
                            if (Client.Ins.SubBag[item].Amount >= amount)
                            {
                                isBuild++;
                            }
                        }

                        if (isBuild == cost.Count)
                        {
                            bubble.StateChange(1);
                        }
                        else
                        {
                            bubble.StateChange(0);
                        }

                        bubble.gameObject.SetActive(true);
                    }
                    else
                    {
                        bubble.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void ClearFadeAnim()
        {
            if (oldSelect != null)
            {
                // Cleared before fadeFin runs, so a re-entrant call does not fade the same
                // building twice.
                var tmpSelect = oldSelect;
                oldSelect = null;
                tmpSelect.GetComponent<ObstacleBase>()?.fadeFin();
            }
        }

        public void DestroyBuild(string id, int energyNeed) //打破建筑
        {
            // Refused while another action runs; lockAction then stays set until the LaborCb runs.
            if (lockAction)
                return;
            lockAction = true;
            {
                // DisCell must find a cell here, because the sprite is dimmed through it without a
                // check.
                DisCell(id).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.3f);

                Move2CellRound(id, () =>
                {
                    var data_temp = GetObstacleInfo(id).Data;
                    ObstacleBaseDic.TryGetValue(id, out var ob);
                    HeroModelFaceTo(GetObstacleInfo(id).worldCenterPos);
                    characterState?.fsm.processEvent(
                        data_temp.ActionType == 1 ? CharacterFSM.Event.Soil_start : CharacterFSM.Event.CutDown_start);
                    Utility.Ins.Delay(() =>
                    {
                        characterState?.fsm.processEvent(
                            data_temp.ActionType == 1 ? CharacterFSM.Event.Soil_end : CharacterFSM.Event.CutDown_end);
                    }, 2.4f);
                    // LaborEnd runs this when the labour finishes: break the building, spend the
                    // energy, then unlock.
                    LaborCb = () =>
                    {
                        ObstacleBaseDic.TryGetValue(id, out var tmpOb);
                        if (tmpOb != null)
                        {
                            tmpOb.Break(false);
                        }

                        Client.Ins.SubPlayer.SpendEnergy(energyNeed, null);
                        lockAction = false;
                    };
                });
            }
        }

        public void UpgradeBuild(string id) //升级建筑
        {
            // The info must exist. Steps run in order: the UnlockArea event, the GetBuild task,
            // the cell swap, the UpgradedBuild record, auto-production, the repair story and a
            // save, then the visual refresh, bubbles and pathing. UpgradedBuild is written before
            // the save, so the upgrade is reapplied on load.
            var info = GetObstacleInfo(id);
            var buildID = info.Data.NextBuildId;
            if (buildID != 0)
            {
                var extraJson = JObject.OptParse(info.extraParam);
                if (extraJson.IsEmpty() == false)
                {
                    // With extra params {"UnlockArea":"3"}, ChangeUnlockedArea fires with 3 and
                    // raises UnlockedAreaId to 3 if lower; a non-numeric value makes int.Parse
                    // throw.
                    var unlockAreaIdStr = extraJson["UnlockArea"].OptString();
                    if (string.IsNullOrEmpty(unlockAreaIdStr) == false)
                    {
                        var unlockAreaId = int.Parse(unlockAreaIdStr);
                        ChangeUnlockedArea.Trigger(unlockAreaId);
                    }
                }

                Client.Ins.SubTask.TriggerCurTask(ESubTargetType.GetBuild, buildID, 1);
                var targetData = ObstacleDatas[buildID];
                var go = ReplaceCell(id, buildID);

                UpgradedBuild[id] = buildID;

                if (ObstacleDatas[buildID].AutoProduce != null)
                {
                    // A target with auto-production starts it from an empty state and gets a
                    // produce tip.
                    info.InitAutoProduce(new JObject());
                    CreateProduceTip(info.ID);
                }

                Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.repairBuild, id, buildID);
                Client.Ins.SaveDataSub();

                go.GetComponent<ObstacleBase>()?.InitSortingOrder();
                go.GetComponent<ObstacleBase>()?.InstantiateFx("BuildingUpgrade");
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Land2BuildFinish);

                CheckBuildRepair();

                PathRefresh();
            }
        }

        public void ChangeBuild(string id)
        {
            // The same swap as UpgradeBuild without the task, story, effect or UpgradedBuild
            // record, so the InitJson and InitProtobuf Upgrade steps do not reapply it.
            var info = GetObstacleInfo(id);
            var buildID = info.Data.NextBuildId;
            if (buildID != 0)
            {
                var targetData = ObstacleDatas[buildID];
                var go = ReplaceCell(id, buildID);
                if (ObstacleDatas[buildID].AutoProduce != null)
                {
                    info.InitAutoProduce(new JObject());
                    CreateProduceTip(info.ID);
                }

                Client.Ins.SaveDataSub();
                go.GetComponent<ObstacleBase>()?.InitSortingOrder();
                PathRefresh();
            }
        }

        public void DropItems(
            List<SubItemAmount> items,
            List<(ItemType, int)> items2,
            Vector3 centerWorldPos,
            AudioClip voice
        )
        {
            // Spreads the drops on points 2 units around the centre. Bag items are added at once
            // and fly to the bag, stamina flies to the energy bar and is added on arrival, and
            // Gold or Diamond fly through the main land; the bag refresh runs after the last
            // flight.
            if (items2 == null)
            {
                items2 = new List<(ItemType, int)>();
            }

            int sum = 0;
            for (int i = 0; i < items.Count; i++)
            {
                sum += items[i].Amount;
            }

            for (int i = 0; i < items2.Count; i++)
            {
                sum += items2[i].Item2;
            }

            // One point per dropped unit, counting all units of both lists. Items [A x2] with
            // [(SubStamina,1),(Gold,10)] make 13 points but only 3 flights, since main land units
            // use none.
            var points = GetCirclePoints(2, centerWorldPos, sum, 0.6f);
            var index = 0;
            int finish = 0;
            Object.Instantiate(XPlugin.Update.UResources.Load("CollectionSmoke") as GameObject, tips.transform).transform
                .position =
                centerWorldPos;
            // Everything below starts 0.32 seconds after the smoke.
            Utility.Ins.Delay(() =>
            {
                AudioManager.Ins.SfxPlayer.Play(voice);
                for (int i = 0; i < items.Count; i++)
                {
                    for (int j = 0; j < items[i].Amount; j++)
                    {
                        var item = Client.Ins.SubItem[items[i].ItemId];
                        Client.Ins.SubBag.AddItem(item.Id, 1);
                        var go =
                            Object.Instantiate(XPlugin.Update.UResources.Load("SubMaterial") as GameObject,
                                tips.transform);
                        var material = go.GetComponent<SubMaterial>();
                        material.Fresh(items[i].ItemId);
                        material?.Jump2Pos(centerWorldPos, points[index], 0.576f, () =>
                        {
                            material?.Fly2(SubisLandMainDialog.Ins.bag, 0.672f, () =>
                            {
                                Object.Destroy(material.gameObject);
                                // All flights are created before any finishes, so index already
                                // holds the final flight count and the last arrival triggers the
                                // refresh.
                                if (++finish == index)
                                {
                                    RefreshMainPropManager();
                                    SubisLandMainDialog.Ins?.ScaleBag();
                                    SubisLandMainDialog.Ins?.FreshBagRedHot();
                                }
                            });
                        });

                        index++;
                    }
                }

                for (int i = 0; i < items2.Count; i++)
                {
                    var type = items2[i].Item1;
                    if (type == ItemType.SubStamina) //体力
                    {
                        for (int j = 0; j < items2[i].Item2; j++)
                        {
                            var go =
                                Object.Instantiate(XPlugin.Update.UResources.Load("SubMaterial") as GameObject,
                                    tips.transform);
                            var material = go.GetComponent<SubMaterial>();
                            material.Fresh(type);
                            material?.Jump2Pos(centerWorldPos, points[index], 0.576f, () =>
                            {
                                material?.Fly2(SubisLandMainDialog.Ins.energy, 0.672f, () =>
                                {
                                    Object.Destroy(material.gameObject);
                                    Client.Ins.SubPlayer.AddEnergy(1);
                                    if (++finish == index)
                                    {
                                        RefreshMainPropManager();
                                        SubisLandMainDialog.Ins?.ScaleBag();
                                        SubisLandMainDialog.Ins?.FreshBagRedHot();
                                    }
                                });
                            });

                            index++;
                        }
                    }
                    else
                    {
                        // Other types go to AddMainLandItemFly, which handles only Gold and
                        // Diamond.
                        AddMainLandItemFly(type, items2[i].Item2, centerWorldPos);
                    }
                }

                // Saves when the flights are created, so bag items count even if a flight is
                // interrupted, while stamina is added only on arrival.
                Client.Ins.SaveDataSub();
            }, 0.32f);
        }

        private void AddMainLandItemFly(ItemType type, int amount, Vector3 createPos)
        {
            // A temporary object marks the start point for the main land fly effect and is
            // destroyed after 1 second; types other than Gold and Diamond fly nothing.
            var createTrans = new GameObject();
            createTrans.transform.position = createPos;
            switch (type)
            {
                case ItemType.Gold:

                    Client.Ins.Player.AddCoinFly(amount, true, createTrans.transform, true);
                    break;
                case ItemType.Diamond:
                    Client.Ins.Player.AddDiamondFly(amount, true, createTrans.transform, true);
                    break;
            }

            Utility.Ins.Delay(() => { Object.Destroy(createTrans.gameObject); }, 1);
        }

        public void FallItems(List<SubItemAmount> items, Vector3 initWorldPos)
        {
            // Each unit is added to the bag at once, rises 0.4 in 0.336 seconds, then flies to the
            // bag and refreshes the prop bar on arrival; the data is saved immediately.
            for (int i = 0; i < items.Count; i++)
            {
                for (int j = 0; j < items[i].Amount; j++)
                {
                    var item = Client.Ins.SubItem[items[i].ItemId];
                    Client.Ins.SubBag.AddItem(item.Id, 1);
                    var go =
                        Object.Instantiate(XPlugin.Update.UResources.Load("SubMaterial") as GameObject, tips.transform);
                    var material = go.GetComponent<SubMaterial>();
                    material.Fresh(items[i].ItemId);
                    material.transform.position = initWorldPos;
                    material.Move2(initWorldPos + new Vector3(0, 0.4f, 0), 0.336f, () =>
                    {
                        material.Fly2(SubisLandMainDialog.Ins.bag, 0.672f, () =>
                        {
                            Object.Destroy(material.gameObject);
                            RefreshMainPropManager();
                        });
                    });
                }
            }

            Client.Ins.SaveDataSub();
        }

        public void CreateProduceTip(string infoId)
        {
            // The tip is parented to the building's tile object and raised by
            // sqrt(CoverGridsCount) cell heights, so a 4-cell building places it 2 cells up.
            var info = GetObstacleInfo(infoId);
            var tip = Object.Instantiate(UResources.Load<GameObject>("ProduceTip"),
                upMap.GetInstantiatedObject(info.tilePos).transform);
            tip.transform.localPosition += new Vector3(0, Mathf.Sqrt(info.Data.CoverGridsCount) * upMap.cellSize.y, 0);
            tip.GetComponent<AutoProduceTip>()
                .SetData(info.ID);
        }


        public void ForceAutoProduceDone(string infoId)
        {
            // The id must be a live obstacle, because the indexer throws otherwise.
            ObstaclesInfos[infoId].ForceProduceDone();
        }

        private void InitProduce(JArray array)
        {
            // The index given to each ProduceInfo is its position in the array, so non-object
            // entries skipped here still use up an index.
            for (int i = 0; i < array.Count; i++)
            {
                var jObj = array[i].OptObject();
                if (jObj != null)
                {
                    var info = new ProduceInfo(i, jObj);
                    AddProduce(info);
                }
            }
        }

        private void InitProduce(RepeatedField<PbSubIslandProduce> list)
        {
            // Indexes run from 0 in list order.
            var index = 0;
            foreach (var produce in list)
            {
                var info = new ProduceInfo(index, produce);
                index++;
                AddProduce(info);
            }
        }

        public void AddProduce(ProduceInfo info, Action<ProduceInfo> cb = null)
        {
            // CheckProduce starts the entry only when it is now the sole entry, meaning the queue
            // was empty.
            ProduceQueue.Enqueue(info);
            CheckProduce();

            if (cb != null) cb(info);
        }

        private void CheckProduce()
        {
            if (ProduceQueue.Count == 1)
            {
                ProduceQueue.Peek().StartProduce();
            }
        }

        public int GetValidProduceSlotIndex()
        {
            // Slots cycle from 0 to maxProductCount minus one: a full queue gives -1 and an empty
            // one gives 0. Otherwise the last entry's index plus one wraps to 0, so with max 2 a
            // last index of 1 gives 0 and a last index of 0 gives 1.
            if (ProduceQueue.Count >= maxProductCount)
            {
                return -1;
            }

            if (ProduceQueue.Count == 0)
            {
                return 0;
            }

            int index = ProduceQueue.Last().Index + 1;
            if (index >= maxProductCount)
            {
                return 0;
            }

            return index;
        }

        public ProduceInfo GetCurrentProduceInfo(int index)
        {
            // Returns the head of the queue; Peek throws on an empty queue.
            return ProduceQueue.Peek();
        }

        public void RemoveProduce()
        {
            // Dequeue throws on an empty queue, and the next entry is not started here.
            ProduceQueue.Dequeue();
        }

        public void ProdunceDone()
        {
            // Moves the head to the uncollected list unless the output dialog is showing, then
            // starts the next entry. The building's output bubble shows when no dialog instance
            // exists.
            firstProduceDone = true;
            var current = ProduceQueue.Dequeue();
            if (SingleUiBehaviour<BuildOutputDialog>.Ins == null ||
                SingleUiBehaviour<BuildOutputDialog>.Ins.dialogShowing == false)
            {
                NotRewardedProducts.Add(current);
            }

            if (ProduceQueue.Count > 0)
            {
                ProduceQueue.Peek().StartProduce();
            }

            if (buildOutputBubbles.ContainsKey(current.buildId))
            {
                var bubble = buildOutputBubbles[current.buildId];
                if (bubble != null && SingleUiBehaviour<BuildOutputDialog>.Ins == null)
                {
                    bubble.Show(current.reward.Data.Id);
                }
            }
        }

        public void LocateMaterial(Vector3 pos)
        {
            // The camera moves over 2 seconds, and a downward arrow tip then appears at the
            // position.
            SubIslandCamera.Ins.Move2Position(pos, 2f, () =>
            {
                ArrowTips.Show(pos, (int) ArrowTips.Direction.Down, 5, null);
            });
        }

        #endregion

        #region　人物相关

        public void SendFsmEvent(CharacterFSM.Event fsmEvent)
        {
            characterState.fsm.processEvent(fsmEvent);
        }

        public void SaveHeroTransInfo()
        {
            // Both setters call SetAndSaveLocalUploadTime only when a value changes.
            SavedHeroPos = Hero.Ins.transform.position;
            SavedHeroRotation = heroModel.transform.rotation;
        }

        #endregion

        #region 滑索

        public void HeroPassZipline(int zipLineIndex, Action cb = null)
        {
            // A missing path calls cb at once and logs an error. Each index has a fixed start
            // point and facing, and an index without a case logs and returns without calling cb.
            if (!ZiplinePathDic.ContainsKey(zipLineIndex))
            {
                if (cb != null)
                {
                    cb();
                }

                Debug.LogError("没有滑索数据" + zipLineIndex);
                return;
            }

            var movePath = ZiplinePathDic[zipLineIndex].ToArray();
            Vector3 startP = Vector3.zero;
            Vector3 heroRotation = heroModel.transform.localEulerAngles;
            switch (zipLineIndex)
            {
                case 1:
                    startP = new Vector3(10.2f, 8.94f, 0);
                    heroRotation = new Vector3(0, 139.4f, 0);
                    break;
                case 2:
                    startP = new Vector3(17.09f, 0.38f, 0);
                    heroRotation = new Vector3(0, 139.4f, 0);
                    break;
                case 3:
                    startP = new Vector3(8.81f, 2.54f, 0);
                    heroRotation = new Vector3(0, 139.4f, 0);
                    break;
                case 4:
                    startP = new Vector3(13.66f, 11.67f, 0);
                    heroRotation = new Vector3(0, -9.17f, 0);
                    break;
                default:
                    Debug.LogError("请设置滑索" + zipLineIndex + "的起始点");
                    return;
            }

            // A hero within 10 units walks to the start; one farther away is moved there behind a
            // fade.
            if (Vector3.Distance(Hero.Ins.transform.position, startP) < 10)
            {
                Client.Ins.SubIsland.Move2Position(startP, () => { HeroPassZipLineAni(heroRotation, movePath, cb); });
            }
            else
            {
                HeroMgr.Ins.FadeIn(() =>
                {
                    Utility.Ins.Delay(() =>
                    {
                        Hero.Ins.transform.position = startP;
                        heroModel.transform.localEulerAngles = heroRotation;
                        HeroMgr.Ins.FadeOut(() => { HeroPassZipLineAni(heroRotation, movePath, cb); });
                    }, 0.2f);
                });
            }
        }

        private void HeroPassZipLineAni(Vector3 heroRotation, Vector3[] movePath, Action cb)
        {
            // The hero jumps toward the first path point over 1 second with an OutExpo ease while
            // the shadow shrinks to 0.6 and drops 0.02, then follows the full path over 3 seconds.
            // A 0.1 second settle restores the shadow, and the transform is then saved and cb
            // called.
            var shadow = heroModel.transform.Find("shadow");
            var shadowOriScale = shadow.localScale;
            float shadowOriY = shadow.localPosition.y;
            float fDuration = 1f;
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    heroModel.transform.localEulerAngles = heroRotation;
                    SendFsmEvent(CharacterFSM.Event.Jump_start);
                })
                .Append(Hero.Ins.rectTransform().DOMove(movePath.First(), fDuration).SetEase(Ease.OutExpo))
                .Join(shadow.DOScale(shadowOriScale * 0.6f, fDuration))
                .Join(shadow.DOLocalMoveY(shadowOriY - 0.02f, fDuration))
                .Append(Hero.Ins.rectTransform().DOPath(movePath, 3f))
                .AppendCallback(() =>
                {
                    SendFsmEvent(CharacterFSM.Event.Jump_end);
                }).OnComplete(() =>
                {
                    DOTween.Sequence().Append(
                            Hero.Ins.rectTransform()
                                .DOMove(Hero.Ins.rectTransform().position - new Vector3(0, 0.1f, 0), 0.1f))
                        .Join(shadow.DOScale(shadowOriScale, 0.1f))
                        .Join(shadow.DOLocalMoveY(shadowOriY, 0.1f));

                    SaveHeroTransInfo();
                    cb?.Invoke();
                });

            // Recorded as soon as the ride is scheduled, so a save taken mid-ride already places
            // the hero at the path end.
            SavedHeroPos = movePath.Last();
        }

        #endregion

        #region 装饰物fx的层级设置

        public void SetFxSortingOrder(GameObject obj, Renderer parentRenderer)
        {
            // Child renderers sit just above the parent, numbered in GetComponentsInChildren
            // order, which puts obj's own renderer first: with parent order 100 and three
            // renderers, they get 101, 102 and 103 on the parent's layer.
            var tmpRendererList = obj.transform.GetComponentsInChildren<Renderer>();
            int index = 1;
            foreach (var r in tmpRendererList)
            {
                r.sortingLayerID = parentRenderer.sortingLayerID;
                r.sortingOrder = parentRenderer.sortingOrder + index;
                index++;
            }
        }

        public void SetFxSortingOrderInCanvas(GameObject obj, Canvas canvas)
        {
            // Same numbering as SetFxSortingOrder, based on the canvas's layer and order.
            var tmpRendererList = obj.transform.GetComponentsInChildren<Renderer>();
            int index = 1;
            foreach (var r in tmpRendererList)
            {
                r.sortingLayerID = canvas.sortingLayerID;
                r.sortingOrder = canvas.sortingOrder + index;
                index++;
            }
        }

        public void SpawnFishingHero() //钓鱼英雄出现
        {
            // The normal hero is hidden by alpha. The fishing hero is created on first use and
            // reactivated later, then placed at the hero with its rotation and sorted by height.
            Hero.Ins.canvasGroup.alpha = 0;
            if (fishingHero == null)
            {
                //钓鱼英雄UI
                fishingHero = Object.Instantiate(Util.GALTAVIOUtil.Load<GameObject>("fishingHeroCanvas")).GetComponent<FishingHero>();
                // The new fishing hero must be set before InitFishingHeroModel runs, because that
                // method writes into it.
                InitFishingHeroModel(heroMgr.fishingHeroCamera.transform);
            }
            else
            {
                fishingHero.gameObject.SetActive(true);
            }

            fishingHero.transform.position = Hero.Ins.transform.position;
            fishingHero.model.transform.rotation = heroModel.transform.rotation;
            fishingHero.canvas.sortingOrder = CalcSortingOrder(fishingHero.transform.position.y);
            heroMgr.fishingHeroCamera.gameObject.SetActive(true);
        }

        public void DeSpawnFishingHero() //钓鱼英雄隐藏
        {
            // Also runs when the fishing model signals harvest leave, as hooked in
            // InitFishingHeroModel.
            Hero.Ins.canvasGroup.alpha = 1;
            if (fishingHero != null)
            {
                fishingHero.gameObject.SetActive(false);
                heroMgr.fishingHeroCamera.gameObject.SetActive(false);
            }
        }

        public void TriggerStory(params object[] args)
        {
            // Arguments pass straight to the story trigger; the first is the trigger type.
            SubStoryModule.SubstoryTrigger.Trigger(args);
        }

        #endregion

        #region 图片显示管理

        public void AddShowingItem(Vector3Int pos, GameObject obj)
        {
            // Add throws when the tile already has an entry, so the destroy methods must run
            // first.
            showingItemList.Add(pos, obj);
        }

        public void AddShowingArrow(Vector3Int pos, GameObject obj)
        {
            showingArrowTipList.Add(pos, obj);
        }

        public void DestroyShowingItem(Vector3Int pos)
        {
            // Removes and destroys the item only when a live object is stored at the tile.
            showingItemList.TryGetValue(pos, out var target);
            if (target != null)
            {
                showingItemList.Remove(pos);
                Object.Destroy(target);
            }
        }

        public void DestroyShowingArrow(Vector3Int pos)
        {
            showingArrowTipList.TryGetValue(pos, out var target);
            if (target != null)
            {
                showingArrowTipList.Remove(pos);
                Object.Destroy(target);
            }
        }

        #endregion

        #region 任务系统相关岛屿操作

        public void RefreshMainPropManager()
        {
            // Subscribers of RefreshPropManager refresh the prop bar; Clear removes them.
            RefreshPropManager.Trigger();
        }

        public bool CheckPropList(int id)
        {
            var bInPropList = false;
            // Reports whether any slot holds this item id.
            foreach (var tmpProp in CurPropList.Values)
            {
                if (tmpProp.Data.Id == id)
                {
                    bInPropList = true;
                    break;
                }
            }

            return bInPropList;
        }

        public void OnUseProp(int propIndex)
        {
        }

        public void UseProp(Vector3 pos, SubItemData data, int propIndex)
        {
            // The arrow hides first. Nothing else happens unless the bag holds the item, and pos
            // is a screen position converted with the main camera.
            HidePropMangerArrow(data.Id);
            if (Client.Ins.SubBag[data.Id] != null && Client.Ins.SubBag[data.Id].Amount > 0)
            {
                ObstacleBase obstacleBase = (ObstacleBase) Util.GALTAVIOUtil.RaycastToFind(pos, Util.RaycastFindOption.Obstacle);
                // A mature obstacle under the pointer takes priority over an NPC, which takes
                // priority over a throw at the hero.
                if (obstacleBase != null && obstacleBase._info.CurrentState == ObstacleInfo.State.Mature)
                {
                    Vector3 newPos = Camera.main.ScreenToWorldPoint(pos);
                    newPos.z = 0;
                    obstacleBase.UseProp(data, newPos, propIndex);
                    return;
                }

                var npc = (NpcBehaviour) Util.GALTAVIOUtil.RaycastToFind(pos, Util.RaycastFindOption.Npc);
                if (npc != null)
                {
                    npc.BeThrownProp(data, propIndex);
                    return;
                }

                // Only these two items can be thrown at the hero; any other item released over
                // empty ground is not used.
                if (data.Id == 106 || data.Id == 104) //对着主角砸
                {
                    Vector3 newPos = Camera.main.ScreenToWorldPoint(pos);
                    newPos.z = 0;
                    Hero.Ins.ThrowProp(newPos, data, propIndex);
                    return;
                }
            }
        }

        public void HidePropMangerArrow(int itemId)
        {
            if (SubisLandMainDialog.Ins != null && SubisLandMainDialog.Ins.arrowPropId != null
                                                && SubisLandMainDialog.Ins.arrowPropId == itemId)
            {
                SubisLandMainDialog.Ins.HideArrow();
            }
        }

        public void UseFire(int propIndex, string id) //对岛屿障碍物建筑使用火
        {
            // Refused while another action runs; lockAction stays set until the LaborCb unlocks
            // it.
            if (lockAction)
            {
                return;
            }
            lockAction = true;
            {
                ClearFadeAnim();
                ClearDestroyTips();

                // DisCell must find a cell, because the sprite is dimmed through it unchecked.
                DisCell(id).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.3f);
                Move2CellRound(id, () =>
                {
                    // ObstacleBaseDic must hold id on arrival, because the indexer throws
                    // otherwise.
                    var ob = ObstacleBaseDic[id];
                    ob.isOnFire = true;
                    var towBreak = ob._info.Data.BreakCost;
                    OnUseProp(propIndex);
                    characterState?.fsm.processEvent(CharacterFSM.Event.Fire_start);
                    Utility.Ins.Delay(() =>
                    {
                        characterState?.fsm.processEvent(CharacterFSM.Event.Fire_end);
                    }, 1.2f);
                    // Runs via LaborEnd: unlock, take the building's BreakCost from the bag,
                    // refresh props, then play the fire and break the building.
                    LaborCb = () =>
                    {
                        lockAction = false;
                        ob.isOnFire = false;
                        Client.Ins.SubBag.AddItem(towBreak.ItemId, -towBreak.Amount);
                        RefreshMainPropManager();
                        ob.Fire(() =>
                        {
                            // The tile position is read before Break and passed to ObstacleOnFire
                            // listeners.
                            Vector3Int tmpPos = ob._info.tilePos;
                            ob.Break(true);
                            ObstacleOnFire.Trigger(tmpPos);
                        });
                    };
                });
            }
        }

        public void PickTaskProp(SubTaskProp prop)
        {
            // The bag is credited and the record removed only after the 2 second flight ends.
            prop.Fly2(SubisLandMainDialog.Ins.bag, 2f, () =>
            {
                Client.Ins.SubBag.AddItem(prop.itemId, 1);
                subTaskPropInfoList.Remove(prop.tilePos);

                Object.Destroy(prop.gameObject);
                SubisLandMainDialog.Ins?.ScaleBag();
                SubisLandMainDialog.Ins?.FreshBagRedHot();
            });
        }

        public void AddPropList(SubItemData data, int index = -1, bool delayFresh = false)
        {
            // Only Prop items are accepted, and an item already in any slot is ignored.
            if (data.SubItemType != SubItemType.Prop)
            {
                return;
            }

            var bInPropList = CheckPropList(data.Id); // 防止重复添加
            if (bInPropList)
            {
                return;
            }


            if (index == -1)
            {
                // index -1 picks the lowest free slot from 0 to 4; with all five full it stays -1,
                // nothing is added, and the prop bar still refreshes unless delayFresh is set.
                for (int i = 0; i < 5; i++)
                {
                    if (!CurPropList.ContainsKey(i))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index != -1 && !CurPropList.ContainsKey(index))
            {
                CurPropList.Add(index, new SubProp(data));

                Client.Ins.SaveDataSub();
            }
            else if (index != -1 && CurPropList.ContainsKey(index))
            {
                // An occupied slot given explicitly is replaced, and the package dialog is told
                // unless delayFresh is set.
                CurPropList[index] = new SubProp(data);
                if (!delayFresh)
                {
                    PackageDialog.Ins?.SetCurProp(index, data);
                }

                Client.Ins.SaveDataSub();
            }

            if (!delayFresh)
            {
                RefreshMainPropManager();
            }
        }

        #endregion

        #region 调整层级

        public int CalcSortingOrder(float feetY)
        {
            // Lower feet draw on top: y 2.34 gives round(9976.6) = 9977, and y -5 gives 10050.
            return Mathf.RoundToInt(10000f - feetY * 10f);
        }

        #endregion

        public bool GetStageHasPassed(int stage)
        {
            // A stage counts as passed when the player's PassedStage is at least its number.
            return Client.Ins.SubPlayer.PassedStage >= stage;
        }

        #region 钓鱼

        public void CheckShowFishingBubble()
        {
            // && binds tighter than ||, so this returns when the bubble is active or the fishing
            // dialog is open.
            if (fishingBubble != null && fishingBubble.gameObject.activeSelf || SubFishingDialog.isShowing)
            {
                return;
            }

            // The bubble needs fishing unlocked, both fish positions on the map, and a hero
            // fishing cell with no cloud and no obstacle; otherwise it is hidden.
            if (Client.Ins.SubPlayer.UnlockFishing && CurrentMapData.FishIconPos != null &&
                CurrentMapData.HeroFishPos != null &&
                !CellHasCloud(CurrentMapData.HeroFishPos.Value) &&
                !CellHasObstacle(CurrentMapData.HeroFishPos.Value))
            {
                ShowFishingBubble(CurrentMapData.FishIconPos.Value);
                return;
            }

            HideFishingBubble();
        }

        public void ShowFishingBubble(Vector3Int pos)
        {
            // The first call creates and places the bubble and returns; later calls only
            // reactivate it at that same place. Clear sets the field to null, so each stage
            // creates its own.
            if (fishingBubble == null)
            {
                fishingBubble = Object.Instantiate(Resources.Load<GameObject>("TipsPrefab/FishingBubble"))
                    .GetComponent<FishingBubble>();
                fishingBubble.transform.SetParent(tips.transform);
                fishingBubble.transform.position = CellToWorld(pos);
                fishingBubble.SetSortingOrder();
                return;
            }

            fishingBubble.gameObject.SetActive(true);
        }

        public void HideFishingBubble()
        {
            if (fishingBubble != null)
            {
                fishingBubble.gameObject.SetActive(false);
            }
        }

        public void EnterFishing()
        {
            // FishIconPos must also be set, because .Value throws when it is null. Touch is
            // disabled first, then the hero moves to the fishing cell behind a fade and faces the
            // fish. The camera pans for 0.5 seconds, the UI hides, and after 0.1 seconds a 0.4
            // second zoom to 30 opens the fishing dialog.
            if (CurrentMapData.HeroFishPos != null)
            {
                fishingBubble?.gameObject.SetActive(false);
                var heroPosWorld = CellToWorld(CurrentMapData.HeroFishPos.Value);
                var fishPosWorld = CellToWorld(CurrentMapData.FishIconPos.Value);
                SubIslandCamera.Ins.SetWorldTouchEnable(false, true, true);
                heroMgr.FadeIn(() =>
                {
                    Hero.Ins.transform.position = heroPosWorld;
                    HeroModelFaceTo(fishPosWorld);
                    heroMgr.FadeOut(null);
                    SubIslandCamera.Ins.Move2Position(fishPosWorld, 0.5f, () =>
                    {
                        SubisLandMainDialog.Ins?.OnMoveHideUI(true, true, true, () =>
                        {
                            Utility.Ins.Delay(() =>
                            {
                                SubIslandCamera.Ins.SetCameraZoom(30f, 0.4f, () => { SubFishingDialog.Show(); });
                            }, 0.1f);
                        });
                    });
                });
            }
        }

        public void LeaveFishing()
        {
            // After the 0.2 second zoom, touch input is restored and the bubble check runs again.
            SubIslandCamera.Ins.SetCameraZoom(0f, 0.2f, () =>
            {
                SubIslandCamera.Ins.SetWorldTouchEnable(true, true, true);
                CheckShowFishingBubble();
            });
        }

        #endregion

        #endregion
    }
}
