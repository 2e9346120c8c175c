/*
 * Keeps the merge board: a list of GridItem cells stored in rows of COLS, a map of free cell
 * indices, pooled Item spawning chosen by shape, merge resolution, and guide and input gates.
 * Initial copies saved per-cell flags onto the cells, records the free cells, renumbers the
 * scene's cells, and restores saved items that sit on locked cells before firing the area, fog and
 * tip events. A merge shares state across calls: the caller fills NeedToMergeItems,
 * CalculateCanMergeNums fills the four count fields, and then UpgradeLevel, UpgradeLevelFotSpecial
 * or UpgradeLevelForSuperdebris reads those counts to spawn results and leftovers and to clear the
 * merged items. ItemUIDMaps, EmptyGrids, CanRemoveSet and NotCanRemoveSet are shared by the spawn
 * and merge paths. Placement helpers take cells from EmptyGrids by removing them, so each taken
 * index is gone from the map whether or not the item lands there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using HedgehogTeam.EasyTouch;
using PelveLor;
using UI;
using XUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Sequence = DG.Tweening.Sequence;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;

namespace Game
{
    public class GameManager : Singleton<GameManager>
    {
        #region 定义

        #region 常量

        /// <summary>
        /// ROWS is not used as a board height here; ResultPos compares against it to decide when a
        /// row or column number gets a leading "0".
        /// </summary>
        public const int ROWS = 10;
        /// <summary>
        /// Row stride of the board. The cell below index i is i + COLS, and GridPosX/GridPosY split
        /// an index with / and % by this value.
        /// </summary>
        public const int COLS = 50;
        public static bool isCanOption = true;
        public static Action TaskDoneAction = null;

        #endregion

        #region 物体

        /// <summary>
        /// The position of a cell in this list is its grid index everywhere in this class.
        /// TryGetGridByIndex bounds-checks against it, and CommonGetPosX takes Count / COLS as the
        /// number of rows.
        /// </summary>
        public List<GridItem> AllGridItems = new List<GridItem>();
        /// <summary>
        /// Key and value are both the grid index of a free cell. Initial adds every IsGrid cell.
        /// CreateRandom and the shop and gift spawners remove an index as soon as they take it.
        /// </summary>
        public Dictionary<int, int> EmptyGrids = new Dictionary<int, int>();
        /// <summary>
        /// LoadPrefabByShape maps shape 11 to itemPrefab11, 22 to itemPrefab22 and 111 to
        /// itemPrefabHuman.
        /// </summary>
        public GameObject itemPrefab11;
        public GameObject itemPrefab22;
        public GameObject itemPrefabHuman;

        public List<int> IsSelectMineral = new List<int>() { 0, 0, 0 };
        /// <summary>
        /// Start position for items spawned by the GM, the shop path, GMCreateBubble, and the
        /// sundry restore in Initial.
        /// </summary>
        public Transform itemSpawnPos;
        private List<Transform> _transforms = new List<Transform>();

        public List<int> goodsID = new List<int>();

        /// <summary>
        /// Both sets are keyed by goods. ClearNeedToMerges and HumanTokenToHuman remove each merged
        /// item's goods from them before the item is despawned.
        /// </summary>
        public HashSet<BaseGoods> CanRemoveSet = new HashSet<BaseGoods>();
        public HashSet<BaseGoods> NotCanRemoveSet = new HashSet<BaseGoods>();

        public List<Bubble> BubbleList = new List<Bubble>();

        /// <summary>
        /// Every Item in this class is taken from this pool with Spawn and returned through
        /// Item.DespawnItem.
        /// </summary>
        public PelveLor.Pool ObjectPool;
        /// <summary>
        /// Filled by CreateItemUID. Entries are removed when merged items are cleared, so a UID
        /// maps to a live item only while that item is on the board.
        /// </summary>
        [HideInInspector] public Dictionary<int, Item> ItemUIDMaps = new Dictionary<int, Item>();

        [HideInInspector] public List<GridItem> CheckedGrids = new List<GridItem>();

        [HideInInspector] public Queue<GridItem> EmptyGridQueue = new Queue<GridItem>();
        [HideInInspector] public Queue<Item> MergeQueue = new Queue<Item>();

        /// <summary>
        /// Items taking part in the current merge, the dragged one included. Count &gt;= 5 fires
        /// the five-merge task event. The list is emptied by ClearNeedToMerges, HumanTokenToHuman,
        /// WorldTreeSeedToWorldTree, and by SetSelectedStatus when hiding.
        /// </summary>
        [HideInInspector] public List<Item> NeedToMergeItems = new List<Item>();
        [HideInInspector] public List<Item> CheckedItems = new List<Item>();

        public Transform originPos;
        /// <summary>
        /// Reset to null at the end of every upgrade path. Set by the completion callback of
        /// MoveCameraToTarget.
        /// </summary>
        public BaseGoods selectedGoods;
        public BaseGoods ChopShowGoods;
        public BaseGoods PickShowGoods;
        public Item SelectedItem;
        public Item DraggingItem;
        public TheTreeOfWorld selectTreeOfWorld;
        public TerrainBuilding selectTerrainBuilding;
        public bool IsSelectSpecialBuilding = false;
        /// <summary>
        /// HumanTokenToHuman compares merge items against this field's current item, so it has to
        /// hold the drop cell when a token merge runs.
        /// </summary>
        public GridItem selectedGrid;
        private Vector3 _clickItemPos;

        public Vector3 ClickItemPos
        {
            get { return _clickItemPos; }
            set { _clickItemPos = value; }
        }

        /// <summary>
        /// Candidates for GetLessTimeItemPos. AddToWorkerPos and RemoveWorkerPos keep it free of
        /// duplicates.
        /// </summary>
        public LinkedList<Item> ItemsForWorkerPos = new LinkedList<Item>();

        #endregion

        #region 指向箭头相关

        public readonly Vector3 DEFAULT_POINT = new Vector3(-1, -1, -1);
        /// <summary>
        /// ShowArrowTips does nothing while target is unset, and it only rotates arrow when arrow
        /// is set.
        /// </summary>
        public Transform target;
        public Transform arrow;
        public Camera gameCamera = null;
        public Vector3 currentPoint;

        /// <summary>
        /// Holds the EventSystem object that MoveCameraToTarget deactivates, so its completion
        /// callback reactivates that same object.
        /// </summary>
        private GameObject _eventSystem;

        #endregion

        #region 动物气泡

        public GameObject FlotateBubblePrefab;

        public List<FlotageGoodsBubble> FlyGoodsBubbleList = new List<FlotageGoodsBubble>();

        #endregion

        #endregion

        #region 全局事件监听

        /// <summary>
        /// Assigns the singleton's instance field to this component. base.Awake is not called.
        /// </summary>
        protected override void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// The handler is attached here and detached in OnDisable, so it is subscribed only while
        /// the component is enabled. The null-conditional skips both calls when the event object is
        /// null.
        /// </summary>
        void OnEnable()
        {
            TerrainBuildingModule.ShowBuildQuickIcon?.Register(RefreshBuildingIcon);
        }

        void OnDisable()
        {
            TerrainBuildingModule.ShowBuildQuickIcon?.Remove(RefreshBuildingIcon);
        }

        #endregion

        #region 初始化游戏客户端

        /// <summary>
        /// Steps run in a fixed order. Saved per-cell flags are applied first, because the IsGrid
        /// test below reads them. Free cells are then recorded, cells are renumbered, saved items
        /// are restored, and area and event refreshes follow. The coroutine ends after one yielded
        /// frame.
        /// </summary>
        public IEnumerator Initial()
        {
            // Must come before the loop: it sets IsGrid and Area on each cell from the saved
            // records.
            InitialGridProperty();
            // Grid cells are activated and their indices recorded as free. Non-grid cells are
            // deactivated and scaled to zero.
            for (int i = 0; i < AllGridItems.Count; ++i)
            {
                var info = AllGridItems[i];
                info.gameObject.SetActive(true);
                if (info.gridInfo.IsGrid)
                {
                    // A -1 here aborts the whole coroutine through yield break, so none of the
                    // later restore or event steps run.
                    int gridIndex = GetIndexByGrid(info);
                    if (gridIndex == -1)
                    {
                        Debug.LogError("索引错误" + gridIndex);
                        yield break;
                    }

                    // EmptyGrids is keyed by index, so a cell seen twice is added once.
                    if (!EmptyGrids.ContainsKey(gridIndex))
                    {
                        EmptyGrids.Add(gridIndex, gridIndex);
                    }
                }
                else
                {
                    info.gameObject.SetActive(false);
                    info.transform.localScale = new Vector3(0, 0, 0);
                }
            }

            //重新设置格子内物体
            int idx = 0;
            // The hierarchy is walked two levels deep. idx counts leaves in child order, so with 3
            // outer children of 2 children each, FreshItem gets running indices 0 to 5, with
            // (outer, inner) going (0,0), (0,1), (1,0) and so on.
            GameObject gridRoot = GameObject.Find("GridsItemRoot");
            for (int cols = 0; cols < gridRoot.transform.childCount; ++cols)
            {
                var colTf = gridRoot.transform.GetChild(cols);
                for (int row = 0; row < colTf.childCount; ++row)
                {
                    // The variable named cols holds the outer child index and row the inner one.
                    // Both go to FreshItem together with the running index.
                    colTf.GetChild(row).GetComponent<GridItem>().FreshItem(cols, row, idx);
                    ++idx;
                }
            }

            // Reused for every saved record and cleared at the top of each pass, so each restore
            // spawns onto at most the one cell queued for that record.
            var spawnSundries = new List<GridItem>();

            //从存档恢复物体到棋盘
            for (int i = 0; i < Client.Ins.MergeForest.SundriesDataMap.Count; ++i)
            {
                var MergeForestItemData = Client.Ins.MergeForest.SundriesDataMap[i];
                spawnSundries.Clear();
                // The record's gridIndex is used directly as a position in AllGridItems.
                var gridItem = AllGridItems[MergeForestItemData.gridIndex];
                bool notGrid = !gridItem.gridInfo.IsGrid; //目标位置不是可用格子
                // A record is restored only when its id is non-zero, its cell is a grid cell, and
                // that cell IsLock. An id of 0 or a non-grid cell is skipped whatever the lock
                // state.
                if (!(MergeForestItemData.id == 0 || notGrid) && gridItem.gridInfo.IsLock)
                {
                    var mergeForestItemConfig =
                        Client.Ins.MergeForest.GetItemDataFromIdMap(MergeForestItemData.id);
                    var gridItemInfo = GetGridByIndex(MergeForestItemData.gridIndex);
                    // Of the locked cells, only those also under an area lock or a fog lock get
                    // the item queued for spawning.
                    if (gridItemInfo.gridInfo.IsAreaLock || gridItemInfo.gridInfo.IsFogLock)
                    {
                        spawnSundries.Add(gridItemInfo);

                        //如果接骨木在陷阱上，则生成陷阱，重置未解锁状态
                        if (gridItemInfo.gridInfo.Area == GridArea.Area0)
                        {
                            // For an Area0 cell the area and fog locks on the cell are cleared.
                            // The item spawned below still gets its own area and fog lock flags
                            // from the list overload of SpawnItem.
                            gridItemInfo.gridInfo.IsAreaLock = false;
                            gridItemInfo.gridInfo.IsFogLock = false;
                            //解锁迷雾中的物体
                        }
                    }

                    // Placement goes through the list overload, which starts the item at
                    // itemSpawnPos and sends it to the queued cell.
                    if (spawnSundries.Count != 0)
                    {
                        SpawnItem(mergeForestItemConfig.itemType, mergeForestItemConfig.level, spawnSundries);
                    }
                }
            }

            // Runs after the restore loop: InitialUnLockArea makes sure Area0 is unlocked and
            // fires its events, and TempUnLockDatas records fixed IDs in the Book.
            InitialUnLockArea();
            TempUnLockDatas();

            //检查迷雾地块
            MapLockCondModule.MapLockIsCompEvent.Trigger();
            //刷新迷雾状态
            MapLockCondModule.MapShadowAreaEvent?.Trigger();

            // Runs after the map-lock events above, so it acts on the area and fog state those
            // events leave behind.
            Client.Ins.MergeForest.RefreshBlockGridLockState();

            MapLockCondModule.InitVIPMapLandEvent.Trigger();

            // Event order is kept as written: chop tips, then the token-to-coin hint, then the
            // fast-worker button after a 0.3 s delay.
            TriggerEventTips();

            //广播转换代币提示
            MergeForestGameModule.EventIsCanChangeTokenToCoin?.Trigger();

            //显示加速按钮
            Singleton<Utility>.Ins.Delay(() => { MergeForestGameModule.EventOnShowFastWorkerBuild.Trigger(); }, 0.3f);

            // A single yielded frame; callers waiting on Initial resume one frame after the
            // synchronous work above.
            yield return null;
        }

        /// <summary>
        /// Kept as a separate call so Initial fires the chop-tip refresh only after area and lock
        /// state are set.
        /// </summary>
        void TriggerEventTips()
        {
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Trigger();
        }

        /// <summary>
        /// Adds Area0 to both unlocked lists if missing and takes it out of allLockArea. It then
        /// fires the unlock and fog-refresh events for every unlocked area, and the fog-unlock
        /// event for every fog-unlocked area, passing each area as an int.
        /// </summary>
        void InitialUnLockArea()
        {
            if (!Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area0))
            {
                Client.Ins.MergeForest.allUnlockArea.Add(GridArea.Area0);
                Client.Ins.MergeForest.allLockArea.Remove(GridArea.Area0);
            }

            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area0))
            {
                Client.Ins.MergeForest.allUnlockFogArea.Add(GridArea.Area0);
            }

            // Every area in the list fires its events, not only the Area0 just added, so views
            // refresh for areas restored from save too.
            foreach (var area in Client.Ins.MergeForest.allUnlockArea)
            {
                MergeForestGameModule.EventOnUnlockArea?.Trigger((int)area);
                MergeForestGameModule.EventOnRefreshFogArea?.Trigger((int)area);
            }

            foreach (var area in Client.Ins.MergeForest.allUnlockFogArea)
            {
                MergeForestGameModule.EventOnUnlockFogArea?.Trigger((int)area);
            }
        }

        #endregion

        #region 创建/实例化/移动物体

        /// <summary>入口函数 </summary>
        /// <param name="_type"></param>
        /// <param name="_level"></param>
        /// <param name="targetGrid"></param>
        /// <param name="pos"></param>
        public void CreateNewItem(MergeForestItemType _type, int _level, GridItem targetGrid, Vector3 pos,
            bool isReward = false, float eatFoodTime = 0f, bool isBoxReward = false)
        {
            // Forwards every argument to the private overload. That overload drops the created
            // Item, so callers that need it use CreateItem.
            SpawnItem(_type, _level, targetGrid, pos, isReward, eatFoodTime, isBoxReward);
        }

        /// <summary>
        /// Placement runs inside CreateItem; the out value is thrown away here.
        /// </summary>
        private void SpawnItem(MergeForestItemType _type, int _level, GridItem targetGrid, Vector3 pos,
            bool isReward = false, float eatFoodTime = 0f, bool isBoxReward = false)
        {
            Item item;
            CreateItem(_type, _level, targetGrid, pos, isReward, eatFoodTime, isBoxReward, out item);
        }

        /// <summary>
        /// Looks up the item's data by level and type, spawns the prefab for its shape at pos,
        /// initialises it, and lets GetCanSpawnGridForBobble pick a cell starting from targetGrid.
        /// The item is returned through out even when placement reports failure; only missing data
        /// gives null.
        /// </summary>
        public void CreateItem(MergeForestItemType _type, int _level, GridItem targetGrid, Vector3 pos,
            bool isReward, float eatFoodTime, bool isBoxReward, out Item item)
        {
            // When the data is missing, nothing is spawned and item is null.
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(_level, _type);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据" + _level + " type" + _type);
                item = null;
                return;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var go = ObjectPool.Spawn(prefab, pos);
            Item _item = go.GetComponent<Item>();

            _item.Init(_level, _type);
            // A buildable item from a box reward is marked build-finished before SetColor runs.
            if (isBoxReward && _item.goods.isBuildable)
            {
                _item.goods.goodsInfo.IsBuildFinish = true;
            }

            _item.SetColor();

            item = _item;
            // Returns a bool that is ignored here. targetGrid must be non-null because its index
            // is read.
            _item.GetCanSpawnGridForBobble(targetGrid.gridInfo.Index, _item, false, isReward, eatFoodTime);
        }

        /// <summary>
        /// Used by Initial to restore saved items onto locked cells. The item starts at
        /// itemSpawnPos, is sent to the given cells, and is marked area-locked, fog-locked and
        /// under cloud.
        /// </summary>
        public void SpawnItem(MergeForestItemType type, int level, List<GridItem> targetGrids)
        {
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var dropItemGO = ObjectPool.Spawn(prefab, itemSpawnPos.position);
            Item newItem = dropItemGO.GetComponent<Item>();

            newItem.Init(level, type);
            // SpawnToPoint gets true here, while SpawnItem22GoodsForSundries passes false.
            newItem.SpawnToPoint(targetGrids, true);
            newItem.goods.goodsInfo.IsLock = false;
            // Goods lock is cleared first and then set back only for stump kinds, so every other
            // restored item ends unlocked.
            SetChopGoodsLock(newItem);
            newItem.goods.isAreaLock = true;
            newItem.goods.goodsInfo.IsFogAreaLock = true;

            newItem.gameItemInfo.IsUnderCloud = true;
            newItem.SetColor();
        }

        /// <summary>
        /// Only the five stump goods types get IsLock set to true. Any other goods keeps the value
        /// its caller set.
        /// </summary>
        void SetChopGoodsLock(Item item)
        {
            if (item.goods is TreeStump treeStump)
            {
                treeStump.goodsInfo.IsLock = true;
            }
            else if (item.goods is GuideTreeStump guideTreeStump)
            {
                guideTreeStump.goodsInfo.IsLock = true;
            }
            else if (item.goods is StumpMermaid stumpMermaid)
            {
                stumpMermaid.goodsInfo.IsLock = true;
            }
            else if (item.goods is StumpCinderella stumpCinderella)
            {
                stumpCinderella.goodsInfo.IsLock = true;
            }
            else if (item.goods is StumpFrog stumpFrog)
            {
                stumpFrog.goodsInfo.IsLock = true;
            }
        }

        ///<summary>
        ///初始化生成树
        ///</summary>
        public bool CanSpawnItem22Goods(GridItem gridItem, ref int baseGridState)
        {
            // Asks for at least 2 free cells on the whole board, not near the target. It then
            // tests the 2x2 block for baseGridState, and on failure moves on to the next state by
            // ref and recurses until state 4. On success baseGridState holds the layout that
            // worked, for the caller to pass on to the 2x2 spawn.
            if (GetEmptyGridCount() < 2)
            {
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                Debug.LogError("空格子不够，无法合成2x2!");
                return false;
            }

            // Indices for the chosen layout, for example index 120 with state 0 giving 120, 121,
            // 170 and 171.
            var indexs = Get22GoodsbyState(gridItem, baseGridState);
            var Item00 = GetGridByIndex(indexs[0]);
            var Item01 = GetGridByIndex(indexs[1]);
            var Item10 = GetGridByIndex(indexs[2]);
            var Item11 = GetGridByIndex(indexs[3]);
            // The checks are joined with && and run left to right. GridIsSameType may clear an
            // occupied cell as it runs, and a cell cleared that way stays cleared even if a later
            // check rejects the block.
            if (Item00 != null && Item01 != null && Item10 != null && Item11 != null &&
                Item00.gridInfo.IsGrid && !Item00.gridInfo.IsLock &&
                Item01.gridInfo.IsGrid && !Item01.gridInfo.IsLock &&
                Item10.gridInfo.IsGrid && !Item10.gridInfo.IsLock &&
                Item11.gridInfo.IsGrid && !Item11.gridInfo.IsLock && !Item00.gridInfo.IsFogLock &&
                !Item01.gridInfo.IsFogLock && !Item10.gridInfo.IsFogLock &&
                !Item11.gridInfo.IsFogLock
                && GridIsSameType(gridItem, Item00, indexs)
                && GridIsSameType(gridItem, Item01, indexs) &&
                GridIsSameType(gridItem, Item10, indexs) && GridIsSameType(gridItem, Item11, indexs))
            {
                Debug.LogError("There can create the tree of world");
                return true;
            }

            // Each failure moves to the next state. A caller starting at state 2 only tries states
            // 2 and 3 before the final failure tip.
            baseGridState += 1;
            if (baseGridState < 4)
            {
                Debug.Log("testing other baseGridState: " + baseGridState);
                return CanSpawnItem22Goods(gridItem, ref baseGridState);
            }

            CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
            Debug.LogError("There canot create the tree of world,Please reserved more grid");
            return false;
        }

        /// <summary>
        /// The state picks which corner of the 2x2 block the given cell takes. State 0 makes it
        /// top-left, 1 top-right, 2 bottom-left and 3 bottom-right. The result always lists
        /// top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        private int[] Get22GoodsbyState(GridItem gridItem, int baseGridState)
        {
            int[] indexs = new int[4];
            // Worked example for index 120 with state 3: 120 - 50 - 1 = 69, then 70, 119 and 120.
            // Unknown states fall to the state 0 layout.
            switch (baseGridState)
            {
                case 1:
                    indexs[0] = gridItem.gridInfo.Index - 1;
                    indexs[1] = gridItem.gridInfo.Index;
                    indexs[2] = gridItem.gridInfo.Index + COLS - 1;
                    indexs[3] = gridItem.gridInfo.Index + COLS;
                    break;
                case 2:
                    indexs[0] = gridItem.gridInfo.Index - COLS;
                    indexs[1] = gridItem.gridInfo.Index - COLS + 1;
                    indexs[2] = gridItem.gridInfo.Index;
                    indexs[3] = gridItem.gridInfo.Index + 1;
                    break;
                case 3:
                    indexs[0] = gridItem.gridInfo.Index - COLS - 1;
                    indexs[1] = gridItem.gridInfo.Index - COLS;
                    indexs[2] = gridItem.gridInfo.Index - 1;
                    indexs[3] = gridItem.gridInfo.Index;
                    break;
                case 0:
                default:
                    indexs[0] = gridItem.gridInfo.Index;
                    indexs[1] = gridItem.gridInfo.Index + 1;
                    indexs[2] = gridItem.gridInfo.Index + COLS;
                    indexs[3] = gridItem.gridInfo.Index + COLS + 1;
                    break;
            }

            return indexs;
        }

        /// <summary>
        /// Steps to the next index and wraps: (3, 4) gives 0 and (1, 4) gives 2. An indexLength of
        /// 0 throws DivideByZeroException.
        /// </summary>
        public static int GetNextIndexInTurn(int currentIndex, int indexLength)
        {
            return (currentIndex + 1) % indexLength;
        }

        /// <summary>
        /// Scans every cell on each call rather than reading EmptyGrids, so it counts by the
        /// IsEmpty flag of each cell.
        /// </summary>
        public int GetEmptyGridCount()
        {
            var grids = AllGridItems.FindAll(obj => obj.gridInfo.IsEmpty);
            return grids.Count;
        }

        /// <summary>
        /// Decides whether gridItem may be part of the 2x2 block around SelectGridItem. A
        /// Superdebris at max level accepts any cell, and one below max rejects every cell. An
        /// empty cell is accepted. An occupied cell is accepted if it holds the same type and
        /// level, or if its item can be moved to a free cell outside exceptionIndex.
        /// </summary>
        private bool GridIsSameType(GridItem SelectGridItem, GridItem gridItem, int[] exceptionIndex)
        {
            // SelectGridItem must hold an item, since its CurrentItem is dereferenced without a
            // check.
            if (SelectGridItem.gridInfo.CurrentItem.gameItemInfo.Type ==
                MergeForestItemType.Superdebris)
            {
                if (SelectGridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                    SelectGridItem.gridInfo.CurrentItem.maxLevel)
                {
                    return true;
                }
            }
            else if (!gridItem.gridInfo.IsEmpty)
            {
                // An identical type and level counts as part of the merge, so that cell is
                // accepted as it is.
                if (SelectGridItem.gridInfo.CurrentItem.gameItemInfo.Type ==
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type &&
                    SelectGridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Level)
                {
                    return true;
                }
                else
                {
                    int index = gridItem.gridInfo.Index;

                    // The occupying item is asked to take a free cell that is not one of the four
                    // block indices. On success the cell's data is cleared so the block can use
                    // it.
                    if (gridItem.gridInfo.CurrentItem.OccupiedEmptyGridItem(gridItem.gridInfo.Index,
                        gridItem.gridInfo.CurrentItem, exceptionIndex))
                    {
                        AllGridItems[index].ClearData();

                        Debug.Log($"存在格子{gridItem.gridInfo.Index}占用，已经将其移出, exception: {exceptionIndex[0]}," +
                                  $"{exceptionIndex[1]},{exceptionIndex[2]},{exceptionIndex[3]}");


                        return true;
                    }
                }
            }
            else if (gridItem.gridInfo.IsEmpty)
            {
                // An empty cell needs no changes.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Spawns a 2x2 item at itemSpawnPos and sends it to the four cells of the block for
        /// baseGridState. The cells are taken straight from AllGridItems, so the indices must be in
        /// range, which CanSpawnItem22Goods checks first.
        /// </summary>
        public void SpawnItem22GoodsForSundries(MergeForestItemType type, int level, GridItem gridItem, int baseGridState = 0)
        {
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var dropItemCopy = ObjectPool.Spawn(prefab, itemSpawnPos.position);
            var newItem = dropItemCopy.GetComponent<Item>();
            newItem.Init(level, type);
            // The same state must be passed here as the one CanSpawnItem22Goods accepted, or the
            // item lands on a block that was not checked.
            var indexs = Get22GoodsbyState(gridItem, baseGridState);
            var item00 = AllGridItems[indexs[0]];
            var item01 = AllGridItems[indexs[1]];
            var item10 = AllGridItems[indexs[2]];
            var item11 = AllGridItems[indexs[3]];

            List<GridItem> targetGridItems = new List<GridItem>();
            targetGridItems.Clear();
            targetGridItems.Add(item00);
            targetGridItems.Add(item01);
            targetGridItems.Add(item10);
            targetGridItems.Add(item11);

            // Unlike the restore path, the 2x2 item is left with its goods lock and fog-area lock
            // cleared.
            newItem.SpawnToPoint(targetGridItems, false);

            newItem.goods.goodsInfo.IsLock = false;
            newItem.goods.goodsInfo.IsFogAreaLock = false;

            // Only a WorldTree whose spawned level equals its max level is made collectable.
            if (MergeForestItemData.maxLevel == level && MergeForestItemData.itemType == MergeForestItemType.WorldTree)
            {
                newItem.goods.SetCanCollection(true);
            }

            newItem.SetColor();
        }

        #endregion

        #region 合成相关

        /// <summary>
        /// Reads canMergeNums from the last CalculateCanMergeNums. Exactly 1 plays the single
        /// effect, nudged by (-0.1, 0.1). Any other count plays the five effect: a five-merge gives
        /// canMergeNums 2, so it plays here.
        /// </summary>
        public void MergeFX(Vector3 worldPos, Transform parent = null)
        {
            if (canMergeNums == 1)
            {
                Singleton<EffectManager3D>.Ins.PlayEffect("FX/Merge",
                    worldPos + new Vector3(-0.1f, 0.1f), 1, parent, 2);
            }
            else
            {
                Singleton<EffectManager3D>.Ins.PlayEffect("FX/MergeFive", worldPos, 1, parent,
                    2);
            }
        }

        /// <summary>
        /// Besides the sound, it hides the tips, so every merge path that calls it also dismisses
        /// them.
        /// </summary>
        public void MergeAudioClip()
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Merge);
            MergeForestGameModule.EventHideTips.Trigger();
        }

        /// <summary>
        /// 超级合并/特殊合并
        /// </summary>
        /// <param name="index">格子索引</param>
        /// <param name="gridItem">格子类</param>
        /// <param name="selectedItem"></param>
        public void UpgradeLevelForSuperdebris(int index, GridItem gridItem, Item selectedItem, ref int baseGridState)
        {
            //人类代币
            if (gridItem.gridInfo.CurrentItem.goods is HumanToken &&
                gridItem.gridInfo.CurrentItem.gameItemInfo.Level == gridItem.gridInfo.CurrentItem.maxLevel - 1)
            {
                // Dispatch uses the goods of the item on the target cell, and the first match
                // wins. Token and world-tree-seed merges one level below max get their own
                // conversions. Seeds and pots become stumps. Debris and box chips become their
                // finished kinds. Anything else takes the generic level-up branch.
                HumanTokenToHuman(gridItem.gridInfo.CurrentItem);
                selectedItem.DespawnItem();
                selectedItem.ClearSelfData();
                Item.ClearCalculateFlag(selectedItem);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is TreeSeed)
            {
                // The stump keeps the seed item's own level, so a level-2 seed yields a level-2
                // stump. Leftovers keep the seed's current type.
                UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.SeedTreeStump,
                    (gridItem.gridInfo.CurrentItem.goods as TreeSeed).item.gameItemInfo.Level,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is PotMermaid)
            {
                UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.PotMermaidStump,
                    (gridItem.gridInfo.CurrentItem.goods as PotMermaid).item.gameItemInfo.Level,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is PotCinderella)
            {
                UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.PotStumpCinderella,
                    (gridItem.gridInfo.CurrentItem.goods as PotCinderella).item.gameItemInfo.Level,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is PotFrog)
            {
                UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.PotStumpFrog,
                    (gridItem.gridInfo.CurrentItem.goods as PotFrog).item.gameItemInfo.Level,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is FastWorkManDebris &&
                     gridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                     gridItem.gridInfo.CurrentItem.maxLevel - 1)
            {
                // The worker is created at the debris' max level. That branch is reached only from
                // one level below max, so it completes the debris chain.
                UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.FastWorker,
                    gridItem.gridInfo.CurrentItem.maxLevel,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is BoxchipAdornmentNormal &&
                     gridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                     gridItem.gridInfo.CurrentItem.maxLevel - 1)
            {
                Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.BoxAdornmentNormal,
                    (gridItem.gridInfo.CurrentItem.goods as BoxchipAdornmentNormal).item.maxLevel,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is BoxchipAdornmentRare &&
                     gridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                     gridItem.gridInfo.CurrentItem.maxLevel - 1)
            {
                Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index, gridItem.gridInfo.CurrentItem, gridItem,
                    MergeForestItemType.BoxAdornmentRare,
                    (gridItem.gridInfo.CurrentItem.goods as BoxchipAdornmentRare).item.maxLevel,
                    gridItem.gridInfo.CurrentItem.gameItemInfo.Type);
            }
            else if (gridItem.gridInfo.CurrentItem.goods is WorldTreeSeed &&
                     gridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                     gridItem.gridInfo.CurrentItem.maxLevel - 1)
            {
                // baseGridState must be a layout already accepted by CanSpawnItem22Goods, because
                // the world tree is spawned as a 2x2 item at that layout.
                WorldTreeSeedToWorldTree(gridItem.gridInfo.CurrentItem, baseGridState);
                selectedItem.DespawnItem();
                selectedItem.ClearSelfData();
                Item.ClearCalculateFlag(selectedItem);
            }
            else // 捡垃圾
            {
                // Generic merge: every result is one level up, capped at max level. Type, level
                // and shape are read before the loops, because placing new items may change the
                // cell's current item.
                var currentItemLevel = gridItem.gridInfo.CurrentItem.gameItemInfo.Level;
                var maxLevel = gridItem.gridInfo.CurrentItem.maxLevel;
                var type = gridItem.gridInfo.CurrentItem.gameItemInfo.Type;
                AddPassScoreByMerge(gridItem.gridInfo.CurrentItem);
                MergeAudioClip();
                MergeFX(gridItem.centerPos, gridItem.transform);
                var shape = gridItem.gridInfo.CurrentItem.gameItemInfo.Shape;
                //临时列表用来存放需要重置计算标签的物体
                List<Item> items = new List<Item>();

                // One upgraded item per result in canMergeNums. Each starts at the cell position
                // and pulses to 1.2 scale twice over 0.2 s.
                for (int i = 0; i < canMergeNums; i++)
                {
                    // Example: level 3 of max 5 gives level 4, and level 5 of max 5 stays at 5.
                    var level = currentItemLevel + 1 > maxLevel ? maxLevel : currentItemLevel + 1;
                    var data = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
                    GameObject prefab;
                    LoadPrefabByShape(data.shape, out prefab);
                    var go = Singleton<GameManager>.Ins.ObjectPool.Spawn(prefab, gridItem.transform.position);
                    var goItem = go.GetComponent<Item>();
                    goItem.Init(level, type);
                    goItem.SetColor();
                    items.Add(goItem);
                    // If the tween is killed, the scale resets to one. Piece events and the
                    // merge-gift check fire only on completion, and piece events only for items
                    // that are not buildable.
                    go.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f)
                        .SetLoops(2, LoopType.Restart).OnKill(() => { goItem.transform.localScale = Vector3.one; })
                        .OnComplete(() =>
                        {
                            if (!goItem.goods.isBuildable)
                            {
                                TaskEvent.EventOnCreatPiece.Trigger(goItem.gameItemInfo.ID);
                                TaskEvent.PieceUnlocked.Trigger(goItem.gameItemInfo.ID);
                                TaskEvent.PieceUnlocked.Trigger((int)goItem.gameItemInfo.Type);
                            }

                            Singleton<MergeGiftManager>.Ins.CheckShowMergeGift(goItem);
                        });
                    // Experience and coins are granted right away, per result, not when the tween
                    // completes.
                    AddMergeExperienceAndCoin(goItem.gameItemInfo.ID, goItem.goods.isBuildable,
                        gridItem.transform);
                }

                // canMergeNums goes to the world-tree tasks as the merge amount; see
                // MergeAddWorldTreeTaskProgress for the split.
                MergeAddWorldTreeTaskProgress(canMergeNums, gridItem.gridInfo.CurrentItem);

                //需要的素材*3+(五触发时的个数/3)*2
                var deleteNum = totalToMergeNums - mergeNumsByThree * 3 - mergeNumsByFive / 2 * 5;
                // Leftovers are the items not used by a merge group. For a total of 7 there are no
                // three-groups and one five-group (mergeNumsByFive 2), giving 7 - 0 - 5 = 2 items
                // put back at the current level.
                for (int i = 0; i < deleteNum; i++)
                {
                    //全部用当前物体的数据
                    GameObject prefabs;
                    LoadPrefabByShape(shape, out prefabs);
                    var go = ObjectPool.Spawn(prefabs, gridItem.transform.position);
                    var goitem = go.GetComponent<Item>();
                    // Each leftover gets CommonMerge as its Init callback; that marks build-type
                    // goods as finished.
                    goitem.Init(currentItemLevel, type, () => { CommonMerge(goitem); });
                    goitem.SetColor();
                    items.Add(go.GetComponent<Item>());
                }

                // Every new item, results and leftovers alike, finds a free cell starting from the
                // merge index, and its calculation flag is reset so later merge scans see it.
                for (int i = 0; i < items.Count; ++i)
                {
                    items[i].OccupiedEmptyGridItem(index, items[i]);

                    //重置标记
                    Item.ClearCalculateFlag(items[i]);
                }
            }

            TaskEvent.EventOnMerge2.Trigger(gridItem.gridInfo.CurrentItem.gameItemInfo.ID);
            Debug.Log("合成" + NeedToMergeItems.Count);
            if (NeedToMergeItems.Count >= 5)
            {
                TaskEvent.EventOnMergeFive2.Trigger(gridItem.gridInfo.CurrentItem.gameItemInfo.ID);
            }

            // Clears the merged items and the selection after any branch. Task completion is
            // checked last so it sees the board after the merge.
            ClearNeedToMerges();
            selectedGoods = null;

            //检测是否任务完成
            Client.Ins.Tasks.CheckAllTaskComplete();
        }

        public void UpgradeLevelFotSpecial(int index, Item selectedItem, GridItem gridItem, MergeForestItemType nextType,
            int nextLevel, MergeForestItemType notMergeType)
        {
            // Turns the merge into canMergeNums items of nextType at the fixed nextLevel.
            // Leftovers are notMergeType at the source item's current level. Unlike UpgradeLevel,
            // piece and gift events fire straight away rather than on tween completion, and the
            // method ends with the guide advance instead of a task check.
            int currentItemLevel = selectedItem.gameItemInfo.Level;
            TaskEvent.EventOnMerge2.Trigger(selectedItem.gameItemInfo.ID);
            Debug.Log("特殊合并" + NeedToMergeItems.Count);
            if (NeedToMergeItems.Count >= 5)
            {
                TaskEvent.EventOnMergeFive2.Trigger(selectedItem.gameItemInfo.ID);
            }

            ClearNeedToMerges();
            MergeAudioClip();

            MergeFX(gridItem.centerPos, gridItem.transform);

            //临时列表用来存放需要重置计算标签的物体
            List<Item> items = new List<Item>();

            // Data for nextType and nextLevel is read on every pass. nextLevel is not capped here,
            // so callers pass a level that exists.
            for (int i = 0; i < canMergeNums; i++)
            {
                var level = nextLevel;
                var data = Client.Ins.MergeForest.GetItemDataFromMap(level, nextType);
                GameObject prefab;
                LoadPrefabByShape(data.shape, out prefab);
                var go = Singleton<GameManager>.Ins.ObjectPool.Spawn(prefab, gridItem.transform.position);
                var goItem = go.GetComponent<Item>();
                goItem.Init(level, nextType);
                goItem.SetColor();
                items.Add(goItem);

                // Only the kill handler is attached, so the pulse has no completion callback and
                // nothing waits on it.
                go.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f)
                    .SetLoops(2, LoopType.Restart).OnKill(() => { goItem.transform.localScale = Vector3.one; });
                AddMergeExperienceAndCoin(goItem.gameItemInfo.ID, goItem.goods.isBuildable,
                    gridItem.transform);
                if (!goItem.goods.isBuildable)
                {
                    TaskEvent.EventOnCreatPiece.Trigger(goItem.gameItemInfo.ID);
                }

                Singleton<MergeGiftManager>.Ins.CheckShowMergeGift(goItem);
            }

            // Pass-card score and world-tree task progress use the source item, not the created
            // one.
            AddPassScoreByMerge(selectedItem);
            MergeAddWorldTreeTaskProgress(canMergeNums, selectedItem);
            //合并后的碎片数-3*生成满级树-树苗的个数
            int deleteNum = totalToMergeNums - (mergeNumsByThree * 3) - (mergeNumsByFive / 2 * 5);
            // Same leftover formula as the generic branch: for a total of 4, one three-group gives
            // 4 - 3 - 0 = 1 leftover.
            for (int i = 0; i < deleteNum; i++)
            {
                //全部用当前物体的数据
                GameObject prefabs;
                LoadPrefabByShape(selectedItem.gameItemInfo.Shape, out prefabs);
                var go = ObjectPool.Spawn(prefabs, gridItem.transform.position);
                var goitem = go.GetComponent<Item>();
                goitem.Init(currentItemLevel, notMergeType, () => { CommonMerge(goitem); });
                goitem.SetColor();
                items.Add(go.GetComponent<Item>());
            }

            // Placement starts from the index argument, which callers pass as the target cell's
            // index.
            foreach (var item in items)
            {
                item.OccupiedEmptyGridItem(index, item);
                //重置标记
                Item.ClearCalculateFlag(item);
            }

            // The selection is cleared before the guide step so GuideNextSteps runs with nothing
            // selected.
            selectedGoods = null;

            //引导
            GuideNextSteps();
        }

        /// <summary>
        /// Plain same-type merge. The merged items are cleared first, then canMergeNums items one
        /// level up (capped) and the leftovers at the current level are spawned and placed around
        /// index.
        /// </summary>
        public void UpgradeLevel(int index, Item selectedItem, GridItem gridItem)
        {
            int currentItemLevel = selectedItem.gameItemInfo.Level;
            TaskEvent.EventOnMerge2.Trigger(selectedItem.gameItemInfo.ID);
            if (NeedToMergeItems.Count >= 5)
            {
                TaskEvent.EventOnMergeFive2.Trigger(selectedItem.gameItemInfo.ID);
            }

            // ClearNeedToMerges runs before anything is spawned, so the merged items' grid data is
            // already cleared when OccupiedEmptyGridItem places the results.
            ClearNeedToMerges();
            MergeAudioClip();
            MergeFX(gridItem.centerPos, gridItem.transform);
            //临时列表用来存放需要重置计算标签的物体
            List<Item> items = new List<Item>();

            // canMergeNums, totalToMergeNums, mergeNumsByThree and mergeNumsByFive come from the
            // last CalculateCanMergeNums call.
            for (int i = 0; i < canMergeNums; i++)
            {
                // Example: a level-6 item with max 6 produces level-6 results, since the +1 is
                // capped at maxLevel.
                var level = currentItemLevel + 1 > selectedItem.maxLevel ? selectedItem.maxLevel : currentItemLevel + 1;
                var data = Client.Ins.MergeForest.GetItemDataFromMap(level, selectedItem.gameItemInfo.Type);
                GameObject prefab;
                LoadPrefabByShape(data.shape, out prefab);
                var go = Singleton<GameManager>.Ins.ObjectPool.Spawn(prefab, gridItem.transform.position);
                var goItem = go.GetComponent<Item>();
                goItem.Init(level, selectedItem.gameItemInfo.Type);
                goItem.SetColor();
                items.Add(goItem);
                // Gift checks and piece events for items that are not buildable wait until the
                // pulse completes.
                go.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f)
                    .SetLoops(2, LoopType.Restart).OnKill(() => { goItem.transform.localScale = Vector3.one; })
                    .OnComplete(() =>
                    {
                        if (!goItem.goods.isBuildable)
                        {
                            TaskEvent.EventOnCreatPiece.Trigger(goItem.gameItemInfo.ID);
                            TaskEvent.PieceUnlocked.Trigger(goItem.gameItemInfo.ID);
                            TaskEvent.PieceUnlocked.Trigger((int)goItem.gameItemInfo.Type);
                        }

                        Singleton<MergeGiftManager>.Ins.CheckShowMergeGift(goItem);
                    });
                // When the result is an IBuild, only the first created item gets BeforeClick;
                // further results are left alone.
                if (goItem.goods is IBuild && i == 0) goItem.goods.BeforeClick();
                AddMergeExperienceAndCoin(goItem.gameItemInfo.ID, goItem.goods.isBuildable,
                    gridItem.transform);
            }

            AddPassScoreByMerge(selectedItem);

            MergeAddWorldTreeTaskProgress(canMergeNums, selectedItem);
            //合并后的碎片数-3*生成满级树-树苗的个数
            int deleteNum = totalToMergeNums - (mergeNumsByThree * 3) - (mergeNumsByFive / 2 * 5);
            // Leftovers copy the source shape, level and type. For a total of 8 without the shop
            // flag: 8 - 1*3 - 2/2*5 = 0 leftovers.
            for (int i = 0; i < deleteNum; i++)
            {
                //全部用当前物体的数据
                GameObject prefabs;
                LoadPrefabByShape(selectedItem.gameItemInfo.Shape, out prefabs);
                var go = ObjectPool.Spawn(prefabs, gridItem.transform.position);
                var goitem = go.GetComponent<Item>();
                goitem.Init(currentItemLevel, selectedItem.gameItemInfo.Type, () => { CommonMerge(goitem); });
                goitem.SetColor();
                items.Add(go.GetComponent<Item>());
            }

            // Results and leftovers are all placed starting from index, and their calculation
            // flags are reset.
            foreach (var item in items)
            {
                item.OccupiedEmptyGridItem(index, item);
                //重置标记
                Item.ClearCalculateFlag(item);
            }

            // The task check and guide step run only after every new item is on the board.
            selectedGoods = null;

            //检测是否任务完成
            Client.Ins.Tasks.CheckAllTaskComplete();

            //引导
            GuideNextSteps();
        }

        /// <summary>
        /// Marks the goods build-finished when it is one of the four build types; any other goods
        /// is left unchanged.
        /// </summary>
        private void CommonMerge(Item component)
        {
            if (component.goods is WoodBuild cast00)
            {
                cast00.goodsInfo.IsBuildFinish = true;
            }
            else if (component.goods is BuildMermaid cast01)
            {
                cast01.goodsInfo.IsBuildFinish = true;
            }
            else if (component.goods is BuildCinderella cast02)
            {
                cast02.goodsInfo.IsBuildFinish = true;
            }
            else if (component.goods is BuildFrog cast03)
            {
                cast03.goodsInfo.IsBuildFinish = true;
            }
        }

        /// <summary>
        ///合成后自动生成经验粉飞入经验条动画
        /// </summary>
        private void AddMergeExperienceAndCoin(int id, bool isBuildable, Transform transform)
        {
            // Buildable results give nothing. Data with no experience and no coins also returns
            // early, so no save is made.
            if (isBuildable)
            {
                return;
            }

            // Data is looked up by item ID, not by type and level.
            var itemData = Client.Ins.MergeForest.GetItemDataForStr(id);
            if (itemData.Exp <= 0 && itemData.Coins <= 0)
            {
                return;
            }

            // The bool passed on is whether a transform was supplied; the transform is the origin
            // for the flying reward.
            if (itemData.Exp > 0) Client.Ins.Experience.AddExpFly(itemData.Exp, transform != null, transform);
            if (itemData.Coins > 0)
            {
                // Coins are doubled while Client.Ins.Activity.StartCoin is true: 5 coins become
                // 10.
                int coin = Client.Ins.Activity.StartCoin ? itemData.Coins * 2 : itemData.Coins;
                Client.Ins.Player.AddCoinFly(coin, transform != null, transform);
            }

            // Saves after every reward, so merges with several results save once per result.
            Client.Ins.SaveLocalGameData();
        }

        /// <summary>
        /// Always adds amount to the MergeSundries task. It adds amount to MergeCrop when the goods
        /// is ICropAble, and amount / 2 to ResetMergeSundries when amount is at least 2.
        /// </summary>
        private void MergeAddWorldTreeTaskProgress(int amount, Item selectedItem)
        {
            if (selectedItem.goods is ICropAble)
            {
                Client.Ins.WorldTree.TriggerCurrentTask((int)TaskType.MergeCrop, amount);
            }

            // amount / 2 is already integer division, so amount 3 gives 1 and amount 5 gives 2.
            if (amount >= 2)
            {
                var reset = (int)Mathf.Floor(amount / 2);
                Client.Ins.WorldTree.TriggerCurrentTask((int)TaskType.ResetMergeSundries, reset);
            }

            Client.Ins.WorldTree.TriggerCurrentTask((int)TaskType.MergeSundries, amount);
        }

        /// <summary>
        /// 合成后移除合成的物体
        /// 如果合成成功需要做的操作：将合成的格子的物体销毁，将选中的格子内的物体的格子引用设置回null
        /// </summary>
        public void ClearNeedToMerges()
        {
            // Takes items from the front until the list is empty. Each loses its goods entry in
            // both sets, its sorting layer goes back to "Item", its grid and self data are
            // cleared, its UID is dropped, and it returns to the pool.
            while (NeedToMergeItems.Count != 0)
            {
                var item = NeedToMergeItems[0];
                NeedToMergeItems.RemoveAt(0);

                if (CanRemoveSet.Contains(item.goods))
                {
                    CanRemoveSet.Remove(item.goods);
                }

                if (NotCanRemoveSet.Contains(item.goods))
                {
                    NotCanRemoveSet.Remove(item.goods);
                }

                // The sorting layer is reset before the item goes back to the pool.
                item._spriteRenderer.sortingLayerName = "Item";

                item.ClearGridData();

                item.ClearSelfData();
                ItemUIDMaps.Remove(item.gameItemInfo.UID);
                item.DespawnItem();
            }

            NeedToMergeItems.Clear();
        }

        /// <summary>
        /// Two exclusive scoring modes picked by GoldenTicketType. Box mode scores by item type.
        /// Merge mode scores by goods class and level. Most scores are per result, so they are
        /// multiplied by canMergeNums.
        /// </summary>
        private void AddPassScoreByMerge(Item currentItem)
        {
            // In Box mode, seed and box types score 6 per result at level 1 and 20 above that.
            // Adornment boxes and treasure boxes score fixed amounts.
            if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Box)
            {
                switch (currentItem.gameItemInfo.Type)
                {
                    case MergeForestItemType.Seed:
                    case MergeForestItemType.WoodBox:
                    case MergeForestItemType.BoxMermaid:
                    case MergeForestItemType.BoxCinderella:
                    case MergeForestItemType.BoxFrog:
                        if (currentItem.gameItemInfo.Level == 1)
                        {
                            Client.Ins.PassCardModule.AddPassCardScore(6 * canMergeNums);
                        }
                        else
                        {
                            Client.Ins.PassCardModule.AddPassCardScore(20 * canMergeNums);
                        }

                        break;
                    case MergeForestItemType.BoxAdornmentNormal:
                        Client.Ins.PassCardModule.AddPassCardScore(30);
                        break;
                    case MergeForestItemType.BoxAdornmentRare:
                        Client.Ins.PassCardModule.AddPassCardScore(COLS);
                        break;
                    case MergeForestItemType.BoxTreasure:
                        if (currentItem.gameItemInfo.Level == 1)
                        {
                            Client.Ins.PassCardModule.AddPassCardScore(8);
                        }
                        else
                        {
                            Client.Ins.PassCardModule.AddPassCardScore(25);
                        }

                        break;
                }
            }

            Debug.Log(Client.Ins.PassCardModule.GoldenTicketType + "    type====");
            // Every mode other than Merge stops here, so Box mode never reaches the per-class
            // tables below.
            if (Client.Ins.PassCardModule.GoldenTicketType != GoldenTicketType.Merge)
            {
                return;
            }

            // Class checks run in order and the first match wins. Debris level 4 and above scores
            // 200 per result, while Superdebris above level 3 scores nothing.
            if (currentItem.goods is FastWorkManDebris)
            {
                if (currentItem.gameItemInfo.Level == 1)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(15 * canMergeNums);
                }
                else if (currentItem.gameItemInfo.Level == 2)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(45 * canMergeNums);
                }
                else if (currentItem.gameItemInfo.Level == 3)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(135 * canMergeNums);
                }
                else
                {
                    Client.Ins.PassCardModule.AddPassCardScore(200 * canMergeNums);
                }
            }
            else if (currentItem.goods is IBox)
            {
                if (currentItem.gameItemInfo.Level == 1)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(6 * canMergeNums);
                }
                else
                {
                    Client.Ins.PassCardModule.AddPassCardScore(20 * canMergeNums);
                }
            }
            else if (currentItem.goods is Superdebris)
            {
                if (currentItem.gameItemInfo.Level == 1)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(15 * canMergeNums);
                }
                else if (currentItem.gameItemInfo.Level == 2)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(45 * canMergeNums);
                }
                else if (currentItem.gameItemInfo.Level == 3)
                {
                    Client.Ins.PassCardModule.AddPassCardScore(135 * canMergeNums);
                }
            }
            else if (currentItem.goods is RemainsCoin)
            {
                switch (currentItem.gameItemInfo.Level)
                {
                    case 1:
                        Client.Ins.PassCardModule.AddPassCardScore(6 * canMergeNums);
                        break;
                    case 2:
                        Client.Ins.PassCardModule.AddPassCardScore(20 * canMergeNums);
                        break;
                    case 3:
                        Client.Ins.PassCardModule.AddPassCardScore(55 * canMergeNums);
                        break;
                    case 4:
                        Client.Ins.PassCardModule.AddPassCardScore(165 * canMergeNums);
                        break;
                    case 5:
                        Client.Ins.PassCardModule.AddPassCardScore(200 * canMergeNums);
                        break;
                }
            }
            else
            {
                // Other goods are scored by level from 1 to 10. With canMergeNums 2 at level 4
                // that is 85 * 2 = 170. Levels outside 1 to 10 add nothing.
                switch (currentItem.gameItemInfo.Level)
                {
                    case 1:
                        Client.Ins.PassCardModule.AddPassCardScore(3 * canMergeNums);
                        break;
                    case 2:
                        Client.Ins.PassCardModule.AddPassCardScore(10 * canMergeNums);
                        break;
                    case 3:
                        Client.Ins.PassCardModule.AddPassCardScore(30 * canMergeNums);
                        break;
                    case 4:
                        Client.Ins.PassCardModule.AddPassCardScore(85 * canMergeNums);
                        break;
                    case 5:
                        Client.Ins.PassCardModule.AddPassCardScore(130 * canMergeNums);
                        break;
                    case 6:
                        Client.Ins.PassCardModule.AddPassCardScore(195 * canMergeNums);
                        break;
                    case 7:
                        Client.Ins.PassCardModule.AddPassCardScore(275 * canMergeNums);
                        break;
                    case 8:
                        Client.Ins.PassCardModule.AddPassCardScore(380 * canMergeNums);
                        break;
                    case 9:
                        Client.Ins.PassCardModule.AddPassCardScore(505 * canMergeNums);
                        break;
                    case 10:
                        Client.Ins.PassCardModule.AddPassCardScore(650 * canMergeNums);
                        break;
                }
            }
        }

        #endregion

        #region GM面板生成物品

        /// <summary>
        /// Spawns a level-1 TreeStump with shape 11 at itemSpawnPos. No cell is chosen, so the item
        /// stays where it spawned.
        /// </summary>
        public void GMCreateBubble()
        {
            GameObject itemPrefab;
            LoadPrefabByShape(11, out itemPrefab);
            var position = Vector3.zero;

            position = itemSpawnPos.position;
            var dropItemCopy = ObjectPool.Spawn(itemPrefab, position);
            Item newItem = dropItemCopy.GetComponent<Item>();
            newItem.Init(1, MergeForestItemType.TreeStump);
            newItem.SetColor();
        }

        //控制台生成物体
        public void CreateItemForGMConsole(int id)
        {
            // Index 0 selects the free-cell search in SpawnItemForGMConsole. On success the
            // colliders are enabled and the item is moved to gameItemInfo.OldPosition.
            Item item = SpawnItemForGMConsole(id, 0);
            if (item == null)
            {
                Debug.LogError("产生对象失败");
                return;
            }

            //生成控制台物体
            item.gridCollider.enabled = true;
            item.gridBoxCollider.enabled = true;
            item.isInGrid = true;
            item.transform.position = item.gameItemInfo.OldPosition;
        }

        public Item ReCreateItem(int id)
        {
            // Uses the shop placement, which prefers free cells next to items of the same type,
            // and then applies the same collider and position steps as the GM path.
            Item item = SpawnItemForShop(id);
            if (item == null)
            {
                Debug.LogError("产生对象失败");
                return null;
            }

            //生成控制台物体
            item.gridCollider.enabled = true;
            item.gridBoxCollider.enabled = true;
            item.isInGrid = true;
            item.transform.position = item.gameItemInfo.OldPosition;
            return item;
        }

        /// <param name="id">物体ID</param>
        /// <param name="index_Grid">物体[1] 0位置索引 对应物品在格子中的位置 </param>
        public Item SpawnItemForGMConsole(int id, int index_Grid = 0)
        {
            // Data is looked up by ID. A non-zero index_Grid tries only that cell. Zero tries free
            // cells one by one, so cell 0 can never be requested directly.
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataForStr(id);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return null;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var pos = itemSpawnPos.position;
            var go = ObjectPool.Spawn(prefab, pos);
            var item = go.GetComponent<Item>();
            item.Init(MergeForestItemData.level, MergeForestItemData.itemType);
            item.SetColor();

            //设定需求放置位置
            if (index_Grid != 0)
            {
                // The given cell is tried once. If GetCanSpawnGrids refuses it, the method falls
                // through and returns null.
                GridItem expectedGrid = GetGridByIndex(index_Grid);

                if (item.GetCanSpawnGrids(expectedGrid))
                {
                    item.isInGrid = true;
                    return item;
                }
            }
            //不同需求位置 随机选择
            else
            {
                // At most as many attempts as there were free cells at the start. Each attempt
                // removes the index it tried from EmptyGrids, whether or not placement succeeds.
                for (int i = EmptyGrids.Count; i != 0; i--)
                {
                    // CreateRandom returns -1 once EmptyGrids is empty; that ends the search with
                    // null.
                    int emptyIndex = CreateRandom();
                    if (emptyIndex == -1)
                    {
                        Debug.LogError("无法通过对应索引获取到对应格子, index= " + emptyIndex);
                        return null;
                    }

                    GridItem currentGrid = GetGridByIndex(emptyIndex);
                    if (item.GetCanSpawnGrids(currentGrid))
                    {
                        item.isInGrid = true;
                        return item;
                    }
                }
            }

            Debug.Log(item.transform.position + "   pos");

            return null;
        }

        /// <summary>
        /// Spawns at itemSpawnPos and picks a free cell in three passes. First it looks for a free
        /// cell next to an item of the same type and level, then for one next to the same type at
        /// any level, and finally it takes the first free cell.
        /// </summary>
        public Item SpawnItemForShop(int id)
        {
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataForStr(id);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return null;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var pos = itemSpawnPos.position;
            var go = ObjectPool.Spawn(prefab, pos);
            var item = go.GetComponent<Item>();
            item.Init(MergeForestItemData.level, MergeForestItemData.itemType);
            item.SetColor();

            //设定需求放置位置

            Dictionary<int, int> EmptyMapsCopy = new Dictionary<int, int>();
            // The passes consume a copy, so cells that are only tried stay in EmptyGrids. Only the
            // index finally chosen is removed.
            foreach (var VARIABLE in EmptyGrids)
            {
                EmptyMapsCopy.Add(VARIABLE.Key, VARIABLE.Value);
            }

            int itemIndex = -1;
            bool isSameType = false;

            // Checks the neighbour at index. With sameType true it needs the same type and level,
            // otherwise the same type at any level. In both cases item.GetCanSpawnGrids must
            // accept the current free cell itemIndex, and a match sets isSameType.
            bool CalculateAroundByIndex(int index, bool sameType)
            {
                // Out-of-range neighbours and empty neighbour cells are rejected before any type
                // comparison.
                if (index >= 0 && index < AllGridItems.Count)
                {
                    var expectedGrid = GetGridByIndex(index);

                    if (expectedGrid == null || expectedGrid.gridInfo.CurrentItem == null)
                    {
                        return false;
                    }

                    if (!sameType)
                    {
                        if (expectedGrid.gridInfo.CurrentItem.gameItemInfo.Type == item.gameItemInfo.Type &&
                            item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
                        {
                            isSameType = true;
                            return true;
                        }
                    }
                    else
                    {
                        if (expectedGrid.gridInfo.CurrentItem.gameItemInfo.Type == item.gameItemInfo.Type &&
                            expectedGrid.gridInfo.CurrentItem.gameItemInfo.Level == item.gameItemInfo.Level &&
                            item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
                        {
                            isSameType = true;
                            return true;
                        }
                    }
                }

                return false;
            }
            // Each pass takes the first key of the copy in enumeration order. The neighbour checks
            // are COLS below, COLS above, one to the right and one to the left, and the loop stops
            // at the first match.
            while (EmptyMapsCopy.Count != 0)
            {
                // The key is removed right before break, so the enumerator is not advanced after
                // the dictionary changes.
                foreach (var emptyIndexs in EmptyMapsCopy.Keys)
                {
                    itemIndex = EmptyMapsCopy[emptyIndexs];
                    EmptyMapsCopy.Remove(itemIndex);
                    break;
                }

                //是否没获取到索引
                if (itemIndex == -1)
                {
                    Debug.LogError("无法通过对应索引获取到对应格子, index= " + itemIndex);
                    return null;
                }
                //判断索引位置周围有没有相同物体
                if (CalculateAroundByIndex(itemIndex + COLS, true) ||
                    CalculateAroundByIndex(itemIndex - COLS, true) ||
                    CalculateAroundByIndex(itemIndex + 1, true) ||
                    CalculateAroundByIndex(itemIndex - 1, true))
                {
                    break;
                }
            }
            //检测是否和其他类型相同
            if (isSameType == false)
            {
                // The second pass starts again from a fresh copy of EmptyGrids, because the first
                // pass used up its copy.
                EmptyMapsCopy.Clear();
                foreach (var i in EmptyGrids)
                {
                    EmptyMapsCopy.Add(i.Key, i.Value);
                }

                while (EmptyMapsCopy.Count != 0)
                {
                    foreach (var emptyIndexs in EmptyMapsCopy.Keys)
                    {
                        itemIndex = EmptyMapsCopy[emptyIndexs];
                        EmptyMapsCopy.Remove(itemIndex);
                        break;
                    }

                    //是否没获取到索引
                    if (itemIndex == -1)
                    {
                        Debug.LogError("无法通过对应索引获取到对应格子, index= " + itemIndex);
                        return null;
                    }

                    //判断索引位置周围有没有不同物体
                    if (CalculateAroundByIndex(itemIndex + COLS, false) ||
                        CalculateAroundByIndex(itemIndex - COLS, false) ||
                        CalculateAroundByIndex(itemIndex + 1, false) ||
                        CalculateAroundByIndex(itemIndex - 1, false))
                    {
                        break;
                    }
                }
            }

            // A neighbour match means GetCanSpawnGrids has already accepted itemIndex, so that
            // index only needs removing from EmptyGrids.
            if (isSameType)
            {
                EmptyGrids.Remove(itemIndex);
                item.isInGrid = true;
                return item;
            }

            //优先与周围相同的可以
            foreach (var i in EmptyGrids.Keys)
            {
                //操作前获取到ID和实际格子的索引
                itemIndex = EmptyGrids[i];
                // With no neighbour match, the first free cell in enumeration order is taken out
                // of EmptyGrids, and the item is placed there if GetCanSpawnGrids accepts it.
                EmptyGrids.Remove(itemIndex);
                break;
            }

            // If EmptyGrids is empty, itemIndex keeps its last value from the passes, or -1.
            // GetGridByIndex returns null for -1.
            if (item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
            {
                item.isInGrid = true;
                return item;
            }

            Debug.Log(item.transform.position + "   pos");

            return null;
        }

        /// <summary>
        /// Same three-pass placement as SpawnItemForShop. The only difference is that the item
        /// spawns at startPos instead of itemSpawnPos.
        /// </summary>
        public Item SpawnItemForMergeGiftPack(int id, Vector3 startPos)
        {
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataForStr(id);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return null;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var pos = startPos;
            // Starting at startPos lets the item travel from the gift position to the chosen cell.
            var go = ObjectPool.Spawn(prefab, pos);
            var item = go.GetComponent<Item>();
            item.Init(MergeForestItemData.level, MergeForestItemData.itemType);
            item.SetColor();

            //设定需求放置位置

            Dictionary<int, int> EmptyMapsCopy = new Dictionary<int, int>();
            foreach (var VARIABLE in EmptyGrids)
            {
                EmptyMapsCopy.Add(VARIABLE.Key, VARIABLE.Value);
            }

            int itemIndex = -1;
            bool isSameType = false;

            // Same neighbour test as in SpawnItemForShop, reading itemIndex and setting isSameType
            // in this method's scope.
            bool CalculateAroundByIndex(int index, bool sameType)
            {
                if (index >= 0 && index < AllGridItems.Count)
                {
                    var expectedGrid = GetGridByIndex(index);

                    if (expectedGrid == null || expectedGrid.gridInfo.CurrentItem == null)
                    {
                        return false;
                    }

                    if (!sameType)
                    {
                        if (expectedGrid.gridInfo.CurrentItem.gameItemInfo.Type == item.gameItemInfo.Type &&
                            item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
                        {
                            isSameType = true;
                            return true;
                        }
                    }
                    else
                    {
                        if (expectedGrid.gridInfo.CurrentItem.gameItemInfo.Type == item.gameItemInfo.Type &&
                            expectedGrid.gridInfo.CurrentItem.gameItemInfo.Level == item.gameItemInfo.Level &&
                            item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
                        {
                            isSameType = true;
                            return true;
                        }
                    }
                }

                return false;
            }
            while (EmptyMapsCopy.Count != 0)
            {
                foreach (var emptyIndexs in EmptyMapsCopy.Keys)
                {
                    itemIndex = EmptyMapsCopy[emptyIndexs];
                    EmptyMapsCopy.Remove(itemIndex);
                    break;
                }

                //是否没获取到索引
                if (itemIndex == -1)
                {
                    Debug.LogError("无法通过对应索引获取到对应格子, index= " + itemIndex);
                    return null;
                }
                //判断索引位置周围有没有相同物体
                if (CalculateAroundByIndex(itemIndex + COLS, true) ||
                    CalculateAroundByIndex(itemIndex - COLS, true) ||
                    CalculateAroundByIndex(itemIndex + 1, true) ||
                    CalculateAroundByIndex(itemIndex - 1, true))
                {
                    break;
                }
            }
            //检测是否和其他类型相同
            if (isSameType == false)
            {
                EmptyMapsCopy.Clear();
                foreach (var i in EmptyGrids)
                {
                    EmptyMapsCopy.Add(i.Key, i.Value);
                }

                while (EmptyMapsCopy.Count != 0)
                {
                    foreach (var emptyIndexs in EmptyMapsCopy.Keys)
                    {
                        itemIndex = EmptyMapsCopy[emptyIndexs];
                        EmptyMapsCopy.Remove(itemIndex);
                        break;
                    }

                    //是否没获取到索引
                    if (itemIndex == -1)
                    {
                        Debug.LogError("无法通过对应索引获取到对应格子, index= " + itemIndex);
                        return null;
                    }

                    //判断索引位置周围有没有不同物体
                    if (CalculateAroundByIndex(itemIndex + COLS, false) ||
                        CalculateAroundByIndex(itemIndex - COLS, false) ||
                        CalculateAroundByIndex(itemIndex + 1, false) ||
                        CalculateAroundByIndex(itemIndex - 1, false))
                    {
                        break;
                    }
                }
            }

            // A neighbour match removes the chosen index from the real EmptyGrids. The passes only
            // used up the copy.
            if (isSameType)
            {
                EmptyGrids.Remove(itemIndex);
                item.isInGrid = true;
                return item;
            }

            //优先与周围相同的可以
            foreach (var i in EmptyGrids.Keys)
            {
                //操作前获取到ID和实际格子的索引
                itemIndex = EmptyGrids[i];
                EmptyGrids.Remove(itemIndex);
                break;
            }

            // Fallback to the first free cell, which is removed from EmptyGrids before
            // GetCanSpawnGrids is called.
            if (item.GetCanSpawnGrids(GetGridByIndex(itemIndex)))
            {
                item.isInGrid = true;
                return item;
            }

            Debug.Log(item.transform.position + "   pos");

            return null;
        }

        // 从索引属性里得到要求的格子
        public GridItem GetGridByIndex(int index)
        {
            // Returns null instead of throwing for any index outside 0 to AllGridItems.Count - 1.
            GridItem result;
            if (!TryGetGridByIndex(index, out result))
            {
                return null;
            }

            return result;
        }

        public bool TryGetGridByIndex(int index, out GridItem gridItem)
        {
            // Negative and too-large indices both give false and a null grid.
            if (index >= AllGridItems.Count || index < 0)
            {
                gridItem = null;
                return false;
            }

            gridItem = AllGridItems[index];
            return true;
        }

        /// <summary>
        /// Draws a UID from 1 up to Int32.MaxValue - 1 (the upper bound of Random.Range is
        /// exclusive for ints) and redraws on a collision. The item is registered under the UID, so
        /// a UID is never 0 or negative.
        /// </summary>
        public int CreateItemUID(Item item)
        {
            int newCode = -1;
            do
            {
                newCode = UnityEngine.Random.Range(1, Int32.MaxValue);
            } while (ItemUIDMaps.ContainsKey(newCode));

            ItemUIDMaps.Add(newCode, item);
            return newCode;
        }

        /// <summary>
        /// 随机一个空余位置ID
        /// </summary>
        /// <returns></returns>
        private int CreateRandom()
        {
            // Takes the first key in the dictionary's enumeration order, removes it and returns
            // it. Returns -1 when no free cells remain.
            int newIndex = 0;

            if (EmptyGrids.Count == 0)
            {
                return -1;
            }

            // The key is removed just before break, so the enumerator is not used after the
            // change.
            foreach (var i in EmptyGrids.Keys)
            {
                //操作前获取到ID和实际格子的索引
                newIndex = EmptyGrids[i];
                EmptyGrids.Remove(newIndex);
                break;
            }

            return newIndex;
        }

        /// <summary>
        /// 通过形状加载对应预制体，1对1对应
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="prefab"></param>
        public void LoadPrefabByShape(int shape, out GameObject prefab)
        {
            // Shapes 11, 22 and 111 are the only ones recognised. Any other shape logs an error
            // and leaves prefab null for the caller to pass to the pool.
            prefab = null;
            switch (shape)
            {
                case 11:
                    prefab = itemPrefab11;
                    break;
                case 22:
                    prefab = itemPrefab22;
                    break;
                case 111:
                    prefab = itemPrefabHuman;
                    break;
            }

            if (prefab == null)
            {
                Debug.LogError("实例化预制体错误" + shape);
            }
        }

        #endregion

        #region 动物气泡

        /// <summary>
        /// Returns whether GetCanSpawnGridForBobble placed the new item, starting from targetGrid's
        /// index. Missing item data returns false and spawns nothing.
        /// </summary>
        public bool FlyItemForBobble(MergeForestItemType type, int level, GridItem targetGrid, Vector3 pos)
        {
            return SpawnItemBubble(type, level, targetGrid, pos);
        }

        /// <summary>
        /// The optional callback is forwarded to the bool-returning SpawnItem overload.
        /// </summary>
        private bool SpawnItemBubble(MergeForestItemType type, int level, GridItem targetGrid, Vector3 pos,
            Action<Item> ac = null)
        {
            Item item;
            return SpawnItem(type, level, targetGrid, pos, out item, ac);
        }

        /// <summary>直接生成物品至指定位置格子
        /// 返回指定位置的物品
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <param name="pos"></param>
        private bool SpawnItem(MergeForestItemType type, int level, GridItem targetGrid, Vector3 pos, out Item item,
            Action<Item> ac = null)
        {
            // Resolves to the private overload with an out Item, which returns bool, not the void
            // overload used by CreateNewItem.
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
            if (MergeForestItemData == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                item = null;
                return false;
            }

            GameObject prefab;
            LoadPrefabByShape(MergeForestItemData.shape, out prefab);
            var go = ObjectPool.Spawn(prefab, pos);
            var _item = go.GetComponent<Item>();
            _item.Init(level, type);
            _item.SetColor();

            item = _item;
            // Only the target index and the item are passed, so the reward and eat-food defaults
            // of the other path are not used here.
            bool result = _item.GetCanSpawnGridForBobble(targetGrid.gridInfo.Index, _item);

            // The callback runs after the placement attempt, whether or not it succeeded.
            if (ac != null) ac(_item);
            return result;
        }

        #endregion

        #region 坐标转换及各个方位坐标

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="gridItem"></param>
        public int GetIndexByGrid(GridItem gridItem)
        {
            // Two linear scans, Contains and then IndexOf. Absent grids give -1.
            if (!AllGridItems.Contains(gridItem))
            {
                return -1;
            }

            return AllGridItems.IndexOf(gridItem);
        }

        /// <summary>
        /// 获取选中的格子的位置
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public int GetGridPos(GridItem gridItem)
        {
            // Returns the cell's row and column packed into one number by ResultPos, not its list
            // index.
            if (!AllGridItems.Contains(gridItem))
            {
                return -1;
            }

            return CalculateGridIndex(AllGridItems.IndexOf(gridItem));
        }

        /// <summary>
        /// 将索引转换为行列表示
        /// </summary>
        /// <param name="index"></param>
        private int CalculateGridIndex(int index)
        {
            // Example: index 520 is row 10 and column 20, which packs to "10" + "20", parsed as
            // 1020.
            return int.Parse(ResultPos(GridPosX(index), GridPosY(index)));
        }

        /// <summary>
        /// 将行列转换为两个字符串的ID
        /// </summary>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        private string ResultPos(int posX, int posY)
        {
            // Values below ROWS get a leading "0", so each half has at least two digits. Parsing
            // drops leading zeros: row 0 and column 5 give "0005", which becomes 5.
            return (posX < ROWS ? "0" + posX : posX.ToString()) + (posY < ROWS ? ("0" + posY) : posY.ToString());
        }

        /// <summary>
        /// 索引转X行
        /// </summary>
        /// <param name="gridIndex"></param>
        public int GridPosX(int gridIndex)
        {
            // Worked: index 77 gives 77 / 50 = 1, and GridPosY gives 77 % 50 = 27. The pair is
            // packed as 127 by ResultPos.
            return gridIndex / COLS;
        }

        /// <summary>
        /// 索引转Y行
        /// </summary>
        /// <param name="gridIndex"></param>
        public int GridPosY(int gridIndex)
        {
            // Column within the row: index 77 gives 27.
            return gridIndex % COLS;
        }

        /// <summary>
        /// 物体向上偏移的一个格子索引的值
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public int UpIndex(GridItem gridItem)
        {
            // Passes the packed value from GetGridPos to CommonGetPosX with up set.
            int currentPosX = GetGridPos(gridItem);
            return CommonGetPosX(currentPosX, true);
        }

        /// <summary>
        ///  物体向下偏移的一个格子索引的值
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public int DownIndex(GridItem gridItem)
        {
            // Same as UpIndex with up cleared.
            int currentPosX = GetGridPos(gridItem);
            return CommonGetPosX(currentPosX, false);
        }

        /// <summary>
        /// // 向上或者向下获取X值 up 为true 则向上
        /// </summary>
        /// <param name="index"></param>
        /// <param name="up"></param>
        private int CommonGetPosX(int index, bool up)
        {
            // The row count used for the bound is AllGridItems.Count / COLS, so only full rows
            // count.
            int currentPosX = GridPosX(index);
            // up subtracts one row and down adds one. A row outside the board returns -1.
            int offSetPosX = currentPosX - (up ? 1 : -1);
            if (offSetPosX < 0 || offSetPosX >= AllGridItems.Count / COLS)
            {
                return -1;
            }

            int currentPosY = GridPosY(index);
            return int.Parse(ResultPos(offSetPosX, currentPosY));
        }

        /// <summary>
        /// 格子向左偏移的一个位置格子索引的值
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public int LeftIndex(GridItem gridItem)
        {
            // Passes the packed value from GetGridPos to CommonGetPosY with left set.
            int currentPosY = GetGridPos(gridItem);
            return CommonGetPosY(currentPosY, true);
        }

        /// <summary>
        /// 格子向右偏移的一个格子索引的值
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public int RightIndex(GridItem gridItem)
        {
            // Same as LeftIndex with left cleared.
            int currentPosY = GetGridPos(gridItem);
            return CommonGetPosY(currentPosY, false);
        }

        /// <summary>
        /// 向左或者向右获取Y值
        /// </summary>
        /// <param name="index"></param>
        /// <param name="left"></param>
        private int CommonGetPosY(int index, bool left)
        {
            // left subtracts one column and right adds one. A column outside 0 to COLS - 1 returns
            // -1.
            int currentPosY = GridPosY(index);
            int offSetPosY = currentPosY - (left ? 1 : -1);

            // The bound is the fixed COLS, not anything read from the board.
            if (offSetPosY < 0 || offSetPosY >= COLS)
            {
                return -1;
            }

            int currentPosX = GridPosX(index);
            return int.Parse(ResultPos(currentPosX, offSetPosY));
        }

        #endregion

        #region 物品选中时逻辑

        /// <summary>
        /// 选中时显示周围物体正在被选中
        /// 操作时显示周围的物体可以消除，并且将物体加入
        /// </summary>
        /// <param name="isShow"></param>
        public void SetSelectedStatus(bool isShow, Item selectedItem)
        {
            // During guide big step 5, while Guide6.Step is 0, four fixed cells are highlighted
            // instead of the merge list. 686 is the cell directly below 636 given the stride of
            // 50.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 5)
            {
                if (Client.Ins.Guide.Guide6.Step == 0)
                {
                    List<Item> indexs = new List<Item>();
                    // Each of these cells must hold an item at that guide step, since
                    // SetSelectedImg is called on it without a null check.
                    Item item00 = AllGridItems[635].gridInfo.CurrentItem;
                    Item item01 = AllGridItems[636].gridInfo.CurrentItem;
                    Item item02 = AllGridItems[637].gridInfo.CurrentItem;
                    Item item10 = AllGridItems[686].gridInfo.CurrentItem;
                    indexs.Add(item00);
                    indexs.Add(item01);
                    indexs.Add(item02);
                    indexs.Add(item10);
                    foreach (var item in indexs)
                    {
                        if (selectedItem != item)
                        {
                            item.SetSelectedImg(isShow);
                        }
                    }
                }
            }
            else
            {
                // Outside that guide step, every merge item except the selected one is
                // highlighted, except items whose current cell IsBlock.
                foreach (var item in NeedToMergeItems)
                {
                    if (selectedItem != item && !item.gameItemInfo.CurrentGridItem.IsBlock)
                    {
                        item.SetSelectedImg(isShow);
                    }
                }
            }

            // Hiding also empties NeedToMergeItems, so a merge that reads the list has to run
            // before the highlight is turned off.
            if (!isShow)
            {
                NeedToMergeItems.Clear();
            }
        }

        public bool IsDraggingItem()
        {
            return DraggingItem != null;
        }

        #endregion

        #region 可合成的最大个数

        /// <summary>
        /// The four count fields below are written only by CalculateCanMergeNums. MergeFX,
        /// AddPassScoreByMerge and the upgrade methods read them.
        /// </summary>
        public int canMergeNums; // Number of items that can be merged
        /// <summary>
        /// Includes the dragged item, because CalculateCanMergeNums adds one to the count it is
        /// given.
        /// </summary>
        public int totalToMergeNums; //当前选中的总个数。

        /// <summary>
        /// 0 or 1: a remaining group of three or four gives one result.
        /// </summary>
        public int mergeNumsByThree; //3触发的个数

        /// <summary>
        /// Two per full group of five, so 10 items give 4.
        /// </summary>
        public int mergeNumsByFive; //5触发的个数
        public bool IsCollecting;

        /// <summary>
        /// nums is the number of matching items not counting the dragged one. Under 3 in total
        /// returns false and leaves the four fields holding their previous values.
        /// </summary>
        public bool CalculateCanMergeNums(int nums)
        {
            // Counts the dragged item, so 2 neighbours make a total of 3.
            nums = nums + 1;
            if (nums < 3)
            {
                return false;
            }

            // When Client.Ins.Shop.GetMonthBCardIsOpen() is true and the total is at least 5, the
            // leftover group of three is not counted.
            if (nums >= 5 && Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                mergeNumsByThree = 0;
            }
            else
            {
                // Three-groups come from the remainder after fives. A total of 8 leaves 3, which
                // gives 1; a total of 7 leaves 2, which gives 0.
                mergeNumsByThree = nums % 5 / 3;
            }

            // Example totals: 4 gives 0, 7 gives 2 and 10 gives 4.
            mergeNumsByFive = nums / 5 * 2;

            // For a total of 8 without the shop flag: 1 + 2 = 3 results. With the flag: 0 + 2 = 2.
            canMergeNums = mergeNumsByThree + mergeNumsByFive;
            totalToMergeNums = nums;
            return true;
        }

        #endregion

        #region 修改struct 优先直接修改副本

        /// <summary>
        /// The Book entry for exactly this type and level is returned when present. Otherwise it
        /// falls back to the nearest lower level found in the Book, which may be null.
        /// </summary>
        public BaseGoods GetGoods(MergeForestItemType type, int level)
        {
            BaseGoods goods = Client.Ins.Book.GetFromMap(type, level);

            if (goods == null)
            {
                goods = ByItemGataGetGoods(level, type);
            }
            else
            {
                return goods;
            }

            return goods;
        }

        /// <summary>
        /// 从图鉴列表内取得物体，包含相同类型，低等级
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public List<BaseGoods> GetGoodsContainsLowLevel(MergeForestItemType type, int current)
        {
            // Collects Book entries for levels 1 through current and skips missing ones. When none
            // are found it returns null, not an empty list.
            List<BaseGoods> copys = new List<BaseGoods>();
            for (int i = 1; i <= current; i++)
            {
                BaseGoods goods = Client.Ins.Book.GetFromMap(type, i);
                if (goods != null)
                {
                    copys.Add(goods);
                }
            }

            if (copys.Count > 0)
            {
                return copys;
            }

            return null;
        }

        //修改struct 从图鉴寻找对应物体找不到则直接拷贝一份图鉴内原有的物体
        private BaseGoods ByItemGataGetGoods(int level, MergeForestItemType type)
        {
            // Missing item data gives null. Otherwise it walks down from level to 1 using the
            // data's itemType and returns the first Book entry it finds.
            BaseGoods goods = null;
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
            if (MergeForestItemData != null)
            {
                for (int i = level; i > 0; i--)
                {
                    goods = Client.Ins.Book.GetFromMap(MergeForestItemData.itemType, i);
                    if (goods != null)
                    {
                        break;
                    }
                }
            }

            return goods;
        }

        #endregion

        #region 2x2相关

        /// <summary>
        /// Looks for the exact entry first, then any entry from level 1 up to maxLevel - 1. Without
        /// any, it returns _gridItem or cell 0. With an entry, it returns that item's cell, or a
        /// same-type cell when the item has none, and cell 0 as a last resort.
        /// </summary>
        public GridItem GetGridInSameTypeAndLevel(MergeForestItemType type, int level, GridItem _gridItem = null)
        {
            BaseGoods goods = Client.Ins.Book.GetFromMap(type, level);
            //随机为数据已解锁的类型
            var maxLevel = Client.Ins.MergeForest.GetItemDataFromMap(level, type).maxLevel;
            // maxLevel is read from the item data before this check, so the data for type and
            // level must exist.
            if (goods == null)
            {
                for (int i = 1; i < maxLevel; ++i)
                {
                    goods = Client.Ins.Book.GetFromMap(type, i);
                    if (goods)
                        break;
                }
            }

            if (goods == null)
            {
                return _gridItem != null ? _gridItem : AllGridItems[0];
            }
            else
            {
                // The entry's own item gives the cell it stands on, if any.
                GridItem gridItem = goods.item.gameItemInfo.CurrentGridItem;
                if (gridItem == null)
                {
                    gridItem = GetGridInSameType(type, level);
                }

                return gridItem != null ? gridItem : AllGridItems[0];
            }
        }

        /// <summary>
        /// 获取相同物体的格子，找不到时随机返回一个有图鉴的物体的格子
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <returns>Grid</returns>
        public GridItem GetGridInSameType(MergeForestItemType type, int level)
        {
            // Scans levels from 0 up to maxLevel - 1 and returns the targetGrid of the first Book
            // entry found. Missing data or no entry gives null.
            BaseGoods goods = null;
            var MergeForestItemData = Client.Ins.MergeForest.GetItemDataFromMap(level, type);
            //随机获取一个已经解锁的树木
            if (MergeForestItemData != null)
            {
                for (int i = 0; i < MergeForestItemData.maxLevel; ++i)
                {
                    goods = Client.Ins.Book.GetFromMap(MergeForestItemData.itemType, i);
                    if (goods != null)
                    {
                        return goods.targetGrid;
                    }
                }
            }

            return null;
        }

        #endregion

        #region 处理需要工人时间最短的物体

        /// <summary>
        /// Returns the item whose goods has the smallest NextFinishTime. On a tie, the one earlier
        /// in the list is kept. An empty list gives null.
        /// </summary>
        public Item GetLessTimeItemPos()
        {
            if (ItemsForWorkerPos.First == null)
            {
                return null;
            }

            Item lessTimeItem = ItemsForWorkerPos.First.Value;
            foreach (var item in ItemsForWorkerPos)
            {
                if (item == lessTimeItem)
                {
                    continue;
                }

                // Strict less-than keeps the first of equal times.
                if (item.goods.goodsInfo.NextFinishTime < lessTimeItem.goods.goodsInfo.NextFinishTime)
                {
                    lessTimeItem = item;
                }
            }

            return lessTimeItem;
        }

        /// <summary>
        /// Works on the singleton's list through Ins. The Contains check keeps an item from being
        /// added twice.
        /// </summary>
        public void AddToWorkerPos(BaseGoods goods)
        {
            if (Singleton<GameManager>.Ins.ItemsForWorkerPos.Contains(goods.item))
            {
                return;
            }

            Singleton<GameManager>.Ins.ItemsForWorkerPos.AddLast(goods.item);
        }

        /// <summary>
        /// Removing an item that is not listed does nothing.
        /// </summary>
        public void RemoveWorkerPos(BaseGoods goods)
        {
            if (!Singleton<GameManager>.Ins.ItemsForWorkerPos.Contains(goods.item))
            {
                return;
            }

            Singleton<GameManager>.Ins.ItemsForWorkerPos.Remove(goods.item);
        }

        #endregion

        #region 自动移动相机至指定位置

        /// <summary>
        /// Blocks camera drag, EasyTouch input and the UI event system, moves the main camera over
        /// 1 s to the target's x and y with z at -10, and re-enables all three on completion before
        /// selecting the goods and showing its diamond button.
        /// </summary>
        public void MoveCameraToTarget(Transform transform, BaseGoods goods)
        {
            //禁止滑动屏幕
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            EasyTouch.SetEnabled(false);
            // Kept in a field so the completion callback reactivates the same object it turned
            // off.
            _eventSystem =
                EventSystem.current.gameObject;
            _eventSystem.SetActive(false);
            // The camera is moved, not the SmoothFollow target, so SmoothFollow's movement stays
            // disabled until the move completes.
            DOTween.Sequence().Append(
                    Singleton<SmoothFollow>.Ins.mainCamera.transform.DOMove(
                        new Vector3(transform.position.x, transform.position.y, -10f), 1f))
                .OnStart(() =>
                {
                    //禁止滑动屏幕
                    EasyTouch.SetEnabled(false);
                    _eventSystem =
                        EventSystem.current
                            .gameObject;
                    _eventSystem.SetActive(false);
                    Singleton<SmoothFollow>.Ins.IsCanMove = false;
                })
                .OnComplete(() =>
                {
                    // selectedGoods is set only after the move finishes, so selection-dependent
                    // input sees it once input is enabled again.
                    Singleton<GameManager>.Ins.selectedGoods = goods;

                    //恢复滑动屏幕
                    EasyTouch.SetEnabled(true);
                    _eventSystem.SetActive(true);
                    Singleton<SmoothFollow>.Ins.IsCanMove = true;
                    goods.item.mHUDDisplay.ShowDiamondBtn();
                });
        }

        #endregion

        #region 处理指向箭头的物体

        /// <summary>
        /// Resets this object's scale to one and rotates arrow to face target. Without a target it
        /// returns before touching anything.
        /// </summary>
        public void ShowArrowTips()
        {
            if (!target)
            {
                return;
            }

            //临时解决多出来的箭头
            transform.localScale = Vector3.one;
            Vector3 tmpPosition = target.position;
            if (arrow)
            {
                arrow.eulerAngles = GetArrowEuler(tmpPosition);
            }
        }

        /// <summary>
        /// Returns the Euler rotation that turns arrow so its local up axis faces TargetPos. The
        /// -90 aligns up with the atan2 zero direction, which points right.
        /// </summary>
        public Vector3 GetArrowEuler(Vector3 TargetPos)
        {
            // arrow must be set, since its position is read without a check.
            float disX = TargetPos.x - arrow.transform.position.x;
            float disY = (TargetPos.y - arrow.transform.position.y);
            // Example with arrow z at 0: a target straight to the right gives atan2 = 0, so angle
            // is -90; a target straight to the left gives 180 - 90 = 90.
            float angle = Mathf.Atan2(disY, disX) * 180 / Mathf.PI - 90 - arrow.eulerAngles.z;

            // Only angles above 180 are wrapped; large negative values pass through, which gives
            // an equivalent rotation.
            if (angle > 180)
            {
                angle -= 360;
            }

            return new Vector3(0, 0, arrow.eulerAngles.z + angle);
        }

        #endregion

        #region UI相关

        /// <summary>
        /// Forwards to MainDialog so board code needs no direct link to the dialog.
        /// </summary>
        public void RefreshSpawnShopUI()
        {
            MainDialog.Ins.RefreshSpawnShopUI();
        }

        //修改struct 优先直接修改副本
        //人类代币
        public void HumanTokenToHuman(Item selectedItem)
        {
            // Runs only for a HumanToken one level below max. The drop cell is taken first, then
            // the level is raised, and merge items are consumed before TokenToHuman is called with
            // that cell.
            if (selectedItem.goods is HumanToken && selectedItem.gameItemInfo.Level == selectedItem.maxLevel - 1)
            {
                //需要提前拿到格子的信息 因为下面的处理可能会修改格子的状态
                GridItem targetGrid = selectedItem.SpawnGridForDrop();

                //按理说所有的代币都是从树里来，所以应该只会需要存在基础的人类代币和找到的人类代币两种情况
                selectedItem.gameItemInfo.Level += 1;

                //这个判断用来计算需要销毁的物体
                int notDestroyNums = 1;
                // Empties the merge list. The token and the item on selectedGrid are always
                // cleared and despawned. Of the other items, only the first one reached is
                // despawned, and the rest are dropped from the list but left on the board.
                while (NeedToMergeItems.Count != 0)
                {
                    Item item = NeedToMergeItems[0];
                    NeedToMergeItems.RemoveAt(0);
                    //原物体和下方的含有代币的物体需要删除
                    if (selectedItem == item || selectedGrid.gridInfo.CurrentItem == item)
                    {
                        // Both sets lose the goods before the item's data is cleared.
                        if (CanRemoveSet.Contains(item.goods))
                        {
                            CanRemoveSet.Remove(item.goods);
                        }

                        if (NotCanRemoveSet.Contains(item.goods))
                        {
                            NotCanRemoveSet.Remove(item.goods);
                        }

                        item.ClearGridData();
                        item.ClearSelfData();
                        ItemUIDMaps.Remove(item.gameItemInfo.UID);
                        item.DespawnItem();
                        continue;
                    }

                    //其他物体只销毁第一个
                    if (notDestroyNums != 1)
                    {
                        // notDestroyNums starts at 1, so after the first other item every further
                        // one reaches this continue. With [token, X, Y], for example, X is removed
                        // and Y stays.
                        continue;
                    }

                    // Dropping the counter to 0 means later items skip despawning.
                    --notDestroyNums;

                    if (CanRemoveSet.Contains(item.goods))
                    {
                        CanRemoveSet.Remove(item.goods);
                    }

                    if (NotCanRemoveSet.Contains(item.goods))
                    {
                        NotCanRemoveSet.Remove(item.goods);
                    }

                    item.ClearGridData();
                    item.ClearSelfData();
                    ItemUIDMaps.Remove(item.gameItemInfo.UID);
                    item.DespawnItem();
                }

                (selectedItem.goods as HumanToken).TokenToHuman(selectedItem, targetGrid);
                // The list is cleared again after TokenToHuman, whatever that call did with it.
                NeedToMergeItems.Clear();
            }
        }

        //修改struct 优先直接修改副本 完成
        //世界树种子
        public void WorldTreeSeedToWorldTree(Item selectedItem, int baseGridState)
        {
            //需要提前拿到格子的信息 因为下面的处理可能会修改格子的状态
            GridItem targetGridItem = selectedItem.SpawnGridForDrop();

            //先获取世界树种子需要消耗的数量 世界树种子的消耗数量 = 总消耗数量 -3
            int item32NeedSpawn = NeedToMergeItems.Count - 3;

            // item32NeedSpawn is computed before the list is drained: 5 merge items give 2 seeds
            // put back, and 3 or fewer give none. Every item except selectedItem is cleared,
            // despawned and flagged. selectedItem only loses its UID here.
            while (NeedToMergeItems.Count != 0)
            {
                var item = NeedToMergeItems[0];
                NeedToMergeItems.RemoveAt(0);
                // selectedItem stays alive in this loop because its shape, level and type are
                // copied later by CreateNotMergeItem.
                if (item == selectedItem)
                {
                    ItemUIDMaps.Remove(item.gameItemInfo.UID);
                    continue;
                }

                item.ClearGridData();
                item.ClearSelfData();
                ItemUIDMaps.Remove(item.gameItemInfo.UID);
                item.DespawnItem();
                //防止死循环的标记
                item.IsCalculateFlag = true;
            }

            //生成世界树
            SpawnItem22GoodsForSundries(MergeForestItemType.WorldTree, 1, targetGridItem, baseGridState);
            // The world tree is spawned as a level-1 2x2 item at the block for baseGridState. The
            // flag is saved after that.
            Client.Ins.MergeForest.SetIsHaveWorldTree(true);

            // Flagging the seed keeps it out of merge scans while the replacement items are
            // placed.
            selectedItem.IsCalculateFlag = true;

            //创建不需要合成的物体 = 需要销毁的个数 - 明确不需要销毁的个数
            CreateNotMergeItem(item32NeedSpawn, selectedItem, targetGridItem);

            // Leftover seeds are created before this, so they copy selectedItem while it is still
            // intact.
            if (selectedItem != null && selectedItem.goods != null && selectedItem.goods is WorldTreeSeed)
            {
                (selectedItem.goods as WorldTreeSeed).ChangeToCoin();
            }

            // selectedItem is cleared and despawned last, after every step that reads it.
            selectedItem.ClearGridData();
            selectedItem.ClearSelfData();
            selectedItem.DespawnItem();
            NeedToMergeItems.Clear();

            // Task and dialog updates come after the board has settled.
            Client.Ins.WorldTree.MergeWorldTree();
            TheTreeOfWorldGotDialog.Show();

            //主构造中创建世界树立牌,解锁升级灰姑娘
            MergeForestGameModule.EventOnMergeWorldTree?.Trigger();
        }

        //创建不需要合成的物体
        private void CreateNotMergeItem(int notMergeNum, Item selectedItem, GridItem gridItem)
        {
            //临时列表用来存放需要重置计算标签的物体
            List<Item> items = new List<Item>();

            // Spawns notMergeNum copies of selectedItem's shape, level and type at the cell
            // position. Zero or negative counts spawn nothing.
            for (int i = 0; i < notMergeNum; i++)
            {
                //全部用当前物体的数据
                GameObject prefabs;
                LoadPrefabByShape(selectedItem.gameItemInfo.Shape, out prefabs);
                var go = ObjectPool.Spawn(prefabs, gridItem.transform.position);
                var goitem = go.GetComponent<Item>();
                goitem.Init(selectedItem.gameItemInfo.Level, selectedItem.gameItemInfo.Type, () => { CommonMerge(goitem); });
                goitem.SetColor();
                items.Add(go.GetComponent<Item>());
            }

            // Each copy takes a free cell starting from gridItem's index, and its calculation flag
            // is reset.
            foreach (var item in items)
            {
                item.OccupiedEmptyGridItem(gridItem.gridInfo.Index, item);
                //重置标记
                Item.ClearCalculateFlag(item);
            }
        }

        #endregion

        //初始化格子索引切割后的数据
        private void InitialGridProperty()
        {
            // Saved record i is applied to cell i only when its gridIndex matches the cell's
            // Index. Records that don't match leave the cell unchanged.
            for (int i = 0; i < Client.Ins.MergeForest.SundriesDataMap.Count; ++i)
            {
                //初始化格子的区域属性
                if (Client.Ins.MergeForest.SundriesDataMap[i].gridIndex == AllGridItems[i].gridInfo.Index)
                {
                    // isGrid is stored as an int; only 1 counts as a grid cell.
                    AllGridItems[i].gridInfo.IsGrid = (Client.Ins.MergeForest.SundriesDataMap[i].isGrid == 1);

                    // Negative saved areas become AreaNull.
                    if ((int)Client.Ins.MergeForest.SundriesDataMap[i].area >= 0)
                    {
                        AllGridItems[i].gridInfo.Area = Client.Ins.MergeForest.SundriesDataMap[i].area;
                    }
                    else
                    {
                        AllGridItems[i].gridInfo.Area = GridArea.AreaNull;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the guide steps listed in CanClickInGuide. Otherwise it returns true
        /// when ModMenu has more than one child, a menu overlays the main dialog, a tip is being
        /// touched, or ModTask has any child.
        /// </summary>
        public bool GetClick()
        {
            // The guide check runs first, so at those steps the UI checks are not evaluated.
            if (CanClickInGuide())
            {
                return false;
            }

            if (UIMod<ModMenu>.Ins.transform.childCount > 1 || UIMod<ModMenu>.Ins.IsOverlayMainDialog() ||
                InputManager.Ins.IsTouchTips || UIMod<ModTask>.Ins.transform.childCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when ModMenu reports more than one page.
        /// </summary>
        public bool ViewCount()
        {
            return UIMod<ModMenu>.Ins.PagesCount > 1;
        }

        #region 引导逻辑

        /// <summary>
        /// 设置引导时物体是否可以移动
        /// </summary>
        /// <param name="index"></param>
        /// <param name="gridsList"></param>
        public void SetItemMoveStateInGuide(int index, int[] gridsList)
        {
            // Every item is locked first. Then, among the listed cells, only the item on cell
            // index can move. With index 5 and cells {4, 5, 6}, only cell 5's item is draggable.
            SetAllItemMoveStateInGuide(false);
            foreach (var item in gridsList)
            {
                var gridItem = AllGridItems[item].gridInfo.CurrentItem;
                if (gridItem != null)
                {
                    gridItem.SetItemMoveState(item == index);
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void ClearItemMoveStateInGuide(bool isCanDrog = true)
        {
            // Defaults to true, which makes every item on the board movable again.
            SetAllItemMoveStateInGuide(isCanDrog);
        }

        /// <summary>
        /// Empty cells are skipped; every occupied cell gets the same state.
        /// </summary>
        public void SetAllItemMoveStateInGuide(bool isCanDrog)
        {
            for (int i = 0; i < AllGridItems.Count; i++)
            {
                var gridItem = AllGridItems[i].gridInfo.CurrentItem;
                if (gridItem != null)
                {
                    gridItem.SetItemMoveState(isCanDrog);
                }
            }
        }

        /// <summary>
        /// 引导隐藏其他格子上的物品
        /// </summary>
        /// <param name="gridsOtherList"></param>
        /// <param name="isHide">是否隐藏</param>
        public void HideOtherItems(int[] gridsOtherList, bool isHide)
        {
            // isHide is passed straight to SetActive, so true activates the items and false hides
            // them.
            for (int i = 0; i < gridsOtherList.Length; i++)
            {
                var gridItem = AllGridItems[gridsOtherList[i]];
                if (gridItem.gridInfo.CurrentItem != null)
                {
                    gridItem.gridInfo.CurrentItem.gameObject.SetActive(isHide);
                }
            }
        }

        /// <summary>
        /// Advances the guide after a merge. Big step 0 at small steps 16 to 18 moves Guide1 on,
        /// big step 5 at small step 0 moves Guide6 on, and big step 7 at small steps 1 or 2 moves
        /// Guide8 on. The checks are independent, but only the current big step can match.
        /// </summary>
        private void GuideNextSteps()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                // Small steps below 1 map to 0, so 0 and negative values both read as 0, and 17
                // stays 17.
                int smallId = Client.Ins.Guide.NowGuidingSmallStep(0) - 1 < 0
                    ? 0
                    : Client.Ins.Guide.NowGuidingSmallStep(0);
                if (smallId == 16 || smallId == 17 || smallId == 18)
                {
                    Client.Ins.Guide.Guide1.UpStep(1);
                    Client.Ins.Guide.Guide1.CheckGuide();
                }
            }

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 5)
            {
                int smallId = Client.Ins.Guide.NowGuidingSmallStep(5) - 1 < 0
                    ? 0
                    : Client.Ins.Guide.NowGuidingSmallStep(5);
                if (smallId == 0)
                {
                    Client.Ins.Guide.Guide6.UpStep(1);
                    Client.Ins.Guide.Guide6.CheckGuide();
                }
            }

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 7)
            {
                int smallId = Client.Ins.Guide.NowGuidingSmallStep(7) - 1 < 0
                    ? 0
                    : Client.Ins.Guide.NowGuidingSmallStep(7);
                if (smallId == 1 || smallId == 2)
                {
                    Client.Ins.Guide.Guide8.UpStep(1);
                    Client.Ins.Guide.Guide8.CheckGuide();
                }
            }
        }

        /// <summary>
        /// True at big step 0, small steps 19, 20 or 30, and at big step 8, small step 1. IsGuiding
        /// is not checked.
        /// </summary>
        private bool CanClickInGuide()
        {
            int bigId = Client.Ins.Guide.NowGuidingBigStep;
            switch (bigId)
            {
                // Each case returns only for its listed small steps and breaks to false otherwise.
                case 0:
                    int smallId = Client.Ins.Guide.NowGuidingSmallStep(0);
                    if (smallId == 19 || smallId == 20 || smallId == 30)
                    {
                        return true;
                    }

                    break;
                //做任务 最后开箱子设置能再点击的数值
                case 8:
                    int smallId1 = Client.Ins.Guide.NowGuidingSmallStep(8);
                    if (smallId1 == 1)
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Records three fixed goods IDs in the Book on every Initial.
        /// </summary>
        public void TempUnLockDatas()
        {
            int[] ids = new int[]
            {
                120100, 140301, 140103
            };
            for (int i = 0; i < ids.Length; i++)
            {
                Client.Ins.Book.SaveHadGoodsID(ids[i]);
            }
        }

        //放在协程里包装一下，对外屏蔽协程本身的调用; action: 需要延时执行的方法
        public void Delay(Action action)
        {
            // Starts a coroutine that waits one frame and then invokes action. A null action is
            // skipped.
            StartCoroutine(DelayOneFrame());

            IEnumerator DelayOneFrame()
            {
                // Yielding a bool is not a Unity wait instruction, so Unity just resumes on the
                // next frame, whatever the dictionary lookup returns.
                yield return ActivityModule.ActivityDurationDict.ContainsKey(ActivityType.SweetInvention);
                action?.Invoke();
            }
        }

        /// <summary>
        /// The signature matches the ShowBuildQuickIcon event that OnEnable registers it with.
        /// </summary>
        private void RefreshBuildingIcon(ClientEvent e = null, params object[] args)
        {
        }

        public void OnClickBuilding()
        {
        }
    }
}
