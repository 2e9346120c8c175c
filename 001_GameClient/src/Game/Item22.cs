/*
 * Places an item that covers a two-by-two block of grid tiles, keeping four live corner references
 * plus a snapshot of the last committed corners to fall back to. A candidate block is derived
 * either from a chosen left-down tile (spawning) or from the tile under the pointer (dragging). It
 * is committed by snapshotting the corners, writing their indices into the goods info, centring
 * the item over them and marking each tile as holding it. When a drop lands on occupied tiles, the
 * occupants are freed, the dragged item is pushed in, and each displaced item is asked to relocate
 * through its own OccupiedEmptyGridItem. Item22GoodsInfo saves and restores the four corner
 * indices and some extra values through JSON and protobuf.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Game;
using Auth;
using XPlugin.Data.Json;

namespace Game
{
public class Item22 : Item
{
    /// <summary>
    /// Live corners of the block. GetCanSpawnGrids and CalculateTargetGrid both lay them out with
    /// left-down at the lowest index, left-up one above it, and the right-hand tiles COLS further
    /// on.
    /// </summary>
    public Game.GridItem leftDownGridItem;
    public Game.GridItem rightDownGridItem;
    public Game.GridItem leftUpGridItem;
    public Game.GridItem rightUpGridItem;
    /// <summary>
    /// Snapshot of the last committed corners, refreshed by SetOldData and set by LoadData.
    /// BackToOldPos restores the live corners from it, so it must be filled before any drag can
    /// fail.
    /// </summary>
    public Game.GridItem oldLeftDownGrid;
    public Game.GridItem oldRightDownGrid;
    public Game.GridItem oldLeftUpGrid;
    public Game.GridItem oldRightUpGrid;
    public GameObject Grass;
    /// <summary>
    /// Written only by CalculateTargetGrid; GetCanSpawnGrids declares locals with the same names,
    /// so it leaves these fields unchanged.
    /// </summary>
    int rightUpIndex;
    int rightDownIndex;
    int leftUpIndex;
    int leftDownIndex;

    /// <summary>
    /// 世界树有可能是被领取成功的状态，也可能是领取
    /// </summary>
    private bool canCollection;
    public bool CanCollection
    {
        get { return canCollection; }
        set { canCollection = value; }
    }
    /// <summary>
    /// Expects the list ordered left-down, left-up, right-down, right-up. After the base call, a
    /// list of any other length, or a tile that is not a grid or is occupied (unless ignoreEmpty),
    /// aborts before the corners change.
    /// </summary>
    public override void SpawnToPoint(List<Game.GridItem> gridItems, bool ignoreEmpty = false)
    {
        base.SpawnToPoint(gridItems, ignoreEmpty);
        if (gridItems.Count != 4)
        {
            return;
        }
        foreach (var item in gridItems)
        {
            if (!item.gridInfo.IsGrid || (!ignoreEmpty && !item.gridInfo.IsEmpty))
            {
                Debug.LogError("世界树生成失败! gridItem: " + item.gridInfo.Index + " isEmpty: " + item.gridInfo.IsEmpty);
                return;
            }
        }
        leftDownGridItem = gridItems[0];
        leftUpGridItem = gridItems[1];
        rightDownGridItem = gridItems[2];
        rightUpGridItem = gridItems[3];
        // SetOldData runs before anything else because it also writes the indices into the goods
        // info and sets CurrentGridItem, which ChangeSortingLayer reads at the end.
        SetOldData();
        var centerPos = this.CalculateCenterPos();
        this.SetItemData(centerPos, null, false, false, false, 0f);
        this.leftUpGridItem.SetData(this);
        this.rightUpGridItem.SetData(this);
        this.leftDownGridItem.SetData(this);
        this.rightDownGridItem.SetData(this);
        this.ChangeSortingLayer();
    }
    /// <summary>
    /// Treats the given tile as the left-down corner and checks it plus the three tiles above and
    /// to the right. The fields are assigned only after all four pass, so a false result leaves the
    /// current placement unchanged.
    /// </summary>
    public override bool GetCanSpawnGrids(GridItem gridItem)
    {
        if (!gridItem.gridInfo.IsGrid
            || gridItem.gridInfo.IsLock
            || !gridItem.gridInfo.IsEmpty)
        {
            return false;
        }
        //最后一个格子不能放置
        if (gridItem.gridInfo.Index % GameManager.COLS == GameManager.COLS - 1)
        {
            return false;
        }
        var leftUpIndex = gridItem.gridInfo.Index + 1; //获取左上方格子
        var rightDownIndex = gridItem.gridInfo.Index + GameManager.COLS; //右下方格子
        var rightUpIndex = gridItem.gridInfo.Index + GameManager.COLS + 1;//右上方格子
        var LeftUpGrid = GameManager.Ins.GetGridByIndex(leftUpIndex);
        var RightDownGrid = GameManager.Ins.GetGridByIndex(rightDownIndex);
        var RightUpGrid = GameManager.Ins.GetGridByIndex(rightUpIndex);

        // A null from GetGridByIndex refuses the spawn, as does a non-grid, locked or occupied
        // tile.
        if (LeftUpGrid == null || !LeftUpGrid.gridInfo.IsGrid || LeftUpGrid.gridInfo.IsLock || !LeftUpGrid.gridInfo.IsEmpty)
        {
            return false;
        }
        if (RightDownGrid == null || !RightDownGrid.gridInfo.IsGrid || RightDownGrid.gridInfo.IsLock || !RightDownGrid.gridInfo.IsEmpty)
        {
            return false;
        }
        if (RightUpGrid == null || !RightUpGrid.gridInfo.IsGrid || RightUpGrid.gridInfo.IsLock || !RightUpGrid.gridInfo.IsEmpty)
        {
            return false;
        }
        //需要用到的4个格子索引计算好了
        leftDownGridItem = gridItem;//左下
        leftUpGridItem = LeftUpGrid;//左上
        rightDownGridItem = RightDownGrid;//右下
        rightUpGridItem = RightUpGrid;//右上

        SetOldData();
        var centerPos = this.CalculateCenterPos();

        Debug.Log(centerPos.ToString() + "    create Center Pos");

        SetItemDataForSpawn(centerPos);
        this.leftUpGridItem.SetData(this);
        this.rightUpGridItem.SetData(this);
        this.leftDownGridItem.SetData(this);
        this.rightDownGridItem.SetData(this);
        gameItemInfo.CurrentGridItem = leftDownGridItem;
        return true;
    }
    public override void SetOldData()
    {
        oldLeftDownGrid = leftDownGridItem;
        oldRightDownGrid = rightDownGridItem;
        oldLeftUpGrid = leftUpGridItem;
        oldRightUpGrid = rightUpGridItem;
        SetGoodsInfoGrid();
    }
    /// <summary>
    /// Draw order falls as the anchor tile's index rises. With 100 tiles, an anchor at 23 gets
    /// order 77 and one at 34 gets 66, so blocks further along the grid render behind earlier ones.
    /// While lifted, the marker uses 19999 and the sprite uses Item.MAX_SORTING_LAYER.
    /// </summary>
    public override void ChangeSortingLayer(bool isTop = false)
    {
        base.ChangeSortingLayer(isTop);
        if (gameItemInfo.CurrentGridItem == null)
        {
            Debug.Log("Null");
            return;
        }
        // Without an anchor tile the method returns before this point, skipping CheckNetStatus and
        // the grass reorder.
        var index = GameManager.Ins.AllGridItems.Count - gameItemInfo.CurrentGridItem.gridInfo.Index;
        goSelected.sortingOrder = isTop ? 19999 : index;
        _spriteRenderer.sortingOrder = isTop ? Item.MAX_SORTING_LAYER : index;
        this.CheckNetStatus();
        var item = goods as TheTreeOfWorld;
        if (null != item)
        {
            item.SetGrassOrder();
        }
    }
    /// <summary>
    /// Only the left-down tile's area is reported; an unplaced item falls back to Area0.
    /// </summary>
    public override GameClient.GridArea GetArea()
    {
        if (leftDownGridItem == null)
        {
            return GameClient.GridArea.Area0;
        }
        return leftDownGridItem.gridInfo.Area;
    }
    /// <summary>
    /// The added (0, 2, 0) is divided by 4 along with the centres, so the result sits 0.5 above the
    /// plain average. All four corners must be set.
    /// </summary>
    public override Vector3 CalculateCenterPos()
    {
        return (leftUpGridItem.centerPos + rightUpGridItem.centerPos + leftDownGridItem.centerPos + rightDownGridItem.centerPos + new Vector3(0f, 2f, 0f)) / 4;
    }
    /// <summary>
    /// Relocates a displaced item by breadth-first search from the tile at index, using
    /// GameManager's shared EmptyGridQueue and CheckedGrids and each tile's ISChecked mark, so
    /// nearer free blocks are found first. IsCalculateFlag stays true on otherItem while searching,
    /// and DoPut reads it to skip items already handled. Every return after the start tile is found
    /// clears it again.
    /// </summary>
    public override bool OccupiedEmptyGridItem(int index, Item otherItem, int[] exceptionIndex = null)
    {
        this.ClearChecked();
        var gridItem = GameManager.Ins.GetGridByIndex(index);
        if (gridItem == null)
        {
            return false;
        }
        otherItem.IsCalculateFlag = true;
        GameManager.Ins.EmptyGridQueue.Clear();
        GameManager.Ins.EmptyGridQueue.Enqueue(gridItem);
        while (GameManager.Ins.EmptyGridQueue.Count != 0)
        {
            var emptyGrid = GameManager.Ins.EmptyGridQueue.Dequeue();
            if (!emptyGrid.IsNotNormalGrid() && !emptyGrid.ISChecked && emptyGrid.gridInfo.IsEmpty)
            {
                Item22 item = otherItem as Item22;
                var L = GameManager.Ins.GetGridByIndex(index - GameManager.COLS - 1);
                var B = GameManager.Ins.GetGridByIndex(index - 1);
                var R = GameManager.Ins.GetGridByIndex(index - GameManager.COLS);
                var LB = emptyGrid;
                if (L != null && B != null && R != null && LB != null)
                {
                    if (L.IsNotNormalGrid()
                        && B.IsNotNormalGrid()
                        && R.IsNotNormalGrid()
                        && LB.IsNotNormalGrid()
                        && L.gridInfo.IsEmpty
                        && B.gridInfo.IsEmpty
                        && R.gridInfo.IsEmpty
                        && LB.gridInfo.IsEmpty
                    )
                    {
                        item.leftDownGridItem = L;
                        item.rightDownGridItem = B;
                        item.leftUpGridItem = R;
                        item.rightUpGridItem = LB;
                        this.SetOccupiedGrid(item);
                        otherItem.IsCalculateFlag = false;
                        return true;
                    }
                }
            }
            //遍历周围格子
            foreach (var index1 in emptyGrid.aroundGrids)
            {
                if (index1 < 0)
                {
                    continue;
                }
                GridItem item = GameManager.Ins.GetGridByIndex(index1);
                if (item == null || item.ISChecked || item.IsNotNormalGrid())
                {
                    continue;
                }
                item.ISChecked = true;
                GameManager.Ins.CheckedGrids.Add(item);
                GameManager.Ins.EmptyGridQueue.Enqueue(item);
                if (item.gridInfo.IsEmpty)
                {
                    // The neighbour is tried as the highest-index corner. With COLS of 10 and
                    // neighbour 34, the block is 23 left-down, 24 left-up, 33 right-down and 34
                    // right-up.
                    var L1 = GameManager.Ins.GetGridByIndex(item.gridInfo.Index - GameManager.COLS - 1);
                    var B1 = GameManager.Ins.GetGridByIndex(item.gridInfo.Index - 1);
                    var R1 = GameManager.Ins.GetGridByIndex(item.gridInfo.Index - GameManager.COLS);
                    var LB1 = item;
                    // A tile on the bottom row has no tiles below it in the same column.
                    if (L1 != null && B1 != null && R1 != null && LB1 != null && item.gridInfo.Index % GameManager.COLS != 0)
                    {
                        Item22 item1 = otherItem as Item22;
                        if (!L1.IsNotNormalGrid()
                            && !B1.IsNotNormalGrid()
                            && !R1.IsNotNormalGrid()
                            && !LB1.IsNotNormalGrid()
                            && L1.gridInfo.IsEmpty
                            && B1.gridInfo.IsEmpty
                            && R1.gridInfo.IsEmpty
                            && LB1.gridInfo.IsEmpty
                    )
                        {
                            item1.leftDownGridItem = L1;
                            item1.rightDownGridItem = B1;
                            item1.leftUpGridItem = R1;
                            item1.rightUpGridItem = LB1;
                            // Commits the found block for the relocated item, which also becomes
                            // that item's snapshot.
                            this.SetOccupiedGrid(item1);
                            otherItem.IsCalculateFlag = false;
                            return true;
                        }
                    }
                }
            }
        }

        otherItem.IsCalculateFlag = false;
        return false;
    }
    /// <summary>
    /// 设置信息
    /// </summary>
    /// <param name="item"></param>
    void SetGridData(Item22 item)
    {
        item.leftDownGridItem.SetData(item);
        item.rightDownGridItem.SetData(item);
        item.leftUpGridItem.SetData(item);
        item.rightUpGridItem.SetData(item);
    }
    /// <summary>
    /// Frees whichever corner tiles are set, but the corner fields keep their references.
    /// </summary>
    public override void ClearGridData()
    {
        if (leftDownGridItem != null)
        {
            leftDownGridItem.ClearData();
        }
        if (rightDownGridItem != null)
        {
            rightDownGridItem.ClearData();
        }
        if (leftUpGridItem != null)
        {
            leftUpGridItem.ClearData();
        }
        if (rightUpGridItem != null)
        {
            rightUpGridItem.ClearData();
        }
    }
    public override void UnlockSelfGrids()
    {
        base.UnlockSelfGrids();
        leftDownGridItem.UnlockGrid();
        rightDownGridItem.UnlockGrid();
        leftUpGridItem.UnlockGrid();
        rightUpGridItem.UnlockGrid();
    }
    /// <summary>
    /// Recomputes the corners from the pointer tile, then succeeds only when all four exist, are
    /// normal grids and are empty. As a side effect, the corner fields now describe the candidate
    /// block. The single | evaluates every IsNotNormalGrid call with the same outcome as ||.
    /// </summary>
    public override bool CalculateIsEmptyGrid(GridItem gridItem)
    {
        //根据鼠标所在的格子,计算物体目标格子，放置时判定用到
        CalculateTargetGrid(gridItem);
        if (leftUpGridItem == null || rightUpGridItem == null || leftDownGridItem == null || rightDownGridItem == null)
        {
            return false;
        }
        if (leftDownGridItem.IsNotNormalGrid()
        | rightDownGridItem.IsNotNormalGrid()
        | leftUpGridItem.IsNotNormalGrid()
        | rightUpGridItem.IsNotNormalGrid())
        {
            return false;
        }
        return leftDownGridItem.gridInfo.IsEmpty && rightDownGridItem.gridInfo.IsEmpty && leftUpGridItem.gridInfo.IsEmpty && rightUpGridItem.gridInfo.IsEmpty;
    }
    /// <summary>
    /// Commits the current corners without checking emptiness, so callers must check or clear the
    /// tiles first; missing or non-normal corners send the item back instead. The snapshot is
    /// refreshed before the tiles are marked, making this block the new fallback for BackToOldPos.
    /// </summary>
    public override void PushToGrid(GridItem gridItem)
    {
        if (leftDownGridItem == null || rightDownGridItem == null || leftUpGridItem == null || rightUpGridItem == null)
        {
            BackToOldPos();
            return;
        }
        if (leftDownGridItem.IsNotNormalGrid()
        | rightDownGridItem.IsNotNormalGrid()
        | leftUpGridItem.IsNotNormalGrid()
        | rightUpGridItem.IsNotNormalGrid())
        {
            BackToOldPos();
            return;
        }
        this.SetOldData();
        var centerPos = this.CalculateCenterPos();
        this.SetItemData(centerPos, null, true, false, false, 0f);
        this.leftDownGridItem.SetData(this);
        this.rightDownGridItem.SetData(this);
        this.leftUpGridItem.SetData(this);
        this.rightUpGridItem.SetData(this);
        base.PushToGrid(gridItem);
    }
    //将地块放回初始的时候
    public override void BackToOldPos()
    {
        base.BackToOldPos();
        leftDownGridItem = oldLeftDownGrid;
        rightDownGridItem = oldRightDownGrid;
        leftUpGridItem = oldLeftUpGrid;
        rightUpGridItem = oldRightUpGrid;
        oldLeftDownGrid.SetData(this);
        oldRightDownGrid.SetData(this);
        oldLeftUpGrid.SetData(this);
        oldRightUpGrid.SetData(this);
    }
    public override void GetAroundItems()
    {
        base.GetAroundItems();
        CalculateItems(leftDownGridItem);
        CalculateItems(rightDownGridItem);
        CalculateItems(leftUpGridItem);
        CalculateItems(rightUpGridItem);
    }
    public override GridItem SpawnGridForDrop()
    {
        return leftDownGridItem;
    }
    /// <summary>
    /// Frees the item's own tiles when it is lifted. While dragging they then count as empty, so
    /// the block can be dropped partly over its previous spot.
    /// </summary>
    protected override void BeginDrag(PointerEventData eventData)
    {
        base.BeginDrag(eventData);
        ClearGridData();
    }
    /// <summary>
    /// The candidate corners are derived again on every drag event from GameManager's selected
    /// tile.
    /// </summary>
    protected override void Dragging(PointerEventData eventData)
    {
        base.Dragging(eventData);
        var targetGrid = GameManager.Ins.selectedGrid;
        RefreshSelectedState(gameItemInfo.CurrentGridItem);
        CalculateTargetGrid(targetGrid);
    }
    /// <summary>
    /// Decides the drop. No selected tile, or a locked one, returns the item; a fully free
    /// candidate block is committed through PushToGrid. Otherwise the drop is treated as a swap and
    /// must pass a chain of checks before DoPut: corners present, real grids, no tile or area lock,
    /// a dragging item, at least one occupant, no occupant with locked goods. Each failed check
    /// sends the item back to its snapshot.
    /// </summary>
    protected override void EndDrag(PointerEventData eventData)
    {
        GameManager.Ins.SetSelectedStatus(false, this);
        var targetGrids = GameManager.Ins.selectedGrid;
        if (null != targetGrids)
        {
            if(targetGrids.gridInfo.IsLock==true)
            {
                this.BackToOldPos();
            }
            else
            {
                // CalculateIsEmptyGrid also sets the corner fields that every check below reads.
                if (CalculateIsEmptyGrid(targetGrids))
                    {
                    //如果判断成立，则将new的数据转为Old
                    //并推送到网格
                    PushToGrid(targetGrids);
                    return;
                }

                if (leftUpGridItem == null || leftUpGridItem == false || rightUpGridItem == false || rightUpGridItem == null || leftDownGridItem == false || leftDownGridItem == null || rightDownGridItem == false || rightDownGridItem == null)
                {
                    BackToOldPos();
                    return;
                }
                if (leftDownGridItem != null && rightDownGridItem != null && leftUpGridItem != null && rightUpGridItem != null && (leftDownGridItem.IsNotNormalGrid() && rightDownGridItem.IsNotNormalGrid() && leftUpGridItem.IsNotNormalGrid() && rightUpGridItem.IsNotNormalGrid()))
                {
                    BackToOldPos();
                    return;
                }
                if (!leftDownGridItem.gridInfo.IsGrid || !rightDownGridItem.gridInfo.IsGrid || !leftUpGridItem.gridInfo.IsGrid || !rightUpGridItem.gridInfo.IsGrid)
                {
                    BackToOldPos();
                    return;
                }

                if (leftDownGridItem.gridInfo.IsLock || leftDownGridItem.gridInfo.IsAreaLock || rightDownGridItem.gridInfo.IsLock || rightDownGridItem.gridInfo.IsAreaLock || leftUpGridItem.gridInfo.IsLock || leftUpGridItem.gridInfo.IsAreaLock || rightUpGridItem.gridInfo.IsLock || rightUpGridItem.gridInfo.IsAreaLock)
                {
                    BackToOldPos();
                    return;
                }
                if (GameManager.Ins.DraggingItem == null)
                {
                    BackToOldPos();
                    return;
                }
                Item firstItem = null;
                Item secondItem = null;
                Item thirdItem = null;
                Item fourthItem = null;
                // A tile with no occupant but still flagged as not empty is reset to empty, so
                // such a flag does not block the swap.
                if (leftDownGridItem.gridInfo.CurrentItem != null)
                {
                    firstItem = leftDownGridItem.gridInfo.CurrentItem;
                }
                else
                {
                    if (!leftDownGridItem.gridInfo.IsEmpty)
                    {
                        leftDownGridItem.gridInfo.IsEmpty = true;
                    }
                }
                if (rightDownGridItem.gridInfo.CurrentItem != null)
                {
                    secondItem = rightDownGridItem.gridInfo.CurrentItem;
                }
                else
                {
                    if (!rightDownGridItem.gridInfo.IsEmpty)
                    {
                        rightDownGridItem.gridInfo.IsEmpty = true;
                    }
                }

                if (leftUpGridItem.gridInfo.CurrentItem != null)
                {
                    thirdItem = leftUpGridItem.gridInfo.CurrentItem;
                }
                else
                {
                    if (!leftUpGridItem.gridInfo.IsEmpty)
                    {
                        leftUpGridItem.gridInfo.IsEmpty = true;
                    }
                }

                if (rightUpGridItem.gridInfo.CurrentItem != null)
                {
                    fourthItem = rightUpGridItem.gridInfo.CurrentItem;
                }
                else
                {
                    if (!rightUpGridItem.gridInfo.IsEmpty)
                    {
                        rightUpGridItem.gridInfo.IsEmpty = true;
                    }
                }

                if (firstItem == null && secondItem == null && thirdItem == null && fourthItem == null)
                {
                    Debug.LogError("全为空");
                    BackToOldPos();
                    return;
                }
                if (firstItem != null && firstItem.goods.goodsInfo.IsLock)
                {
                    BackToOldPos();
                    return;
                }
                if (secondItem != null && secondItem.goods.goodsInfo.IsLock)
                {
                    BackToOldPos();
                    return;
                }
                if (thirdItem != null && thirdItem.goods.goodsInfo.IsLock)
                {
                    BackToOldPos();
                    return;
                }
                if (fourthItem != null && fourthItem.goods.goodsInfo.IsLock)
                {
                    BackToOldPos();
                    return;
                }

                // A true IsCanPut ends the drop here, with neither DoPut nor a return to the old
                // position.
                if (this.IsCanPut(targetGrids))
                {
                    return;
                }

                // If the target tile's goods is a FastWorkMan that is not in a grid, the swap is
                // refused.
                if (targetGrids.gridInfo.CurrentItem != null)
                {
                    var item = targetGrids.gridInfo.CurrentItem.goods as FastWorkMan;
                    if (item != null)
                    {
                        if (!item.isInGrid)
                        {
                            BackToOldPos();
                            return;
                        }
                    }
                }

                DoPut(firstItem, secondItem, thirdItem, fourthItem, targetGrids);
                return;
            }
        }
        else
        {
            BackToOldPos();
        }
    }
    /// <summary>
    /// Order matters. Occupants are freed first. The dragged item is then pushed to the left-down
    /// corner so it claims these tiles before any search starts. Finally, each distinct displaced
    /// item relocates, starting from the drop tile. The inequality checks stop an item covering
    /// several of the four tiles from being moved twice, and the IsCalculateFlag check skips items
    /// already handled.
    /// </summary>
    private void DoPut(Item itemLeftUp, Item itemLeftDown, Item itemRightUp, Item itemRightDown, GridItem gridItem)
    {
        // The bool test on an Item uses Unity's object conversion, which is false for null or
        // destroyed objects.
        if (leftDownGridItem.gridInfo.CurrentItem)
        {
            leftDownGridItem.gridInfo.CurrentItem.ClearGridData();
        }
        if (rightDownGridItem.gridInfo.CurrentItem)
        {
            rightDownGridItem.gridInfo.CurrentItem.ClearGridData();
        }
        if (leftUpGridItem.gridInfo.CurrentItem)
        {
            leftUpGridItem.gridInfo.CurrentItem.ClearGridData();
        }
        if (rightUpGridItem.gridInfo.CurrentItem)
        {
            rightUpGridItem.gridInfo.CurrentItem.ClearGridData();
        }
        GameManager.Ins.DraggingItem.PushToGrid(leftDownGridItem);

        if (itemLeftUp != null && !itemLeftUp.IsCalculateFlag)
        {
            itemLeftUp.OccupiedEmptyGridItem(gridItem.gridInfo.Index, itemLeftUp);
        }
        if (itemLeftDown != null && itemLeftDown != itemLeftUp && !itemLeftDown.IsCalculateFlag)
        {
            itemLeftDown.OccupiedEmptyGridItem(gridItem.gridInfo.Index, itemLeftDown);
        }
        if (itemRightUp != null && itemRightUp != itemLeftUp && itemRightUp != itemLeftDown && !itemRightUp.IsCalculateFlag)
        {
            itemRightUp.OccupiedEmptyGridItem(gridItem.gridInfo.Index, itemRightUp);
        }
        if (itemRightDown != null && itemRightDown != itemLeftUp && itemRightDown != itemLeftDown && itemRightDown != itemRightUp && !itemRightDown.IsCalculateFlag)
        {
            itemRightDown.OccupiedEmptyGridItem(gridItem.gridInfo.Index, itemRightDown);
        }
        // Flags are cleared on all four arguments, including those skipped above.
        Item.ClearCalculateFlag(itemLeftUp);
        Item.ClearCalculateFlag(itemLeftDown);
        Item.ClearCalculateFlag(itemRightUp);
        Item.ClearCalculateFlag(itemRightDown);
        this.ChangeSortingLayer();
    }
    /// <summary>
    /// Treats the pointer tile as the right-up, highest-index corner. With COLS of 10 and pointer
    /// 34, the block becomes left-down 23, left-up 24, right-down 33 and right-up 34, the same
    /// layout GetCanSpawnGrids builds from 23. The grid items are assigned across the index fields
    /// to produce this layout. The method returns true even when corners come out null.
    /// </summary>
    public override bool CalculateTargetGrid(GridItem gridItem)
    {
        //根据从选择的格子计算出将地块放置到所在格子
        base.CalculateTargetGrid(gridItem);
        var index = GameManager.Ins.GetIndexByGrid(gridItem);
        leftUpIndex = index - GameManager.COLS - 1;   //左上
        rightUpIndex = index - GameManager.COLS;      //右上
        leftDownIndex = index - 1;      //左下
        rightDownIndex = index;         //右下

        leftUpGridItem = GameManager.Ins.GetGridByIndex(rightUpIndex);      
        rightUpGridItem = GameManager.Ins.GetGridByIndex(rightDownIndex);   
        leftDownGridItem = GameManager.Ins.GetGridByIndex(leftUpIndex);  
        rightDownGridItem = GameManager.Ins.GetGridByIndex(leftDownIndex);  

        // A pointer on the bottom row has no tiles below it in the same column.
        if (index % GameManager.COLS == 0)
        {
            leftDownGridItem = null;
            rightDownGridItem = null;
        }
        return true;
    }
    /// <summary>
    /// 占领格子
    /// </summary>
    /// <param name="item"></param>
    void SetOccupiedGrid(Item22 item)
    {
        item.SetOldData();
        var centerPos = item.CalculateCenterPos();
        item.SetItemData(centerPos, null, true, false, false, 0f);
        item.leftDownGridItem.SetData(item);
        item.rightDownGridItem.SetData(item);
        item.leftUpGridItem.SetData(item);
        item.rightUpGridItem.SetData(item);
    }
    /// <summary>
    /// Copies the corner indices into the goods info for saving and makes the left-down tile the
    /// anchor that ChangeSortingLayer reads. Every corner must be set.
    /// </summary>
    public void SetGoodsInfoGrid()
    {
        goods.goodsInfo.LeftDownGridIndex = leftDownGridItem.gridInfo.Index;
        goods.goodsInfo.RightDownGridIndex = rightDownGridItem.gridInfo.Index;
        goods.goodsInfo.LeftUpGridIndex = leftUpGridItem.gridInfo.Index;
        goods.goodsInfo.RightUpGridIndex = rightUpGridItem.gridInfo.Index;
        gameItemInfo.CurrentGridItem = leftDownGridItem;
    }
    /// <summary>
    /// Drops both the live corners and the snapshot, so BackToOldPos cannot run until the item is
    /// placed again.
    /// </summary>
    public override void ClearSelfData()
    {
        base.ClearSelfData();
        leftDownGridItem = null;
        rightDownGridItem = null;
        leftUpGridItem = null;
        rightUpGridItem = null;
        oldLeftDownGrid = null;
        oldRightDownGrid = null;
        oldLeftUpGrid = null;
        oldRightUpGrid = null;
    }
    /// <summary>
    /// Rebuilds the corners by indexing AllGridItems directly with the saved indices, so the grid
    /// must exist first; the snapshot is set to the same tiles. The anchor tile comes from nowIndex
    /// rather than the left-down index. Tiles are marked before goods.LoadData_New runs.
    /// </summary>
    public override void LoadData(GameItemInfo itemInfo)
    {
        base.LoadData(itemInfo);
        leftDownGridItem = GameManager.Ins.AllGridItems[gameItemInfo.goodsInfo.LeftDownGridIndex];
        rightDownGridItem = GameManager.Ins.AllGridItems[gameItemInfo.goodsInfo.RightDownGridIndex];
        leftUpGridItem = GameManager.Ins.AllGridItems[gameItemInfo.goodsInfo.LeftUpGridIndex];
        rightUpGridItem = GameManager.Ins.AllGridItems[gameItemInfo.goodsInfo.RightUpGridIndex];
        oldLeftDownGrid = leftDownGridItem;
        oldRightDownGrid = rightDownGridItem;
        oldLeftUpGrid = leftUpGridItem;
        oldRightUpGrid = rightUpGridItem;
        gameItemInfo.CurrentGridItem = GameManager.Ins.AllGridItems[gameItemInfo.nowIndex];
        transform.position = gameItemInfo.OldPosition;
        //设置格子数据信息
        SetGridData(this);
        goods.LoadData_New();
    }
}

/// <summary>
/// 世界树
/// </summary>
public class Item22GoodsInfo : GoodsInfo
{
    public Item22GoodsInfo() { }
    public Item22GoodsInfo(int id) : base(id) { }
    /// <summary>
    /// InitData and WriteJson pair each JSON key with the same property, and WriteProtobuf uses
    /// that pairing for the message fields, so a round trip returns each index to the property it
    /// came from. In JSON the two flags are stored as 1 or 0, while protobuf stores them as
    /// booleans. GrassNum and GrassTime are read with OptInt and a default of 0, unlike the other
    /// keys.
    /// </summary>
    public override void InitData(JObject json)
    {
        base.InitData(json);

        RightDownGridIndex = json["LeDIndex"].AsInt();
        LeftDownGridIndex = json["LeUIndex"].AsInt();
        RightUpGridIndex = json["RiDIndex"].AsInt();
        LeftUpGridIndex = json["RiUIndex"].AsInt();

        IsWithered = json["IsW"].AsInt() == 1;
        CanCollection = json["CanCol"].AsInt() == 1;
        GrassNum = json["GrassNum"].OptInt(0);
        GrassTime = json["GrassTime"].OptInt(0);
    }
    public override void WriteJson(JObject json)
    {
        base.WriteJson(json);

        json["LeDIndex"] = RightDownGridIndex;
        json["LeUIndex"] = LeftDownGridIndex;
        json["RiDIndex"] = RightUpGridIndex;
        json["RiUIndex"] = LeftUpGridIndex;
        json["IsW"] = IsWithered ? 1 : 0;
        json["CanCol"] = CanCollection ? 1 : 0;
        json["GrassNum"] = GrassNum;
        json["GrassTime"] = GrassTime;
    }
    public override void WriteProtobuf(PbGood pbGood)
    {
        base.WriteProtobuf(pbGood);
        pbGood.LeDIndex = RightDownGridIndex;
        pbGood.LeUIndex = LeftDownGridIndex;
        pbGood.RiDIndex = RightUpGridIndex;
        pbGood.RiUIndex = LeftUpGridIndex;
        pbGood.IsW = IsWithered;
        pbGood.CanCol = CanCollection;
        pbGood.GrassNum = GrassNum;
        pbGood.GrassTime = GrassTime;
    }
}
}
