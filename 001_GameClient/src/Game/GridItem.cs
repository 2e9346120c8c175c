/*
 * Drives one cell of the merge board. It holds the cell's GridInfo, draws the cell's ground
 * sprite, and keeps the cell's lock, fog, area and emptiness flags in step with the item on it.
 * LoadData is the entry point: it binds the GridInfo, works out the first lock state and computes
 * the neighbour indexes. After that the cell mostly reacts to events registered in Awake and
 * OnEnable, such as area and fog unlocks, darkening, map hiding and guide masks, and each handler
 * filters by the cell's own area or index. SetData and ClearData move items in and out and keep
 * GameManager.EmptyGrids and the saved item data consistent.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UnityEngine;
using XPlugin.Update;
using UI;

namespace Game
{
    public class GridItem : MonoBehaviour
    {
        #region 变量
        /// <summary>
        /// Shared state for this cell. Every handler below reads or writes it, so LoadData must
        /// have assigned it before any event arrives.
        /// </summary>
        public GridInfo gridInfo;
        
        /// <summary>
        /// Ground object that MapHiddenEvent shows or hides as a whole when its area is revealed or
        /// hidden.
        /// </summary>
        [RenameAttr("格子")]  public GameObject Land;
        /// <summary>
        /// Renderer whose sprite and sortingOrder are swapped by FreshColor, SetGridColor and the
        /// black-mask handlers.
        /// </summary>
        [RenameAttr("格子图片")] public SpriteRenderer landImage;

        /// <summary>
        /// When true, Awake creates a guide mask for this cell, but only while the guide has not
        /// fully ended.
        /// </summary>
        [Header("引导遮罩")]
        [Space(10)]
        public bool isGuideMask;

        /// <summary>
        /// 用于判断该格子是否已经遍历过
        /// </summary>
        [Space(10)]
        public bool ISChecked;

        public bool isInGrid;

        /// <summary>
        /// Filled by GetCenterPoint from the world position.
        /// </summary>
        public Vector3 centerPos;

        /// <summary>
        /// Null unless Awake created it. Every guide handler checks it first, so cells without a
        /// mask ignore guide events.
        /// </summary>
        public GameObject _guideMaskGameObject; 

        public bool _IsBlock;// 是否是锁住格子，不允许外部直接更改属性值

        /// <summary>
        /// Marks this cell as highlighted by the guide. SetGuideState passes it to the item, and
        /// the two guide handlers set it.
        /// </summary>
        public bool isInGuide;

        /// <summary>
        /// 物品飞向格子即将到达时设置为Tue，防止其他物品合成到该格子中
        /// </summary>
        private bool _isItemFlyToGrid;
        #endregion

        #region 属性

        /// <summary>
        /// Each assignment of true also schedules a callback through Utility.Ins.Delay with a delay
        /// of 4, which clears the flag. The flag therefore lapses on its own even if nothing resets
        /// it.
        /// </summary>
        public bool isItemFlyToGrid
        {
            get { return _isItemFlyToGrid; }
            set
            {
                if (value == true)
                {
                    Utility.Ins.Delay(() =>
                    {
                        _isItemFlyToGrid = false;
                    }, 4);
                }
                this._isItemFlyToGrid = value;
            }
        }

        /// <summary>
        /// The base colour picked by SetFreshColor. It is kept so that gray and black variants can
        /// be undone with FreshColor(GridType).
        /// </summary>
        public GridColorType GridType;

        /// <summary>
        /// Filled by GetAroundGrids in the order up, right, down, left, with -1 where a neighbour
        /// falls outside the board.
        /// </summary>
        public List<int> aroundGrids = new List<int>();
        // 直接邻近的四个格子
        
        public bool IsFastBuilding;// 是否正在建造

        private List<GridItem> SearchedGridList = new List<GridItem>();

        private List<GridItem> targetGridList = new List<GridItem>();

        public int _GridArea = -1;

        public int _GridIndex;

        public int _IsGrid;

        public int _GoodsID = -1;

        /// <summary>
        /// 切换格子是否锁定状态
        /// </summary>
        public bool IsBlock
        {
            // Writing the property, unlike writing _IsBlock directly, also recolours the cell and
            // locks or unlocks its item through SetLockedState.
            get => _IsBlock;
            set
            {
                _IsBlock = value;
                SetLockedState(IsBlock);
            }
        }
        #endregion
        

        #region 生命周期函数

        /// <summary>
        /// Computes centerPos only when a GameManager instance exists. It also builds the guide
        /// mask, parented to the camera's mask root and hidden until a guide event shows it.
        /// </summary>
        private void Awake()
        {
            if (GameManager.Ins!=null)
            {
                GetCenterPoint(GameManager.Ins.originPos);
            }
        
            if (isGuideMask && !Client.Ins.Guide.IsAllEnd)
            {
                //将遮罩生成在摄像机根节点下
                _guideMaskGameObject = Instantiate(XPlugin.Update.UResources.Load<GameObject>("Prefabs/Guide/AlphaMask"),SmoothFollow.Ins.GuideMaskRoot.transform);
                // The mask starts at the cell's world position, then its local z is set to 10.
                // UpdateMaskPos later moves only x and y, so this z is kept.
                _guideMaskGameObject.transform.position = transform.position;
                _guideMaskGameObject.transform.SetLocalPositionZ(10);
                _guideMaskGameObject.SetActive(false);
                
                GuideModule.EventOnRefreshGuideMaskActive.Register(RefreshGuideMaskActive);
                GuideModule.EventOnRefreshGuideAnimActive?.Register(RefreshGuideAnimActive);
                if (_guideMaskGameObject != null)
                {
                    GuideModule.EventOnRefreshGuideMaskActive.Register(RefreshGuideMaskActive);
                    GuideModule.EventOnRefreshGuideAnimActive?.Register(RefreshGuideAnimActive);
                }
                else
                {
                    Debug.LogError("引导遮罩为空，请检查格子游戏物体设置");
                }
            }
        }

        /// <summary>
        /// Each subscription here is removed in OnDisable, so a disabled cell ignores area, fog,
        /// black-mask and map-hidden events. The null-conditional calls skip any event object that
        /// does not exist yet.
        /// </summary>
        private void OnEnable()
        {
            MergeForestGameModule.EventOnUnlockArea?.Register(RefreshAreaSate);
            MergeForestGameModule.EventOnUnlockFogArea?.Register(RefreshUnlockFogArea);
            MergeForestGameModule.EventOnRenewGrid?.Register(RenewBlackMaskGrid);
            MergeForestGameModule.EventOnRestoreGrid?.Register(ResetBlackMaskGrid);
            MapLockCondModule.MapHiddenEvent?.Register(MapHiddenEvent);
        }

        private void OnDisable()
        {
            MergeForestGameModule.EventOnUnlockArea?.Remove(RefreshAreaSate);
            MergeForestGameModule.EventOnUnlockFogArea?.Remove(RefreshUnlockFogArea);
            MergeForestGameModule.EventOnRenewGrid?.Remove(RenewBlackMaskGrid);
            MergeForestGameModule.EventOnRestoreGrid?.Remove(ResetBlackMaskGrid);
            MapLockCondModule.MapHiddenEvent?.Remove(MapHiddenEvent);
        }
        /// <summary>
        /// args[0] is an area index and args[1] says whether that area is shown. Only cells in that
        /// area toggle their Land object.
        /// </summary>
        private void MapHiddenEvent(ClientEvent clientEvent, object[] args)
        {
            int areaIndex = (int)args[0];
            bool isUnlock = (bool)args[1];
            if ((int)gridInfo.Area == areaIndex)
            {
                Land.SetActive(isUnlock);
            }
        }

        #endregion

        #region 函数
        /// <summary>
        /// 获取物品相对游戏中心的坐标
        /// </summary>
        public void GetCenterPoint(Transform originPos)
        {
            //计算相对坐标(按照原点为面坐标系)
            centerPos = originPos.InverseTransformDirection(transform.position);
        }


        /// <summary>
        /// True for a cell that is not a playable grid or whose area is still locked.
        /// </summary>
        public bool IsNotNormalGrid()
        {
            return !gridInfo.IsGrid || gridInfo.IsAreaLock;
        }
        /// <summary>
        /// Stores this cell's board index into gridInfo.Index and appends four neighbour indexes.
        /// Up and down are one row (COLS) away. Left is index+1 and right is index-1, and each is
        /// dropped by a column test. With COLS 10 and index 19, left would be 20, and 20%10 is 0,
        /// so left becomes -1.
        /// </summary>
        private void GetAroundGrids()
        {
            int origiIndex = -1;
            origiIndex =GameManager.Ins.GetIndexByGrid(this);
            gridInfo.Index = origiIndex;
            int up = origiIndex + GameManager.COLS;
            int down = origiIndex - GameManager.COLS;
            int left = origiIndex + 1;
            int right = origiIndex - 1;
            //处理边界情况
            if (up<0 || up>=GameManager.Ins.AllGridItems.Count)
            {
                up = -1 ;
            }
            if (down<0 || down>=GameManager.Ins.AllGridItems.Count)
            {
                down = -1 ;
            }
            if (left%GameManager.COLS == 0 || left%GameManager.COLS<0)
            {
                left = -1 ;
            }
            // Index-1 lands in the last column only when this cell is in the first column. Index 0
            // gives -1, whose remainder is negative, so it is also dropped.
            if (right%GameManager.COLS>=GameManager.COLS- 1 || right%GameManager.COLS<0)
            {
                right = -1 ;
            }

            aroundGrids.Add(up);
            aroundGrids.Add(right);
            aroundGrids.Add(down);
            aroundGrids.Add(left);
        }
        /// <summary>
        /// 奇偶行判断改变颜色
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="index">大地图上的index</param>
        public void FreshItem(int row, int col, int index)
        {
            GridArea area = Client.Ins.MergeForest.SundriesDataMap[index].area;
            if ((int)area <= 10 || area == GridArea.Area990)
            {
                SetFreshColor(row, col, GridColorType.DeepGrassGreen, GridColorType.GrassGreen);
            }
            else if ((int)area >= 11 && (int)area <= 15)
            {
                SetFreshColor(row, col, GridColorType.DeepGrassYellow, GridColorType.GrassYellow);
            }
            else if ((int)area >= 16 && (int)area <= 19)
            {
                SetFreshColor(row, col, GridColorType.DeepGrassBlue, GridColorType.GrassBlue);
            }else if ((int)area >= 20 && (int)area <= 25)
            {
                SetFreshColor(row, col, GridColorType.DeepGrassGreen2025, GridColorType.GrassGreen2025);
            }

            // Higher indexes draw lower. With 1000 cells, index 0 gets order 995 and index 999
            // gets -4.
            landImage.sortingOrder = GameManager.Ins.AllGridItems.Count - index -5;
        }

        /// <summary>
        /// Makes a checkerboard. When row+col is odd the cell gets typeA, the darker variant, and
        /// when it is even it gets typeL. Row 0, col 1 gives typeA, and row 1, col 1 gives typeL.
        /// GridType records the choice.
        /// </summary>
        void SetFreshColor(int row, int col, GridColorType typeA, GridColorType typeL)
        {
            if (row % 2 == 0)
            {
                if (col % 2 != 0)
                {
                    FreshColor(typeA);
                    GridType = typeA;
                }
                else
                {
                    FreshColor(typeL);
                    GridType = typeL;
                }
            }
            else
            {
                if (col % 2 == 0)
                {
                    FreshColor(typeA);
                    GridType = typeA;
                }
                else
                {
                    FreshColor(typeL);
                    GridType = typeL;
                }
            }
        }
        
        /// <summary>
        /// Maps a colour type to a sprite name. The yellow, blue and 2025 black variants share one
        /// sprite per pair, while black green has two. A type not listed here leaves the current
        /// sprite.
        /// </summary>
        public void FreshColor(GridColorType type)
        {
            if (type == GridColorType.LockGreen)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Grid5");
            }
            else if (type == GridColorType.GrassGreen)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_1_10_L");
            }
            else if (type == GridColorType.DeepGrassGreen)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_1_10_A");
            }
            else if (type == GridColorType.BlackGrassGreen)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_1_10_L_B");
            }
            else if (type == GridColorType.BlackDeepGrassGreen)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_1_10_A_B");
            }
            else if (type == GridColorType.GrassYellow)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_11_15_L");
            }
            else if (type == GridColorType.DeepGrassYellow)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_11_15_A");
            }
            else if (type == GridColorType.BlackGrassYellow || type == GridColorType.BlackDeepGrassYellow)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_11_15_B");
            }
            else if (type == GridColorType.GrassBlue)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_16_19_L");
            }
            else if (type == GridColorType.DeepGrassBlue)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_16_19_A");
            }
            else if (type == GridColorType.BlackGrassBlue||type == GridColorType.BlackDeepGrassBlue)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_16_19_B");
            }else if (type == GridColorType.GrassGreen2025)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_20_25_L");
            }
            else if (type == GridColorType.DeepGrassGreen2025)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_20_25_A");
            }
            else if (type == GridColorType.BlackGrassGreen2025 || type == GridColorType.BlackDeepGrassGreen2025)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("Z_Grass_20_25_B");
            }
        }

        /// <summary>
        /// Runs first in LoadData. The item's sorting layer is refreshed even for non-grid or
        /// area-locked cells, which then return early. For other cells, IsLock is changed only when
        /// the area is in allUnlockFogArea: the cell is unlocked unless it holds an obstacle.
        /// </summary>
        void RefreshGridInInit()
        {
            if (gridInfo.CurrentItem!=null)
            {
                gridInfo.CurrentItem.ChangeSortingLayer();
            }

            if (!gridInfo.IsGrid || gridInfo.IsAreaLock) return;
            if (Client.Ins.MergeForest.allUnlockFogArea.Contains(gridInfo.Area))
            {
                if (gridInfo.CurrentItem!=null)
                {
                    gridInfo.IsLock = false;
                    if (gridInfo.CurrentItem.goods.IsObstacle())
                    {
                        gridInfo.IsLock = true;
                    }
                }
                else
                {
                    gridInfo.IsLock = false;
                }
            }
        }
        /// <summary>
        /// Handles an area unlock. args[0] is the area number, and cells in other areas return at
        /// once. The cleared area lock is copied to the item's goods, and an Item11 item has its
        /// grass turned off.
        /// </summary>
        public void RefreshAreaSate(ClientEvent clientEvent, object[] args)
        {
            int unlockArea = (int)args[0];
            if (unlockArea != (int)gridInfo.Area)
            {
                return;
            }
            gridInfo.IsAreaLock = false;
            if (gridInfo.CurrentItem!=null)
            {
                gridInfo.CurrentItem.goods.isAreaLock = gridInfo.IsAreaLock;
            }

            Item11 item11 = gridInfo.CurrentItem as Item11;
            if (item11!=null)
            {
                item11.SetGrassState(false);
            }
        }

        /// <summary>
        /// Recomputes IsLock from scratch. A fog-locked cell is locked. Otherwise the cell is
        /// locked only when its item is an obstacle. An empty, fog-free cell ends up unlocked.
        /// </summary>
        void RefreshGridStatus()
        {
            if (gridInfo.CurrentItem!=null)
            {
                gridInfo.CurrentItem.ChangeSortingLayer();
            }
            
            if (gridInfo.IsFogLock)
            {
                gridInfo.IsLock = true;
            }
            else
            {
                gridInfo.IsLock = false;
                if (gridInfo.CurrentItem!=null)
                {
                    if (gridInfo.CurrentItem.goods.IsObstacle())
                    {
                        gridInfo.IsLock = true;
                    }
                }
            }
        }
        /// <summary>
        /// Clears the cell lock. The item's own goods lock and colour are cleared only when the
        /// item reports that all of its grids are unlocked. An empty cell is registered in
        /// EmptyGrids under its index.
        /// </summary>
        public void UnlockGrid()
        {
            gridInfo.IsLock = false;
            if (gridInfo.CurrentItem!=null)
            {
                if (gridInfo.CurrentItem.IsAllGridUnlock())
                {
                    gridInfo.CurrentItem.goods.goodsInfo.IsLock = false;
                    gridInfo.CurrentItem.SetColor(gridInfo.IsFogLock);
                }
            }

            if (gridInfo.IsEmpty)
            {
                // The ContainsKey check keeps Add from being called twice for the same index. The
                // same guard appears wherever EmptyGrids is filled.
                if (!GameManager.Ins.EmptyGrids.ContainsKey((gridInfo.Index)))
                {
                    GameManager.Ins.EmptyGrids.Add(gridInfo.Index, gridInfo.Index);
                }
            }
        }

        /// <summary>
        /// Area-locked cells ignore fog unlocks, so an area must be unlocked through
        /// RefreshAreaSate before its fog can clear here.
        /// </summary>
        public void RefreshUnlockFogArea(ClientEvent clientEvent, object[] args)
        {
            if (gridInfo.IsAreaLock)
            {
                return;
            }

            int unlockArea = (int)args[0];
            if (unlockArea == (int)gridInfo.Area)
            {
                UnlockFogArea(unlockArea);
            }
        }

        /// <summary>
        /// Clears the fog for this cell. For an occupied cell it clears the goods' area and fog
        /// flags and shows the item's sprite. An empty cell is added to EmptyGrids instead.
        /// RefreshGridStatus then sets IsLock from the new fog state.
        /// </summary>
        void UnlockFogArea(int areaIndex)
        {
            gridInfo.IsFogLock = false;
            if (gridInfo.CurrentItem!=null)
            {
                gridInfo.CurrentItem.goods.isAreaLock = false;
                gridInfo.CurrentItem.goods.goodsInfo.IsFogAreaLock = false;
                gridInfo.CurrentItem._spriteRenderer.gameObject.SetActive(true);

                // For area numbers 990 and above, IsBlock is cleared through the property, which
                // also runs SetLockedState(false) before the book entry below is checked.
                if (areaIndex >= 990)
                {
                    IsBlock = false;
                }
                
                // Blocked cells do not add their item to the book here.
                if (!IsBlock)
                {
                    Client.Ins.Book.AddToMap(gridInfo.CurrentItem.gameItemInfo.Type, gridInfo.CurrentItem.gameItemInfo.Level, gridInfo.CurrentItem.goods,true);
                }

                // A level 3 WoodBuild shortens its finish time only when it sits on one of the two
                // listed grid indexes.
                if (gridInfo.CurrentItem.goods is WoodBuild&&gridInfo.CurrentItem.gameItemInfo.Level==3)
                {
                    if (gridInfo.Index==1081||gridInfo.Index==1082)
                    {
                        gridInfo.CurrentItem.goods.ReduceFinishTime();
                    }
                }
                gridInfo.CurrentItem.goods.OnMapUnlock();
            }
            else
            {
                if (!GameManager.Ins.EmptyGrids.ContainsKey((gridInfo.Index)))
                {
                    GameManager.Ins.EmptyGrids.Add(gridInfo.Index, gridInfo.Index);
                }
            }

            RefreshGridStatus();
        }

        /// <summary>
        /// Detaches the item's goods from the cell and drops its saved entry from GameItemInfoDict,
        /// then empties the cell through SetData(null). Both item steps are skipped when the cell
        /// is already empty.
        /// </summary>
        public void ClearData()
        {
            if (gridInfo.CurrentItem!=null)
            {
                gridInfo.CurrentItem.goods.FarAwayGrid();
            }
            if (gridInfo.CurrentItem!=null && Client.Ins.MergeForest.GameItemInfoDict.ContainsKey(gridInfo.CurrentItem.gameItemInfo.UID))
            {
                Client.Ins.MergeForest.GameItemInfoDict.Remove(gridInfo.CurrentItem.gameItemInfo.UID);
            }
           SetData(null);
        }

        /// <summary>
        /// Null empties the cell: it is unlocked, marked empty and registered in EmptyGrids. An
        /// item occupies the cell and leaves EmptyGrids. CurrentItem is assigned before
        /// CalculateAroundValue and SetGuideState, which read it.
        /// </summary>
        public void SetData(Item item)
        {
            if (item == null)
            {
                gridInfo.IsLock = false;
                gridInfo.IsEmpty = true;
                gridInfo.CurrentItem = null;
                if (!GameManager.Ins.EmptyGrids.ContainsKey((gridInfo.Index)))
                {
                    GameManager.Ins.EmptyGrids.Add(gridInfo.Index, gridInfo.Index);
                }
            }
            else
            {
                // Saving, book entry and the tree dialog happen only for an unlocked cell holding
                // an item that is not fog-locked. Placing an item on a locked or fogged cell
                // neither saves it nor adds it to the book.
                if (!gridInfo.IsLock&&!item.goods.goodsInfo.IsFogAreaLock)
                {
                    Client.Ins.MergeForest.SaveGameItemInfo(item.gameItemInfo.UID,item.gameItemInfo);
                    
                    // Book entry is skipped for blocked cells and for Item22 items.
                    if (!IsBlock&&!(item is Item22))
                    {
                        Client.Ins.Book.AddToMap(item.gameItemInfo.Type, item.gameItemInfo.Level, item.goods, false);
                    }
                    if (item.gameItemInfo.Type == MergeForestItemType.Nutrients ||item.gameItemInfo.Type == MergeForestItemType.Weeder)
                    {
                        // The world-tree flag is set before the dialog is queued, so a second
                        // Nutrients or Weeder item does not queue the description dialog again.
                        if (!Client.Ins.WorldTree.GetNewGoodsShowDialogGuide)
                        {
                            Client.Ins.WorldTree.SetGetNewWorldTreeGoods(true);
                            Client.Ins.DialogQueue.Enqueue(() =>
                            {
                                TheTreeDescribeDialog.Show();
                            }, DialogType.Second, "世界树描述", false);
                        }
                        
                    }
                }

                gridInfo.IsEmpty = false;
                gridInfo.CurrentItem = item;
                
                if (GameManager.Ins.EmptyGrids.ContainsKey((gridInfo.Index)))
                {
                    GameManager.Ins.EmptyGrids.Remove(gridInfo.Index);
                }

                item.CalculateAroundValue();
                
                SetGuideState();
            }
        }

        /// <summary>
        /// arguments[0] is a list of areas. A cell in any of them swaps to the black variant of its
        /// GridType and is lifted to sorting order 3000 plus its index. GridType itself is not
        /// changed, so ResetBlackMaskGrid can restore it. A type with no black case keeps its
        /// sprite but still gets the new order.
        /// </summary>
        private void RenewBlackMaskGrid(ClientEvent clientEvent, object[] arguments)
        {
            List<GridArea> areaList = (List<GridArea>)arguments[0];
            for (int i = 0; i < areaList.Count; i++)
            {
                if (gridInfo.Area==areaList[i])
                {
                    switch (GridType)
                    {
                        case GridColorType.GrassGreen:
                            FreshColor(GridColorType.BlackGrassGreen);
                            break;
                        case GridColorType.DeepGrassGreen:
                            FreshColor(GridColorType.BlackDeepGrassGreen);
                            break;
                        case GridColorType.GrassYellow:
                            FreshColor(GridColorType.BlackGrassYellow);
                            break;
                        case GridColorType.DeepGrassYellow:
                            FreshColor(GridColorType.BlackDeepGrassYellow);
                            break;
                        case GridColorType.GrassBlue:
                            FreshColor(GridColorType.BlackGrassBlue);
                            break;
                        case GridColorType.DeepGrassBlue:
                            FreshColor(GridColorType.BlackDeepGrassBlue);
                            break;
                        case GridColorType.GrassGreen2025:
                            FreshColor(GridColorType.BlackGrassGreen2025);
                            break;
                        case GridColorType.DeepGrassGreen2025:
                            FreshColor(GridColorType.BlackDeepGrassGreen2025);
                            break;
                    }
            
                    landImage.sortingOrder = 3000+gridInfo.Index;
                }
            }
        }
        
        /// <summary>
        /// arguments[0] is a single area. Its cells go back to their GridType sprite and to order
        /// AllGridItems.Count minus index.
        /// </summary>
        private void ResetBlackMaskGrid(ClientEvent clientEvent, object[] arguments)
        {
            GridArea args = (GridArea)arguments[0];
            if (gridInfo.Area==args)
            {
                FreshColor(GridType);
                landImage.sortingOrder = GameManager.Ins.AllGridItems.Count - gridInfo.Index;
            }
        }
        /// <summary>
        /// Passes isInGuide to the item only for cells that have both an item and a guide mask.
        /// Other cells never change their item's guide layering.
        /// </summary>
        void SetGuideState()
        {   
            //处于引导中的格子设置高亮
            if (gridInfo.CurrentItem != null && _guideMaskGameObject!=null)
            {
                gridInfo.CurrentItem.ChangeLayingInGuide(isInGuide);
            }
        }
        /// <summary>
        /// For a locked cell, the item's shader values are set through a MaterialPropertyBlock on
        /// its renderer, so the shared material is untouched, and both colliders are turned off.
        /// For an unlocked cell, the colliders come back, and a buildable, unfinished, idle item
        /// gets its red-point tip instead of a material reset.
        /// </summary>
        public void SetLockedState(bool isLocked)
        {
            SetGridColor(isLocked);
            if (gridInfo.CurrentItem)
            {
                SpriteRenderer sr = gridInfo.CurrentItem._spriteRenderer;
                if (isLocked)
                {
                    MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                    sr.GetPropertyBlock(mpb);
                    mpb.SetFloat("_RInt", 0.2125f);
                    mpb.SetFloat("_GInt", 0.3f);
                    mpb.SetFloat("_BInt", 0.0721f);
                    mpb.SetFloat("_AlphaInt", 0.8f);
                    mpb.SetFloat("_Brightness", 1.7f);
                    mpb.SetFloat("_Saturation", 1f);
                    sr.SetPropertyBlock(mpb);
                    gridInfo.CurrentItem.gridCollider.enabled = false;
                    gridInfo.CurrentItem.gridBoxCollider.enabled = false;

                    //置灰人物
                    ItemHuman itemHuman = gridInfo.CurrentItem as ItemHuman;
                    if (itemHuman != null)
                    {
                        MaterialPropertyBlock material = new MaterialPropertyBlock();
                        itemHuman.HumanSpineRenderer.GetPropertyBlock(material);
                        material.SetFloat("_IsGray", 1);
                        itemHuman.HumanSpineRenderer.SetPropertyBlock(material);
                    }
                }
                else
                {
                    if (gridInfo.CurrentItem.goods.isBuildable && !gridInfo.CurrentItem.goods.goodsInfo.IsBuildFinish)
                    {
                        if (!gridInfo.CurrentItem.goods.goodsInfo.IsBuilding)
                        {
                            gridInfo.CurrentItem.mHUDDisplay.InitRedPointTips(gridInfo.CurrentItem.transform,gridInfo.CurrentItem._spriteRenderer.sortingOrder);
                        }
                    }
                    else
                    {
                        gridInfo.CurrentItem.ResetMaterialsForShove();
                    }

                    RecoveryGrayMaterial();
                    gridInfo.CurrentItem.gridCollider.enabled = true;
                    gridInfo.CurrentItem.gridBoxCollider.enabled = true;
                }
            }
        }

        /// <summary>
        /// Undoes the locked look for items that need more than a material reset. Humans lose the
        /// gray flag, plants restore their collect state, and fast workers rejoin their registry,
        /// but only when the cell is not blocked.
        /// </summary>
        void RecoveryGrayMaterial()
        {
            //人物恢复颜色
            ItemHuman itemHuman = gridInfo.CurrentItem as ItemHuman;
            if (itemHuman!=null)
            {
                MaterialPropertyBlock material = new MaterialPropertyBlock();
                itemHuman.HumanSpineRenderer.GetPropertyBlock(material);
                material.SetFloat("_IsGray", 0);
                itemHuman.HumanSpineRenderer.SetPropertyBlock(material);
            }
            //植物恢复收获状态
            BasePlant basePlant = gridInfo.CurrentItem.goods as BasePlant;
            if (basePlant!=null)
            {
                basePlant.RenoveryCollectState();
            }
            //加速小人恢复
            FastWorkMan fastWorkMan = gridInfo.CurrentItem.goods as FastWorkMan;
            if (fastWorkMan!=null&&!IsBlock)
            {
                fastWorkMan.AddFastWorkerToDict();
            }
        }
        /// <summary>
        /// Gray uses a fixed sprite. Otherwise FreshColor(GridType) restores the checkerboard
        /// colour. For obstacle items with a grass sprite, that sprite follows the cell: gray while
        /// grayed, Icon_Grid while the cell is locked, or Grid4, reactivated if hidden, once
        /// unlocked.
        /// </summary>
        public void SetGridColor(bool isGray)
        {
            if (isGray)
            {
                landImage.sprite = Utility.Ins.GetSpriteByName("GridGray");
            }
            else
            {
                FreshColor(GridType);
            }
            
            if (gridInfo.CurrentItem)
            {
                if (isGray)
                {
                    BasePlant basePlant = gridInfo.CurrentItem.goods as BasePlant;
                    if (basePlant!=null)
                    {
                        basePlant.RenoveryCollectState();
                    }
                }
                SpriteRenderer targetGrass = gridInfo.CurrentItem.grassSprite;
                if (targetGrass != null&&gridInfo.CurrentItem.goods is IObstacle)
                {
                    if (isGray)
                    {
                       targetGrass.sprite=Utility.Ins.GetSpriteByName("GridGray");
                    }
                    else
                    {
                        if (gridInfo.IsLock)
                        {
                            targetGrass.sprite=Utility.Ins.GetSpriteByName("Icon_Grid");
                        }
                        else
                        {
                            if (!targetGrass.gameObject.activeSelf )
                            {
                                targetGrass.gameObject.SetActive(true);
                            }
                            targetGrass.sprite=Utility.Ins.GetSpriteByName("Grid4");
                        }
                    }
                }
            }
        }

        void traverseItems(GridItem curGrid)
        {
            foreach (int gridIndex in curGrid.aroundGrids)
            {
                   GridItem checkGrid = GameManager.Ins.AllGridItems[gridIndex];
                  if (!SearchedGridList.Contains(checkGrid)&&!checkGrid.gridInfo.IsFogLock&&checkGrid.gridInfo.IsGrid)
                 {
                        SearchedGridList.Add(checkGrid);
                        //如果是障碍物则推入列表
                        if (checkGrid.gridInfo.CurrentItem != null && checkGrid.gridInfo.CurrentItem.goods.IsObstacle() && !checkGrid.IsBlock)
                        {
                            targetGridList.Add(checkGrid);
                        }
                        else if (!checkGrid.IsBlock)
                        {
                            return;
                        }
                        traverseItems(checkGrid);
                 }
            }
        }

        /// <summary>
        /// Event entry point that passes only the arguments to the overload below.
        /// </summary>
        private void RefreshGuideMaskActive(ClientEvent clientEvent, object[] arguments)
        {
            RefreshGuideMaskActive(arguments);
        }

        /// <summary>
        /// args[0] is either a bool or an int array of cell indexes. True marks the cell as in the
        /// guide and hides its mask. False clears the guide mark and shows the mask at the cell.
        /// With an array, only the listed cells show the mask and are marked, and unlisted cells
        /// just refresh their item with the isInGuide value they already had.
        /// </summary>
        private void RefreshGuideMaskActive(object[] args)
        {
            if (_guideMaskGameObject != null)
            {
                if (args[0] is bool)
                {
                    if (((bool)(args[0])).Equals(true))
                    {
                        //清除所有格子的新手引导状态
                        isInGuide = true;
                        _guideMaskGameObject.SetActive(false);
                        SetGuideState();
                        return;
                    }
                    
                    //解锁这个格子
                    isInGuide = false;
                    UpdateMaskPos();
                    _guideMaskGameObject.SetActive(true);
                    SetGuideState();
                }
                else if (args[0] as int[] != null)
                {
                    //需要解锁的格子Index列表
                    int[] gridIndexs = args[0] as int[];
                    for (int i = 0; i < gridIndexs.Length; i++)
                    {
                        if (gridIndexs[i] == gridInfo.Index)
                        {
                            UpdateMaskPos();
                            _guideMaskGameObject.SetActive(true);
                            isInGuide = true;
                            SetGuideState();
                            return;
                        }
                    }
                    
                    //如果该格子未指定且不是isAll的话，则不引导
                    SetGuideState();
                }
                else
                {
                    Debug.LogError("参数错误 : 无效的事件参数");
                }
            }
        }
        /// <summary>
        /// 更新格子上遮罩的坐标
        /// </summary>
        private void UpdateMaskPos()
        {
            // Follows the cell's x and y but keeps the mask's own z, which Awake set through the
            // local position.
            this._guideMaskGameObject.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this._guideMaskGameObject.transform.position.z);
        }
        /// <summary>
        /// Event entry point that passes only the arguments to the overload below.
        /// </summary>
        private void RefreshGuideAnimActive(ClientEvent clientEvent, object[] args)
        {
            RefreshGuideAnimActive(args);
        }

        /// <summary>
        /// args[0] is an int array of cell indexes and args[1] a bool. A listed cell holding an
        /// Item11 sets that item's guide animation and returns. Every other cell, listed or not,
        /// clears its guide mark and hides its mask. A missing index array logs an error and
        /// changes nothing.
        /// </summary>
        private void RefreshGuideAnimActive(object[] args)
        {
            if (_guideMaskGameObject != null)
            {
                //需要解锁的格子Index列表
                int[] gridIndexs = args[0] as int[];

                if (gridIndexs != null)
                {
                    for (int i = 0; i < gridIndexs.Length; i++)
                    {
                        if (gridIndexs[i] == gridInfo.Index)
                        {
                            Item11 item11 =gridInfo.CurrentItem as Item11;
                            if (item11!=null)
                            {
                                item11.SetGuideAnim((bool)args[1]);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("参数错误 : 无效的事件参数");
                    return;
                }

                isInGuide = false;
                SetGuideState();
                _guideMaskGameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("格子遮罩为空 ，请检查游戏物体");
            }
        }
        #endregion
        /// <summary>
        /// The order matters. gridInfo must be set before the helpers read it. GetAroundGrids
        /// writes gridInfo.Index and appends to aroundGrids on each call. RefreshGridStatus runs
        /// last, so its IsLock replaces whatever RefreshGridInInit set.
        /// </summary>
        public void LoadData(GridInfo info)
        {
            this.gridInfo = info;
            RefreshGridInInit();
            GetAroundGrids();
            RefreshGridStatus();
        }
    }
}
