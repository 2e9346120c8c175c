/*
 * Runs an item that sits on exactly one grid cell. It holds the cell it occupies in
 * gameItemInfo.CurrentGridItem and the cell to fall back to in oldGridItem. A drag runs in three
 * stages: BeginDrag frees the cell, Dragging follows the cell under the pointer, tints the item
 * and previews merges, and EndDrag settles the drop. EndDrag tries these targets in turn: a
 * terrain building, the special building, the world tree, a mineral, the guide's drop rules, a
 * merge, an empty cell, and finally a swap. A swap moves the displaced item to the nearest free
 * cell through a breadth-first search. That search uses queue and checked-cell state on the shared
 * GameManager singleton, and the cell stays the single source for saving and sorting.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;
using Random = UnityEngine.Random;

namespace Game
{

    /// <summary>
    /// One-cell placeable item. Every position, sorting, merge and swap decision goes through the
    /// single GridItem held in gameItemInfo.CurrentGridItem.
    /// </summary>
    public class Item11 : Item
    {
        /// <summary>
        /// Tint for an invalid drop target. It is also the colour the "else" branches of the
        /// RefreshSelectedState methods fall back to.
        /// </summary>
        private readonly Color32 RedColor = new Color32(255, 18, 0, 255);
        private readonly Color32 NormalColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Semi-transparent white (alpha 190 of 255). EndDrag applies it to a HumanToken whose
        /// CanCollect is set, and every other item gets NormalColor.
        /// </summary>
        private readonly Color32 AlphaColor = new Color32(255, 255, 255, 190);
        /// <summary>
        /// Items that currently play the looping merge-preview nudge. DragEffect rebuilds the list
        /// whenever the target cell changes, and BackDragEffect snaps its members back into place.
        /// </summary>
        private LinkedList<Item> dragEffectList = new LinkedList<Item>();
        public IslandObjectPool islandObjectPool;
        /// <summary>
        /// Cell that BackToOldPos returns to. SetOldData overwrites it, so it must be taken before
        /// the item is bound to a new cell.
        /// </summary>
        public GridItem oldGridItem;

        public SpriteRenderer guideSprite;

        private Sequence selectSeq;
        /// <summary>
        /// Set once the preview list has been built for lastTargetGridItem. This keeps DragEffect
        /// from rebuilding the list and restarting tweens on every Dragging frame over the same
        /// cell.
        /// </summary>
        private bool isDragingEffect;
        /// <summary>
        /// Target cell of the last preview. When it changes, isDragingEffect is cleared so the next
        /// call rebuilds the preview.
        /// </summary>
        private GridItem lastTargetGridItem;

        /// <summary>
        /// Sorts this item by its cell index, so cells with a higher index draw behind those with a
        /// lower one. If the item has no cell, only the base call runs.
        /// </summary>
        public override void ChangeSortingLayer(bool isTop = false)
        {
            base.ChangeSortingLayer(isTop);
            if (gameItemInfo.CurrentGridItem == null)
            {
                Debug.Log("Null");
                return;
            }

            // Example: with 2000 cells in AllGridItems and the item on index 150, the order is
            // 2000 - 150 = 1850. While the item is lifted (isTop), 19999 is used instead.
            var order = Singleton<GameManager>.Ins.AllGridItems.Count - gameItemInfo.CurrentGridItem.gridInfo.Index;
            goSelected.sortingOrder = isTop ? 19999 : order;
            _spriteRenderer.sortingOrder = isTop ? 19999 : order;
            // Must come after the orders above, because for stump goods SetGrassState writes the
            // same sorting orders again and adds the grass layer.
            SetGrassState(isTop);
            CheckNetStatus();
        }

        /// <summary>
        /// 当格子的状态更新时，需要看一下他的遮罩事件需不需要修改
        /// </summary>
        /// <param name="isTop"></param>
        public void SetGrassState(bool isTop = false)
        {
            if (gameItemInfo.CurrentGridItem == null || grassSprite == null)
            {
                return;
            }

            if (gameItemInfo.CurrentGridItem.gridInfo.IsAreaLock == false && goods.goodsInfo.IsFogAreaLock == false)
            {
                if (goods is TreeStump || goods is StumpMermaid || goods is GuideTreeStump || goods is StumpCinderella
                        || goods is StumpFrog)
                {
                    var order = Singleton<GameManager>.Ins.AllGridItems.Count - gameItemInfo.CurrentGridItem.gridInfo.Index;
                    goSelected.sortingOrder = isTop ? 19999 : order;
                    _spriteRenderer.sortingOrder = isTop ? MAX_SORTING_LAYER : order;
                    // The grass order is order + 2, so the grass draws above the item sprite at
                    // rest. When lifted, it sits at 19998, just under the selection sprite's
                    // 19999.
                    grassSprite.sortingOrder = isTop ? 19998 : order + 2;
                    CheckNetStatus();

                    // A locked cell or a GuideTreeStump gets the "Icon_Grid" sprite from the Item
                    // atlas, and every other stump gets "Grid4".
                    if (gameItemInfo.CurrentGridItem.gridInfo.IsLock || goods is GuideTreeStump)
                    {
                        grassSprite.sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite("Icon_Grid");
                    }
                    else
                    {
                        grassSprite.sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite("Grid4");
                    }

                    grassSprite.gameObject.SetActive(true);
                    grassSprite.transform.localScale = new Vector3(0.75f, 0.75f, 0f);
                }
                else
                {
                    grassSprite.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A detached item (no cell) reports GridArea.Area0 rather than failing.
        /// </summary>
        public override GridArea GetArea()
        {
            if (gameItemInfo.CurrentGridItem == null)
            {
                return GridArea.Area0;
            }

            return gameItemInfo.CurrentGridItem.gridInfo.Area;
        }

        /// <summary>
        /// Stores the current cell as the fallback. PushToGrid, SetOccupiedGrid, SpawnToPoint and
        /// GetCanSpawnGrids call it after binding a new cell, so that new cell becomes the return
        /// point.
        /// </summary>
        public override void SetOldData()
        {
            oldGridItem = gameItemInfo.CurrentGridItem;
        }

        /// <summary>
        /// Has no null check, so callers must bind CurrentGridItem first.
        /// </summary>
        public override Vector3 CalculateCenterPos()
        {
            return gameItemInfo.CurrentGridItem.centerPos;
        }

        public virtual void SetItemDataForSpawn(Vector3 position)
        {
            gameItemInfo.OldPosition = position;
        }

        /// <summary>
        /// With one cell, "all cells" is just the current cell, so the result is that cell's
        /// IsLock, inverted.
        /// </summary>
        public override bool IsAllGridUnlock()
        {
            return gameItemInfo.CurrentGridItem.gridInfo.IsLock == false;
        }

        /// <summary>
        /// 判断格子是否可摆放，并将数据赋值给格子
        /// </summary>
        /// <returns></returns>
        public override bool GetCanSpawnGrids(GridItem gridItem)
        {
            if (gridItem.gridInfo.IsGrid == false
                || gridItem.gridInfo.IsLock
                || gridItem.gridInfo.IsEmpty == false)
            {
                return false;
            }

            gameItemInfo.CurrentGridItem = gridItem;
            SetOldData();
            var calc = CalculateCenterPos();
            SetItemDataForSpawn(calc);
            gameItemInfo.CurrentGridItem.SetData(this);
            return true;
        }

        /// <summary>
        /// A one-cell item drops from its own cell.
        /// </summary>
        public override GridItem SpawnGridForDrop()
        {
            return gameItemInfo.CurrentGridItem;
        }


        /// <summary>
        /// Tints by the GameManager's selected cell, not by the argument. When a selected cell
        /// exists and the given cell is non-null and not blocked, a grid cell gives normal tint
        /// with the highlight sprite, and a non-grid cell gives red tint with the other sprite. Any
        /// other case gives red tint with no highlight.
        /// </summary>
        protected override void RefreshSelectedState(GridItem item)
        {
            if (Singleton<GameManager>.Ins.selectedGrid != null && item != null && item.IsBlock == false)
            {
                if (!Singleton<GameManager>.Ins.selectedGrid.gridInfo.IsGrid)
                {
                    _spriteRenderer.color = RedColor;
                    SetGoSelected(false);
                }
                else
                {
                    _spriteRenderer.color = NormalColor;
                    SetGoSelected(true);
                }
            }
            else
            {
                SetGoSelected(false);
                //还原
                _spriteRenderer.color = RedColor;
            }
        }

        /// <summary>
        /// Only Nutrients or Weeder goods count as valid for the world tree. Anything else is
        /// tinted red and shown as not selectable.
        /// </summary>
        protected override void RefreshSelectedState_WorldTree(TheTreeOfWorld treeOfWorld)
        {
            if (goods is Nutrients || goods is Weeder)
            {
                _spriteRenderer.color = NormalColor;
                SetGoSelected(true);
            }
            else
            {
                //还原
                _spriteRenderer.color = RedColor;
                SetGoSelected(false);
            }
        }

        /// <summary>
        /// An ordinary building accepts the goods only when CanSpeedUpByBuilding agrees, and it
        /// switches the building's wood transparency on or off to match. The special building asks
        /// CanPutInSpecialCharacter instead and leaves transparency alone.
        /// </summary>
        protected override void RefreshSelectedState_Building(TerrainBuilding building, bool isSpecialBuilding = false)
        {
            if (!isSpecialBuilding)
            {
                if (!Client.Ins.TerrainBuilding.CanSpeedUpByBuilding(building.BuildingInfo, goods))
                {
                    _spriteRenderer.color = RedColor;
                    SetGoSelected(false);
                    building.CancelWoodTransparent();
                }
                else
                {
                    _spriteRenderer.color = NormalColor;
                    SetGoSelected(true);
                    building.UseWoodTransparent();
                }
            }
            else
            {
                if (!Client.Ins.TerrainBuilding.CanPutInSpecialCharacter(goods))
                {
                    _spriteRenderer.color = RedColor;
                    SetGoSelected(false);
                }
                else
                {
                    _spriteRenderer.color = NormalColor;
                    SetGoSelected(true);
                }
            }
        }

        /// <summary>
        /// Swaps the selection sprite between two named sprites from Utility and sets its scale to
        /// 0.8. While IsMoveToMineral is set, the call does nothing, so mineral movement keeps its
        /// own selection visuals.
        /// </summary>
        public void SetGoSelected(bool isShow)
        {
            if (IsMoveToMineral)
            {
                return;
            }

            if (isShow)
            {
                goSelected.sprite = Singleton<Utility>.Ins.GetSpriteByName("huangse");
            }
            else
            {
                goSelected.sprite = Singleton<Utility>.Ins.GetSpriteByName("hongse");
            }

            goSelected.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        /// <summary>
        /// 1*1 特例
        /// </summary>
        /// <param name="gridItems"></param>
        /// <param name="ignoreEmpty"></param>
        public override void SpawnToPoint(List<GridItem> gridItems, bool ignoreEmpty = false)
        {
            if (gridItems.Count != 1)
            {
                return;
            }

            foreach (var g in gridItems)
            {
                if (g.gridInfo.IsGrid == false
                    || (ignoreEmpty == false && g.gridInfo.IsEmpty == false))
                {
                    return;
                }
            }

            // Binds the cell before SetOldData and CalculateCenterPos, since both read
            // CurrentGridItem. The cell's own record of the item is written later, by the
            // SetGameItemPositionData callback handed to SetItemData.
            gameItemInfo.CurrentGridItem = gridItems[0];
            SetOldData();
            var calc = CalculateCenterPos();
            var sp = gridItems[0].centerPos;
            SetItemData(calc, SetGameItemPositionData, false);
            // Re-sorts against the new cell index.
            ChangeSortingLayer();
        }

        public override void GetAroundItems()
        {
            base.GetAroundItems();
            // Collects neighbours from the single occupied cell. traverseItems later walks these
            // aroundItems lists.
            CalculateItems(gameItemInfo.CurrentGridItem);
        }


        /// <summary>
        /// Moves otherItem, which is used as an Item11, to the nearest usable empty cell, searching
        /// breadth-first from the given index. The search uses GameManager's shared EmptyGridQueue
        /// and CheckedGrids, and ClearChecked resets them first. IsCalculateFlag is true during the
        /// search and is false again on every exit, which lets DoPut tell whether an item is
        /// already being moved.
        /// </summary>
        public override bool OccupiedEmptyGridItem(int index, Item otherItem, int[] exceptionIndex = null)
        {
            ClearChecked();
            var gridPlant = Singleton<GameManager>.Ins.GetGridByIndex(index);
            if (gridPlant == null)
            {
                Debug.LogError("当前物体下方不为格子");
                return false;
            }

            otherItem.IsCalculateFlag = true;
            Singleton<GameManager>.Ins.EmptyGridQueue.Clear();
            Singleton<GameManager>.Ins.EmptyGridQueue.Enqueue(gridPlant);
            while (Singleton<GameManager>.Ins.EmptyGridQueue.Count != 0)
            {
                var item = Singleton<GameManager>.Ins.EmptyGridQueue.Dequeue();
                // Only the start cell can pass here, because neighbours are marked ISChecked when
                // they are queued. The start cell can therefore be reused if it is normal, empty
                // and not excluded.
                if (item.IsNotNormalGrid() == false
                    && item.ISChecked == false
                    && item.gridInfo.IsEmpty
                    && CheckMoveIndexNotInException(item.gridInfo.Index, exceptionIndex))
                {
                    var otherItem1 = otherItem as Item11;
                    otherItem1.gameItemInfo.CurrentGridItem = item;
                    SetOccupiedGrid(otherItem1);
                    otherItem.IsCalculateFlag = false;
                    return true;
                }

                // Neighbour indices below zero mark missing neighbours and are skipped.
                foreach (var aroundIndex in item.aroundGrids)
                {
                    if (aroundIndex < 0)
                    {
                        continue;
                    }

                    var aroundGrid = Singleton<GameManager>.Ins.GetGridByIndex(aroundIndex);
                    if (aroundGrid == null)
                    {
                        continue;
                    }

                    // Each unchecked neighbour is marked and queued so later rings can expand from
                    // it. It is also tested on the spot, so a free neighbour is taken as soon as
                    // it is found. Example: if the start cell is occupied and its first listed
                    // free, normal neighbour has index 5, the item goes to cell 5 before any
                    // second-ring cell is looked at.
                    if (aroundGrid.ISChecked == false)
                    {
                        aroundGrid.ISChecked = true;
                        Singleton<GameManager>.Ins.CheckedGrids.Add(aroundGrid);
                        Singleton<GameManager>.Ins.EmptyGridQueue.Enqueue(aroundGrid);
                        if (aroundGrid.gridInfo.IsEmpty && aroundGrid.gridInfo.IsGrid)
                        {
                            var nowGrid = Singleton<GameManager>.Ins.GetGridByIndex(aroundGrid.gridInfo.Index);
                            var targetInWorldItem = otherItem as Item11;
                            if (nowGrid.IsNotNormalGrid() == false
                                && nowGrid.gridInfo.IsEmpty
                                && CheckMoveIndexNotInException(nowGrid.gridInfo.Index, exceptionIndex))
                            {
                                targetInWorldItem.gameItemInfo.CurrentGridItem = nowGrid;
                                SetOccupiedGrid(targetInWorldItem);
                                otherItem.IsCalculateFlag = false;
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached only when the whole connected area has been searched without a free cell.
            // The item stays where it was, and the call returns false.
            Debug.LogError(index + " 找不到附近可以移动的格子，移动失败！");
            otherItem.IsCalculateFlag = false;
            return false;
        }


        /// <summary>
        /// Linear scan of the excluded indices. A null array means nothing is excluded. Example:
        /// index 12 with {3, 12} gives false.
        /// </summary>
        private bool CheckMoveIndexNotInException(int index, int[] exception)
        {
            if (exception != null)
            {
                foreach (var i in exception)
                {
                    if (index == i)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same breadth-first search as OccupiedEmptyGridItem, with these differences: it has no
        /// exclusion list, it also skips cells flagged IsFastBuilding, it passes the effect, reward
        /// and eat-time options through to the move, and it clears the checked state on success. A
        /// failure returns false without logging.
        /// </summary>
        public override bool GetCanSpawnGridForBobble(int index, Item otherItem, bool executeEffect = false,
            bool isReward = false, float eatFoodTime = 0f)
        {
            ClearChecked();
            var gridPlant = Singleton<GameManager>.Ins.GetGridByIndex(index);
            if (gridPlant == null)
            {
                Debug.LogError("当前物体下方不为格子");
                return false;
            }

            otherItem.IsCalculateFlag = true;
            Singleton<GameManager>.Ins.EmptyGridQueue.Clear();
            Singleton<GameManager>.Ins.EmptyGridQueue.Enqueue(gridPlant);
            while (Singleton<GameManager>.Ins.EmptyGridQueue.Count != 0)
            {
                var item = Singleton<GameManager>.Ins.EmptyGridQueue.Dequeue();
                // As in the other search, only the unchecked start cell can pass this first test,
                // and neighbours are claimed at the time they are queued.
                if (item.ISChecked == false && item.gridInfo.IsEmpty
                                            && item.IsNotNormalGrid() == false
                                            && item.IsFastBuilding == false)
                {
                    var otherItem1 = otherItem as Item11;
                    otherItem1.gameItemInfo.CurrentGridItem = item;
                    SetOccupiedGrid(otherItem1, executeEffect, isReward, eatFoodTime);
                    otherItem.IsCalculateFlag = false;
                    ClearChecked();

                    return true;
                }

                foreach (var aroundIndex in item.aroundGrids)
                {
                    if (aroundIndex < 0)
                    {
                        continue;
                    }

                    var aroundGrid = Singleton<GameManager>.Ins.GetGridByIndex(aroundIndex);
                    if (aroundGrid == null)
                    {
                        continue;
                    }

                    if (aroundGrid.ISChecked == false)
                    {
                        aroundGrid.ISChecked = true;
                        Singleton<GameManager>.Ins.CheckedGrids.Add(aroundGrid);
                        Singleton<GameManager>.Ins.EmptyGridQueue.Enqueue(aroundGrid);
                        if (aroundGrid.gridInfo.IsEmpty
                            && aroundGrid.IsNotNormalGrid() == false
                            && aroundGrid.IsFastBuilding == false)
                        {
                            var nowGrid = Singleton<GameManager>.Ins.GetGridByIndex(aroundGrid.gridInfo.Index);
                            var targetInWorldItem = otherItem as Item11;
                            if (nowGrid.IsNotNormalGrid() == false
                                && nowGrid.gridInfo.IsEmpty
                            )
                            {
                                targetInWorldItem.gameItemInfo.CurrentGridItem = nowGrid;
                                SetOccupiedGrid(targetInWorldItem, executeEffect, isReward, eatFoodTime);
                                otherItem.IsCalculateFlag = false;
                                ClearChecked();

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
        /// Moves a found item onto its new cell. It snapshots that cell as the item's fallback,
        /// moves the item to the cell centre, and writes the item into the cell through the
        /// callback passed to SetItemData.
        /// </summary>
        private void SetOccupiedGrid(Item11 item, bool executeEffect = false, bool isReward = false,
            float eatFoodTime = 0f)
        {
            item.SetOldData();
            var calc = item.CalculateCenterPos();
            item.SetItemData(calc, () =>
            {
                item.gameItemInfo.CurrentGridItem.SetData(item);
            }, executeEffect: executeEffect, isReward: isReward, eatFoodTime: eatFoodTime);
            item.IsCalculateFlag = false;
        }

        /// <summary>
        /// In this class the result is always true, and the target (possibly null) becomes the
        /// current cell. Dragging calls it every frame with the GameManager's selected cell.
        /// </summary>
        public override bool CalculateTargetGrid(GridItem gridItem)
        {
            base.CalculateTargetGrid(gridItem);
            gameItemInfo.CurrentGridItem = gridItem;
            return true;
        }

        /// <summary>
        /// 放置加速道具
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        private bool PutFastWorker(GridItem gridItem)
        {
            var fastWorkMan = goods as FastWorkMan;
            if (fastWorkMan != null)
            {
                if (gridItem.gridInfo.CurrentItem != null && gridItem.gridInfo.CurrentItem != this)
                {
                    // The build time comes from the data of the item in the target cell, not from
                    // the worker's own data.
                    MergeForestItemData cur_fastworker_data =
                        Client.Ins.MergeForest.GetItemDataFromIdMap(gridItem.gridInfo.CurrentItem.gameItemInfo.ID);

                    long calc_finish_time = 0;
                    var curBuilding = gridItem.gridInfo.CurrentItem.goods as IBuildable;
                    if (curBuilding != null && gridItem.IsBlock == false && curBuilding.IsBuildable() &&
                        curBuilding.IsBuildFinished() == false)
                    {
                        // If NextFinishTime is already in the past, the build is timed from now
                        // using the item's build time. Otherwise the worker's total time is taken
                        // off the existing finish time.
                        if (gridItem.gridInfo.CurrentItem.goods.goodsInfo.NextFinishTime <
                            DateTime.Now.ToTimeStamp())
                        {
                            int buildTime;
                            if (Client.Ins.Shop.GetMonthBCardIsOpen())
                            {
                                // With the monthly card, the build time is cut by
                                // MonthTicketPerTime and floored. Example: 600 with a factor of
                                // 0.2 gives floor(480) = 480. With a worker total of 300, the
                                // finish becomes now + 180.
                                buildTime = (int)Mathf.Floor(cur_fastworker_data.buildTime * (1f - Client.Ins.MergeForest.MonthTicketPerTime));
                            }
                            else
                            {
                                buildTime = cur_fastworker_data.buildTime;
                            }

                            calc_finish_time = DateTime.Now.ToTimeStamp() +
                                               buildTime -
                                               fastWorkMan.GetAllTimes();
                            Client.Ins.Build.UseFastWorkMan(gameItemInfo.UID, gridItem,
                                buildTime);
                        }
                        else
                        {
                            calc_finish_time = gridItem.gridInfo.CurrentItem.goods.goodsInfo.NextFinishTime -
                                               fastWorkMan.GetAllTimes();
                            Client.Ins.Build.UseFastWorkMan(gameItemInfo.UID, gridItem,
                                gridItem.gridInfo.CurrentItem.goods.goodsInfo.NextFinishTime -
                                DateTime.Now.ToTimeStamp());
                        }

                        // A result already in the past is clamped to now + 2, so the building
                        // still finishes through the normal timed path.
                        if (calc_finish_time < DateTime.Now.ToTimeStamp())
                        {
                            calc_finish_time = DateTime.Now.ToTimeStamp() + 2;
                        }

                        // The second argument always uses the unreduced build time from the item
                        // data, even when the monthly card shortened the first.
                        curBuilding.Build(calc_finish_time,
                            DateTime.Now.ToTimeStamp() + cur_fastworker_data.buildTime,
                            curBuilding.IsBuilding());
                        return true;
                    }
                }
            }

            return false;
        }

        private bool PutNutrients(GridItem gridItem)
        {
            if (goods is Nutrients || goods is Weeder && goods.item.gameItemInfo.Level == goods.item.maxLevel)
            {
                if (gridItem.gridInfo.CurrentItem != null && gridItem.gridInfo.CurrentItem != this)
                {
                    var goods = gridItem.gridInfo.CurrentItem.goods;
                    var basePlant = goods as BasePlant;

                    if (basePlant != null && gridItem.IsBlock == false
                                          && goods.item.gameItemInfo.Level == goods.item.maxLevel
                                          && goods.goodsInfo.IsCanCollect == false
                                          && goods.goodsInfo.LeftCollectTimes > 0)
                    {
                        var data = Client.Ins.MergeForest.GetItemDataForStr(this.goods.goodsInfo.id);
                        basePlant.SpeedUp(data.CoinNum);
                        gridItem.gridInfo.CurrentItem.mHUDDisplay.DespawnPickTips();
                        DespawnItem();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Settles a drop onto an occupied cell. First it tries to use a fast worker on the target.
        /// Otherwise it empties the target cell of its current occupant, pushes the dragged item
        /// in, and moves the displaced item to the nearest free cell, searching from the drop
        /// index.
        /// </summary>
        public void DoPut(Item nowItem, GridItem gridItem)
        {
            if (PutFastWorker(gridItem))
            {
                return;
            }

            // The occupant's cell data must be cleared before PushToGrid, so that its record does
            // not linger in the cell the dragged item takes over.
            if (gameItemInfo.CurrentGridItem.gridInfo.CurrentItem)
            {
                gameItemInfo.CurrentGridItem.gridInfo.CurrentItem.ClearGridData();
            }

            Singleton<GameManager>.Ins.DraggingItem.PushToGrid(gameItemInfo.CurrentGridItem);
            // Skips the relocation when the occupant is this item, when there is no occupant, or
            // when the occupant is already being moved (IsCalculateFlag), so a single item is
            // never searched for twice.
            if (nowItem != this && nowItem != null && nowItem.IsCalculateFlag == false)
            {
                nowItem.OccupiedEmptyGridItem(gridItem.gridInfo.Index, nowItem);
            }

            ClearCalculateFlag(nowItem);
        }

        /// <summary>
        /// Writes this item into the cell's CurrentItem before any other check, so the cell is
        /// marked even when the item falls back to its old position. A missing cell or a non-normal
        /// cell sends the item back.
        /// </summary>
        public override void PushToGrid(GridItem gridItem)
        {
            gridItem.gridInfo.CurrentItem = this;
            if (gameItemInfo.CurrentGridItem == null)
            {
                BackToOldPos();
                return;
            }

            if (gameItemInfo.CurrentGridItem.IsNotNormalGrid())
            {
                BackToOldPos();
                return;
            }

            // The new cell becomes the fallback before the move, and the item info is saved by UID
            // once the move has been started.
            SetOldData();
            var calc = CalculateCenterPos();
            SetItemData(calc, SetGameItemPositionData);
            Client.Ins.MergeForest.SaveGameItemInfo(gameItemInfo.UID, gameItemInfo);
            base.PushToGrid(gridItem);
        }

        /// <summary>
        /// Callback given to SetItemData. It writes this item into its current cell once
        /// positioning calls it.
        /// </summary>
        private void SetGameItemPositionData()
        {
            gameItemInfo.CurrentGridItem.SetData(this); //修改数据 物体对应的坐标格子
        }

        /// <summary>
        /// 判断格子中心坐标是否合法 是不是空
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public override bool CalculateIsEmptyGrid(GridItem gridItem)
        {
            gameItemInfo.CurrentGridItem = gridItem;
            if (gameItemInfo.CurrentGridItem == null)
            {
                return false;
            }

            if (gameItemInfo.CurrentGridItem.IsNotNormalGrid())
            {
                return false;
            }

            return gameItemInfo.CurrentGridItem.gridInfo.IsEmpty;
        }

        /// <summary>
        ///超级碎片 特殊判断
        /// </summary>
        /// <param name="gridItem"></param>
        /// <param name="isDoMerge"></param>
        protected bool DetectIsCanMerge(GridItem gridItem, bool isDoMerge)
        {
            if (gridItem != null && gridItem.gridInfo.CurrentItem != null)
            {
                Item11 HitItemIn = gridItem.gridInfo.CurrentItem as Item11;
                if (HitItemIn != null)
                {
                    //碎片网络判断
                    if (!IsNetOp() || !HitItemIn.IsNetOp())
                    {
                        return false;
                    }

                    //超级碎片处理
                    if (gameItemInfo.Type == MergeForestItemType.Superdebris &&
                        gameItemInfo.Level == maxLevel &&
                        HitItemIn.gameItemInfo.Level != HitItemIn.maxLevel &&
                        HitItemIn.gameItemInfo.Type != MergeForestItemType.Superdebris)
                    {
                        if (IsCanMerge(this, HitItemIn))
                        {
                            // Exactly one of these two tips appears, because the magnet version
                            // shows only when CanUseMagnet is true and the normal version only
                            // when it is false. Both receive the count of NeedToMergeItems.
                            ShowOneClickCollectTips(this, Singleton<GameManager>.Ins.NeedToMergeItems.Count);
                            ShowOneClickCollectNormalTips(this, Singleton<GameManager>.Ins.NeedToMergeItems.Count);
                            if (isDoMerge)
                            {
                                HideOneClickCollectTips(this);
                                HideOneClickCollectNormalTips(this);
                                int NumOut = 0;
                                // A WorldTreeSeed one level below max needs room for the spawned
                                // goods, checked from the hit item's cell. Without room the call
                                // returns false without merging.
                                if (gridItem.gridInfo.CurrentItem.goods is WorldTreeSeed &&
                                    gridItem.gridInfo.CurrentItem.gameItemInfo.Level ==
                                    gridItem.gridInfo.CurrentItem.maxLevel - 1)
                                {
                                    if (Singleton<GameManager>.Ins.CanSpawnItem22Goods(
                                            gridItem.gridInfo.CurrentItem.SpawnGridForDrop(), ref NumOut))
                                    {
                                        Singleton<GameManager>.Ins.UpgradeLevelForSuperdebris(gridItem.gridInfo.Index,
                                            gridItem, this, ref NumOut);
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelForSuperdebris(
                                        gridItem.gridInfo.Index, gridItem, this, ref NumOut);
                                }

                                // Only the non-WorldTreeSeed path reaches this, so the full-light
                                // effect is removed after an ordinary Superdebris upgrade.
                                Singleton<FX.EffectManager>.Ins.DestroyFX_FullLight(HitItemIn);
                            }

                            Singleton<GameManager>.Ins.SetSelectedStatus(true, this);
                            return true;
                        }
                    }
                    //普通碎片处理
                    else if (HitItemIn.gameItemInfo.Type == gameItemInfo.Type &&
                             HitItemIn.gameItemInfo.Level == gameItemInfo.Level)
                    {
                        if (IsCanMerge(this, HitItemIn))
                        {
                            ShowOneClickCollectTips(this, Singleton<GameManager>.Ins.NeedToMergeItems.Count);
                            ShowOneClickCollectNormalTips(this, Singleton<GameManager>.Ins.NeedToMergeItems.Count);
                            if (isDoMerge)
                            {
                                HideOneClickCollectTips(this);
                                HideOneClickCollectNormalTips(this);
                                // A HumanToken one level below max becomes a human only if that
                                // human is not owned yet. Otherwise the drag effect is reset and
                                // the item is returned, and the method still returns true.
                                if (goods is HumanToken && gameItemInfo.Level == maxLevel - 1)
                                {
                                    var alreadyOwn = Client.Ins.MergeForest.CheckIsOwnedHuman(this);
                                    if (!alreadyOwn)
                                    {
                                        Singleton<GameManager>.Ins.HumanTokenToHuman(this);
                                    }
                                    else
                                    {
                                        this.BackDragEffect();
                                        BackToOldPos();
                                    }
                                }
                                else if (goods is TreeSeed)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem,
                                        MergeForestItemType.SeedTreeStump, (goods as TreeSeed).item.gameItemInfo.Level,
                                        goods.item.gameItemInfo.Type);
                                }
                                else if (goods is PotMermaid)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem,
                                        MergeForestItemType.PotMermaidStump,
                                        (goods as PotMermaid).item.gameItemInfo.Level, goods.item.gameItemInfo.Type);
                                }
                                else if (goods is PotCinderella)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem,
                                        MergeForestItemType.PotStumpCinderella,
                                        (goods as PotCinderella).item.gameItemInfo.Level,
                                        goods.item.gameItemInfo.Type);
                                }
                                else if (goods is PotFrog)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(
                                        gridItem.gridInfo.Index,
                                        this,
                                        gridItem,
                                        MergeForestItemType.PotStumpFrog,
                                        (goods as PotFrog).item.gameItemInfo.Level, goods.item.gameItemInfo.Type);
                                }
                                else if (goods is FastWorkManDebris && gameItemInfo.Level == maxLevel - 1)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem, MergeForestItemType.FastWorker,
                                        (goods as FastWorkManDebris).item.maxLevel,
                                        goods.item.gameItemInfo.Type);
                                }
                                else if (goods is Basket)
                                {
                                    (goods as Basket).UpGradeToHuman();
                                }
                                else if (goods is BoxchipAdornmentNormal && gameItemInfo.Level == maxLevel - 1)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem, MergeForestItemType.BoxAdornmentNormal,
                                        (goods as BoxchipAdornmentNormal).item.maxLevel,
                                        goods.item.gameItemInfo.Type);
                                }
                                else if (goods is BoxchipAdornmentRare && gameItemInfo.Level == maxLevel - 1)
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevelFotSpecial(gridItem.gridInfo.Index,
                                        this,
                                        gridItem, MergeForestItemType.BoxAdornmentRare,
                                        (goods as BoxchipAdornmentRare).item.maxLevel,
                                        goods.item.gameItemInfo.Type);
                                }
                                else if (goods is WorldTreeSeed && gameItemInfo.Level == maxLevel - 1)
                                {
                                    int Output = 0;
                                    if (!Client.Ins.MergeForest.IsHaveWorldTree &&
                                        Singleton<GameManager>.Ins.CanSpawnItem22Goods(SpawnGridForDrop(), ref Output))
                                    {
                                        Singleton<GameManager>.Ins.WorldTreeSeedToWorldTree(this, Output);
                                    }
                                    else
                                    {
                                        Singleton<GameManager>.Ins.SetSelectedStatus(false, this);
                                        BackDragEffect();
                                        BackToOldPos();
                                    }
                                }
                                else
                                {
                                    Singleton<GameManager>.Ins.UpgradeLevel(gridItem.gridInfo.Index, this, gridItem);
                                }
                            }

                            Singleton<GameManager>.Ins.SetSelectedStatus(true, this);
                            return true;
                        }
                    }
                }
            }

            HideOneClickCollectTips(this);
            HideOneClickCollectNormalTips(this);
            Singleton<GameManager>.Ins.SetSelectedStatus(false, this);
            return false;
        }

        /// <summary>
        /// Shown only when the magnet can be used and the item is non-null. The Amount value is
        /// passed on to the HUD.
        /// </summary>
        private void ShowOneClickCollectTips(Item cur_item, int Amount)
        {
            if (!Client.Ins.Shop.CanUseMagnet())
            {
                return;
            }

            if (cur_item == null)
            {
                return;
            }

            cur_item.mHUDDisplay.InitOneClickCllectTips(cur_item.transform, Amount);
        }

        private void HideOneClickCollectTips(Item cur_item)
        {
            cur_item.mHUDDisplay.DespawnOneClickCollectTips();
        }

        /// <summary>
        /// Counterpart of ShowOneClickCollectTips, shown only when the magnet cannot be used.
        /// </summary>
        private void ShowOneClickCollectNormalTips(Item cur_item, int Amount)
        {
            if (Client.Ins.Shop.CanUseMagnet())
            {
                return;
            }

            if (cur_item == null)
            {
                return;
            }

            cur_item.mHUDDisplay.InitOneClickCllectNormalTips(cur_item.transform, Amount);
        }

        private void HideOneClickCollectNormalTips(Item cur_item)
        {
            cur_item.mHUDDisplay.DespawnOneClickCollectNormalTips();
        }

        /// <summary>
        /// Frees the cell while the item is lifted, so the search and empty checks see it as empty.
        /// BackToOldPos or PushToGrid writes a cell again.
        /// </summary>
        protected override void BeginDrag(PointerEventData eventData)
        {
            base.BeginDrag(eventData);

            if (gameItemInfo.CurrentGridItem != null)
            {
                gameItemInfo.CurrentGridItem.ClearData();
            }
        }

        protected override void Dragging(PointerEventData eventData)
        {
            base.Dragging(eventData);

            // Captures the selected cell before the tint refresh. RefreshSelectedState still sees
            // the previous target cell held in CurrentGridItem.
            var oldItem = Singleton<GameManager>.Ins.selectedGrid;
            RefreshSelectedState(gameItemInfo.CurrentGridItem);
            if (!CalculateTargetGrid(oldItem))
            {
                return;
            }

            // Rechecks the merge preview on every drag frame. A failed check stops all nudges, and
            // a passing check builds the preview once per target cell.
            if (DetectIsCanMerge(gameItemInfo.CurrentGridItem, false) == false)
            {
                BackDragEffect();
            }
            else
            {
                DragEffect(gameItemInfo.CurrentGridItem);
            }
        }

        /// <summary>
        /// Settles a drop by trying targets in a fixed order, and each accepted target ends the
        /// method. The order is: terrain building, special building, world tree, mineral,
        /// blocked-cell checks, guide restrictions, merge, empty cell, and finally a swap through
        /// DoPut. Any case that is not accepted sends the item back with BackToOldPos.
        /// </summary>
        protected override void EndDrag(PointerEventData eventData)
        {
            // Stops every merge-preview nudge before anything else, so no looping tween outlives
            // the drag.
            BackDragEffect();
            Singleton<GameManager>.Ins.SetSelectedStatus(false, this);

            {
                HumanToken humanItemOut = goods as HumanToken;
                if (humanItemOut != null && humanItemOut.CanCollect)
                {
                    _spriteRenderer.color = AlphaColor;
                }
                else
                {
                    _spriteRenderer.color = NormalColor;
                }
            }

            // Stops and drops any pending selection sequence.
            selectSeq?.Kill();
            selectSeq = null;

            //是否放置建筑物
            TerrainBuilding building1 = Singleton<GameManager>.Ins.selectTerrainBuilding;
            if (building1 != null)
            {
                Debug.Log("在地标建筑上松手");
                building1.CancelWoodTransparent();

                // Hammer goods only speed up the building's production, and only when
                // CheckCanSpeedUp allows it. When used, the item is despawned and its grid and
                // self data are cleared. Otherwise the item goes back.
                if (Client.Ins.TerrainBuilding.CanSpeedUpByBuilding(building1.BuildingInfo, goods))
                {
                    // 如果是道具锤子
                    if (goods.item.gameItemInfo.Type == MergeForestItemType.PropHammer)
                    {
                        if (Client.Ins.TerrainBuilding.CheckCanSpeedUp(building1.BuildingInfo.TerrainBuildingID))
                        {
                            Client.Ins.TerrainBuilding.ProduceSpeedUpByBuildingMaterial(building1.BuildingInfo, Client.Ins.MergeForest.GetItemDataFromIdMap(goods.goodsInfo.id));

                            DespawnItem();
                            ClearGridData();
                            ClearSelfData();
                        }
                        else
                        {
                            BackToOldPos();
                        }
                        return;
                    }

                    // 非锤子
                    if (!Client.Ins.TerrainBuilding.CheckProcessCanUse(building1.BuildingInfo.TerrainBuildingID))
                    {
                        global::CommonTip.Show(LocalizedUtil.T("BUILDOUTPUTDIALOG_ONPRODUCTDRAGEND_1"), false);
                        BackToOldPos();
                        return;
                    }

                    if(Client.Ins.TerrainBuilding.AddMaterial(building1.BuildingID, this))
                    {
                        return;
                    }
                }
            }

            //判断到特殊建筑部分
            if (Singleton<GameManager>.Ins.IsSelectSpecialBuilding)
            {
                Debug.Log("在门厅上松手");
                // Goods the special building accepts rebuild it and are used up. Goods it refuses
                // carry on to the later checks.
                if (Client.Ins.TerrainBuilding.CanPutInSpecialCharacter(goods))
                {
                    GuideHideTalkTips();

                    Client.Ins.TerrainBuilding.RebuildSpecialBuilding();

                    DespawnItem();
                    ClearGridData();
                    ClearSelfData();
                    return;
                }
            }

            // World-tree feeding only happens when the network is reachable. Without a network the
            // drop falls through to the grid handling below.
            if (Singleton<GameManager>.Ins.selectTreeOfWorld != null && Utility.IsNetWorkReachable())
            {
                if (goods is Nutrients)
                {
                    Singleton<FX.EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", Singleton<GameManager>.Ins.selectTreeOfWorld.item.CalculateCenterPos(), 1.0f,
                        Singleton<GameManager>.Ins.selectTreeOfWorld.item.transform, 2f);

                    MergeForestItemData data = Client.Ins.MergeForest.GetItemDataForStr(goods.goodsInfo.id);

                    // The item is removed inside the grow-point callback. If grow points are
                    // already at or above the maximum, the item's coin value flies to the player
                    // as coins instead of showing tree experience.
                    Client.Ins.WorldTree.AddWorldTreeGrowPoint(data.CoinNum, () =>
                    {
                        // 生长点已满
                        if (Client.Ins.WorldTree.CurGrowPoint >= Client.Ins.WorldTree.MaxGrowPoint)
                        {
                            Client.Ins.Player.AddCoinFly(data.CoinNum, transform != null, transform, true);
                        }
                        else
                        {
                            Singleton<FX.EffectManager>.Ins.WorldTreeExper(data.CoinNum);
                        }

                        DespawnItem();
                        ClearGridData();
                        ClearSelfData();
                    });
                    return;
                }
                else if (goods is Weeder)//是除草剂
                {
                    // A Weeder needs grass on the tree. It removes one grass, restarts grass
                    // growth and then adds grow points the same way Nutrients do. With no grass it
                    // shows a tip and falls through.
                    if (Singleton<GameManager>.Ins.selectTreeOfWorld.IsHadGrass())
                    {
                        Debug.LogError("除草");
                        Singleton<FX.EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", Singleton<GameManager>.Ins.selectTreeOfWorld.item.CalculateCenterPos(), 1.0f, Singleton<GameManager>.Ins.selectTreeOfWorld.item.transform, 2f);
                        Singleton<GameManager>.Ins.selectTreeOfWorld.DestoryOneGrass();
                        Singleton<GameManager>.Ins.selectTreeOfWorld.StartGrowGrass();
                        MergeForestItemData data = Client.Ins.MergeForest.GetItemDataForStr(goods.goodsInfo.id);
                        Client.Ins.WorldTree.AddWorldTreeGrowPoint(data.CoinNum, () =>
                        {
                            // 生长点已满
                            if (Client.Ins.WorldTree.CurGrowPoint >= Client.Ins.WorldTree.MaxGrowPoint)
                            {
                                Client.Ins.Player.AddCoinFly(data.CoinNum, transform != null, transform, true);
                            }
                            else
                            {
                                Singleton<FX.EffectManager>.Ins.WorldTreeExper(data.CoinNum);
                            }

                            DespawnItem();
                            ClearGridData();
                            ClearSelfData();
                        });
                        return;
                    }
                    else
                    {
                        global::CommonTip.Show(LocalizedUtil.T("NoGrassCanClean"), false);
                    }
                }
            }

            //如果选中了矿点
            if (Singleton<GameManager>.Ins.IsSelectMineral.Contains(1))
            {
                if (goods is FastWorkMan)
                {
                    for (int i = 0; i < Singleton<GameManager>.Ins.IsSelectMineral.Count; i++)
                    {
                        if (Singleton<GameManager>.Ins.IsSelectMineral[i] == 1)
                        {
                            GameClient.MineralDepMoudle.MineralFastWorkManEvent?.Trigger(i, goods);
                        }
                    }
                    
                    if (goods.item as ItemHuman != null)
                    {
                        (((ItemHuman)goods.item).transform.Find("Item_Human_FastWorker(Clone)/SpineAnim").GetComponent<MeshRenderer>()).sortingLayerName = "Item";
                        (((ItemHuman)goods.item).transform.Find("SelectedImg").GetComponent<SpriteRenderer>()).sortingLayerName = "Default";
                    }
                }
            }

            GridItem gridItem = Singleton<GameManager>.Ins.selectedGrid;
            // Blocked cells, fast-building cells and cells holding a fast worker that is already
            // building are all refused outright.
            if (gridItem == null || (gridItem && gridItem._IsBlock))
            {
                BackToOldPos();
                return;
            }
            else if (gridItem.IsFastBuilding)
            {
                BackToOldPos();
                return;
            }
            else if (gridItem.gridInfo.CurrentItem != null)
            {
                var fastWorkMan = gridItem.gridInfo.CurrentItem.goods as FastWorkMan;
                if (fastWorkMan != null && fastWorkMan.FastBuilding)
                {
                    BackToOldPos();
                    return;
                }
            }

            // During the guide, a drop on a cell the current guide step does not allow has already
            // been sent back, so nothing else runs.
            if (!GuideEndDrogItemPos(gridItem))
            {
                return;
            }

            GuideHideHandInDroging();

            // The merge is tested against CurrentGridItem, which Dragging kept in step with the
            // selected cell.
            if (DetectIsCanMerge(gameItemInfo.CurrentGridItem, true))
            {
                return;
            }

            if (gridItem != null)
            {
                // The target must count as empty both by its flag and by having no CurrentItem.
                // CalculateIsEmptyGrid also binds the cell as current.
                if (CalculateIsEmptyGrid(gridItem) && gridItem.gridInfo.CurrentItem == null)
                {
                    PushToGrid(gridItem);
                    return;
                }

                if (gameItemInfo.CurrentGridItem != null && gameItemInfo.CurrentGridItem.IsNotNormalGrid())
                {
                    BackToOldPos();
                    return;
                }

                // DoPut pushes GameManager.DraggingItem into the cell, so a swap is not possible
                // without it.
                if (Singleton<GameManager>.Ins.DraggingItem == null)
                {
                    BackToOldPos();
                    return;
                }

                Item nowItem = null;
                if (gameItemInfo.CurrentGridItem.gridInfo.CurrentItem != null)
                {
                    nowItem = gameItemInfo.CurrentGridItem.gridInfo.CurrentItem;
                }

                // The cell is occupied by flag but holds no item. The flag is reset to empty to
                // repair the cell, and the item returns.
                if (nowItem == null)
                {
                    if (!gameItemInfo.CurrentGridItem.gridInfo.IsEmpty)
                    {
                        gameItemInfo.CurrentGridItem.gridInfo.IsEmpty = true;
                    }

                    Debug.LogError("全为空");
                    BackToOldPos();
                }
                else
                {
                    //地皮不能交互
                    if (nowItem.goods.goodsInfo.IsLock)
                    {
                        BackToOldPos();
                        return;
                    }

                    //放置建筑物处理
                    if (IsCanPut(gridItem))
                    {
                        return;
                    }


                    //如果是加速工人类型时 发生拖拽 返回原位
                    if (gridItem.gridInfo.CurrentItem != null)
                    {
                        var cur_fastworkman = gridItem.gridInfo.CurrentItem.goods as FastWorkMan;
                        if (cur_fastworkman != null && gridItem.gridInfo.CurrentItem != this &&
                            cur_fastworkman.isInGrid == false)
                        {
                            BackToOldPos();
                            return;
                        }
                    }

                    DoPut(nowItem, gridItem);
                }
            }
            else
            {
                BackToOldPos();
            }
        }

        /// <summary>
        /// Builds the merge preview for the item in the target cell: the items it would gather are
        /// nudged toward that cell in a loop. An empty or blocked target shows nothing. The list is
        /// rebuilt only when the target cell changes, or after BackDragEffect has cleared
        /// isDragingEffect.
        /// </summary>
        private void DragEffect(GridItem targetGridItem)
        {
            if (!(bool)targetGridItem.gridInfo.CurrentItem)
            {
                return;
            }

            if (lastTargetGridItem != targetGridItem)
            {
                lastTargetGridItem = targetGridItem;
                isDragingEffect = false;
            }

            if (targetGridItem.IsBlock)
            {
                return;
            }

            if (isDragingEffect)
            {
                return;
            }

            {
                isDragingEffect = true;

                //需要清除上一轮合并的数据
                foreach (var effectitem in dragEffectList)
                {
                    effectitem.effectTween?.Kill();
                    if (effectitem == null)
                    {
                        return;
                    }

                    Vector3 oldCalc = new Vector3(
                        effectitem.transform.position.x + effectitem.XOffset,
                        effectitem.transform.position.y + effectitem.YOffset,
                        0f);
                    effectitem.transform.GetChild(0).SetPositionX(oldCalc.x);
                    effectitem.transform.GetChild(0).SetPositionY(oldCalc.y);
                }

                //清理可合成物体链表
                dragEffectList.Clear();

                // With the magnet, every unlocked goods on the map can join. It must match the
                // target item's type and level, be below max level, be outside fog, be finished or
                // not buildable, and sit on a cell that is not blocked.
                if (Client.Ins.Shop.CanUseMagnet())
                {
                    //遍历已解锁物体链表
                    foreach (var botWorldGoods in Client.Ins.Book.MapGoods)
                    {
                        if (botWorldGoods.item != this && botWorldGoods.item != lastTargetGridItem.gridInfo.CurrentItem
                                                       && botWorldGoods.item.gameItemInfo.Level ==
                                                       targetGridItem.gridInfo.CurrentItem.gameItemInfo.Level
                                                       && botWorldGoods.item.gameItemInfo.Type ==
                                                       targetGridItem.gridInfo.CurrentItem.gameItemInfo.Type
                                                       && botWorldGoods.item.gameItemInfo.Level !=
                                                       botWorldGoods.item.maxLevel
                                                       && dragEffectList.Contains(botWorldGoods.item) == false
                                                       && botWorldGoods.goodsInfo.IsFogAreaLock == false)
                        {
                            if (botWorldGoods.isBuildable == false || botWorldGoods.goodsInfo.IsBuildFinish)
                            {
                                if (botWorldGoods.item.gameItemInfo.CurrentGridItem != null
                                    && botWorldGoods.item.gameItemInfo.CurrentGridItem.IsBlock == false)
                                {
                                    dragEffectList.AddLast(botWorldGoods.item);
                                }
                            }
                        }
                    }
                }
                else if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 5)
                {
                    //6号引导
                    if (Client.Ins.Guide.Guide6.Step == 0)
                    {
                        var item1 = Singleton<GameManager>.Ins.AllGridItems[635].gridInfo.CurrentItem;
                        var item2 = Singleton<GameManager>.Ins.AllGridItems[636].gridInfo.CurrentItem;
                        var item3 = Singleton<GameManager>.Ins.AllGridItems[637].gridInfo.CurrentItem;
                        var item4 = Singleton<GameManager>.Ins.AllGridItems[686].gridInfo.CurrentItem;
                        dragEffectList.AddLast(item1);
                        dragEffectList.AddLast(item2);
                        dragEffectList.AddLast(item3);
                        dragEffectList.AddLast(item4);
                    }
                }
                else
                {
                    //遍历周围物体，若相同且可合成，加入合成链表
                    traverseItems(targetGridItem.gridInfo.CurrentItem);
                }

                //对链表中的物体执行合成动画
                foreach (var mergeItem in dragEffectList)
                {
                    moveAnim(mergeItem, targetGridItem.transform.position);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over neighbour lists starting at targetItem. It adds every linked item
        /// of the same type that is below max level, outside fog and finished or not buildable.
        /// Only type is compared, not level. The Contains check stops the recursion from visiting
        /// an item twice, and the dragged item and the target's occupant are never added.
        /// </summary>
        private void traverseItems(Item targetItem)
        {
            foreach (Item _item in targetItem.aroundItems)
            {
                if (_item != this 
                    && _item != lastTargetGridItem.gridInfo.CurrentItem
                    && _item.gameItemInfo.Type == targetItem.gameItemInfo.Type
                    && _item.gameItemInfo.Level != _item.maxLevel 
                    && dragEffectList.Contains(_item) == false
                    && _item.goods.goodsInfo.IsFogAreaLock == false)
                {
                    if (_item.goods.isBuildable == false ||
                        (_item.goods as IBuildable).IsBuildFinished() == true)
                    {
                        dragEffectList.AddLast(_item);
                        if (_item.aroundItems.Count > 0)
                        {
                            traverseItems(_item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 物体执行拖拽时的动画
        /// </summary>
        /// <param name="targetItem"></param>
        /// <param name="position"></param>
        private void moveAnim(Item targetItem, Vector3 position)
        {
            Vector3 direction;
            Vector3 newCalc;
            Vector3 oldCalc;

            // Example: an item at (0,0) with zero offsets and a target at (3,4) gets direction
            // (0.6,0.8). The nudge point is then (0.15,0.2), which is 0.25 units toward the
            // target.
            direction = Vector3.Normalize(position - targetItem.transform.position);
            oldCalc = new Vector3(
                targetItem.transform.position.x + targetItem.XOffset,
                targetItem.transform.position.y + targetItem.YOffset,
                0f);
            newCalc = oldCalc + direction * 0.25f;

            // Any earlier tween on this item is stopped first, so two tweens never drive the same
            // child.
            targetItem.effectTween?.Kill();
            
            Transform ltargetItem = targetItem.transform.GetChild(0);
            
            if (ltargetItem)
            {
                // One cycle is 0.25 s out, 0.25 s back and a 0.1 s pause, so 0.6 s in total.
                // SetLoops(-1) repeats it until the tween is stopped.
                targetItem.effectTween = DOTween.Sequence()
                    .Append(ltargetItem.DOMove(newCalc, 0.25f)) //从自身位置 运动到 朝鼠标方向0.25物体对应的位置
                    .Append(ltargetItem.DOMove(oldCalc, 0.25f)) //然后再运动到自己的位置
                    .AppendInterval(0.1f)
                    .SetLoops(-1);
                Debug.Log("ShowNum");
            }
        }

        /// <summary>
        /// 拖拽结束，清除某条链路上的所有物体执行的合成动画
        /// </summary>
        private void BackDragEffect()
        {
            if (dragEffectList.Count < 0)
            {
                return;
            }

            //清除时
            foreach (var effectitem in dragEffectList)
            {
                if (effectitem == null)
                {
                    return;
                }

                Vector3 oldCalc = new Vector3(
                    effectitem.transform.position.x + effectitem.XOffset,
                    effectitem.transform.position.y + effectitem.YOffset,
                    0f);

                var sprite = effectitem.transform.GetChild(0);
                if (sprite)
                {
                    sprite.SetPositionX(oldCalc.x);
                    sprite.SetPositionY(oldCalc.y);
                }

                isDragingEffect = false;
                effectitem.effectTween?.Kill();
            }
        }

        /// <summary>
        /// 拖拽时关闭手位置
        /// </summary>
        private void GuideHideHandInDroging()
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 0 || Client.Ins.Guide.NowGuidingBigStep == 5 ||
                    Client.Ins.Guide.NowGuidingBigStep == 7)
                {
                    if (SingleUiBehaviour<GameClient.GuideHand>.Ins)
                    {
                        SingleUiBehaviour<GameClient.GuideHand>.Ins.StopHandAction();
                    }
                }
            }
        }

        /// <summary>
        /// 关闭引导对话提示
        /// </summary>
        public void GuideHideTalkTips()
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                //拿起后，就关闭talk的Tip
                if (Client.Ins.Guide.NowGuidingBigStep == 0 || Client.Ins.Guide.NowGuidingBigStep == 5)
                {
                    if (SingleUiBehaviour<GuideTalkTip>.Ins)
                    {
                        SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                    }
                }
            }
        }

        /// <summary>
        /// 丢回物品位置时 返回自己的位置
        /// </summary>
        /// <param name="gridItem"></param>
        /// <returns></returns>
        public bool GuideEndDrogItemPos(GridItem gridItem)
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 0)
                {
                    // The current small step is used as it is, and only values below 1 are clamped
                    // to 0. Example: small step 0 stays 0, and small step 3 stays 3.
                    var nowGuideStep = Client.Ins.Guide.NowGuidingSmallStep(0) - 1 < 0
                        ? 0
                        : Client.Ins.Guide.NowGuidingSmallStep(0);
                    if (nowGuideStep == 1)
                    {
                        if (!(gridItem.gridInfo.Index == 837 || gridItem.gridInfo.Index == 887))
                        {
                            BackToOldPos();
                            return false;
                        }
                    }
                    else if (nowGuideStep == 3)
                    {
                        // At this step any non-null cell is refused, so no drop is allowed.
                        if (gridItem != null)
                        {
                            BackToOldPos();
                            return false;
                        }
                    }
                    else if (nowGuideStep == 16)
                    {
                        if (!(gridItem.gridInfo.Index == 836 || gridItem.gridInfo.Index == 886))
                        {
                            BackToOldPos();
                            return false;
                        }

                        Client.Ins.Guide.Guide1.GetMergeItemIndex(gridItem.gridInfo.Index);
                    }
                    else if (nowGuideStep == 17)
                    {
                        if (!(gridItem.gridInfo.Index == 838 || gridItem.gridInfo.Index == 888))
                        {
                            BackToOldPos();
                            return false;
                        }

                        Client.Ins.Guide.Guide1.GetMergeItemIndex(gridItem.gridInfo.Index);
                    }
                    else if (nowGuideStep == 18)
                    {
                        if (!(gridItem.gridInfo.Index == 787 || gridItem.gridInfo.Index == 737))
                        {
                            BackToOldPos();
                            return false;
                        }

                        Client.Ins.Guide.Guide1.GetMergeItemIndex(gridItem.gridInfo.Index);
                    }
                    else if (nowGuideStep == 19)
                    {
                        // This step accepts any cell and only reports its index.
                        Client.Ins.Guide.Guide1.GetMergeItemIndex(gridItem.gridInfo.Index);
                    }
                }

                //6号引导 0 清理2 的碎片
                if (Client.Ins.Guide.IsGuiding)
                {
                    if (Client.Ins.Guide.NowGuidingBigStep == 5)
                    {
                        var nowGuideStep = Client.Ins.Guide.NowGuidingSmallStep(5) - 1 < 0
                            ? 0
                            : Client.Ins.Guide.NowGuidingSmallStep(5);
                        if (nowGuideStep == 0)
                        {
                            // Guide 5, step 0 accepts only the four cells whose items DragEffect
                            // previews during that step.
                            if (!(gridItem.gridInfo.Index == 636 || gridItem.gridInfo.Index == 635
                                                                 || gridItem.gridInfo.Index == 637 ||
                                                                 gridItem.gridInfo.Index == 686))
                            {
                                BackToOldPos();
                                return false;
                            }
                        }
                    }
                }

                //7号引导 
                if (Client.Ins.Guide.IsGuiding)
                {
                    if (Client.Ins.Guide.NowGuidingBigStep == 7)
                    {
                        var nowGuideStep = Client.Ins.Guide.NowGuidingSmallStep(7) - 1 < 0
                            ? 0
                            : Client.Ins.Guide.NowGuidingSmallStep(7);
                        if (nowGuideStep == 1)
                        {
                            if (!(gridItem.gridInfo.Index == 481 || gridItem.gridInfo.Index == 482))
                            {
                                BackToOldPos();
                                return false;
                            }

                            Client.Ins.Guide.Guide8.GetMergeItemIndex(gridItem.gridInfo.Index);
                        }
                        else if (nowGuideStep == 2)
                        {
                            if (!(gridItem.gridInfo.Index == 532 || gridItem.gridInfo.Index == 533))
                            {
                                BackToOldPos();
                                return false;
                            }

                            Client.Ins.Guide.Guide8.GetMergeItemIndex(gridItem.gridInfo.Index);
                        }
                        else if (nowGuideStep == 5)
                        {
                            if (gridItem.gridInfo.Index != 582)
                            {
                                BackToOldPos();
                                return false;
                            }
                        }
                    }
                }

                //8号引导
                if (Client.Ins.Guide.IsGuiding)
                {
                    if (Client.Ins.Guide.NowGuidingBigStep == 8)
                    {
                        var nowGuideStep = Client.Ins.Guide.NowGuidingSmallStep(8) - 1 < 0
                            ? 0
                            : Client.Ins.Guide.NowGuidingSmallStep(8);
                        if (nowGuideStep == 1)
                        {
                            // As at guide 0 step 3, any non-null cell is refused.
                            if (gridItem)
                            {
                                BackToOldPos();
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 引导TargetGrid设置动画
        /// </summary>
        /// <param name="isStart"></param>
        public void SetGuideAnim(bool isStart)
        {
            if (guideSprite == null)
            {
                Debug.LogError("引导格子找不到指定的动画图片");
                return;
            }

            Tweener t = null;
            if (isStart)
            {
                guideSprite.DOKill();
                guideSprite.DOFade(1.0f, 0.0f);
                guideSprite.gameObject.SetActive(true);
                t = guideSprite.DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                guideSprite.gameObject.SetActive(false);
                guideSprite.DOFade(1.0f, 0.0f);
                if (t != null)
                {
                    if (t.IsPlaying() && t != null)
                    {
                        t.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// After the base return, Unity's overloaded equality reports a destroyed object as null,
        /// so the method stops there. Otherwise it re-binds oldGridItem and writes this item back
        /// into that cell, which undoes BeginDrag's ClearData.
        /// </summary>
        public override void BackToOldPos()
        {
            base.BackToOldPos();
            if (this == null)
            {
                return;
            }

            gameItemInfo.CurrentGridItem = oldGridItem;
            gameItemInfo.CurrentGridItem.SetData(this);
        }

        /// <summary>
        /// Clears only the cell's record of this item. The item's own references stay until
        /// ClearSelfData.
        /// </summary>
        public override void ClearGridData()
        {
            if (gameItemInfo.CurrentGridItem != null)
            {
                gameItemInfo.CurrentGridItem.ClearData();
            }
        }

        /// <summary>
        /// Drops both cell references, so later BackToOldPos or sorting calls would find no cell.
        /// </summary>
        public override void ClearSelfData()
        {
            base.ClearSelfData();
            gameItemInfo.CurrentGridItem = null;
            oldGridItem = null;
        }

        /// <summary>
        /// Restores the cell from the saved nowIndex, which is also used as the fallback, and
        /// places the transform at the saved OldPosition before the goods load their own state.
        /// </summary>
        public override void LoadData(GameItemInfo itemInfo)
        {
            base.LoadData(itemInfo);
            gameItemInfo.CurrentGridItem = Singleton<GameManager>.Ins.AllGridItems[gameItemInfo.nowIndex];
            oldGridItem = gameItemInfo.CurrentGridItem;
            transform.position = gameItemInfo.OldPosition;
            goods.LoadData_New();
        }

        /// <summary>
        /// Writes the goods' own state into the same JSON object right after the base item fields.
        /// </summary>
        public override void SaveData(XPlugin.Data.Json.JObject eachItem)
        {
            base.SaveData(eachItem);
            goods.SaveData(eachItem);
        }
    }
}
