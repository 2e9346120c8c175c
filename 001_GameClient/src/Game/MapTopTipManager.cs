/*
 * Drives the lock tags drawn over each regular, non-VIP island on the map. mapIndex holds one
 * GameObject per island, addressed by map id minus one. Each has four tag children at fixed
 * positions: 0 carries MapLockHuman, 1 MapLockLevel, 2 MapKeyCountItems and 3 MapLockHome, each
 * bound to the 1-based map id. When MapLockIsCompEvent fires, all tags are reset and rebound,
 * entries past the highest unlocked island are hidden and MapLockCondEvent is raised.
 * MapLockIsBrokeEvent marks one tag and hides an island's tags once none is left locked, while
 * HideMap, UpTwoLocks and FindNextLockArea are public for direct calls.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace Game
{
    public class MapTopTipManager : Singleton<MapTopTipManager>
    {
        /// <summary>
        /// Index k holds the island whose area is GridArea value k, matching HideMap's lookup
        /// (GridArea)(mapID - 1). Child order must match the fixed indices used throughout.
        /// </summary>
        public GameObject[] mapIndex;

        public Transform GetPointMapTip(int index)
        {
            // Child 2 is the key count tag, returned as the anchor for the tip.
            return mapIndex[index].transform.GetChild(2).transform;
        }

        void OnEnable()
        {
            // Handlers are registered while enabled and removed on disable, so a disabled manager
            // receives no map lock events.
            MapLockCondModule.MapLockIsCompEvent?.Register(MapLockIsCompEvent);
            MapLockCondModule.MapLockIsBrokeEvent?.Register(MapLockIsBrokeEvent);
        }

        void OnDisable()
        {
            MapLockCondModule.MapLockIsCompEvent?.Remove(MapLockIsCompEvent);
            MapLockCondModule.MapLockIsBrokeEvent?.Remove(MapLockIsBrokeEvent);
        }

        private void InitMapLocks()
        {
            // Every entry is shown before binding, which undoes any earlier hiding by HideMapLock
            // on each rebuild.
            for (var i = 0; i < mapIndex.Length; i++)
            {
                mapIndex[i].SetActive(true);
            }

            for (var i = 0; i < mapIndex.Length; i++)
            {
                var tagHuman = mapIndex[i].transform.GetChild(0).gameObject;
                var tagLevel = mapIndex[i].transform.GetChild(1).gameObject;
                var tagCount = mapIndex[i].transform.GetChild(2).gameObject;
                var tagHome = mapIndex[i].transform.GetChild(3).gameObject;
                tagHuman.GetComponent<MapLockHuman>().BindData(i + 1);
                tagLevel.GetComponent<MapLockLevel>().BindData(i + 1);
                tagCount.GetComponent<MapKeyCountItems>().BindData(i + 1);
                tagHome.GetComponent<MapLockHome>().BindData(i + 1);
            }
        }


        //初始化地图锁
        private void MapLockIsCompEvent(ClientEvent clientEvent, object[] args)
        {
            InitMapLocks();
            // Only areas below Area990 belong to this manager; VIP areas from Area990 up are
            // handled by MapVipLandManager.
            var areaDatas = Client.Ins.MergeForest.allUnlockArea;
            var fogDatas = Client.Ins.MergeForest.allUnlockFogArea;
            var areasUnLocked = new List<GridArea>();
            foreach (var e in areaDatas)
            {
                if (e < GridArea.Area990)
                {
                    areasUnLocked.Add(e);
                }
            }

            var fogUnLocked = new List<GridArea>();
            foreach (var e in fogDatas)
            {
                if (e < GridArea.Area990)
                {
                    fogUnLocked.Add(e);
                }
            }

            var allUnlockArea = areasUnLocked;
            var allUnlockFogArea = fogUnLocked;

            // If either list has no regular area, nothing is hidden and MapLockCondEvent is not
            // raised.
            if (0 >= allUnlockArea.Count || 0 >= allUnlockFogArea.Count) return;

            // The last element of each filtered list is treated as its highest area.
            var areaMax = allUnlockArea[allUnlockArea.Count - 1];
            var fogMax = allUnlockFogArea[allUnlockFogArea.Count - 1];

            // Example: areas and fog both unlocked up to 3 keep mapIndex[0] to mapIndex[3] visible
            // and hide index 4 onward. When the two differ, the area list decides, and a fog value
            // above it is logged as an error.
            if (areaMax == fogMax)
            {
                HideMapLock((int)fogMax);
            }
            else
            {
                if (areaMax < fogMax)
                {
                    Debug.LogError("解锁岛屿存储数据出错");
                }

                HideMapLock((int)areaMax);
            }

            MapLockCondModule.MapLockCondEvent?.Trigger();
        }

        /// <summary>
        /// Hides every entry after index and keeps 0 through index visible. An index at or past the
        /// last entry hides nothing.
        /// </summary>
        private void HideMapLock(int index)
        {
            for (int i = index + 1; i < mapIndex.Length; i++)
            {
                mapIndex[i].SetActive(false);
            }
        }

        public void MapLockIsBrokeEvent(ClientEvent clientEvent, object[] args)
        {
            // args[0] is the 1-based map id and args[1] the tag kind. A kind matching no case
            // marks nothing but still runs the full-unlock check.
            var mapId = (int)args[0];
            var type = (string)args[1];
            if (mapId <= 0) return;
            switch (type)
            {
                case "level":
                    var tagLevel = mapIndex[mapId - 1].transform.GetChild(1);
                    var mapLockLevel = tagLevel.GetComponent<MapLockLevel>();
                    mapLockLevel.IsLock(true);
                    break;
                case "human":
                    var tagHuman = mapIndex[mapId - 1].transform.GetChild(0);
                    var mapLockHuman = tagHuman.GetComponent<MapLockHuman>();
                    mapLockHuman.IsLock(true);
                    break;
                case "home":
                    var tagHome = mapIndex[mapId - 1].transform.GetChild(3);
                    var mapLockHome = tagHome.GetComponent<MapLockHome>();
                    mapLockHome.IsLock(true);
                    break;
            }

            JudgeIsUnLockAll(mapId);
        }

        /// <summary>
        /// 判断该岛屿标签 是否全部解锁
        /// </summary>
        private void JudgeIsUnLockAll(int mapID)
        {
            var tagHuman = mapIndex[mapID - 1].transform.GetChild(0);
            var tagLevel = mapIndex[mapID - 1].transform.GetChild(1);
            var tagHome = mapIndex[mapID - 1].transform.GetChild(3);
            var isAllUnlocked = true;

            // A tag counts as still locked only while both it and its first child are active; a
            // hidden tag counts as done.
            if (tagLevel.gameObject.activeSelf && tagLevel.GetChild(0).gameObject.activeSelf)
            {
                isAllUnlocked = false;
            }

            if (tagHuman.gameObject.activeSelf && tagHuman.GetChild(0).gameObject.activeSelf)
            {
                isAllUnlocked = false;
            }

            if (tagHome.gameObject.activeSelf && tagHome.GetChild(0).gameObject.activeSelf)
            {
                isAllUnlocked = false;
            }

            // When none of the three tags is still locked, all three are hidden and
            // ClickAreaMapEvent is raised with the map id. The key count tag at child 2 is neither
            // checked nor hidden.
            if (isAllUnlocked)
            {
                tagLevel.gameObject.SetActive(false);
                tagHuman.gameObject.SetActive(false);
                tagHome.gameObject.SetActive(false);
                MapLockCondModule.ClickAreaMapEvent?.Trigger(mapID, false, false);
            }
        }

        /// <summary>
        /// Runs the full-unlock check for every island, map ids 1 through mapIndex.Length.
        /// </summary>
        private void TraverseJudgeIsUnLockAll()
        {
            for (int i = 0; i < mapIndex.Length; i++)
            {
                JudgeIsUnLockAll(i + 1);
            }
        }

        #region 手动调用

        /// <summary>
        /// 隐藏岛屿
        /// </summary>
        /// <param name="mapID"></param>
        /// <param name="state">0：隐藏需要数量及人物或家园,1：只显示需要数量,2：隐藏全部</param>
        public void HideMap(int mapID, int state)
        {
            // Returns for map id 0 or below and for islands whose area is not unlocked. Otherwise
            // every tag is first made visible, so the state only decides which ones to turn off. A
            // state other than 0, 1 or 2 leaves everything visible.
            if (mapID - 1 < 0) return;
            if (!Client.Ins.MergeForest.allUnlockArea.Contains((GridArea)(mapID - 1)))
            {
                return;
            }

            mapIndex[mapID - 1].SetActive(true);
            for (int i = 0; i < mapIndex[mapID - 1].transform.childCount; i++)
            {
                mapIndex[mapID - 1].transform.GetChild(i).gameObject.SetActive(true);
            }

            switch (state)
            {
                case 0:
                    mapIndex[mapID - 1].transform.GetChild(2).gameObject.SetActive(false);
                    // In state 0 the island keeps its level tag plus one more. If its lock data
                    // has a positive SolicitationID, the human tag is hidden and the home tag
                    // kept; otherwise the home tag is hidden and the human tag kept.
                    Client.Ins.MapLockCond.MapLockCondData.TryGetValue(mapID, out var data);
                    if (data.SolicitationID > 0)
                    {
                        mapIndex[mapID - 1].transform.GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        mapIndex[mapID - 1].transform.GetChild(3).gameObject.SetActive(false);
                    }

                    break;
                case 1:
                    mapIndex[mapID - 1].transform.GetChild(0).gameObject.SetActive(false);
                    mapIndex[mapID - 1].transform.GetChild(1).gameObject.SetActive(false);
                    mapIndex[mapID - 1].transform.GetChild(3).gameObject.SetActive(false);
                    break;
                case 2:
                    mapIndex[mapID - 1].SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// 升NPC等级锁
        /// </summary>
        /// <param name="mapID"></param>
        public void UpTwoLocks(int mapID)
        {
            // Shows the island entry and hides only its key count tag; the other tags keep their
            // current visibility. Unlike HideMap, the map id is not checked against unlocked
            // areas.
            if (mapID - 1 < 0) return;
            mapIndex[mapID - 1].SetActive(true);
            mapIndex[mapID - 1].transform.GetChild(2).gameObject.SetActive(false);
        }

        public MapLockLevel FindNextLockArea()
        {
            // GetComponentsInChildren without includeInactive skips inactive objects, so hidden
            // islands and tags are left out. Level and human components are then paired by their
            // position in the two arrays.
            var lockLevels = gameObject.GetComponentsInChildren<MapLockLevel>();
            var lockHumans = gameObject.GetComponentsInChildren<MapLockHuman>();
            for (var i = 0; i < lockLevels.Length; i++)
            {
                // Returns the first level tag whose own lock or paired human lock is not set, or
                // null when every pair is locked.
                if (!lockLevels[i]._isLocked || !lockHumans[i]._isLocked)
                {
                    return lockLevels[i];
                }
            }

            return null;
        }

        #endregion
    }
}
