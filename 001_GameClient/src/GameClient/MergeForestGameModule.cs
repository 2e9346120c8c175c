/*
 * Holds the merge-forest board state: it reads static tables from a JsonLiteDB, reads one save
 * from JSON or protobuf into grid, item, area and bubble collections, and applies that save to the
 * GameManager's grid items. The expected order is InitData for the tables, then InitJson or
 * InitProtobuf, then InitGame, because item spawning needs the tables and the grid loop needs the
 * saved grid records. RefreshBlockGridLockState then recomputes which open grids are reachable
 * ("blocked") in each big map area, rebuilds the empty-grid index and fires follow-up events.
 * ToJsonValue and ToProtobuf write the state back, leaving out grids and items in area-locked
 * grids.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Object = UnityEngine.Object;


namespace GameClient
{
    /// <summary>
    /// Several methods reach this data through Client.Ins.MergeForest rather than through this, so
    /// they act on that registered instance; they only see this object's data when it is that
    /// instance.
    /// </summary>
    public class MergeForestGameModule:BaseModule
    {
        public int BubbleNums;
        public int SaveDataID;

        private bool isFirstOpenPassCard;
        private bool isFirstOpenBuyTicket;
        public bool IsFirstOpenPassCard { get { return isFirstOpenPassCard; } set { isFirstOpenPassCard = value; } }
        public bool IsFirstOpenBuyTicket { get { return isFirstOpenBuyTicket; } set { isFirstOpenBuyTicket = value;} }
        /// <summary>
        /// Returns false, without throwing, for an index at or past the array length; otherwise
        /// only a stored 1 counts as unlocked.
        /// </summary>
        public bool CheckHumanUnlock(int index)
        {
            return HumanOwned.Length>index && HumanOwned[index] == 1;
        }

        /// <summary>
        /// Backing field for IsHaveWorldTree; writing it directly skips the save-time update that
        /// the property setter performs.
        /// </summary>
        private bool _isHaveWorldTree = false;
        
        public bool IsHaveWorldTree
        {
            get => _isHaveWorldTree;

            // Every assignment, including those made while a save is being loaded and those that
            // leave the value unchanged, also calls SetAndSaveLocalUploadTime with the MergeForest
            // module.
            set
            {
                _isHaveWorldTree = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);    
            }
        }
        public bool LowMonthTicket;
        public bool MonthTicket;
        #region 格子（Xml）信息
        //可操作的地格
        public ObservableList<GridArea> allLockArea=new ObservableList<GridArea>(ObserveType.Main_MergeForest); 
        //所有解锁的地格
        public ObservableList<GridArea> allUnlockArea=new ObservableList<GridArea>(ObserveType.Main_MergeForest); 
        //所有解锁的但有迷雾的地格
        public ObservableList<GridArea> allUnlockFogArea=new ObservableList<GridArea>(ObserveType.Main_MergeForest); 

        //所有格子数据
        public ObservableDictionary<int,Game.GridInfo> GridInfoDict=new ObservableDictionary<int, Game.GridInfo>(ObserveType.Main_MergeForest); //数据库获取情况
        #endregion

        #region Item信息（Xml）

        #region 初始化物品数据
       
        /// <summary>
        /// Save-side item records keyed by item UID; filled by InitJson, InitProtobuf and
        /// SaveGameItemInfo, and read by LoadItemData and both serializers.
        /// </summary>
        public ObservableDictionary<int,Game.GameItemInfo> GameItemInfoDict=new ObservableDictionary<int, Game.GameItemInfo>(ObserveType.Main_MergeForest); //数据库获取情况
        //纹理数据
        public readonly List<SundriesData> SundriesDataMap = new List<SundriesData>();
        //Item（道具）数据
        public readonly Dictionary<string, MergeForestItemData> ItemDatas = new Dictionary<string, MergeForestItemData>();
        /// <summary>
        /// Maps a table item id to the "type_level" key used in ItemDatas, so an id lookup is two
        /// dictionary reads.
        /// </summary>
        public readonly Dictionary<int, string> ItemDataByIdMap = new Dictionary<int, string>();
        
        //区域数据，
        public readonly List<AreaItemData> areaItemInfos=new List<AreaItemData>();
        /// <summary>
        /// Cut rows in table order; GetChopDataByTypeAndTimes scans the whole list on every call.
        /// </summary>
        public List<MergeForestChopData> ChopDatas=new List<MergeForestChopData>();
        //贴图数据
        public readonly Dictionary<int,MergeForestSpriteData> SpriteDatas=new Dictionary<int, MergeForestSpriteData>();
        /// <summary>
        /// Item ids in insertion order; duplicates are kept, so the same id can appear many times,
        /// and this list is saved by both serializers.
        /// </summary>
        public ObservableList<int> BubbleList=new ObservableList<int>(ObserveType.Main_MergeForest);
        /// <summary>
        /// Only AddTempBubbleItem writes this list, and neither serializer includes it, so its
        /// contents do not outlive the session.
        /// </summary>
        public List<int> TempBubbleList=new List<int>();
        #endregion

        #endregion


        #region 角色数据
        /// <summary>
        /// Table rows for the human roles; TokenChangeType finds a row by its ID field, while
        /// CheckIsOwnedHuman uses the row's position as an index into HumanOwned.
        /// </summary>
        public readonly List<TokenHumanData> TokenHumanDatas=new List<TokenHumanData>(8);
        /// <summary>
        /// Fixed at eight slots; loaders copy saved values in by position, and slots past the saved
        /// array keep their current value.
        /// </summary>
        public int[] HumanOwned = new int[8]; //0锁定，1解锁
        /// <summary>
        /// TokenChangeType compares the first not-yet-owned slot index with this value to decide
        /// when the fixed reward-id remapping applies.
        /// </summary>
        public int HumanOwnedCount=5;//默认解锁角色个数
        #endregion

        #region 免广告变量
        public float MonthTicketPerTime = 0.3f;

        public float RichSingPerTime = 0.2f;
        #endregion

        /// <summary>
        /// The json argument is not used; only the table data is loaded before the callback runs,
        /// and the callback is skipped when null.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action callback)
        {
            LoadDataFromDB(db);
            callback?.Invoke();
        }
        
        #region 临时变量
        /// <summary>
        /// Scratch state for the flood fill in DiffAreaBlock and traverseItems; both lists are
        /// cleared at the start of each DiffAreaBlock, so after a refresh this list holds the grids
        /// reached in the last big area processed.
        /// </summary>
        public List<Game.GridItem> SearchedGridList = new List<Game.GridItem>();
        private List<Game.GridItem> ProcessGridList = new List<Game.GridItem>();
        #endregion
        #region 变量事件Event
        public static readonly ClientEvent EventOnChangeLockItem = new ClientEvent();   //道具是否能锁
        public static readonly ClientEvent EventHideTips=new ClientEvent();          //移除tips
        public static readonly ClientEvent EventShowItem = new ClientEvent();        //展示道具专属图片
        public static readonly ClientEvent EventRefreshChopTipsOnLoad = new ClientEvent(); //刷新砍伐次数tips
        public static readonly ClientEvent EventOnRefreshFogArea = new ClientEvent();
        public static readonly ClientEvent EventOnRecoverFogArea = new ClientEvent();
        public static readonly ClientEvent EventOnUnlockFogArea = new ClientEvent();
        public static readonly ClientEvent EventOnUnlockArea = new ClientEvent();
        public static readonly ClientEvent VipAreaRemoveFXEvent = new ClientEvent();
        public static readonly ClientEvent EventOnChangeTokenToCoin = new ClientEvent();
        public static readonly ClientEvent EventIsCanChangeTokenToCoin = new ClientEvent(); 
        public static readonly ClientEvent EventOnRefreshHumanPutInToBuildingIcon = new ClientEvent(); 
        public static readonly ClientEvent EventOnBeginDragItem = new ClientEvent();
        public static readonly ClientEvent EventOnEndDragItem = new ClientEvent();
        /// <summary>
        /// Starts empty; entries keyed by item type must be added elsewhere before they can be
        /// looked up.
        /// </summary>
        public static readonly Dictionary<MergeForestItemType,ClientEvent> EventOnRefreshWoodPutInToBuildingIcon = new  Dictionary<MergeForestItemType, ClientEvent>();

        public static readonly ClientEvent EventOnShowFastWorkerBuild = new ClientEvent();
        public static readonly ClientEvent EventOnBuyHighPassTicket = new ClientEvent();
        public static readonly ClientEvent EventOnOpenMondthReduceBuildTime = new ClientEvent();
        public static readonly ClientEvent EventOnRenewGrid = new ClientEvent();
        public static readonly ClientEvent EventOnRestoreGrid = new ClientEvent();
        
        public static readonly ClientEvent EventHideHintArrow = new ClientEvent(); //展示提示箭头
        public static readonly ClientEvent EventChangeScene = new ClientEvent(); //场景切换
        
        public static readonly ClientEvent EventOnMergeWorldTree=new ClientEvent();  //合成世界树
        public static readonly ClientEvent EventOnWorldTreeActivityEnd=new ClientEvent();  //世界树养成结算
        public static readonly ClientEvent EventOnWorldTreeSettle=new ClientEvent();  //世界树结算
        public static readonly ClientEvent EventOnUpgradeWorldTree=new ClientEvent();  //升级世界树
        
        public static readonly ClientEvent EventOnWorldTreeMap=new ClientEvent();  //世界树到达地图事件
        #endregion
        
        #region 加载数据库数据
        /// <summary>
        /// Reads each table to its end in a fixed order, appending to collections that are never
        /// cleared, so a second call would add every row again.
        /// </summary>
        void LoadDataFromDB(JsonLiteDB db)
        {
            //加载纹理数据
            var sundries = db["GoodsMap"].GetReader();
            while (sundries.Read())
            {
                SundriesData sundriesData = new SundriesData(sundries);
                SundriesDataMap.Add(sundriesData);
            }

            // Item keys join the item type's text and the level, for example type X at level 3
            // becomes "X_3"; GetItemDataFromMap rebuilds keys the same way.
            string key = "";
            //加载道具数据
            var itemReader = db["MergeItem"].GetReader();
            while (itemReader.Read())
            {
                var data = new MergeForestItemData(itemReader);
                key = data.itemType + "_" + data.level;
                // When two rows share a type and level, the first row is kept, and both ids then
                // map to that first row's key, so lookups by the second id return the first row's
                // data.
                if (!ItemDatas.ContainsKey(key))
                {
                    ItemDatas.Add(key,data);
                }
                // Dictionary.Add throws if an item id appears twice in the table.
                ItemDataByIdMap.Add(data.id,key);   
            }

            //加载砍伐数据
            var cut = db["CutAct"].GetReader();
            while (cut.Read())
            {
                ChopDatas.Add(new MergeForestChopData(cut));
            }
            
            //加载人物是否解锁信息数据
            var humanData = db["HumanData"].GetReader();
            while (humanData.Read())
            {
                TokenHumanDatas.Add(new TokenHumanData(humanData));
            }
            
            //加载贴图
            var spriteReader=db["ResSprite"].GetReader();
            while (spriteReader.Read())
            {
                var data=new MergeForestSpriteData(spriteReader);
                // Only the first row for each sprite ID is kept; later rows with the same ID are
                // ignored.
                if (!SpriteDatas.ContainsKey(data.ID))
                {
                    SpriteDatas.Add(data.ID,data);
                }
               
            }
            
            //加载区域信息
            var areaReader=db["MapLockCond"].GetReader();
            while (areaReader.Read())
            {
                // Table order matters: LoadSaveData appends areas to allLockArea in this order,
                // and GetAreaDataByAreaType returns the first row that matches.
                var data=new AreaItemData(areaReader);
                areaItemInfos.Add(data);
            }
        }
        #endregion
        
        #region 存档数据相关
        //存档数据Json
        public void InitJson(JObject json)
        {
            //获取并赋值成长点的JsonData数据
            foreach(var data in json["Grids"].OptObject())
            {
                // Each value under "Grids" is one grid record; the dictionary key comes from the
                // record's own Index, and a later record with an Index already present is dropped.
                var gridInfo = new Game.GridInfo();
                gridInfo.InitData(data.OptObject());
                if (!GridInfoDict.ContainsKey(gridInfo.Index))
                {
                    GridInfoDict.Add(gridInfo.Index, gridInfo); 
                }
            }
            foreach(var data in json["Items"].OptArray())
            {
                var gameItemInfos = new Game.GameItemInfo();
                gameItemInfos.InitData(data.OptObject());
                // An item is added only when neither the same object nor its UID is already
                // present, so later saved entries with a repeated UID are discarded.
                if (!GameItemInfoDict.ContainsValue(gameItemInfos) && !GameItemInfoDict.ContainsKey(gameItemInfos.UID))
                {
                    GameItemInfoDict.Add(gameItemInfos.UID, gameItemInfos);   
                }
            }

            // A missing or non-integer value reads as 0, which means false; the assignment goes
            // through the property, so it also updates the save time.
            IsHaveWorldTree = json["HWorldTree"].OptInt(default) == 1;
            
            // Both helpers append to the existing lists instead of replacing them, so loading a
            // second save merges the areas and bubbles of both.
            LoadGridAreaData(json);
            LoadBubbleListArrData(json);

            // Values are copied by position into HumanOwned; a shorter saved array leaves the
            // remaining slots unchanged.
            var humanOwned = json["HumanOwned"].OptArray();
            for (int i = 0; i < humanOwned.Count; i++)
            {
                HumanOwned[i] = humanOwned[i].OptInt(default);
            }
        }


        //存档数据Pb
        public void InitProtobuf(ByteString msg)
        {
            // With a null payload the message keeps its defaults, so no grids, items or areas are
            // added and IsHaveWorldTree becomes false.
            var data = new Auth.PbMergeForestGame();
            if (msg != null)
            {
                data.MergeFrom(msg);
            }
            
            if (data.Grids != null)
            {
                // The map's keys are not used; each grid is stored under the Index carried inside
                // its value, with the first occurrence winning, as in InitJson.
                foreach (var item in data.Grids)
                {
                    var gridInfo = new Game.GridInfo();
                    gridInfo.InitProtobuf(item.Value);
                    if (!GridInfoDict.ContainsKey(gridInfo.Index))
                    {
                        GridInfoDict.Add(gridInfo.Index, gridInfo);
                    }
                }
            }

            if (data.Items!=null)
            {
                foreach (var item in data.Items)
                {
                    var gameItemInfos = new Game.GameItemInfo();
                    gameItemInfos.InitProtobuf(item);
                    if (!GameItemInfoDict.ContainsValue(gameItemInfos)  && !GameItemInfoDict.ContainsKey(gameItemInfos.UID))
                    {
                        GameItemInfoDict.Add(gameItemInfos.UID, gameItemInfos);
                    }
                }
            }
            
            // Goes through the property, so loading a protobuf save also updates the local upload
            // time.
            IsHaveWorldTree = data.IsHaveWorldTree;
            LoadGridAreaData(data);
            LoadBubbleListArrData(data);
            var humanOwned = data.HumanOwned;
            if (data.HumanOwned != null)
            {
                for (int i = 0; i < humanOwned.Count; i++)
                {
                    HumanOwned[i] = humanOwned[i];
                }
            }
        }
        #endregion

        #region 加载存档数据

        public void InitGame()
        {
            // Must follow InitJson or InitProtobuf and needs GameManager.AllGridItems to exist,
            // since it pairs each grid object with a saved GridInfo.
            LoadSaveData();
        }
        void LoadSaveData()
        {
           
           //加载格子数据
            for (int i = 0; i < Singleton<Game.GameManager>.Ins.AllGridItems.Count; i++)   
            {
                // Assumes the grid's list position equals its GridInfo index; grids with no saved
                // record get a default GridInfo that is also stored, so afterwards GridInfoDict
                // has an entry for every grid position.
                if (GridInfoDict.ContainsKey(i))
                {
                    Singleton<Game.GameManager>.Ins.AllGridItems[i].LoadData(GridInfoDict[i]);
                }
                else
                {
                    var gridInfo = new Game.GridInfo(i);
                    GridInfoDict.Add(i,gridInfo);
                    Singleton<Game.GameManager>.Ins.AllGridItems[i].LoadData(gridInfo);
                }
            }
           
            //加载道具数据
            LoadItemData();
            
            //添加起始与之关联的状态
            foreach (var gridItem in Singleton<Game.GameManager>.Ins.AllGridItems)
            {
                // A grid whose tempItemId has no match in ItemUIDMaps keeps its current
                // CurrentItem.
                if (Singleton<Game.GameManager>.Ins.ItemUIDMaps.TryGetValue(gridItem.gridInfo.tempItemId, out var value))
                {
                    gridItem.gridInfo.CurrentItem = value;
                }
            }
            
            //添加起始锁住区域
            for (int i = 0; i < areaItemInfos.Count; i++)
            {
                // Table areas found in neither allUnlockArea nor allLockArea are appended to
                // allLockArea in table order, so a save with no area lists ends with every table
                // area locked.
                var data = areaItemInfos[i];
                if (!allUnlockArea.Contains(data.areaType)&&!allLockArea.Contains(data.areaType))
                {
                    allLockArea.Add(data.areaType);
                }
            }
        }

      
        #region 道具数据

        private void LoadItemData()
        {
            // Collects exactly-typed Nutrients goods so they can be converted only after every
            // item has been spawned.
            var list = new List<Game.Nutrients>();
            foreach (var itemInfos in GameItemInfoDict)
            {
                // Only items placed on a known grid that is not area-locked are loaded; the
                // serializers use the same grid test, so items outside it are not written back
                // either.
                if (itemInfos.Value.nowIndex >= 0 && GridInfoDict.ContainsKey(itemInfos.Value.nowIndex) && !GridInfoDict[itemInfos.Value.nowIndex].IsAreaLock)
                {
                    //赋值道具数据
                    var currentLevel = itemInfos.Value.Level;
                    // A level of -1 and the Token_Normal type are skipped before the table lookup,
                    // so no object is spawned for them.
                    if (currentLevel==-1)
                    {
                        continue;
                    }
                    var itemType = itemInfos.Value.Type;
                    if (itemType == MergeForestItemType.Token_Normal)
                    {
                        continue;
                    }

                    var itemData = Client.Ins.MergeForest.GetItemDataFromMap(currentLevel, itemType);
                    // An item with no table entry is skipped, and loading goes on with the rest.
                    if (itemData == null)
                    {
                        Debug.LogError("初始化失败，加载不到对应数据");
                        continue;
                    }

                    // The prefab is chosen by the table row's shape and taken from the object pool
                    // at itemSpawnPos; the three calls that follow apply the saved record first,
                    // then the table row, then the goods' post-load step, in that order.
                    Singleton<Game.GameManager>.Ins.LoadPrefabByShape(itemData.shape, out var loadPrefab);
                    var itemCo = Singleton<Game.GameManager>.Ins.ObjectPool.Spawn(loadPrefab,
                        Singleton<Game.GameManager>.Ins.itemSpawnPos.position).GetComponent<Game.Item>();
                    itemCo.LoadData(itemInfos.Value);
                    itemCo.InitForLoadData(itemData);
                    itemCo.goods.AfterItemLoadData();

                    //指定对应格子
                    //给起始已有的道具，添加上关联道具，解决物品显示的初始化问题
                    if (itemCo.goods.GetType() == typeof(Game.Nutrients))
                    {
                        list.Add((Game.Nutrients)itemCo.goods);
                    }
                }
            }
            //先将所有objNutrients转换成coin
            foreach (var i in list)
            {
                // Converting only after the spawn loop means every item exists before any
                // conversion happens.
                i.ChangeToCoin();
            }
            //再遍历所有物体（不包含容器）,这样得到物体一定是coin或不是营养物
            foreach (var item in Singleton<Game.GameManager>.Ins.ItemUIDMaps.Values)
            {
                // Rebuilds neighbour links from the saved UIDs; UIDs that match no spawned item
                // are skipped.
                foreach (var otherUid in item.gameItemInfo.otherItemUIds)
                {
                    if (Singleton<Game.GameManager>.Ins.ItemUIDMaps.TryGetValue(otherUid, out var value))
                    {
                        item.aroundItems.Add(value);
                    }
                }
            }
        }

        #endregion
      
        #region 格子数据

        /// <summary>
        /// Each list is appended without duplicates; non-integer entries read as 0 and are cast to
        /// that GridArea value.
        /// </summary>
        void LoadGridAreaData(JObject info)
        {
            var lockArray = info["lockAreas"].OptArray();
            foreach (var lockArea in lockArray)
            {
                if (!allLockArea.Contains((GridArea)lockArea.OptInt(default)))
                {
                    allLockArea.Add((GridArea)lockArea.OptInt(default)); 
                }
            }

            var unLockArray = info["unlockAreas"].OptArray();
            foreach (var unlockArea in unLockArray)
            {
                if (!allUnlockArea.Contains((GridArea)unlockArea.OptInt(default)))
                {
                    allUnlockArea.Add((GridArea)unlockArea.OptInt(default));   
                }
            }

            var unLockFogArray = info["unlockFogAreas"].OptArray();
            foreach (var unlockFogArea in unLockFogArray)
            {
                if (!allUnlockFogArea.Contains((GridArea)unlockFogArea.OptInt(default)))
                {
                    allUnlockFogArea.Add((GridArea)unlockFogArea.OptInt(default)); 
                }
            }
            
            //检查可解锁区是否存在，解决可解锁区却不显示的情况
            foreach (var data in allUnlockFogArea)
            {
                // Afterwards no area is in both allUnlockFogArea and allLockArea; allUnlockArea is
                // not checked against either list.
                this.allLockArea.Remove(data);
            }
            
        }

        /// <summary>
        /// Same merge as the JSON overload, reading the three repeated protobuf fields.
        /// </summary>
        void LoadGridAreaData(Auth.PbMergeForestGame pb)
        {
            if (pb.LockAreas != null)
            {
                for (int i = 0; i < pb.LockAreas.Count; i++)
                {
                    if (!allLockArea.Contains((GridArea)pb.LockAreas[i]))
                    {
                        allLockArea.Add((GridArea)pb.LockAreas[i]); //Lock区
                    }
                }
            }

            if (pb.UnlockAreas != null)
            {
                for (int i = 0; i < pb.UnlockAreas.Count; i++)
                {
                    if (!allUnlockArea.Contains((GridArea)pb.UnlockAreas[i]))
                    {
                        allUnlockArea.Add((GridArea)pb.UnlockAreas[i]); //Unlock区
                    }
                }
            }
        
            if (pb.UnlockFogAreas != null)
            {
                for (int i = 0; i < pb.UnlockFogAreas.Count; i++)
                {
                    if (!allUnlockFogArea.Contains((GridArea)pb.UnlockFogAreas[i]))
                    { 
                        allUnlockFogArea.Add((GridArea)pb.UnlockFogAreas[i]); //UnlockFog区
                    }
                }
            }

            //检查可解锁区是否存在，解决可解锁区却不显示的情况
            foreach (var data in allUnlockFogArea)
            {
                this.allLockArea.Remove(data);
            }
        }
        #endregion
        #region 泡泡表
        void LoadBubbleListArrData(JObject info)
        {
            // This local shadows the field, which is why the add below has to go through
            // this.BubbleList; duplicate ids are kept.
            var BubbleList = info["BubbleList"].OptArray();
            foreach (var BubbleData in BubbleList)
            {
                this.BubbleList.Add((int)BubbleData);
            }
        }

        void LoadBubbleListArrData(Auth.PbMergeForestGame pb)
        {
            // Values are appended in saved order without any duplicate check, matching the JSON
            // overload.
            if (pb.BubbleList != null)
            {
                for (int i = 0; i < pb.BubbleList.Count; i++)
                {
                    BubbleList.Add(pb.BubbleList[i]);
                }
            }
        }
        #endregion

        #endregion
        #region 数据获取

        
        //获取砍伐数据
        public MergeForestChopData GetChopDataByTypeAndTimes(ResourceType type, int times)
        {
            // Returns the row of the given type whose cutTimes equals times + 1; if none matches,
            // it returns the row with the highest cutTimes of that type, and null if the type has
            // no rows. With rows 1, 2 and 3, times 1 gives row 2 and times 5 gives row 3.
            MergeForestChopData maxCutTimes = null;
            foreach (var data in ChopDatas)
            {
                if (data.type == (int)type)
                {
                    if (data.cutTimes == times + 1)
                    {
                        return data;
                    }
                    
                    // The strict comparison keeps the first row when several share the highest
                    // cutTimes.
                    if (maxCutTimes == null || maxCutTimes.cutTimes < data.cutTimes)
                    {
                        maxCutTimes = data;
                    }
                }
            }

            return maxCutTimes;
        }

        //根据等级，类型获取合成数据
        public MergeForestItemData GetItemDataFromMap(int currentLevel,MergeForestItemType itemType)
        {

            // Rebuilds the same "type_level" key that LoadDataFromDB stored and returns null when
            // the pair is not in the table.
            if (!ItemDatas.TryGetValue(itemType + "_" + currentLevel, out var itemData))
            {
                return null;
            }
            return itemData;
        }

        //根据类型获取合成数据
        public List<MergeForestItemData> GetItemDataFromMap(MergeForestItemType Types)
        {
            // Returns null rather than an empty list when no row matches, and keeps only the first
            // row per type and level, in dictionary enumeration order.
            var list = new List<MergeForestItemData>();
            foreach (var itemData in ItemDatas.Values)
            {
            
                if (itemData.itemType == Types)
                {
                    list.Add(itemData); 
                }
            }

            if (list.Count == 0)
            {
                return null;
            }
            return list;
        }

        //根据传入一堆类型。获取==该堆类型的合成数据
        public List<MergeForestItemData> GetItemDataFromMap(params MergeForestItemType[] Types)
        {
            // The break adds each row at most once even if a type is passed twice; a call with a
            // single type argument resolves to the non-params overload.
            var list = new List<MergeForestItemData>();
            foreach (var itemData in ItemDatas.Values)
            {
                for (int i = 0; i < Types.Length; i++)
                {
                    if (itemData.itemType == Types[i])
                    {
                        list.Add(itemData); 
                        break;
                    }
                }
            }

            if (list.Count == 0)
            {
                return null;
            }
            return list;
        }
        //根据ID获取合成数据的key
        public string GetItemDataForID(int id)
        {
            // Resolves a table id to its ItemDatas key; ids not in the map come back as an empty
            // string.
            if (!ItemDataByIdMap.TryGetValue(id, out var itemDataKey))
            {
                return "";
            }

            return itemDataKey;
        }
        //根据ID获取合成数据
        public MergeForestItemData GetItemDataForStr(int id)
        {
            // Unknown ids give null, because the key returned for them is never a stored key.
            if (!ItemDatas.TryGetValue(this.GetItemDataForID(id), out var itemData))
            {
                return null;
            }

            return itemData;
        }
        
        //根据Id获取对应的类型
        public MergeForestItemType GetItemType(int id)
        {
            // Unknown ids report MergeForestItemType.None, which the IsBox, IsRoleBox and IsFruit
            // checks all treat as false.
            if (!ItemDatas.TryGetValue(this.GetItemDataForID(id), out var itemData))
            {
                return MergeForestItemType.None;
            }

            return itemData.itemType;
        }
        
        //是否是道具
        public bool IsItem(int id)
        {
            // Only checks whether the id is in the table's id map; it does not check the item
            // type.
            if (!ItemDataByIdMap.TryGetValue(id, out var itemKey))
            { 
                return false;
            }

            return true;
        }
        
        //是否是宝箱
        public bool IsBox(int id)
        {
            // Ten box types count here; IsRoleBox accepts only four of them.
            var isBox = false;
            var itemType = GetItemType(id);
            switch (itemType)
            {
                case MergeForestItemType.Box_Normal:
                case MergeForestItemType.Box_Green:
                case MergeForestItemType.Box_Blue:
                case MergeForestItemType.Box_Purple:
                case MergeForestItemType.Box_Gift:
                case MergeForestItemType.Box_Gift_Big:
                case MergeForestItemType.Box_Or:
                case MergeForestItemType.Box_Master:
                case MergeForestItemType.Box_Super_Hero_Fire:
                case MergeForestItemType.Box_Super_Hero_Water:
                    isBox = true;
                    break;
            }
            return isBox;
        }
        
        //是否是人物宝箱
        public bool IsRoleBox(int id)
        {
            // Accepts only the role-box subset of the types listed in IsBox.
            var isBox = false;
            var itemType = GetItemType(id);
            switch (itemType)
            {
                case MergeForestItemType.Box_Or:
                case MergeForestItemType.Box_Master:
                case MergeForestItemType.Box_Super_Hero_Fire:
                case MergeForestItemType.Box_Super_Hero_Water:
                    isBox = true;
                    break;
            }
            return isBox;
        }
        
        //是否是水果
        public bool IsFruit(int id)
        {
            // Five fruit types count; any other type, or an unknown id, returns false.
            var isFruit = false;
            var itemType = GetItemType(id);
            switch (itemType)
            {
                case MergeForestItemType.Fruit_Apple:
                case MergeForestItemType.Fruit_Carambola:
                case MergeForestItemType.Fruit_Cherry:
                case MergeForestItemType.Fruit_Orange:
                case MergeForestItemType.Fruit_Peach:
                    isFruit = true;
                    break;
            }
            return isFruit;
        }
        
        //根据Uid获取对应的数据
        public MergeForestItemData GetItemDataFromIdMap(int id)
        {
            // Gives the same result as GetItemDataForStr, but does the two lookups directly and
            // returns null at either miss.
            if (ItemDataByIdMap.TryGetValue(id , out var itemDataKey))
            {
                if (ItemDatas.TryGetValue(itemDataKey, out var itemData))
                {
                    return itemData;
                }
            }
            return null;
        }

        
        //根据贴图ID获取对应贴图名字
        public MergeForestSpriteData GetSpriteNameForID(int id)
        {
            // Returns the whole sprite record rather than a name string, or null when the ID was
            // not in the ResSprite table.
            if (SpriteDatas.TryGetValue(id, out var sprName))
            { 
                return sprName;
            }
            return null;
        }
        
        /// <summary>
        /// Maps a reward id to a role-token item id. Unknown ids fall back to a fixed id. Types
        /// outside the Token_Normal to Token_Fruit span in enum order are returned unchanged.
        /// Otherwise the first unowned role slot picks the token type and the level is clamped to
        /// that type's maxLevel - 1. For example, HumanOwned starting 1,1,0 gives index 2; a
        /// level-6 reward with a token maxLevel of 5 returns the level-4 token id.
        /// </summary>
        public int TokenChangeType(int rewardId)
        {
            var itemData = GetItemDataFromIdMap(rewardId);
            if (itemData == null)
            {
                return 100101; // 默认值
            }
            // && binds tighter than ||, so this reads as: below Token_Normal, or above
            // Token_Fruit.
            if (itemData.itemType < MergeForestItemType.Token_Normal ||
                itemData.itemType > MergeForestItemType.Token_Fruit &&
                itemData.itemType != MergeForestItemType.Token_Normal)
            {
                return rewardId;
            }
            var index = 0;

            // Ends at the first unowned slot; when all eight slots are owned, index stays at the
            // last position, 7, rather than -1 as GetUnlockHumanIndex would give.
            for (int i = 0; i < HumanOwned.Length; i++)
            {
                index = i;
                if (HumanOwned[i] == 0)
                {
                    break;
                }
            }

            var level = itemData.level;

            // Only when that slot index is at or beyond HumanOwnedCount are the four listed reward
            // ids swapped for fixed ids; other reward ids go on to the token mapping below.
            if (index >= HumanOwnedCount)
            {
                switch (rewardId)
                {
                    case 809901: return 150101;
                    case 809902: return 160101;
                    case 809903: return 160102;
                    case 809904: return 160103;
                    
                }
            }

            int tokenId = GetTokenIdForPetId(index);

            if (tokenId != -1)
            {
                // Uses the level-1 row of the token type to read maxLevel, so the result never
                // goes above maxLevel - 1.
                int lastLevel = GetItemDataFromMap(1, (MergeForestItemType)tokenId).maxLevel - 1;
                if (level > lastLevel)
                {
                    level = lastLevel;
                }
                return GetItemDataFromMap(level, (MergeForestItemType)tokenId).id;
            }

            return 100101; // 默认值
        }

        /// <summary>
        /// Matches the row's ID field, not its position, against the human slot index, and returns
        /// -1 when no row matches.
        /// </summary>
        private int GetTokenIdForPetId(int index)
        {
            for (int i = 0; i < TokenHumanDatas.Count; i++)
            {
                if (TokenHumanDatas[i].ID == index)
                {
                    return TokenHumanDatas[i].tokenID;
                }
            }

            return -1;
        }
        //根据ItemID获取到对应的HumanData
        public TokenHumanData GetHumanDataByItemID(int ItemID)
        {
            // Matches on HumanID; logs an error and returns null when no row matches.
            for (var i = 0; i < TokenHumanDatas.Count; i++)
            {
                if (TokenHumanDatas[i].HumanID == ItemID)
                {
                    return TokenHumanDatas[i];
                }
            }
            Debug.LogError("没找到角色信息");
            return null;
        }
        //根据区域Type获取对应的数据
        public AreaItemData GetAreaDataByAreaType(GridArea targetArea)
        {
            // An area still in the fog list returns null even if the table has a row for it;
            // otherwise the first table row for that area is returned.
            if (this.allUnlockFogArea.Contains(targetArea))//含有迷雾说明没有解锁
            {
                return null;
            }

            foreach (var itemData in areaItemInfos)
            {
             
                if (itemData.areaType == targetArea)
                {
                    return itemData;
                }
            }

            return null;
        }
        #region 等级紧缩加的东西
        //添加泡泡
        public void AddBubbleItemList(List<int> itemList)
        {
            // Appends in list order without a duplicate check.
            for (var i = 0; i < itemList.Count; i++)
            {
                this.BubbleList.Add(itemList[i]);
            }
        }
        //添加泡泡
        public void AddBubbleItem(int id, int amount = 1)
        {
            // Adds the id amount times; an amount of zero or less adds nothing.
            for (var i = 0; i < amount; i++)
            {
                this.BubbleList.Add(id);
            }
        }

        public void AddTempBubbleItem(int id)
        {
            TempBubbleList.Add(id);
        }
        #endregion



        /// <summary>
        /// 检查进入到对应地图，是否需要刷新盲目的事件
        /// </summary>
        public void RefreshBlockGridLockState(int mapID = -1)
        {
            // -1 refreshes all four big areas. Otherwise map ids up to 10 select the first, 11 to
            // 15 the second, 16 to 19 the third and 20 to 25 the fourth; higher ids refresh no
            // area, but the empty-grid pass and the later calls still run.
            if (mapID == -1)
            {
                DiffAreaBlock(AreaBigType.FirstArea);
                DiffAreaBlock(AreaBigType.SecondArea);
                DiffAreaBlock(AreaBigType.ThirdArea);
                DiffAreaBlock(AreaBigType.ForthArea);
            }
            else if (mapID <= 10)
            {
                DiffAreaBlock(AreaBigType.FirstArea);
            }
            else if (mapID <= 15)
            {
                DiffAreaBlock(AreaBigType.SecondArea);
            }
            else if (mapID <= 19)
            {
                DiffAreaBlock(AreaBigType.ThirdArea);
            }
            else if (mapID <= 25)
            {
                DiffAreaBlock(AreaBigType.ForthArea);
            }

            // A grid counts as empty only when it has no item, is not fog-locked and is not
            // blocked; EmptyGrids is kept in step, keyed and valued by the grid index.
            foreach (var grid in Singleton<Game.GameManager>.Ins.AllGridItems)
            {
                if (grid.gridInfo.CurrentItem == null &&
                    !grid.gridInfo.IsFogLock && !grid.IsBlock)
                {
                    grid.gridInfo.IsEmpty = true;
                    if (!Singleton<Game.GameManager>.Ins.EmptyGrids.ContainsKey(grid.gridInfo.Index))
                    {
                        Singleton<Game.GameManager>.Ins.EmptyGrids.Add(grid.gridInfo.Index,grid.gridInfo.Index);    
                    }
                }
                else
                {
                    if (Singleton<Game.GameManager>.Ins.EmptyGrids.ContainsKey(grid.gridInfo.Index))
                    {
                        Singleton<Game.GameManager>.Ins.EmptyGrids.Remove(grid.gridInfo.Index);    
                    }
                    grid.gridInfo.IsEmpty = false;
                }
            }
            
            // These calls run after the empty-grid pass, in this order, and with -1 they receive
            // -1, which CheckTaskInUnLockMapItem casts to a GridArea.
            JudgeMinerageDep(mapID);
            Client.Ins.Book.RemoveBlockItems(mapID);
            CheckTaskInUnLockMapItem(mapID);
            FreeDecorationGuiding();
        }
        
        //遍历
        private void traverseItems(Game.GridItem curGrid)
        {
            // Depth-first recursion over neighbour indices, skipping grids already searched,
            // fog-locked grids and non-grid cells. An obstacle grid is recorded, so it will be
            // unblocked, but the search does not continue past it.
            foreach (var aroundGrid in curGrid.aroundGrids)
            {
                var nearByGrid = Singleton<Game.GameManager>.Ins.AllGridItems[aroundGrid];
                if (SearchedGridList.Contains(nearByGrid)||nearByGrid.gridInfo.IsFogLock||!nearByGrid.gridInfo.IsGrid)
                {
                    continue;
                }
                this.SearchedGridList.Add(nearByGrid);
                if (nearByGrid.gridInfo.IsGrid)
                {
                    this.ProcessGridList.Add(nearByGrid);
                }
                if (nearByGrid.gridInfo.CurrentItem != null && nearByGrid.gridInfo.CurrentItem.goods.IsObstacle())
                {
                    continue;
                }
                traverseItems(nearByGrid);
            }
        }

        //对比区域盲目
        private void DiffAreaBlock(AreaBigType areaBigType)
        {   
            // First marks every open grid of the big area as blocked, then flood-fills from the
            // start grid and unblocks what it reaches. If the fill holds one grid or none, for
            // example an isolated start grid, the whole area stays blocked, including the start
            // grid.
            var allGrids = GetBigAreaGridItems(areaBigType);
            foreach (var gridItem in allGrids)
            {
                if (!gridItem.gridInfo.IsFogLock && gridItem.gridInfo.IsGrid)
                {
                    gridItem.IsBlock = true;
                }
            }

            // Computed after the blocking pass above, so the IsBlock checks made while picking the
            // start see the area's open grids as blocked.
            var firstGridIndex = GetFirstGridIndex(areaBigType);

            SearchedGridList.Clear();
            this.ProcessGridList.Clear();
            // The start grid is seeded only if it lies inside this big area; otherwise nothing is
            // reached and the area stays blocked.
            foreach (var gridItem in allGrids)
            {
                if (gridItem.gridInfo.Index == firstGridIndex)
                {
                    ProcessGridList.Add(gridItem);
                    traverseItems(gridItem);
                }
            }

            //处理获取的grid的 isBlock
            if (ProcessGridList.Count <= 1)
            {
                return;
            }
            // Each reached grid is unblocked and then checked for role-token tips.
            foreach (var grid in ProcessGridList)
            {
                grid.IsBlock = false;
                UpHadRoleTips(grid);
            }
        }

        /// <summary>
        /// Selects grids by comparing GridArea values: up to Area10, Area11 to 15, Area16 to 19 and
        /// Area20 to 25; areas above Area25 belong to none of the four.
        /// </summary>
        private List<Game.GridItem> GetBigAreaGridItems(AreaBigType areaBigType)
        {
            var list = new List<Game.GridItem>();
            switch (areaBigType)
            {
                case AreaBigType.FirstArea:
                    foreach (var gridItem in Singleton<Game.GameManager>.Ins.AllGridItems)
                    {
                        if (gridItem.gridInfo.Area <= GridArea.Area10)
                        {
                            list.Add(gridItem);
                        }
                    }
                    break;
                case AreaBigType.SecondArea:
                    foreach (var gridItem in Singleton<Game.GameManager>.Ins.AllGridItems)
                    {
                        if (gridItem.gridInfo.Area >= GridArea.Area11 && gridItem.gridInfo.Area <= GridArea.Area15)
                        {
                            list.Add(gridItem);
                        }
                    }
                    break;
                case AreaBigType.ThirdArea:
                    foreach (var gridItem in Singleton<Game.GameManager>.Ins.AllGridItems)
                    {
                        if (gridItem.gridInfo.Area >= GridArea.Area16 && gridItem.gridInfo.Area <= GridArea.Area19)
                        {
                            list.Add(gridItem);
                        }
                    }
                    break;
                case AreaBigType.ForthArea:
                    foreach (var gridItem in Singleton<Game.GameManager>.Ins.AllGridItems)
                    {
                        if (gridItem.gridInfo.Area >= GridArea.Area20 && gridItem.gridInfo.Area <=GridArea.Area25)
                        {
                            list.Add(gridItem);
                        }
                    }
                    break;
            }
            return list;
        }

        /// <summary>
        /// Each big area has a fixed default start grid index; the overload below decides whether
        /// to use it or a start taken from the fog-unlocked areas.
        /// </summary>
        private int GetFirstGridIndex(AreaBigType areaBigType)
        {
            var newUnLockFogAreas=GetDropSureArea(areaBigType);
            var first=0;
            switch (areaBigType)
            {
                case AreaBigType.FirstArea:
                    first=GetFirstGridIndex(newUnLockFogAreas,AreaBigType.FirstArea,738);
                    break;
                case AreaBigType.SecondArea:
                    first=GetFirstGridIndex(newUnLockFogAreas,AreaBigType.SecondArea,558);
                    break;
                case AreaBigType.ThirdArea:
                    first=GetFirstGridIndex(newUnLockFogAreas,AreaBigType.ThirdArea,1861);
                    break;
                case AreaBigType.ForthArea:
                    first=GetFirstGridIndex(newUnLockFogAreas,AreaBigType.ForthArea, 2261);
                    break;
            }
           return first;
        }
        
        /// <summary>
        /// The computed start is used only when at least two fog-unlocked areas fall in this big
        /// area and Client.IsInited is false; otherwise the fixed default is returned.
        /// </summary>
        private int GetFirstGridIndex(List<GridArea> newUnLockFogAreas,AreaBigType areaBigType,int first)
        {
            var gridIndex = 0;
            if (newUnLockFogAreas.Count >= 2&&!Client.IsInited)
            {
                gridIndex=GetFastFirstIndex(newUnLockFogAreas, areaBigType);
            }
            else
            {
                gridIndex = first;
            }

            return gridIndex;
        }

        /// <summary>
        /// Picks one fog-unlocked area by position and returns the FirstGridIndex from its
        /// MapLockCond data.
        /// </summary>
        private int GetFastFirstIndex(List<GridArea> newUnLockFogAreas, AreaBigType areaBigType)
        {
            var lastOne=GetMapHadNoGeryGrid(areaBigType);
            Client.Ins.MapLockCond.MapLockCondData.TryGetValue((int)newUnLockFogAreas[lastOne], out var dicLastData);
            return dicLastData.FirstGridIndex;
        }
        
        /// <summary>
        /// Filters allUnlockFogArea with the same ranges as GetBigAreaGridItems, keeping the list's
        /// order.
        /// </summary>
        private List<GridArea>  GetDropSureArea(AreaBigType areaBigType)
        {
            var list = new List<GridArea>();
            switch (areaBigType)
            {
                case AreaBigType.FirstArea:
                    foreach (var itemData in allUnlockFogArea)
                    {
                        if (itemData <= GridArea.Area10)
                        {
                            list.Add(itemData);
                        }
                    }
                    break;
                case AreaBigType.SecondArea:
                    foreach (var itemData in allUnlockFogArea)
                    {
                        if (itemData >= GridArea.Area11 && itemData <= GridArea.Area15)
                        {
                            list.Add(itemData);
                        }
                    }
                    break;
                case AreaBigType.ThirdArea:
                    foreach (var itemData in allUnlockFogArea)
                    {
                        if (itemData >= GridArea.Area16 && itemData <= GridArea.Area19)
                        {
                            list.Add(itemData);
                        }
                    }
                    break;
                case AreaBigType.ForthArea:
                    foreach (var itemData in allUnlockFogArea)
                    {
                        if (itemData >= GridArea.Area20 && itemData <=GridArea.Area25)
                        {
                            list.Add(itemData);
                        }
                    }
                    break;
            }
            return list;
        }
        
        /// <summary>
        /// Scans from the second-to-last entry back to the first and returns the first position
        /// whose area has no blocked sundries grid; the last entry is never tested, and 0 is the
        /// fallback. With areas [A, B, C], it tests B and then A.
        /// </summary>
        private int GetMapHadNoGeryGrid(AreaBigType areaBigType)
        {
           var list= GetDropSureArea(areaBigType);
           for (var i = list.Count-2; i >= 0 ; i--)
            {
                var mapID = list[i];
                if (!GetHadItemGrid(mapID))
                {
                    return i;
                }
            }
           return 0;
        }
        
        /// <summary>
        /// True when any GoodsMap row in that area has an id above 0 and sits on a grid currently
        /// marked IsBlock.
        /// </summary>
        bool GetHadItemGrid(GridArea mapID)
        {
            var sundriesDataMap = Client.Ins.MergeForest.SundriesDataMap;

            for (int i = 0; i < sundriesDataMap.Count; i++)
            {
                if (sundriesDataMap[i].area != mapID)
                {
                    continue;
                }
                if (sundriesDataMap[i].id > 0 && Singleton<Game.GameManager>.Ins.AllGridItems[sundriesDataMap[i].gridIndex].IsBlock)
                {
                    return true;
                }
            }

            return false;
        }

        private void JudgeMinerageDep(int mapID)
        {
            // Only fog-unlocked areas below Area990 are considered; with -1, the last of these in
            // list order is used, or 0 when there are none.
            var areas=GetDropVipArea();
          
            var lastUnLock=0;
            if (areas.Count >= 1)
            {
                 lastUnLock=(int)areas[areas.Count-1];
            }
            else
            {
                lastUnLock = 0;
            }
            var  unlockMapId=mapID==-1?lastUnLock:mapID;
            MineralDepMoudle.UnLockGridEvent?.Trigger(unlockMapId);
        }

        private void FreeDecorationGuiding()
        {
            // Enqueues the guide dialog whenever the guide is neither finished nor active, Area4
            // is fog-unlocked and the checked grid is not blocked; this method keeps no record of
            // having enqueued it.
            if (!Client.Ins.Guide.Guide9.IsEnd && !Client.Ins.Guide.Guide9.IsActive &&Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area4) && !Singleton<Game.GameManager>.Ins.AllGridItems[384].IsBlock)
            {
                Debug.Log("自由装饰物解除置灰！");
                Client.Ins.DialogQueue.Enqueue(
                    () => { Client.Ins.Guide.JudgeIsGuiding(8); },
                    DialogType.Guide, "自由装饰物引导");
            }
        }

        /// <summary>
        /// Returns early for grids with no item; for each of the four role slots that is owned, it
        /// passes that role's token item ids to CheckToken, indexing HumanOwned by the HumanType
        /// value.
        /// </summary>
        public void UpHadRoleTips(Game.GridItem grid)
        {
            if (grid.gridInfo == null || grid.gridInfo.CurrentItem == null)
            {
                return;
            }
            
            //小女孩判断
            if (Client.Ins.MergeForest.HumanOwned[(int) HumanType.MoPet] == 1)
            {
                //判断是否为小女孩的象征item
                List<int> roleTokens = new List<int>(){800101,800102,800103};
                CheckToken(grid, roleTokens);
            }

            //女孩判断
            if (Client.Ins.MergeForest.HumanOwned[(int) HumanType.Girl]== 1)
            {
                List<int> roleTokens = new List<int> { 800201, 800202, 800203, 800204, 800205, 800206 };
                CheckToken(grid, roleTokens);
            }

            //老妇判断
            if (Client.Ins.MergeForest.HumanOwned[(int) HumanType.OldLady]==1)
            {
                List<int> roleTokens = new List<int> { 800301, 800302, 800303, 800304, 800305, 800306, 800307 };
                CheckToken(grid, roleTokens);
            }
            
            //大叔判断
            if (Client.Ins.MergeForest.HumanOwned[(int) HumanType.OldMan]==1)
            {
                List<int> roleTokens = new List<int> { 800401, 800402, 800403, 800404, 800405, 800406, 800407 };
                CheckToken(grid, roleTokens);
            }
        }

        private void CheckToken(Game.GridItem grid, List<int> roleTokens)
        {
            // Only an item whose ID is in the list and whose goods is a HumanToken gets the
            // collect-token tip.
            if (roleTokens.Contains(grid.gridInfo.CurrentItem.gameItemInfo.ID))
            {
                var roleToken = grid.gridInfo.CurrentItem.goods as Game.HumanToken;
                if (roleToken != null)
                {
                    roleToken.AddCollectTokenTips();
                }
            }
        }

        /// <summary>
        /// Returns a new list of the fog-unlocked areas below Area990, in list order.
        /// </summary>
        private List<GridArea> GetDropVipArea()
        {
            var list = new List<GridArea>();
            foreach (var itemData in allUnlockFogArea)
            {
                if (itemData < GridArea.Area990)
                {
                    list.Add(itemData);
                }
            }
            return list;
        }
        #endregion

        #region 数据获取
        
        /// <summary>
        /// Checks only whether the object is already a value, not whether the UID is already a key.
        /// </summary>
        public void SaveGameItemInfo(int UID,Game.GameItemInfo itemGameInfo)
        {
            if (!GameItemInfoDict.ContainsValue(itemGameInfo))
            {
                GameItemInfoDict.Add(UID ,itemGameInfo);   
            }
        }

        /// <summary>
        /// Routes through the property, so the save-time update runs as well.
        /// </summary>
        public void SetIsHaveWorldTree(bool ishave)
        {
            IsHaveWorldTree = ishave;
        }
        #endregion

        #region 初始化 IModule,ICommonServerData,

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        #endregion
        
        #region ICommonServerData 方法
        /// <summary>
        /// Marks this module's data as game data for the shared server-data handling.
        /// </summary>
        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }
        //ICommonServerData接口
        public string ToJsonKey()
        {
            // Names the key under which this module's JSON value is stored.
            return "MergeForestGame";
        }
        /// <summary>
        /// Writes the same field names that InitJson reads. Grids that are area-locked or serialize
        /// to an empty object are omitted, and on load each grid's Index is taken from its record,
        /// not from the key used here.
        /// </summary>
        public JObject ToJsonValue()
        {
           JObject json = new JObject();
           
           var jsonGrid = new JObject();
           //序列化XML数据
           foreach (var grid in GridInfoDict)
           {
               if (grid.Value.IsAreaLock)
               {
                   continue;
               }
               var json3 = grid.Value.ToJson();
               if (json3.Count > 0)
               {
                   jsonGrid[grid.Value.Index] = json3;
               }
           }
           json["Grids"] = jsonGrid;
           
           //序列化通关点数据
           var lockArr = new JArray();
           foreach (var area in allLockArea)
           {
               lockArr.Add((int) area);
           }
           json["lockAreas"] = lockArr;
           var unlockArr = new JArray();
           foreach (var area in allUnlockArea)
           {
               unlockArr.Add((int) area);
           }
           json["unlockAreas"] = unlockArr;
           var unlockFogArr = new JArray();
           foreach (var area in allUnlockFogArea)
           {
               unlockFogArr.Add((int) area);
           }
           json["unlockFogAreas"] = unlockFogArr;
           
           var jsonItemsArr = new JArray();
           foreach (var itemInfos in GameItemInfoDict)
           {
             
               // Uses the same placement test as LoadItemData, so items with no grid, on an
               // unknown grid or on an area-locked grid are left out of the save.
               if (itemInfos.Value==null || itemInfos.Value.nowIndex<0 || !GridInfoDict.ContainsKey(itemInfos.Value.nowIndex) || GridInfoDict[itemInfos.Value.nowIndex].IsAreaLock)
               {
                   continue;
               }
               var json2 = itemInfos.Value.ToJson();
               jsonItemsArr.Add(json2);
           }
           //序列化道具数据
           json["Items"] = jsonItemsArr;

           // The local shadows the field; this.BubbleList is the source, and TempBubbleList is not
           // written.
           var BubbleList = new JArray();
           foreach (var id in this.BubbleList)
           {
               BubbleList.Add(id);
           }
           json["BubbleList"] = BubbleList;
           json["HumanOwned"] = new JArray(HumanOwned);
           // Stored as 1 or 0 to match the check in InitJson.
           json["HWorldTree"] = IsHaveWorldTree?1:0;
           return json;
        }

        /// <summary>
        /// Mirrors ToJsonValue, except that grids are not filtered on empty content, so every grid
        /// that is not area-locked is included.
        /// </summary>
        public IMessage ToProtobuf()
        {
           var grids = new Dictionary<int, Auth.PbGrids>();
           foreach (var grid in GridInfoDict)
           {
               if (grid.Value.IsAreaLock)
               {
                   continue;
               }
               grids[grid.Value.Index] = grid.Value.ToProtobuf();
           }
           var lockArr = new List<int>();
           foreach (var area in allLockArea)
           {
               lockArr.Add((int) area);
           }
           var unlockArr = new List<int>();
           foreach (var area in allUnlockArea)
           {
               unlockArr.Add((int) area);
           }
           var unlockFogArr = new List<int>();
           foreach (var area in allUnlockFogArea)
           {
               unlockFogArr.Add((int) area);
           }
           var gameItemInfos = new List<Auth.PbGameItem>();
           foreach (var itemInfos in GameItemInfoDict)
           {
               if (itemInfos.Value==null || itemInfos.Value.nowIndex<0 || !GridInfoDict.ContainsKey(itemInfos.Value.nowIndex) || GridInfoDict[itemInfos.Value.nowIndex].IsAreaLock)
               {
                   continue;
               }
               gameItemInfos.Add(itemInfos.Value.ToProtobuf());
           }

           var data = new Auth.PbMergeForestGame()
           {
               Grids = {grids},
               LockAreas = {lockArr},
               UnlockAreas = {unlockArr },
               UnlockFogAreas = {unlockFogArr },
               Items={gameItemInfos},
               BubbleList={BubbleList},
               HumanOwned={HumanOwned},
               IsHaveWorldTree=IsHaveWorldTree
           };
           
           return data;
        }
        
        //清除数据
        public void Clear()
        {
        }
        #endregion

        /// <summary>
        /// Treats the two lists as parallel, pairing each expected item ID with the grid at the
        /// same position. For each unblocked grid holding that exact item, where the item is not
        /// buildable or has finished building and is neither a crop nor a box, it fires the
        /// piece-created task event with the item ID.
        /// </summary>
        public void CheckTaskInUnLockMapItem(int mapID)
        {
            var itemIDs = Game.MapLockCondManager.Ins.GetHadItemGridID((GridArea)mapID);
            var itemGrid = Game.MapLockCondManager.Ins.GetHadItemGrid((GridArea)mapID);
            for (int i = 0; i < itemIDs.Count; i++)
            {
                if (!Singleton<Game.GameManager>.Ins.AllGridItems[itemGrid[i]].IsBlock)
                {
                    var item = Singleton<Game.GameManager>.Ins.AllGridItems[itemGrid[i]].gridInfo.CurrentItem;
                    if (item != null && item.gameItemInfo.ID == itemIDs[i])
                    {
                        if (!item.goods.isBuildable || item.goods.goodsInfo.IsBuildFinish)
                        {
                            if (!(item.goods is Game.ICropAble) && !(item.goods is Game.IBox))
                            {
                                TaskEvent.EventOnCreatPiece.Trigger(item.gameItemInfo.ID);
                            }  
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the role by position in TokenHumanDatas, where tokenID equals the item's type
        /// value, and reads HumanOwned at that same position, so row order must match the slot
        /// order. A missing row logs an error and returns false.
        /// </summary>
        public bool CheckIsOwnedHuman(Game.Item selectedItem)
        {
            int humanIndex = -1;
            int tokenId = (int)selectedItem.gameItemInfo.Type;
            var humanDatas = Client.Ins.MergeForest.TokenHumanDatas;
            for (int i = 0; i < humanDatas.Count; i++)
            {
                if (humanDatas[i].tokenID == tokenId)
                {
                    humanIndex = i;
                    break;
                }
            }

            if (humanIndex == -1)
            {
                Debug.LogError("[无法找的对应索引]");
                return false;
            }
                
            if (Client.Ins.MergeForest.HumanOwned[humanIndex] == 0)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Returns a new list with only the areas below Area990; the input list is left unchanged.
        /// </summary>
        public List<GridArea> GetArea_noVip(List<GridArea> areas)
        {
            var list = new List<GridArea>();
            for (int i = 0; i < areas.Count; i++)
            {
                if (areas[i] < GridArea.Area990)
                {
                    list.Add(areas[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the first slot still 0, or -1 when all eight slots are owned.
        /// </summary>
        public int GetUnlockHumanIndex()
        {
            for (int i = 0; i < HumanOwned.Length; i++)
            {
                if (HumanOwned[i] == 0)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
