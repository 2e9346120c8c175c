/*
 * Applies the unlock state of the five VIP areas, Area990 to Area994, to the map whenever
 * InitVIPMapLandEvent fires, for example after VipAreaLockDialog closes. Any VIP area missing from
 * the unlocked fog list has the grids of its sundries blocked. An area in the unlocked area list
 * but not the fog list gets the first state, and one in both lists gets the second state, which
 * frees its grids and removes its blocking items. Each change to blocked grids is followed by
 * FreshGrid, which rebuilds GameManager's empty-grid set, and the handler ends by saving local
 * game data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class MapVipLandManager : MonoBehaviour
    {
        /// <summary>
        /// Static access point, set by the first instance to wake; later instances leave it
        /// unchanged.
        /// </summary>
        public static MapVipLandManager Ins;

        private void Awake()
        {
            if (Ins == null)
            {
                Ins = this;
            }
        }

        void OnEnable()
        {
            MapLockCondModule.InitVIPMapLandEvent?.Register(InitVIPMapLandEvent);
        }

        void OnDisable()
        {
            MapLockCondModule.InitVIPMapLandEvent?.Remove(InitVIPMapLandEvent);
        }

        private void InitVIPMapLandEvent(ClientEvent clientEvent, object[] args)
        {
            var areaDatas = Client.Ins.MergeForest.allUnlockArea;
            var fogDatas = Client.Ins.MergeForest.allUnlockFogArea;

            // Starts from all VIP areas and drops those whose fog is already unlocked, leaving the
            // still fog-locked ones to be blocked.
            var allVipState1 = new List<GridArea>();
            foreach (var e in AllVipGridArea)
            {
                allVipState1.Add(e);
            }

            foreach (var e in fogDatas)
            {
                if (e >= GridArea.Area990)
                {
                    allVipState1.Remove(e);
                }
            }

            // Blocking runs before the per-area states because it raises the cloud-tag event with
            // false. MapVipOneState then raises it with true, so an unlocked but still fog-locked
            // area ends with its tag shown.
            GaryAllVipArea(allVipState1);

            // Areas below Area990 are skipped, and membership in the fog list chooses between the
            // two states.
            for (int i = 0; i < areaDatas.Count; i++)
            {
                if (areaDatas[i] >= GridArea.Area990)
                {
                    if (fogDatas.Contains(areaDatas[i]))
                    {
                        MapVipTwoState(areaDatas[i]);
                    }
                    else
                    {
                        MapVipOneState(areaDatas[i]);
                    }
                }
            }

            // Saving comes after the loop because both state methods may add entries to the unlock
            // lists.
            Client.Ins.SaveLocalGameData(false);
        }

        public List<GridArea> AllVipGridArea = new List<GridArea>()
        {
            GridArea.Area990, GridArea.Area991, GridArea.Area992, GridArea.Area993, GridArea.Area994
        };

        public List<int> vipAreaGrids = new List<int>() { 768 };

        private void GaryAllVipArea(List<GridArea> areaVips)
        {
            foreach (var areaVip in areaVips)
            {
                GetVipLandAreaIndex(areaVip, true);
            }
        }

        /// <summary>
        /// Marks every grid holding a sundries entry of this area as blocked or free, using the
        /// entry's gridIndex into AllGridItems. It then hides the area's cloud tag and refreshes
        /// the empty grids.
        /// </summary>
        private void GetVipLandAreaIndex(GridArea areaVip, bool isBlock)
        {
            var sundriesDatas = Client.Ins.MergeForest.SundriesDataMap;
            List<int> gridIndexs = new List<int>();
            foreach (var sundriesData in sundriesDatas)
            {
                if (sundriesData.area == areaVip)
                {
                    gridIndexs.Add(sundriesData.gridIndex);
                }
            }

            for (var i = 0; i < gridIndexs.Count; i++)
            {
                Singleton<GameManager>.Ins.AllGridItems[gridIndexs[i]].IsBlock = isBlock; //false为地块可用
            }

            MapLockCondModule.HideVipUnderCloudTagEvent?.Trigger(areaVip, false);
            FreshGrid();
        }

        /// <summary>
        /// For each VIP area not in the given list, hides its map and items through
        /// MapLockCondManager with both flags false.
        /// </summary>
        private void HideLockVipAreaItems(List<GridArea> allVipAreaFirstState)
        {
            List<GridArea> removeVips = new List<GridArea>();
            foreach (var e in AllVipGridArea)
            {
                if (!allVipAreaFirstState.Contains(e))
                {
                    removeVips.Add(e);
                }
            }

            for (var i = 0; i < removeVips.Count; i++)
            {
                MapLockCondManager.Ins.HideAllMapAndItems(removeVips[i], false, false);
            }
        }

        /// <summary>
        /// First state: adds the area to the unlocked list if absent, announces the unlock, shows
        /// its cloud tag and hides its map and items.
        /// </summary>
        private void MapVipOneState(GridArea gridAreaVip)
        {
            if (!Client.Ins.MergeForest.allUnlockArea.Contains(gridAreaVip))
            {
                Client.Ins.MergeForest.allUnlockArea.Add(gridAreaVip);
            }

            MergeForestGameModule.EventOnUnlockArea?.Trigger((int)gridAreaVip);
            MapLockCondModule.HideVipUnderCloudTagEvent?.Trigger(gridAreaVip, true);
            MapLockCondManager.Ins.HideAllMapAndItems(gridAreaVip, true, false);
        }

        /// <summary>
        /// Second state: plays the unlock sound, adds the area to the unlocked fog list if absent,
        /// raises the effect and fog events, frees the area's grids and removes its block items
        /// from the book.
        /// </summary>
        private void MapVipTwoState(GridArea gridAreaVip)
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.MapUnlocked);
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(gridAreaVip))
            {
                Client.Ins.MergeForest.allUnlockFogArea.Add(gridAreaVip);
            }

            MergeForestGameModule.VipAreaRemoveFXEvent?.Trigger((int)gridAreaVip);
            MergeForestGameModule.EventOnUnlockFogArea?.Trigger((int)gridAreaVip);
            MapLockCondManager.Ins.HideAllMapAndItems(gridAreaVip, true, false);
            GetVipLandAreaIndex(gridAreaVip, false);
            Client.Ins.Book.RemoveBlockItems((int)gridAreaVip);
            MapLockCondModule.HideVipUnderCloudTagEvent?.Trigger(gridAreaVip, false);
        }

        /// <summary>
        /// A grid is empty only when it has no current item, is not fog-locked and is not blocked.
        /// EmptyGrids maps each such index to itself and is updated in both directions;
        /// BoxCinderella.DropByClick checks its count before spawning.
        /// </summary>
        private void FreshGrid()
        {
            foreach (var gridItem in Singleton<GameManager>.Ins.AllGridItems)
            {
                if (gridItem.gridInfo.CurrentItem == null && !gridItem.gridInfo.IsFogLock && !gridItem.IsBlock)
                {
                    gridItem.gridInfo.IsEmpty = true;
                    if (!Singleton<GameManager>.Ins.EmptyGrids.ContainsKey(gridItem.gridInfo.Index))
                    {
                        Singleton<GameManager>.Ins.EmptyGrids.Add(gridItem.gridInfo.Index, gridItem.gridInfo.Index);
                    }
                }
                else
                {
                    gridItem.gridInfo.IsEmpty = false;
                    if (Singleton<GameManager>.Ins.EmptyGrids.ContainsKey(gridItem.gridInfo.Index))
                    {
                        Singleton<GameManager>.Ins.EmptyGrids.Remove(gridItem.gridInfo.Index);
                    }
                }
            }
        }
    }
}
