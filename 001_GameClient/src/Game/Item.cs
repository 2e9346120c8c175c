/*
 * Drives one piece on the merge board. It sets up the sprite, colliders and offsets from table
 * data, and LoadGoods attaches a type-specific BaseGoods child that Init or LoadData then fills
 * with goods info. Dragging runs through three steps: OnBeginDrag claims
 * GameManager.Ins.DraggingItem, OnDrag calls UpdatePos through Dragging, and OnEndDrag releases
 * the claim and calls the EndDrag hook. UpdatePos stores the hovered grid, world tree, terrain
 * building and mineral in GameManager fields for other code to read. IsCanMerge collects
 * same-type, same-level items into GameManager.Ins.NeedToMergeItems, either across the whole map
 * or through a breadth-first walk over aroundItems. Many members are empty virtual hooks that
 * subclasses fill in for placement, sorting and grid occupancy.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using XPlugin.Update;
using Random = UnityEngine.Random;
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;
using System;
using XUI;
using UI;
using XPlugin.Data.Json;

namespace Game
{
    /// <summary>
    /// Implements Unity's pointer click and drag handler interfaces, so the EventSystem calls
    /// OnBeginDrag, OnDrag and OnEndDrag on this component. EasyTouch gestures reach it through the
    /// public OnEasyTouchDown, SimpleClickByET and PointLongTap methods, which other code must
    /// call.
    /// </summary>
    public class Item : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Per-item state: UID, ID, type, level, shape, current grid, old position and goods info.
        /// Init replaces it with a new object, and LoadData adopts one passed in.
        /// </summary>
        public GameItemInfo gameItemInfo;
        public const int MAX_SORTING_LAYER = 20000;
        /// <summary>
        /// Added in Awake, so it exists before Init or LoadData run. Used for the disconnect tip,
        /// the collect tip and the fast-worker build tip.
        /// </summary>
        public DisplayHUD mHUDDisplay;
        [SerializeField]
        public GameObject goSprite;
        [SerializeField]
        public SpriteRenderer goSelected;
        /// <summary>
        /// Both colliders must be enabled for OnBeginDrag to start a drag. SetItemData turns them
        /// off during a reward flight and turns them back on when the flight ends.
        /// </summary>
        public PolygonCollider2D gridCollider;
        public BoxCollider2D gridBoxCollider;
        public SpriteRenderer _spriteRenderer;
        public SpriteRenderer grassSprite;
        /// <summary>
        /// Type-specific behaviour on the child object; LoadGoods replaces the component each time
        /// a type is applied.
        /// </summary>
        public BaseGoods goods;

        /// <summary>
        /// Cleared when a drag starts and while a move or flight tween runs; set true by
        /// SetItemData and LoadData.
        /// </summary>
        public bool isInGrid = false;
        /// <summary>
        /// Reset through the static ClearCalculateFlag.
        /// </summary>
        public bool IsCalculateFlag = false;
        /// <summary>
        /// Visited marker for the breadth-first search in IsCanMerge. Before that method returns,
        /// it is reset on every item listed in CheckedItems.
        /// </summary>
        public bool IsChecked;
        /// <summary>
        /// While true, OnBeginDrag refuses to start a drag. IsCanPut sends back any item dropped on
        /// an Item11 whose flag is set.
        /// </summary>
        public bool FastWorkerBuild = false;

        public Material grayMaterial;
        public Material lightMaterial;
        public Sequence effectTween;
        /// <summary>
        /// Same-type, same-level neighbours gathered by CalculateAroundByIndex. IsCanMerge walks
        /// these lists to find connected groups.
        /// </summary>
        public List<Item> aroundItems = new List<Item>();

        /// <summary>
        /// Copied from table data in Init and InitForLoadData. Compared against gameItemInfo.Level
        /// to decide max-level merge refusals and which light effects are kept.
        /// </summary>
        public int maxLevel;
        public float XOffset;
        public float YOffset;
        public bool IsCanRemove;

        /// <summary>
        /// Set by UpdatePos when a FastWorkMan hovers a mineral it may use, and cleared when the
        /// pointer is over anything else or over nothing.
        /// </summary>
        public bool IsMoveToMineral;
        /// <summary>
        /// Guide gate for dragging: OnBeginDrag and OnDrag stop when it is false. SetItemMoveState
        /// sets it, and DespawnItem resets it to true so a pooled object starts out movable.
        /// </summary>
        public bool isCanMoveInGuide = true;

        // 常驻 map sprites
        private GameObject ItemSpriteMap;

        /// <summary>
        /// Scale-in tween of the long-press tip. HideItemSpritMap kills it so it cannot overlap the
        /// shrink-out.
        /// </summary>
        private Tweener Twe;
        /// <summary>
        /// moveTween is the plain slide into a cell, and itemTween is the parabolic reward flight.
        /// Each is killed before a new tween of the same kind starts.
        /// </summary>
        Sequence moveTween;
        private Tween itemTween;

        void Awake()
        {
            mHUDDisplay = gameObject.AddComponent<DisplayHUD>();
        }

        /// <summary>
        /// Reapplies table-driven visuals, flags and goods timers, but keeps the existing UID and
        /// goods component. It reads goods.goodsInfo and gameItemInfo, so both must already be set,
        /// as LoadData leaves them.
        /// </summary>
        public void InitForLoadData(MergeForestItemData data)
        {
            Sprite sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest.GetSpriteNameForID(data.id).spriteName);
            if (_spriteRenderer == null)
            {
                _spriteRenderer = goSprite.GetComponent<SpriteRenderer>();
            }

            _spriteRenderer.sprite = sprite;

            gridCollider.enabled = true;
            gridBoxCollider.enabled = true;

            // The sprite is moved by +offset below while gridCollider is shifted by -offset, so
            // the two offsets cancel for the collider relative to the art.
            gridCollider.offset = new Vector2(-data.xOffset, -data.yOffset);

            transform.localScale = Vector3.one;


            maxLevel = data.maxLevel;
            XOffset = data.xOffset;
            YOffset = data.yOffset;
            // Table flag 1 means removable; any other value leaves IsCanRemove false.
            IsCanRemove = data.isEradicate == 1;

            _spriteRenderer.transform.localPosition = new Vector3(data.xOffset, data.yOffset, 0);

            // A FastWorker's static sprite is hidden by scaling it to zero. Every other type shows
            // it at full size.
            if (data.itemType == MergeForestItemType.FastWorker)
            {
                _spriteRenderer.transform.localScale = Vector3.zero;
            }
            else
            {
                _spriteRenderer.transform.localScale = Vector3.one;
            }

            // The collect count is refilled from the table only when the saved count is used up; a
            // negative table value becomes 0.
            if (goods.goodsInfo.LeftCollectTimes <= 0)
            {
                goods.goodsInfo.LeftCollectTimes = data.times > 0 ? data.times : 0;
            }

            // The table grow time goes through the VIP adjustment only when it is positive; zero
            // or a negative value gives 0.
            goods.growTime = data.growTime > 0 ? Client.Ins.VIP.CalcVIPGrowTime(data.growTime) : 0;
            // A positive saved NextGrowTime is kept as it is. Only 0 or less restarts the timer at
            // now plus growTime, e.g. a timestamp of 1000 with growTime 60 gives 1060.
            goods.goodsInfo.NextGrowTime = goods.goodsInfo.NextGrowTime > 0 ? goods.goodsInfo.NextGrowTime : DateTimeExt.ToTimeStamp(DateTime.Now) + goods.growTime;

            // A fog-locked item gets lightMaterial, and any other item lets goods choose its look.
            SetColor(goods.goodsInfo.IsFogAreaLock);
            gameItemInfo.CorrectChopData(goods);
        }

        /// <summary>
        /// Builds a fresh item of the given level and type. It creates a new gameItemInfo and UID,
        /// copies the table values, sets up the sprite, removes leftover child effects, and creates
        /// goods with new goods info. If the table has no row it returns early, but the new empty
        /// gameItemInfo is already in place. callBack runs after goods are loaded and before
        /// goods.AfterItemLoadData.
        /// </summary>
        public void Init(int _level, MergeForestItemType _type, Action callBack = null)
        {
            gameItemInfo = new GameItemInfo();
            var data = Client.Ins.MergeForest.GetItemDataFromMap(_level, _type);
            if (data == null)
                return;
            Sprite sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest.GetSpriteNameForID(data.id).spriteName);
            if (_spriteRenderer == null)
            {
                _spriteRenderer = goSprite.GetComponent<SpriteRenderer>();
            }

            // CreateItemUID receives this item, so GameManager can link the new UID to it.
            gameItemInfo.UID = GameManager.Ins.CreateItemUID(this);
            gameItemInfo.ID = data.id;
            gameItemInfo.Type = data.itemType;
            gameItemInfo.Level = data.level;
            maxLevel = data.maxLevel;
            gameItemInfo.Shape = data.shape;
            XOffset = data.xOffset;
            YOffset = data.yOffset;
            IsCanRemove = data.isEradicate == 1;

            _spriteRenderer.sprite = sprite;

            gridCollider.enabled = true;
            gridBoxCollider.enabled = true;

            gridCollider.offset = new Vector2(-data.xOffset, -data.yOffset);

            transform.localScale = Vector3.one;


            if (_type == MergeForestItemType.FastWorker)
            {
                _spriteRenderer.transform.localScale = Vector3.zero;
            }
            else
            {
                _spriteRenderer.transform.localScale = Vector3.one;
            }

            // Removes any WorkerSpine child, since the same object can be reused for a different
            // type.
            if (transform.GetComponentInChildren<WorkerSpine>())
            {
                GameObject oldStandSpine = transform.GetComponentInChildren<WorkerSpine>().gameObject;
                if (oldStandSpine != null)
                    Destroy(oldStandSpine);
            }

            // Max-level Coin, Diamond, RemainsCoin, Superdebris, MaterialWood and MaterialStone
            // keep their full-level light clones. Every other item destroys any FullStarLight or
            // FullCurrencyLight clone it still carries.
            if (gameItemInfo.Type == MergeForestItemType.Coin && gameItemInfo.Level == maxLevel ||
                gameItemInfo.Type == MergeForestItemType.Diamond && gameItemInfo.Level == maxLevel ||
                gameItemInfo.Type == MergeForestItemType.RemainsCoin && gameItemInfo.Level == maxLevel ||
                gameItemInfo.Type == MergeForestItemType.Superdebris && gameItemInfo.Level == maxLevel ||
                gameItemInfo.Type == MergeForestItemType.MaterialWood && gameItemInfo.Level == maxLevel ||
                gameItemInfo.Type == MergeForestItemType.MaterialStone && gameItemInfo.Level == maxLevel)
            {
            }
            else
            {
                var fullStarLight = transform.Find("FullStarLight(Clone)");
                if (fullStarLight != null)
                    Destroy(fullStarLight.gameObject);

                var fullCurrencyLight = transform.Find("FullCurrencyLight(Clone)");
                if (fullCurrencyLight != null)
                    Destroy(fullCurrencyLight.gameObject);
            }

            _spriteRenderer.transform.localPosition = new Vector3(data.xOffset, data.yOffset, 0);

            // Starts unselected, whatever state the object had before.
            SetGoSelected(false);
            // LoadGoods runs this callback after the new component is added and before goods.Init,
            // so goods info and timers are in place when Init reads them.
            LoadGoods(gameItemInfo.Type, () =>
            {
                gameItemInfo.goodsInfo = GoodsInfoFactory.CreateGoodsInfo(gameItemInfo.ID, gameItemInfo.Type);
                goods.goodsInfo = gameItemInfo.goodsInfo;
                goods.goodsInfo.LeftCollectTimes = data.times;
                // A fresh info with no chop count takes the collect count as its chop count.
                if (goods.goodsInfo.LeftChopTimes == 0)
                {
                    goods.goodsInfo.LeftChopTimes = goods.goodsInfo.LeftCollectTimes;
                }
                goods.growTime = data.growTime > 0 ? Client.Ins.VIP.CalcVIPGrowTime(data.growTime) : 0;

                goods.goodsInfo.NextGrowTime = goods.goodsInfo.NextGrowTime > 0 ? goods.goodsInfo.NextGrowTime : DateTimeExt.ToTimeStamp(DateTime.Now) + goods.growTime;
                goods.goodsInfo.IsEradicate = data.isEradicate;
            });

            if (callBack != null)
                callBack();

            // Runs after callBack, so anything callBack set is visible to the goods.
            goods.AfterItemLoadData();
        }

        /// <summary>
        /// Subscriptions follow the enabled state, so a disabled pooled object stops receiving
        /// network and drag-highlight events. OnDisable removes the same three handlers.
        /// </summary>
        private void OnEnable()
        {
            GameModule.EventNetStatusChange.Register(OnEvent);
            MergeForestGameModule.EventOnBeginDragItem.Register(ItemHighlightsEvent);
            MergeForestGameModule.EventOnEndDragItem.Register(ItemEndHighlightsEvent);
        }

        void OnDisable()
        {
            GameModule.EventNetStatusChange.Remove(OnEvent);
            MergeForestGameModule.EventOnBeginDragItem.Remove(ItemHighlightsEvent);
            MergeForestGameModule.EventOnEndDragItem.Remove(ItemEndHighlightsEvent);
        }

        /// <summary>
        /// Only the network status event triggers a check; other events reaching this handler are
        /// ignored.
        /// </summary>
        public void OnEvent(ClientEvent eve, params object[] args)
        {
            if (eve == GameModule.EventNetStatusChange)
            {
                CheckNetStatus();
            }
        }

        /// <summary>
        /// Shows the disconnect tip, at the sprite's sorting order, only for the world tree seed,
        /// world tree, withered world tree, nutrients and weeder types, and only when the network
        /// is unreachable. In every other case, including a null gameItemInfo, the tip is hidden.
        /// </summary>
        public void CheckNetStatus()
        {
            if (gameItemInfo != null)
            {
                if (gameItemInfo.Type == MergeForestItemType.WorldTreeSeed
                    || gameItemInfo.Type == MergeForestItemType.WorldTree
                    || gameItemInfo.Type == MergeForestItemType.WorldTreeWither
                    || gameItemInfo.Type == MergeForestItemType.Nutrients
                    || gameItemInfo.Type == MergeForestItemType.Weeder)
                {
                    if (!Utility.IsNetWorkReachable())
                    {
                        mHUDDisplay.LoadDisconnetTip(transform, _spriteRenderer.sortingOrder);
                        return;
                    }
                }
            }

            mHUDDisplay.HideDisconnetTip();
        }

        /// <summary>
        /// Uses the same five types as CheckNetStatus. It returns network reachability for those
        /// types and true for everything else, so BeginDrag warns only for network-bound items.
        /// </summary>
        public bool IsNetOp()
        {
            if (gameItemInfo != null)
            {
                if (gameItemInfo.Type == MergeForestItemType.WorldTreeSeed
                    || gameItemInfo.Type == MergeForestItemType.WorldTree
                    || gameItemInfo.Type == MergeForestItemType.WorldTreeWither
                    || gameItemInfo.Type == MergeForestItemType.Nutrients
                    || gameItemInfo.Type == MergeForestItemType.Weeder)
                {
                    return Utility.IsNetWorkReachable();
                }
            }

            return true;
        }

        public virtual GridArea GetArea()
        {
            return GridArea.Area0;
        }

        public void SetFastWorkerBuild(bool isBuild)
        {
            FastWorkerBuild = isBuild;
        }

        /// <summary>
        /// Old neighbours rebuild their links first, then this item rebuilds its own, then the new
        /// neighbours rebuild theirs, so both sides reflect a move. Because this item is passed as
        /// the target, each neighbour's ChangeAroundItem clears its links and calls its own
        /// GetAroundItems.
        /// </summary>
        public void CalculateAroundValue()
        {
            foreach (var item in aroundItems)
            {
                item.ChangeAroundItem(this);
            }

            GetAroundItems();

            foreach (var item in aroundItems)
            {
                item.ChangeAroundItem(this);
            }
        }

        /// <summary>
        /// Checks the four cells at index +50, -50, +1 and -1, labelled TR, BL, BR and TL. For
        /// example, index 120 checks 170, 70, 121 and 119, and index 10 yields -40 and 9 for the BL
        /// and TL checks. CalculateAroundByIndex drops the negative index.
        /// </summary>
        protected void CalculateItems(GridItem targetIndex)
        {
            int curIndex = GameManager.Ins.GetIndexByGrid(targetIndex);
            int TRIndex = curIndex + 50;
            int BLIndex = curIndex - 50;
            int BRIndex = curIndex + 1;
            int TLIndex = curIndex - 1;

            CalculateAroundByIndex(TRIndex); //TR
            CalculateAroundByIndex(BLIndex); //BL
            CalculateAroundByIndex(BRIndex); //BR
            CalculateAroundByIndex(TLIndex); //TL
        }

        /// <summary>
        /// Records a cell's occupant as a neighbour when it has the same type and level and a
        /// different UID. Both aroundItems and otherItemUIds stay free of duplicates. Indices
        /// outside AllGridItems, missing grids and empty cells are ignored.
        /// </summary>
        public void CalculateAroundByIndex(int index)
        {
            if (index >= 0 && index < GameManager.Ins.AllGridItems.Count)
            {
                GridItem targetGrid = GameManager.Ins.GetGridByIndex(index);
                if (targetGrid == null || targetGrid.gridInfo.CurrentItem == null)
                {
                    return;
                }

                if (targetGrid.gridInfo.CurrentItem.gameItemInfo.Type == gameItemInfo.Type &&
                    targetGrid.gridInfo.CurrentItem.gameItemInfo.Level == gameItemInfo.Level
                    && targetGrid.gridInfo.CurrentItem.gameItemInfo.UID != gameItemInfo.UID)
                {
                    if (!aroundItems.Contains(targetGrid.gridInfo.CurrentItem))
                    {
                        aroundItems.Add(targetGrid.gridInfo.CurrentItem);
                    }

                    if (!gameItemInfo.otherItemUIds.Contains(targetGrid.gridInfo.CurrentItem.gameItemInfo.UID))
                    {
                        gameItemInfo.otherItemUIds.Add(targetGrid.gridInfo.CurrentItem.gameItemInfo.UID);
                    }
                }
            }
        }

        /// <summary>
        /// Clears both link lists, then rebuilds them unless the caller passed this same item as
        /// the target.
        /// </summary>
        public virtual void ChangeAroundItem(Item targetItem)
        {
            aroundItems.Clear();
            gameItemInfo.otherItemUIds.Clear();
            if (targetItem == this)
            {
                return;
            }

            GetAroundItems();
        }

        /// <summary>
        /// Showing loads the 'huangse' sprite and starts an endless yoyo fade to 0.7 alpha over 1
        /// second with cubic easing. Hiding loads 'hongse' and kills that fade. Nothing happens
        /// when goSelected is null.
        /// </summary>
        public void SetSelectedImg(bool isShow)
        {
            if (goSelected != null)
            {
                SetGoSelected(isShow);
                if (isShow)
                {
                    goSelected.sprite = Utility.Ins.GetSpriteByName("huangse");
                    goSelected.DOFade(0.7f, 1).SetEase(Ease.InCubic).SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    goSelected.sprite = Utility.Ins.GetSpriteByName("hongse");
                    goSelected?.DOKill();
                }
            }
        }

        /// <summary>
        /// Hiding also collapses the scale to zero; showing restores 0.8 on x and y.
        /// </summary>
        public void SetGoSelected(bool isShow)
        {
            goSelected.transform.gameObject.SetActive(isShow);
            goSelected.transform.localScale = new Vector3(isShow ? 0.8F : 0, isShow ? 0.8F : 0, 0);
        }

        /// <summary>
        /// When called, it does nothing if GameManager.Ins.GetClick() returns true; otherwise it
        /// makes this item the selected one and tells goods.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (GameManager.Ins.GetClick())
                return;

            GameManager.Ins.SelectedItem = this;
            goods.onSelectedClick();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        public void OnEasyTouchDown(Gesture gesture)
        {
            if (goods != null)
            {
                goods.OnTouchDown();
            }
        }

        /// <summary>
        /// The global GameManager.isCanOption gate blocks taps before they reach PointClick.
        /// </summary>
        public void SimpleClickByET(Gesture gesture)
        {
            if (!GameManager.isCanOption)
                return;

            PointClick(gesture);
        }

        /// <summary>
        /// Subclass hook; the base version only forwards to goods.BeforeClick when goods exists.
        /// </summary>
        protected virtual void PointClick(Gesture gesture)
        {
            if (goods != null)
            {
                goods.BeforeClick();
            }
        }

        /// <summary>
        /// Shows the long-press tip above the item. It is skipped while the main menu overlays a
        /// dialog or an OrderDialog instance exists. It is also skipped when the sprite map has no
        /// state for this goods id, or when that state contains any of four listed keys. Any
        /// previous tip is destroyed first, so each item has at most one.
        /// </summary>
        public void PointLongTapStart(Gesture gesture)
        {
            if (UIMod<ModMenu>.Ins.IsOverlayMainDialog())
                return;

            if (((SingleUiBehaviour<OrderDialog>.Ins)))
                return;

            // 常驻星星提示
            if (ItemSpriteMap != null)
            {
                Destroy(ItemSpriteMap);
            }

            int goodsId = gameItemInfo.goodsInfo.id;
            Dictionary<int, SpriteMapItemState> stateMap = Client.Ins.SpriteMap.GetSpriteMapItemsState(goodsId);
            if (stateMap == null)
            {
                return;
            }

            if (stateMap.ContainsKey(800001) || stateMap.ContainsKey(890000) ||
                stateMap.ContainsKey(920008) || stateMap.ContainsKey(899900))
            {
                return;
            }

            ItemSpriteMap = TipsManager.Ins.CreateTips("TipsPrefab/ItemSpriteMapTips", gameObject.transform);
            // The tip grows to 0.8 in 0.3 s and then settles to 0.6 in 0.05 s; the next line lifts
            // it 0.5 units.
            Twe = ItemSpriteMap.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.3f).OnComplete(() =>
            {
                ItemSpriteMap.transform.DOScale(new Vector3(0.6f, 0.6f, 1), 0.05f);
            });
            ItemSpriteMap.transform.SetLocalPositionY(ItemSpriteMap.transform.localPosition.y + 0.5f);

            var script = ItemSpriteMap.GetComponent<ItemSpriteMapTips>();
            script.BindData(goodsId, stateMap);
        }

        public void PointLongTapEnd(Gesture gesture)
        {
            HideItemSpritMap();
        }

        /// <summary>
        /// Kills the scale-in tween, shrinks the tip to zero over 0.3 s, and destroys it when the
        /// shrink completes. Does nothing when no tip exists.
        /// </summary>
        private void HideItemSpritMap()
        {
            // 常驻星星提示
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();
                ItemSpriteMap.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() =>
                {
                    Destroy(ItemSpriteMap);
                });
            }
        }

        #region 拖动合成相关

        /// <summary>
        /// 合成相关函数
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public virtual bool CalculateTargetGrid(GridItem gridItem)
        {
            return false;
        }

        /// <summary>
        /// Only warns when a network-bound item is offline; the drag still goes ahead.
        /// </summary>
        protected virtual void BeginDrag(PointerEventData eventData)
        {
            if (!IsNetOp())
            {
                CommonTip.Show(LocalizedUtil.T("CHECK_NET"));
            }
        }

        /// <summary>
        /// Subclass hook called on each accepted drag event; the base version only repositions the
        /// item.
        /// </summary>
        protected virtual void Dragging(PointerEventData eventData)
        {
            UpdatePos();
        }

        protected virtual void EndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// A drag starts only after every gate passes: guide mask, guide movement, blocked cell,
        /// locks, another drag in progress, fast-worker building, and both colliders enabled. Any
        /// failed gate returns before DraggingItem is set, so OnDrag and OnEndDrag then ignore this
        /// pointer, since both require DraggingItem to be this item.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // While the guide mask is up, the grid from SpawnGridForDrop may start a drag only if
            // it has no guide mask object or that object is active.
            if (SmoothFollow.Ins.GuideMask.activeSelf)
            {
                GridItem gridForDrop = SpawnGridForDrop();
                if (gridForDrop._guideMaskGameObject != null && !gridForDrop._guideMaskGameObject.activeSelf)
                {
                    return;
                }
            }

            if (!isCanMoveInGuide)
            {
                Debug.Log("Guide canot move");
                return;
            }

            if (gameItemInfo.CurrentGridItem != null && gameItemInfo.CurrentGridItem.IsBlock)
            {
                Debug.Log("block");
                return;
            }

            if (goods.goodsInfo.IsLock || goods.isAreaLock || goods.goodsInfo.IsFogAreaLock)
            {
                Debug.Log(goods.goodsInfo.IsLock + "  " + goods.isAreaLock + "  " + goods.goodsInfo.IsFogAreaLock);
                Debug.Log(goods.gameObject.name+"lock canot move"+goods.transform.parent.name);
                Debug.Log(goods.item.gameItemInfo.CurrentGridItem.gridInfo.Index);
                return;
            }


            if (GameManager.Ins.IsDraggingItem())
            {
                Debug.Log("11122");
                return;
            }

            if (FastWorkerBuild)
            {
                return;
            }

            FastWorkMan fastWorkMan = goods as FastWorkMan;
            if (fastWorkMan && fastWorkMan.FastBuilding)
            {
                return;
            }

            if (!(gridCollider.enabled && gridBoxCollider.enabled))
            {
                Debug.Log("collider not opened");
                return;
            }

            // Camera panning stops for the drag; OnEndDrag turns it back on unless a guide is
            // running.
            SmoothFollow.Ins.IsCanMove = false;
            GameManager.Ins.DraggingItem = this;
            // Raises the item to the top sorting layer and its HUD tips to order 2500 so both draw
            // above the board while dragged.
            ChangeSortingLayer(true);

            mHUDDisplay.RefreshAllTipSortingOrder(2500);

            // The old selection loses its frame before this item takes over as selected.
            if (GameManager.Ins.SelectedItem != null)
            {
                GameManager.Ins.SelectedItem.SetSelectedImg(false);
            }

            // The goods is removed from the Book's current goods while it is being carried.
            Client.Ins.Book.RemoveCurrentGoods(goods);
            GameManager.Ins.SelectedItem = this;
            SetSelectedImg(true);

            GameManager.Ins.selectedGoods = goods;

            isInGrid = false;

            // Fires before the BeginDrag hook. Every enabled item receives the event in
            // ItemHighlightsEvent and asks Client.Ins.Item to highlight items of the dragged type.
            MergeForestGameModule.EventOnBeginDragItem.Trigger(gameItemInfo.Type);
            BeginDrag(eventData);

            if (!Client.Ins.Guide.IsGuiding)
            {
                SmoothFollow.Ins.SetMoveDir();
            }

            // Passing false despawns any collect tip while the item is being carried.
            OnHideCollectTips(false);
        }

        /// <summary>
        /// 开始拖动时高亮指定类型物品
        /// </summary>
        /// <param name="clientEvent"></param>
        /// <param name="args">类型</param>
        public void ItemHighlightsEvent(ClientEvent clientEvent, params object[] args)
        {
            // The trigger passes the dragged item's type as the first argument.
            MergeForestItemType type = (MergeForestItemType) args[0];
            Client.Ins.Item.OnDragItemHighlightsEvent(type, this, true);
        }

        /// <summary>
        /// 结束拖动时高亮指定类型物品
        /// </summary>
        /// <param name="clientEvent"></param>
        /// <param name="args">类型</param>
        public void ItemEndHighlightsEvent(ClientEvent clientEvent, params object[] args)
        {
            // Same lookup as ItemHighlightsEvent, with the highlight flag set to false to undo it.
            MergeForestItemType type = (MergeForestItemType) args[0];
            Client.Ins.Item.OnDragItemHighlightsEvent(type, this, false);
        }

        /// <summary>
        /// Acts only when a collect tip exists. True rebuilds it with Level*3 coins at sort order
        /// 2500 minus the cell index; for example, level 4 on index 120 gives 12 coins at order
        /// 2380. False despawns it. Rebuilding reads CurrentGridItem, so the item must sit in a
        /// cell.
        /// </summary>
        private void OnHideCollectTips(bool isShow)
        {
            if (mHUDDisplay.collectTips != null)
            {
                if (isShow)
                {
                    mHUDDisplay.InitCollectTips(this, transform, gameItemInfo.Level * 3,
                        2500 - gameItemInfo.CurrentGridItem.gridInfo.Index, () => OnClearData(gameItemInfo.Level * 3));
                }
                else
                {
                    mHUDDisplay.DespawnCollectTips();
                }
            }
        }

        /// <summary>
        /// Runs when the collect tip fires. It flies the coins, clears grid and self data, removes
        /// the UID mapping, returns the object to the pool and saves. The UID is removed while
        /// gameItemInfo is still intact, before DespawnItem hands the object back.
        /// </summary>
        private void OnClearData(int coinCount)
        {
            Client.Ins.Player.AddCoinFly(coinCount, transform != null, transform);
            ClearGridData();
            ClearSelfData();
            GameManager.Ins.ItemUIDMaps.Remove(gameItemInfo.UID);
            DespawnItem();
            Client.Ins.SaveLocalGameData();
        }

        /// <summary>
        /// Finishes a drag claimed by this item. It checks isCanOption, the goods lock and fog
        /// lock, and whether this item is the DraggingItem, but not the area lock or guide gate
        /// that OnDrag checks. EndDrag runs while DraggingItem is still this item, so overrides
        /// still see it as the item being dragged.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!GameManager.isCanOption)
                return;

            if (goods.goodsInfo.IsLock || goods.goodsInfo.IsFogAreaLock)
            {
                return;
            }

            if (GameManager.Ins.DraggingItem != this)
            {
                return;
            }

            if (!Client.Ins.Guide.IsGuiding)
            {
                SmoothFollow.Ins.IsCanMove = true;
            }

            // The drop sound plays on every accepted release, before any drop logic runs.
            AddItemDownAudioClip();

            MergeForestGameModule.EventOnEndDragItem.Trigger(gameItemInfo.Type);
            EndDrag(eventData);

            SetSelectedImg(false);

            GameManager.Ins.DraggingItem = null;

            SmoothFollow.Ins.ClearMoveDir();

            // The collect tip is rebuilt using the cell the item now occupies.
            OnHideCollectTips(true);

            HideItemSpritMap();
        }

        /// <summary>
        /// Applies the same locks as OnBeginDrag, plus the isCanOption gate. Only the item that
        /// claimed DraggingItem moves.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!isCanMoveInGuide)
            {
                return;
            }

            if (!GameManager.isCanOption)
                return;

            if (goods.goodsInfo.IsLock || goods.isAreaLock || goods.goodsInfo.IsFogAreaLock)
            {
                return;
            }

            if (GameManager.Ins.DraggingItem != this)
            {
                return;
            }

            Dragging(eventData);

            if (!Client.Ins.Guide.IsGuiding)
            {
                SmoothFollow.Ins.SetMoveDir();
            }
        }

        /// <summary>
        /// 更新拖动物品位置
        /// </summary>
        public void UpdatePos()
        {
            var selectedGrid = false;
            var selectedWorldTree = false;
            var selectedTerrainBuilding = false;
            var mergeBuilding = false;
            Vector3 mousePosition = Input.mousePosition;
            // The follow position comes from mainCamera, while the ray is cast from gameCamera.
            Vector3 point = SmoothFollow.Ins.mainCamera.ScreenToWorldPoint(mousePosition);
            var ray = GameManager.Ins.gameCamera.ScreenPointToRay(mousePosition);
            var hit =
                Physics2D.GetRayIntersectionAll(ray, 10f, 147968);
            if (hit.Length > 0)
            {
                foreach (var raycastHit2D in hit)
                {
                    if (raycastHit2D.transform.CompareTag("GridItem"))
                    {
                        GridItem grid = raycastHit2D.transform.GetComponent<GridItem>();
                        if (grid != null)
                        {
                            if (grid.gridInfo.CurrentItem != null)
                            {
                                // Nutrients, or a Weeder at max level, over a world tree highlight
                                // the tree, follow the pointer, record the tree, and skip normal
                                // cell handling for this hit.
                                var worldTreeOfWorld = (grid.gridInfo.CurrentItem.goods as TheTreeOfWorld);
                                if (worldTreeOfWorld != null)
                                {
                                    if (goods is Nutrients || 
                                        (goods is Weeder && goods.item.gameItemInfo.Level == goods.item.maxLevel))
                                    {
                                        RefreshSelectedState_WorldTree(worldTreeOfWorld);
                                        transform.position = new Vector3(point.x, point.y, 0);
                                        GameManager.Ins.selectTreeOfWorld = worldTreeOfWorld;
                                        selectedWorldTree = true;
                                        continue;
                                    }
                                }
                            }

                            // Any other case gets normal cell highlighting and eases the item to
                            // the cell centre in 0.2 s. Over a withered world tree, the same two
                            // kinds clear the highlight instead.
                            RefreshSelectedState(grid);
                            if (grid.gridInfo.CurrentItem != null && grid.gridInfo.CurrentItem.goods is WitheredTheTreeOfWorld)
                            {
                                if (goods is Nutrients ||
                                    (goods is Weeder && goods.item.gameItemInfo.Level == goods.item.maxLevel))
                                {
                                    RefreshSelectedState(null);
                                }
                            }
                            transform.DOMove(grid.centerPos, 0.2f);
                        }
                        else
                        {
                            transform.position = new Vector3(point.x, point.y, 0);
                        }

                        // A cell becomes the drop target only when it is unlocked, marked as a
                        // grid cell and not waiting for a flying item. currentPoint stores the hit
                        // point in the cell's local space.
                        if (!grid.gridInfo.IsLock && grid.gridInfo.IsGrid && !grid.isItemFlyToGrid)
                        {
                            GameManager.Ins.selectedGrid = grid;
                            GameManager.Ins.currentPoint = raycastHit2D.transform.InverseTransformPoint(raycastHit2D.point);
                            selectedGrid = true;
                        }
                    }
                    else if (raycastHit2D.transform.CompareTag("TerrainBuilding"))
                    {
                        TerrainBuilding terrainBuilding = raycastHit2D.transform.GetComponent<TerrainBuilding>();
                        // Only a building in the HaveNPC state is recorded. Once the pointer
                        // leaves it, the code after the loop calls CancelWoodTransparent on it and
                        // clears the record.
                        if (terrainBuilding != null && terrainBuilding.BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
                        {
                            RefreshSelectedState_Building(terrainBuilding);
                            GameManager.Ins.selectTerrainBuilding = terrainBuilding;
                            selectedTerrainBuilding = true;
                        }

                        transform.position = new Vector3(point.x, point.y, 0);
                    }
                    else if (raycastHit2D.transform.CompareTag("SpecialBuilding"))
                    {
                        if (raycastHit2D.transform.GetComponent<SpecialBuilding>() != null)
                        {
                            //特殊NPC放到特殊建筑上时需要高亮
                            //但高亮到建筑时 不能放下 （默认高亮树木才能放下）
                            if (Client.Ins.TerrainBuilding.IsSpecialCharacterPutIntoBuilding)
                            {
                            } else
                            {
                                RefreshSelectedState_Building(null, true);
                                GameManager.Ins.IsSelectSpecialBuilding = true;
                                mergeBuilding = true;
                            }
                        }

                        transform.position = new Vector3(point.x, point.y, 0);
                    }
                    else if (raycastHit2D.transform.CompareTag("Mineral"))
                    {
                        // A FastWorkMan over a mineral in the UnLock or Repair state marks that
                        // mineral with 1 in IsSelectMineral, once per mineral. It lifts the
                        // worker's spine and selection sprite to the Tips sorting layer and shows
                        // the frame.
                        int mineralID = raycastHit2D.transform.GetComponent<MineralDepItem>().MineralID;
                        MineralDepState mState = Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralDepState;
                        if (goods is FastWorkMan)
                        {
                            if (mState == MineralDepState.UnLock || mState == MineralDepState.Repair)
                            {
                                if (GameManager.Ins.IsSelectMineral[mineralID] != 1)
                                {
                                    GameManager.Ins.IsSelectMineral[mineralID] = 1;
                                    if (goods is FastWorkMan)
                                    {
                                        ItemHuman _item = goods.item as ItemHuman;
                                        if (_item != null)
                                        {
                                            _item.transform.Find("Item_Human_FastWorker(Clone)/SpineAnim").GetComponent<MeshRenderer>().sortingLayerName = "Tips";
                                            _item.transform.Find("SelectedImg").GetComponent<SpriteRenderer>().sortingLayerName = "Tips";
                                            IsMoveToMineral = true;
                                            _item.SetSelectedImg(true);
                                        }
                                    }
                                }
                            }
                        }

                        transform.position = new Vector3(point.x, point.y, 0);
                    }
                    else
                    {
                        transform.position = new Vector3(point.x, point.y, 0);
                    }

                    // A hit with any other tag sets every IsSelectMineral entry to 0, clears
                    // IsMoveToMineral, and returns a FastWorkMan's sprites to the Item and Default
                    // layers.
                    if (!raycastHit2D.transform.CompareTag("Mineral"))
                    {
                        for (int i = 0; i < GameManager.Ins.IsSelectMineral.Count; i++)
                        {
                            GameManager.Ins.IsSelectMineral[i] = 0;
                            if (goods is FastWorkMan)
                            {
                                ItemHuman _item = goods.item as ItemHuman;
                                if (_item != null)
                                {
                                    _item.transform.Find("Item_Human_FastWorker(Clone)/SpineAnim").GetComponent<MeshRenderer>().sortingLayerName = "Item";
                                    _item.transform.Find("SelectedImg").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                                }
                            }

                            IsMoveToMineral = false;
                        }
                    }
                }
            }
            else
            {
                // With no hits the item just follows the pointer, and the mineral marks are reset
                // as above.
                transform.position = new Vector3(point.x, point.y, 0);
                for (int i = 0; i < GameManager.Ins.IsSelectMineral.Count; i++)
                {
                    GameManager.Ins.IsSelectMineral[i] = 0;
                    if (goods is FastWorkMan)
                    {
                        ItemHuman _item = goods.item as ItemHuman;
                        if (_item != null)
                        {
                            _item.transform.Find("Item_Human_FastWorker(Clone)/SpineAnim").GetComponent<MeshRenderer>().sortingLayerName = "Item";
                            _item.transform.Find("SelectedImg").GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                        }
                    }
                }

                IsMoveToMineral = false;
            }

            // Without a valid cell this call, currentPoint falls back to DEFAULT_POINT and no grid
            // is selected.
            if (!selectedGrid)
            {
                GameManager.Ins.currentPoint = GameManager.Ins.DEFAULT_POINT;
                GameManager.Ins.selectedGrid = null;
            }

            if (!selectedWorldTree)
            {
                GameManager.Ins.selectTreeOfWorld = null;
            }

            if (!selectedTerrainBuilding && GameManager.Ins.selectTerrainBuilding != null)
            {
                GameManager.Ins.selectTerrainBuilding.CancelWoodTransparent();
                GameManager.Ins.selectTerrainBuilding = null;
            }

            if (!mergeBuilding)
            {
                GameManager.Ins.IsSelectSpecialBuilding = false;
            }
        }

        /// <summary>
        /// Slides the item back to its last recorded position with the default animation.
        /// </summary>
        public virtual void BackToOldPos()
        {
            SetSelectedImg(false);
            SetItemData(gameItemInfo.OldPosition, null, true);
        }

        /// <summary>
        /// Records position as the new OldPosition and runs callback at once. It then places the
        /// item in one of three ways: isReward flies it along a parabola, isAnim alone slides it,
        /// and otherwise it jumps there and its colliders are turned back on.
        /// </summary>
        public virtual void SetItemData(Vector3 position, Action callback = null, bool isAnim = true,
            bool executeEffect = false, bool isReward = false, float eatFoodTime = 0)
        {
            gameItemInfo.OldPosition = position;

            isInGrid = true;

            if (callback != null)
            {
                callback();
            }

            if (isAnim)
            {
                if (isReward)
                {
                    // During the flight the colliders are off and the target cell is flagged
                    // isItemFlyToGrid. Drags cannot start, and UpdatePos will not choose that cell
                    // until the flight completes.
                    gridCollider.enabled = false;
                    gridBoxCollider.enabled = false;

                    gameItemInfo.CurrentGridItem.isItemFlyToGrid = true;
                    itemTween?.Kill();
                    isInGrid = false;

                    Vector3 startPos = transform.position;
                    // The item stays hidden until the tween starts after the eatFoodTime delay;
                    // OnStart then plays the collect effect and shows it.
                    gameObject.SetActive(false);

                    AddItemDownAudioClip();
                    // Tweens a value from 0 to 1 over 1 s with OutQuint easing. ItemTools.Parabola
                    // maps each value to a point between the start and the target with height 3.
                    itemTween = DOTween.To(value =>
                        {
                            transform.position = ItemTools.Parabola(startPos, position, 3f, value);
                        }, 0, 1, 1)
                        .SetEase(Ease.OutQuint)
                        .OnStart(() =>
                        {
                            if (goods)
                            {
                                EffectManager3D.Ins.PlayEffect("FX/Collect", goods.transform.position, 1, transform, 2);
                            }

                            gameObject.SetActive(true);
                        })
                        .OnComplete(() =>
                        {
                            // Fruit goods land with the fruit-fall effect; any other goods use the
                            // ground effect.
                            if (goods is IFruit)
                            {
                                EffectManager3D.Ins.PlayEffect("FX/FruitFall", goods.transform.position, 1, transform, 3);
                            }
                            else if (goods)
                            {
                                EffectManager3D.Ins.PlayEffect("FX/ToGround", goods.transform.position, 1, transform, 3);
                            }

                            gameItemInfo.CurrentGridItem.isItemFlyToGrid = false;
                            transform.position = position;
                            gridCollider.enabled = true;
                            gridBoxCollider.enabled = true;

                            ChangeSortingLayer();
                            mHUDDisplay.RefreshAllTipSortingOrder(_spriteRenderer.sortingOrder);
                        })
                        .SetDelay(eatFoodTime);
                }
                else
                {
                    moveTween?.Kill();
                    isInGrid = false;

                    // A delay of at least 0.01 s hides the item until the sequence starts; a
                    // shorter delay leaves it visible where it is.
                    if (eatFoodTime >= 0.01f)
                    {
                        gameObject.SetActive(false);
                    }

                    // Waits eatFoodTime, then moves to the target in 0.3 s.
                    moveTween = DOTween.Sequence()
                        .AppendInterval(eatFoodTime)
                        .Append(transform.DOMove(position, 0.3f).SetEase(Ease.Unset))
                        .OnStart(() =>
                        {
                            gameObject.SetActive(true);
                        })
                        .OnComplete(() =>
                        {
                            transform.position = position;
                            gridCollider.enabled = true;
                            gridBoxCollider.enabled = true;

                            // The fast-worker build tip appears only for buildable goods that are
                            // neither finished nor building. Fast work must be usable, the worker
                            // queue empty and the cell unblocked.
                            if (goods is IBuildable && goods.isBuildable && Client.Ins.Build.IsCanUseFastWork() &&
                                Client.Ins.Worker.worksQuene.Count <= 0 &&
                                !goods.item.gameItemInfo.CurrentGridItem.IsBlock && !goods.goodsInfo.IsBuildFinish &&
                                !goods.goodsInfo.IsBuilding)
                            {
                                mHUDDisplay.InitFastWorkerBuildTips(transform, _spriteRenderer.sortingOrder);
                            }

                            ChangeSortingLayer();
                            mHUDDisplay.RefreshAllTipSortingOrder(_spriteRenderer.sortingOrder);
                        });
                }

                // Cleared only on the animated paths; the instant path leaves ClickItemPos
                // unchanged.
                GameManager.Ins.ClickItemPos = Vector3.zero;
            }
            else
            {
                gridCollider.enabled = true;
                gridBoxCollider.enabled = true;
                transform.position = position;
            }
        }

        private void AddItemDownAudioClip()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.ClickElement);
        }

        /// <summary>
        /// 合成检测
        /// 选中的物品与按下的物品是否可合成
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <param name="targetItem"></param>
        protected bool IsCanMerge(Item selectedItem, Item targetItem)
        {
            if (GameManager.Ins.NeedToMergeItems.Count > 0)
            {
                foreach (Item item in GameManager.Ins.NeedToMergeItems)
                {
                    item.SetSelectedImg(false);
                }

                GameManager.Ins.NeedToMergeItems.Clear();
            }

            if (selectedItem.goods is Superdebris)
            {
                if (targetItem.gameItemInfo.Level == targetItem.maxLevel)
                {
                    return false;
                }

                if (!TokenCanMerge(targetItem.goods))
                {
                    return false;
                }
            }
            else
            {
                /* 物品能不能被合并 答案封装在其中
                 * 先判断类型是否一致，
                 * 然后判断当前物品是不是最高等级
                 */
                if (targetItem == null || targetItem.gameItemInfo.Type != gameItemInfo.Type ||
                    targetItem.gameItemInfo.Level != gameItemInfo.Level)
                {
                    return false;
                }

                if (selectedItem.gameItemInfo.Level == selectedItem.maxLevel)
                {
                    return false;
                }

                if (!MergeCheck(selectedItem, targetItem))
                    return false;

                if (!MergeCheck(targetItem, targetItem))
                    return false;

                if (!TokenCanMerge(selectedItem.goods))
                {
                    return false;
                }
            }


            // A world tree seed cannot merge while a world tree already exists.
            if (selectedItem.goods is WorldTreeSeed && GameClient.Client.Ins.MergeForest.IsHaveWorldTree)
            {
                return false;
            }

            if (!stumpCanMerge(selectedItem.goods))
            {
                return false;
            }

            //先判断是否获得磁铁道具
            //没有获得，则与之前排列方式一致，

            int mergeNum = 0;
            // When the magnet can be used, any map goods on an unblocked cell with the target's
            // type and level that passes MergeCheck joins, wherever it sits. An unfinished
            // buildable target refuses straight away.
            if (Client.Ins.Shop.CanUseMagnet())
            {
                if (targetItem.goods.isBuildable && !targetItem.goods.goodsInfo.IsBuildFinish)
                {
                    return false;
                }

                foreach (BaseGoods goods in Client.Ins.Book.MapGoods)
                {
                    if (goods.item.gameItemInfo.Type != targetItem.gameItemInfo.Type ||
                        goods.item.gameItemInfo.Level != targetItem.gameItemInfo.Level)
                    {
                        continue;
                    }

                    if (goods.item.gameItemInfo.CurrentGridItem == null ||
                        goods.item.gameItemInfo.CurrentGridItem.IsBlock)
                    {
                        continue;
                    }

                    if (!MergeCheck(goods.item, targetItem))
                        continue;

                    if (GameManager.Ins.NeedToMergeItems.Contains(goods.item))
                        continue;

                    GameManager.Ins.NeedToMergeItems.Add(goods.item);
                    mergeNum++;
                }
            }
            else
            {
                // Without the magnet, a breadth-first walk from targetItem over aroundItems
                // collects the connected group. Each neighbour visited goes into CheckedItems and
                // is marked IsChecked, so it is queued at most once. The start item is not marked
                // beforehand: if A links only to B, the walk adds B, then reaches A from B and
                // adds it too, giving mergeNum 2.
                GameManager.Ins.MergeQueue.Enqueue(targetItem);
                while (GameManager.Ins.MergeQueue.Count != 0)
                {
                    foreach (var item in GameManager.Ins.MergeQueue.Dequeue().aroundItems)
                    {
                        //先让碰撞到的所有物品添加到已经检测列表
                        GameManager.Ins.CheckedItems.Add(item);

                        if (item.gameItemInfo.Type == targetItem.gameItemInfo.Type &&
                            item.gameItemInfo.Level == targetItem.gameItemInfo.Level && item.IsChecked == false)
                        {
                            //已经停用的物品不可合成
                            if (!item.gameObject.activeSelf)
                            {
                                continue;
                            }

                            //蒙层下的物品不可以合成&迷雾锁定的东西不可合成
                            if (item.goods.isAreaLock || item.goods.goodsInfo.IsFogAreaLock)
                            {
                                continue;
                            }

                            if (!MergeCheck(item, targetItem))
                                continue;
                            //排除正在拖动的物品
                            if (item != selectedItem)
                            {
                                // During guide big step 5 with Guide6 at step 0, only the
                                // occupants of cells 635, 636, 637 and 686 are queued for further
                                // search. Any match still joins NeedToMergeItems and is counted.
                                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 5 && Client.Ins.Guide.Guide6.Step == 0)
                                {
                                    List<Item> tempList = new List<Item>();
                                    Item item8 = GameManager.Ins.AllGridItems[635].gridInfo.CurrentItem;
                                    Item item9 = GameManager.Ins.AllGridItems[636].gridInfo.CurrentItem;
                                    Item item10 = GameManager.Ins.AllGridItems[637].gridInfo.CurrentItem;
                                    Item item11 = GameManager.Ins.AllGridItems[686].gridInfo.CurrentItem;
                                    tempList.Add(item8);
                                    tempList.Add(item9);
                                    tempList.Add(item10);
                                    tempList.Add(item11);
                                    if (tempList.Contains(item))
                                    {
                                        GameManager.Ins.MergeQueue.Enqueue(item);
                                    }
                                }
                                else
                                {
                                    GameManager.Ins.MergeQueue.Enqueue(item);
                                }

                                if (!GameManager.Ins.NeedToMergeItems.Contains(item))
                                {
                                    GameManager.Ins.NeedToMergeItems.Add(item);
                                }
                                
                                mergeNum++;
                            }
                        }

                        // Every neighbour visited is marked, whether or not it matched, so it is
                        // not examined again in this walk.
                        item.IsChecked = true;
                    }
                }
            }

            // Clears the visited marks so the next merge check starts fresh.
            foreach (Item item in GameManager.Ins.CheckedItems)
            {
                item.IsChecked = false;
            }

            GameManager.Ins.CheckedItems.Clear();
            // mergeNum counts only the extra items found. The selected item is added to the list
            // only after the count passes.
            if (GameManager.Ins.CalculateCanMergeNums(mergeNum))
            {
                if (!GameManager.Ins.NeedToMergeItems.Contains(selectedItem))
                {
                    GameManager.Ins.NeedToMergeItems.Add(selectedItem);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Refuses an unfinished buildable WoodBuild, BuildMermaid, BuildCinderella or BuildFrog,
        /// then applies the obstacle rule from stumpCanMerge.
        /// </summary>
        private bool MergeCheck(Item item, Item targetItem)
        {
            var itemWoodBuild = item.goods as WoodBuild;
            if (itemWoodBuild != null)
            {
                if (itemWoodBuild.isBuildable && !itemWoodBuild.goodsInfo.IsBuildFinish)
                {
                    return false;
                }
            }
            else
            {
                BuildMermaid itemBuildMermaid = item.goods as BuildMermaid;
                if (itemBuildMermaid != null)
                {
                    if (itemBuildMermaid.isBuildable && !itemBuildMermaid.goodsInfo.IsBuildFinish)
                    {
                        return false;
                    }
                }
                else
                {
                    BuildCinderella itemBuildCinderella = item.goods as BuildCinderella;
                    if (itemBuildCinderella != null)
                    {
                        if (itemBuildCinderella.isBuildable && !itemBuildCinderella.goodsInfo.IsBuildFinish)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        BuildFrog itemBuildFrog = item.goods as BuildFrog;
                        if (itemBuildFrog != null && itemBuildFrog.isBuildable &&
                            !itemBuildFrog.goodsInfo.IsBuildFinish)
                        {
                            return false;
                        }
                    }
                }
            }
            return stumpCanMerge(item.goods);
        }

        /// <summary>
        /// Goods that implement IObstacle never merge.
        /// </summary>
        private bool stumpCanMerge(BaseGoods goods)
        {
            if (goods is IObstacle)
                return false;

            return true;
        }

        /// <summary>
        /// A HumanToken that can currently be collected is refused.
        /// </summary>
        private bool TokenCanMerge(BaseGoods goods)
        {
            var selectedHuman = goods as HumanToken;
            if (selectedHuman != null && selectedHuman.CanCollect)
            {
                return false;
            }

            return true;
        }


        public virtual bool IsAllGridUnlock()
        {
            return true;
        }

        /// <summary>
        /// The base version only stores OldPosition and writes the position to the error log.
        /// </summary>
        public virtual void SetItemDataForSpawn(Vector3 position)
        {
            gameItemInfo.OldPosition = position;
            Debug.LogError(position.ToString() + "   setUtenDataForSpawn   ");
        }

        /// <summary>
        /// The base version only clears both link lists. CalculateItems is the protected helper for
        /// filling them from the four neighbouring cells.
        /// </summary>
        public virtual void GetAroundItems()
        {
            aroundItems.Clear();
            gameItemInfo.otherItemUIds.Clear();
        }

        #endregion

        #region 拖动生成相关

        /// <summary>
        /// 拖动生成物品时检测是否需要生成可用的格子
        /// </summary>
        /// <returns></returns>
        public virtual GridItem SpawnGridForDrop()
        {
            return null;
        }

        public virtual bool GetCanSpawnGrids(GridItem gridItem)
        {
            return false;
        }

        #endregion

        #region 突变相关

        /// <summary>
        /// Hook for sorting order; OnBeginDrag passes true to lift the dragged item, and
        /// SetItemData calls it without arguments after landing.
        /// </summary>
        public virtual void ChangeSortingLayer(bool isTop = false)
        {
        }

        public virtual void SetOldData()
        {
        }

        public virtual Vector3 CalculateCenterPos()
        {
            return Vector3.zero;
        }

        protected virtual void RefreshSelectedState(GridItem item)
        {
        }

        protected virtual void RefreshSelectedState_WorldTree(TheTreeOfWorld treeOfWorld)
        {
        }

        protected virtual void RefreshSelectedState_Building(TerrainBuilding building, bool isSpecialBuilding = false)
        {
        }

        #endregion

        #region 生成和移除

        /// <summary>
        /// 计算目标格子是否为空
        /// </summary>
        public virtual bool CalculateIsEmptyGrid(GridItem gridItem)
        {
            return false;
        }

        /// <summary>
        /// 获取不固定格子是否可以生成
        /// </summary>
        /// <returns></returns>
        public virtual bool GetCanSpawnGridForBobble(int index, Item otherItem, bool ExecuteEffect = false,
            bool isReward = false, float eatFoodTime = 0)
        {
            return false;
        }

        /// <summary>
        /// 移动到指定格子的回调
        /// </summary>
        /// <param name="gridItem"></param>
        public virtual void PushToGrid(GridItem gridItem)
        {
        }

        /// <summary>
        /// 大物体占用目标格子 index为中心index
        /// </summary>
        public virtual bool OccupiedEmptyGridItem(int index, Item otherItem, int[] exceptionIndex = null)
        {
            return false;
        }

        /// <summary>
        /// 清除生成数据
        /// </summary>
        public virtual void ClearGridData()
        {
        }

        /// <summary>
        /// 合成时生成更大格子后飞到指定位置
        /// </summary>
        /// <param name="gridItems"></param>
        public virtual void SpawnToPoint(List<GridItem> gridItems, bool ignoreEmpty = false)
        {
        }

        #endregion

        /// <summary>
        /// Restores the sprite tint to white; overrides can clear more.
        /// </summary>
        public virtual void ClearSelfData()
        {
            _spriteRenderer.color = Color.white;
        }

        public virtual void UnlockSelfGrids()
        {
        }

        /// <summary>
        /// Returns true after sending this item back to OldPosition when the cell holds an Item22,
        /// or an Item11 whose FastWorkerBuild is set. Otherwise it returns false and leaves the
        /// item where it is.
        /// </summary>
        public bool IsCanPut(GridItem gridItem)
        {
            if (gridItem.gridInfo.CurrentItem != null && gridItem.gridInfo.CurrentItem is Item22)
            {
                BackToOldPos();
                return true;
            }

            if (gridItem.gridInfo.CurrentItem != null)
            {
                Item11 _item = gridItem.gridInfo.CurrentItem as Item11;
                if (_item != null && _item.FastWorkerBuild == true)
                {
                    BackToOldPos();
                    return true;
                }
            }

            return false;
        }

        public void ResetItemColor(bool isResume)
        {
            goods.ResetItemColor(this);
        }

        /// <summary>
        /// Fog lock takes precedence: the item gets lightMaterial, and goods styling is skipped.
        /// </summary>
        public void SetColor(bool isAreaFogLock = false)
        {
            if (isAreaFogLock)
            {
                _spriteRenderer.material = lightMaterial;
            }
            else
            {
                goods.SetColor(this);
            }
        }

        /// <summary>
        /// Uses a MaterialPropertyBlock, so values change per renderer without making a new
        /// material. Reading the current block first keeps any other properties already set on it.
        /// </summary>
        public void HighLightMaterial()
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            _spriteRenderer.GetPropertyBlock(block);
            block.SetFloat("_RInt", 1);
            block.SetFloat("_GInt", 1);
            block.SetFloat("_BInt", 1);
            block.SetFloat("_AlphaInt", 1);
            block.SetFloat("_Brightness", 1.2f);
            block.SetFloat("_Saturation", 0);
            block.SetFloat("_Flash", 0.4f);
            _spriteRenderer.SetPropertyBlock(block);
        }

        /// <summary>
        /// Same properties as HighLightMaterial, but at half alpha, normal brightness and no flash.
        /// </summary>
        public void LucencyMaterial()
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            _spriteRenderer.GetPropertyBlock(block);
            block.SetFloat("_RInt", 1);
            block.SetFloat("_GInt", 1);
            block.SetFloat("_BInt", 1);
            block.SetFloat("_AlphaInt", 0.5f);
            block.SetFloat("_Brightness", 1f);
            block.SetFloat("_Saturation", 0);
            block.SetFloat("_Flash", 0f);
            _spriteRenderer.SetPropertyBlock(block);
        }

        public void GrayMaterial()
        {
        }

        /// <summary>
        /// Shows a removable item highlighted and any other item semi-transparent. Does nothing
        /// when the renderer is missing.
        /// </summary>
        public virtual void ChangeMaterialsForShove(bool isCanRemove)
        {
            if (!_spriteRenderer)
            {
                return;
            }

            if (isCanRemove)
            {
                HighLightMaterial();
            }
            else
            {
                LucencyMaterial();
            }
        }

        /// <summary>
        /// Chooses one of three property presets: fruit on a blocked cell, fruit elsewhere, and
        /// every non-fruit goods.
        /// </summary>
        public virtual void ResetMaterialsForShove()
        {
            if (_spriteRenderer != null)
            {
                if (goods is IFruit)
                {
                    if (gameItemInfo.CurrentGridItem != null && gameItemInfo.CurrentGridItem._IsBlock)
                    {
                        MaterialPropertyBlock block1 = new MaterialPropertyBlock();
                        _spriteRenderer.GetPropertyBlock(block1);
                        block1.SetFloat("_RInt", 0.2125f);
                        block1.SetFloat("_GInt", 0.3f);
                        block1.SetFloat("_BInt", 0.0721f);
                        block1.SetFloat("_AlphaInt", 0.8f);
                        block1.SetFloat("_Brightness", 1.7f);
                        block1.SetFloat("_Saturation", 1);
                        block1.SetFloat("_Flash", 0f);
                        _spriteRenderer.SetPropertyBlock(block1);
                    }
                    else
                    {
                        MaterialPropertyBlock block1 = new MaterialPropertyBlock();
                        _spriteRenderer.GetPropertyBlock(block1);
                        block1.SetFloat("_RInt", 0.299f);
                        block1.SetFloat("_GInt", 0.587f);
                        block1.SetFloat("_BInt", 0.114f);
                        block1.SetFloat("_AlphaInt", 1f);
                        block1.SetFloat("_Brightness", 1.1f);
                        block1.SetFloat("_Saturation", 0);
                        block1.SetFloat("_Flash", 0.2f);
                        _spriteRenderer.SetPropertyBlock(block1);
                    }
                }
                else
                {
                    MaterialPropertyBlock block2 = new MaterialPropertyBlock();
                    _spriteRenderer.GetPropertyBlock(block2);
                    block2.SetFloat("_RInt", 1f);
                    block2.SetFloat("_GInt", 1f);
                    block2.SetFloat("_BInt", 1f);
                    block2.SetFloat("_AlphaInt", 1.1f);
                    block2.SetFloat("_Brightness", 1);
                    block2.SetFloat("_Saturation", 0);
                    block2.SetFloat("_Flash", 0);
                    _spriteRenderer.SetPropertyBlock(block2);
                }
            }
        }

        /// <summary>
        /// 还原之前的grid检测数据
        /// </summary>
        protected void ClearChecked()
        {
            foreach (GridItem gridItem in GameManager.Ins.CheckedGrids)
            {
                gridItem.ISChecked = false;
            }

            GameManager.Ins.CheckedGrids.Clear();
        }

        /// <summary>
        /// Null-safe static helper that clears an item's IsCalculateFlag.
        /// </summary>
        public static void ClearCalculateFlag(Item item)
        {
            if (item != null)
            {
                item.IsCalculateFlag = false;
            }
        }

        /// <summary>
        /// Removes the goods from the Book map and from CanRemoveSet or else NotCanRemoveSet, then
        /// returns the object to the pool. Resetting isCanMoveInGuide lets the object start out
        /// movable the next time it is used.
        /// </summary>
        public void DespawnItem()
        {
            isCanMoveInGuide = true;
            Client.Ins.Book.RemoveFromMap(gameItemInfo.Type, gameItemInfo.Level, goods);
            if (GameManager.Ins.CanRemoveSet.Contains(goods))
            {
                GameManager.Ins.CanRemoveSet.Remove(goods);
            }
            else if (GameManager.Ins.NotCanRemoveSet.Contains(goods))
            {
                GameManager.Ins.NotCanRemoveSet.Remove(goods);
            }

            GameManager.Ins.ObjectPool.Despawn(gameObject);
        }

        public void SetItemMoveState(bool isCanMove)
        {
            isCanMoveInGuide = isCanMove;
        }

        public virtual void ChangeLayingInGuide(bool isGuide)
        {
            if (_spriteRenderer == null)
            {
                return;
            }

            if (goods.targetGrid != null)
            {
                bool IsFogLock = goods.targetGrid.gridInfo.IsFogLock;
            }
        }

        /// <summary>
        /// Adopts saved info, marks the item as in a grid, registers its UID in ItemUIDMaps, and
        /// rebuilds goods around the saved goods info. SetColor runs after LoadGoods so it reads
        /// the restored fog lock.
        /// </summary>
        public virtual void LoadData(GameItemInfo itemInfo)
        {
            gameItemInfo = itemInfo;
            isInGrid = true;
            GameManager.Ins.ItemUIDMaps.Add(gameItemInfo.UID, this);
            LoadGoods(gameItemInfo.Type, () =>
            {
                goods.goodsInfo = gameItemInfo.goodsInfo;
            });
            SetColor(goods.goodsInfo.IsFogAreaLock);
        }

        public virtual void SaveData(JObject eachItem)
        {
        }

        /// <summary>
        /// If a goods child exists, only its BaseGoods component is destroyed and the object is
        /// reused; otherwise a child named 'goods' is created. Unity defers Destroy to the end of
        /// the frame, so goods is reassigned to the new component in each matched case. ac runs
        /// before goods.Init.
        /// </summary>
        private void LoadGoods(MergeForestItemType _type, Action ac = null)
        {
            GameObject childGO = null;
            if (goods != null)
            {
                Destroy(goods.GetComponent<BaseGoods>());
                childGO = goods.gameObject;
            }
            else
            {
                childGO = new GameObject("goods");
            }

            // The child is parented to this item each time, whether it is reused or new.
            childGO.transform.SetParent(transform);
            switch (_type)
            {
                case MergeForestItemType.FastWorker:
                    goods = childGO.AddComponent<FastWorkMan>();
                    break;
                case MergeForestItemType.FastWorkerToken:

                    goods = childGO.AddComponent<FastWorkManDebris>();
                    break;
                case MergeForestItemType.SnowWhite:
                    goods = childGO.AddComponent<Dorothy>();
                    break;
                case MergeForestItemType.Pinocchio:
                    goods = childGO.AddComponent<DuoDuo>();
                    break;
                case MergeForestItemType.Mermaid:
                    goods = childGO.AddComponent<RoleMermaid>();
                    break;
                case MergeForestItemType.Cinderella:
                    goods = childGO.AddComponent<RoleCinderella>();
                    break;
                case MergeForestItemType.FrogPrince:
                    goods = childGO.AddComponent<RoleFrog>();
                    break;
                // These four token types share the HumanToken component.
                case MergeForestItemType.PinocchioToken:
                case MergeForestItemType.MermaidToken:
                case MergeForestItemType.CinderellaToken:
                case MergeForestItemType.FrogPrinceToken:
                    goods = childGO.AddComponent<HumanToken>();
                    break;
                case MergeForestItemType.SnowWhiteToken:
                    goods = childGO.AddComponent<Basket>();
                    break;
                // Both stump types share TreeStump; the role stump cases below pair stump and
                // pot-stump types the same way.
                case MergeForestItemType.TreeStump:
                case MergeForestItemType.SeedTreeStump:
                    goods = childGO.AddComponent<TreeStump>();
                    break;
                case MergeForestItemType.GuideTreeStump:
                    goods = childGO.AddComponent<GuideTreeStump>();
                    break;
                case MergeForestItemType.Wood:
                    goods = childGO.AddComponent<WoodBuild>();
                    break;
                case MergeForestItemType.WoodBox:
                    goods = childGO.AddComponent<WoodBox>();
                    break;
                case MergeForestItemType.TreeSeed:
                    goods = childGO.AddComponent<TreeSeed>();
                    break;
                
                case MergeForestItemType.StumpMermaid:
                case MergeForestItemType.PotMermaidStump:
                    goods = childGO.AddComponent<StumpMermaid>();
                    break;
                case MergeForestItemType.BuildMermaid:
                    goods = childGO.AddComponent<BuildMermaid>();
                    break;
                case MergeForestItemType.PotMermaid:
                    goods = childGO.AddComponent<PotMermaid>();
                    break;
                case MergeForestItemType.BoxMermaid:
                    goods = childGO.AddComponent<BoxMermaid>();
                    break;
                
                case MergeForestItemType.StumpCinderella:
                case MergeForestItemType.PotStumpCinderella:
                    goods = childGO.AddComponent<StumpCinderella>();
                    break;
                case MergeForestItemType.PotCinderella:
                    goods = childGO.AddComponent<PotCinderella>();
                    break;
                case MergeForestItemType.BuildCinderella:
                    goods = childGO.AddComponent<BuildCinderella>();
                    break;
                case MergeForestItemType.BoxCinderella:
                    goods = childGO.AddComponent<BoxCinderella>();
                    break;
                
                case MergeForestItemType.StumpFrog:
                case MergeForestItemType.PotStumpFrog:
                    goods = childGO.AddComponent<StumpFrog>();
                    break;
                case MergeForestItemType.PotFrog:
                    goods = childGO.AddComponent<PotFrog>();
                    break;
                case MergeForestItemType.BuildFrog:
                    goods = childGO.AddComponent<BuildFrog>();
                    break;
                case MergeForestItemType.BoxFrog:
                    goods = childGO.AddComponent<BoxFrog>();
                    break;
                
                case MergeForestItemType.Superdebris:
                    goods = childGO.AddComponent<Superdebris>();
                    break;
                case MergeForestItemType.TreeMine:
                    goods = childGO.AddComponent<TreeMine>();
                    break;
                case MergeForestItemType.WeakTreeMine:
                    goods = childGO.AddComponent<WeakTreeMine>();
                    break;
                case MergeForestItemType.Coin:
                    goods = childGO.AddComponent<Coin>();
                    break;
                case MergeForestItemType.Diamond:
                    goods = childGO.AddComponent<Diamond>();
                    break;
                case MergeForestItemType.RemainsCoin:
                    goods = childGO.AddComponent<RemainsCoin>();
                    break;
                case MergeForestItemType.CropCandy:
                    goods = childGO.AddComponent<CropCandy>();
                    break;
                case MergeForestItemType.CropWheat:
                    goods = childGO.AddComponent<CropWheat>();
                    break;
                case MergeForestItemType.CropCorn:
                    goods = childGO.AddComponent<CropCorn>();
                    break;
                case MergeForestItemType.CropTomato:
                    goods = childGO.AddComponent<CropTomato>();
                    break;
                case MergeForestItemType.CropStrawberry:
                    goods = childGO.AddComponent<CropStrawberry>();
                    break;
                case MergeForestItemType.FruitCandy:
                    goods = childGO.AddComponent<FruitCandy>();
                    break;
                case MergeForestItemType.FruitWheat:
                    goods = childGO.AddComponent<FruitWheat>();
                    break;
                case MergeForestItemType.FruitCorn:
                    goods = childGO.AddComponent<FruitCorn>();
                    break;
                case MergeForestItemType.FruitTomato:
                    goods = childGO.AddComponent<FruitTomato>();
                    break;
                case MergeForestItemType.FruitStrawberry:
                    goods = childGO.AddComponent<FruitStrawberry>();
                    break;
                case MergeForestItemType.WitherCandy:
                    goods = childGO.AddComponent<WitherCandy>();
                    break;
                case MergeForestItemType.WitherWheat:
                    goods = childGO.AddComponent<WitherWheat>();
                    break;
                case MergeForestItemType.WitherCorn:
                    goods = childGO.AddComponent<WitherCorn>();
                    break;
                case MergeForestItemType.WitherTomato:
                    goods = childGO.AddComponent<WitherTomato>();
                    break;
                case MergeForestItemType.WitherStrawberry:
                    goods = childGO.AddComponent<WitherStrawberry>();
                    break;
                case MergeForestItemType.Seed:
                    goods = childGO.AddComponent<SeedBag>();
                    break;
                case MergeForestItemType.FreeBox:
                    goods = childGO.AddComponent<FreeBox>();
                    break;
                case MergeForestItemType.TokenBox:
                    goods = childGO.AddComponent<BoxRole>();
                    break;
                case MergeForestItemType.BoxTreasure:
                    goods = childGO.AddComponent<BoxTreasure>();
                    break;

                case MergeForestItemType.BoxchipAdornmentNormal:
                    goods = childGO.AddComponent<BoxchipAdornmentNormal>();
                    break;

                case MergeForestItemType.BoxchipAdornmentRare:
                    goods = childGO.AddComponent<BoxchipAdornmentRare>();
                    break;

                case MergeForestItemType.BoxAdornmentNormal:
                    goods = childGO.AddComponent<BoxAdornmentNormal>();
                    break;

                case MergeForestItemType.BoxAdornmentRare:
                    goods = childGO.AddComponent<BoxAdornmentRare>();
                    break;
                case MergeForestItemType.MaterialWood:
                    goods = childGO.AddComponent<MaterialWood>();
                    break;				
                case MergeForestItemType.MaterialStone:
                    goods = childGO.AddComponent<MaterialStone>();
                    break;
                case MergeForestItemType.WorldTree:
                    goods = childGO.AddComponent<TheTreeOfWorld>();
                    break;
                case MergeForestItemType.WorldTreeWither:
                    goods = childGO.AddComponent<WitheredTheTreeOfWorld>();
                    break;
                case MergeForestItemType.Nutrients:
                    goods = childGO.AddComponent<Nutrients>();
                    break;
                case MergeForestItemType.Weeder:
                    goods = childGO.AddComponent<Weeder>();
                    break;
                case MergeForestItemType.WorldTreeSeed:
                    goods = childGO.AddComponent<WorldTreeSeed>();
                    break;
                case MergeForestItemType.HomeGroupBuild:
                    goods = childGO.AddComponent<HomeGroupBuild>();
                    break;
                case MergeForestItemType.PropHammer:
                    goods = childGO.AddComponent<Hammer>();
                    break;
                
                // An unmatched type only logs an error; no new component is added.
                default:
                    Debug.LogError($"类型错误{_type}");
                    break;
            }

            if (ac != null)
            {
                ac();
            }

            // Gives the goods its owning item after the callback has set its info.
            goods.Init(this);
        }
    }
}
