/*
 * Keeps a SubCellData for every cell inside the current map bounds and derives walkable areas and
 * cell visibility from them. RefreshPath flood-fills the non-obstacle cells into 4-connected areas
 * numbered from 1, then runs CheckStateAll. That pass classifies each cell relative to the hero's
 * area as Hide, Normal, CanCut or WillCanCut and sends cloud additions and removals to SubIsland
 * in batches. Area ids and cell states are stored on the shared SubCellData objects, so they only
 * hold meaning after RefreshPath has run. Lookups return null for positions outside the bounds.
 */
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using UnityEngine.Tilemaps;
using XPlugin.Update;
using Util;
using System.Linq;


namespace Game
{
    public class MapAreaTable
    {
        public BoundsInt bounds;

        public Dictionary<Vector2Int, SubCellData>
            SubCellDataDic = new Dictionary<Vector2Int, SubCellData>();  // Init一定要在连通性逻辑之前做

        /// <summary>
        /// Cells already assigned to an area during the current RefreshPath; cleared when it
        /// starts.
        /// </summary>
        private HashSet<Vector2Int> visitedCellList = new HashSet<Vector2Int>();
        /// <summary>
        /// Maps each area id to the cells in that area; filled by RefreshPath.
        /// </summary>
        public SortedDictionary<int, List<Vector2Int>> connections = new SortedDictionary<int, List<Vector2Int>>();

        private SubCellData currentHeroData
        {
            get
            {
                var heroPos = Client.Ins.SubIsland.CurrentMapData.StartPoint;
                return this[heroPos.ToVector2Int()];
            }
        }

        public MapAreaTable()
        {
            bounds = Client.Ins.SubIsland.CurrentMapData.MapBounds;
            // Bounds maximums are exclusive, so bounds running from x 0 to 10 and y 0 to 8 create
            // 10 × 8 = 80 cells.
            for (int j = bounds.xMin; j < bounds.xMax; j++)
            {
                for (int k = bounds.yMin; k < bounds.yMax; k++)
                {
                    var pos = new Vector2Int(j, k);
                    SubCellDataDic.Add(pos, new SubCellData(pos));
                }
            }
        }
        
        private bool hasAddedCloud;
        public void RefreshPath(System.Action cb = null)
        {
            Debug.Log("刷新地图数据");

            visitedCellList.Clear();
            connections.Clear();
            foreach (var pair in SubCellDataDic)
            {
                var cell = pair.Key;
                // Obstacle cells are never given an area here and keep whatever CurrentAreaId they
                // already hold.
                if (pair.Value.isObstacle || visitedCellList.Contains(cell)) continue;

                // 若该点未访问，则做一次搜索，将探索到的所有点都设置为该点所属连通块的根
                visitedCellList.Add(cell);

                // Ids are handed out as count plus one, so the first area found is 1 and the
                // second is 2, which leaves 0 to mean no area.
                int areaIndex = connections.Keys.Count;

                var ns = SearchNeighbor(cell);
                connections.Add(areaIndex + 1, ns);

                foreach (var pos in ns)
                {
                    SubCellDataDic[pos].CurrentAreaId = areaIndex + 1;
                }
            }

            // Debug view: paints each area with the tile named Tiles/U_ plus its id.
            if (Client.Ins.SubIsland.mapTableLogEnable && Client.Ins.SubIsland.MapMgr != null)
            {
                foreach (var pair in connections)
                {
                    var tile = UResources.Load<TileBase>("Tiles/U_" + pair.Key);

                    foreach (var pos in pair.Value)
                    {
                        Client.Ins.SubIsland.MapMgr.map1.SetTile(pos.ToVector3Int(), tile);
                    }
                }
            }

            // Cell states depend on the area ids just assigned, so this must come after the fill
            // and before the callback.
            CheckStateAll();
            cb?.Invoke();
        }

        public void CheckStateAll()
        {
            var list = new List<Vector3Int>();
            foreach (var pos in SubCellDataDic.Keys)
            {
                list.Add(pos.ToVector3Int());
            }

            CheckCellDataState(list);
        }

        public void CheckCellDataState(List<Vector3Int> posList)
        {
            var tmpDic = new Dictionary<SubCellData, bool>();

            var heroAreaId = currentHeroData.CurrentAreaId;
            if (heroAreaId == 0)
            {
                heroAreaId = GetCellData(Client.Ins.SubIsland.CurrentMapData.StartPoint.ToVector2Int()).CurrentAreaId;
            }

            //! 云要去除，但状态还不能更新，后面会更新
            var toRemovedCloudList = new List<Vector3Int>();
            foreach (var pos in posList)
            {
                // can get
                bool neighborCanGet = false;
                var cell = GetCellData(pos);
                // Only obstacle and cloud cells have neighbours here; a plain open cell gets an
                // empty list and so ends up Hide in this pass.
                foreach (var nei in GetNeighborCellData(pos.ToVector2Int()))
                {
                    if (nei == null)
                    {
                        Debug.LogError(pos.ToVector2Int());
                        continue;
                    }

                    bool b;
                    // Caches, per neighbour cell, whether it lies in the hero's area, so a
                    // neighbour shared by several cells is compared only once.
                    if (!tmpDic.ContainsKey(nei))
                    {
                        b = heroAreaId == nei.CurrentAreaId;
                        tmpDic.Add(nei, b);
                    }
                    else
                        b = tmpDic[nei];

                    if (b)
                    {
                        neighborCanGet = true;
                        break;
                    }
                }

                //解锁迷雾中的物体会发生转圈的情况，所以屏蔽掉了
                if (cell.unlockId != 0 && cell.hasCloud)
                {
                    cell.currentState = ObstacleState.Hide;
                    continue;
                }

                if (neighborCanGet)
                {
                    // A reachable obstacle becomes CanCut and its cloud is queued for removal.
                    if (cell.obstacleInfo != null)
                    {
                        cell.currentState = ObstacleState.CanCut;
                        toRemovedCloudList.Add(cell.tilePos);
                    }
                    else
                    {
                        cell.currentState = ObstacleState.Normal;

                        // A cloud on a reachable open cell is queued only if it has not been
                        // removed yet and the cell has no unlock id.
                        if (!Client.Ins.SubIsland.HasRemovedCloud.Contains(cell.cellId) &&
                            cell.unlockId == 0)
                        {
                            toRemovedCloudList.Add(cell.tilePos);
                        }
                    }
                }
                else
                {
                    cell.currentState = ObstacleState.Hide;
                }
            }

            // 其他区域或者障碍物添加云朵
            if (Client.Ins.SubIsland.currentStagePassed)
            {
                // Clouds are added at most once per table instance, and only after the current
                // stage has been passed.
                if (!hasAddedCloud)
                {
                    hasAddedCloud = true;
                    foreach (var pos in posList)
                    {
                        var cell = GetCellData(pos);
                        // A hidden obstacle, or any cell outside the hero's area, gets a cloud
                        // unless it already has one or carries an unlock id.
                        if ((cell.obstacleInfo != null && cell.currentState == ObstacleState.Hide) ||
                            cell.CurrentAreaId != heroAreaId)
                        {
                            if (cell.hasCloud) continue;
                            if (cell.unlockId != 0) continue;
                            // 打开地图的时候才有
                            Client.Ins.SubIsland.AddCloudNoFresh(pos);
                        }
                    }
                }
            }

            // 检查所有可切割的障碍物，如果周围有一个是可踩踏的就会分配给一个特殊状态
            foreach (var pos in posList)
            {
                var cell = GetCellData(pos);
                // This pass reads the states set above, so it must run after them; only Hide cells
                // that have an obstacle footprint are examined.
                if (cell.currentState != ObstacleState.Hide || cell.neighborDatas == null) continue;
                bool find = false;
                foreach (var neighbor in cell.neighborDatas)
                {
                    // One Normal neighbour is enough: the cell becomes WillCanCut and its cloud is
                    // queued, unless the cell has an unlock id.
                    if (neighbor.currentState == ObstacleState.Normal && cell.unlockId == 0)
                    {
                        cell.currentState = ObstacleState.WillCanCut;
                        toRemovedCloudList.Add(cell.tilePos);
                        find = true;
                    }

                    if (find) break;
                }
            }

            // All removals from this call are applied together in one batch at the end.
            Client.Ins.SubIsland.RemoveCloudNoFresh(toRemovedCloudList);
        }

        private void SetLogTile(Vector3Int pos, TileBase tile)
        {
            if (Client.Ins.SubIsland.mapTableLogEnable && Client.Ins.SubIsland.MapMgr != null)
                Client.Ins.SubIsland.MapMgr.map1.SetTile(pos, tile);
        }

        /// <summary>
        ///当障碍物处于可切割状态的时候，方法会返回Ture
        /// </summary>
        public bool IsCanArrive(ObstacleInfo info)
        {
            // WillCanCut, Normal and Hide all give false; only CanCut counts.
            return GetCellData(info.tilePos.ToVector2Int()).currentState == ObstacleState.CanCut;
        }

        public bool IsCanArrive(string infoId)
        {
            var info = Client.Ins.SubIsland.GetObstacleInfo(infoId);
            return IsCanArrive(info);
        }

        public SubCellData this[Vector2Int pos]
        {
            // Returns null for positions outside the map bounds rather than throwing.
            get
            {
                SubCellDataDic.TryGetValue(pos, out var data);
                return data;
            }
        }

        public SubCellData GetCellData(Vector2Int pos)
        {
            SubCellDataDic.TryGetValue(pos, out var data);
            return data;
        }

        public List<SubCellData> GetCellDatas(List<Vector3Int> posList)
        {
            var result = new List<SubCellData>();
            foreach (var pos in posList)
            {
                // Positions outside the table are dropped, so the result can be shorter than the
                // input.
                var data = GetCellData(pos);
                if (data != null)
                    result.Add(data);
            }

            return result;
        }

        public List<SubCellData> GetNeighborCellData(Vector2Int pos)
        {
            var result = new List<SubCellData>();
            var cell = GetCellData(pos);
            // An obstacle's footprint neighbours take precedence over cloud neighbours, and a cell
            // with neither gets an empty list. pos must lie inside the table, because the cell is
            // used without a null check.
            if (cell.obstacleInfo != null)
            {
                result = GetCellDatas(cell.obstacleInfo.GetNeighborPos().ToList());
            }
            else if (cell.hasCloud)
            {
                result = GetCellDatas(Client.Ins.SubIsland.GetNeighborPos(cell.tilePos).ToList());
            }

            return result;
        }

        public SubCellData GetCellData(Vector3Int pos)
        {
            return GetCellData(pos.ToVector2Int());
        }

        public int GetAreaByTilePos(Vector2Int pos)
        {
            // Returns 0 for positions outside the map, the same value a cell with no area holds.
            if (SubCellDataDic.ContainsKey(pos))
            {
                return SubCellDataDic[pos].CurrentAreaId;
            }

            Debug.LogError($"地图上没有这个点:{pos}");
            return 0;
        }
        public int GetAreaByTilePos(Vector3Int pos) => GetAreaByTilePos(pos.ToVector2Int());

        /// <summary>
        /// Depth-first recursive fill over the four orthogonal directions. It returns the start
        /// cell plus every open, unvisited cell reachable from it, and each cell is marked visited
        /// when the recursion reaches it.
        /// </summary>
        List<Vector2Int> SearchNeighbor(Vector2Int position)
        {
            // 存储搜索到的结果
            List<Vector2Int> result = new List<Vector2Int>();
            result.Add(position);
            visitedCellList.Add(position);

            List<Vector2Int> directions = new List<Vector2Int>
            {
                new Vector2Int(1, 0),
                new Vector2Int(-1, 0),
                new Vector2Int(0, 1),
                new Vector2Int(0, -1),
            };

            // 对四个方向分别搜索
            foreach (var direction in directions)
            {
                var neighbor = position + direction;

                // 检查邻居是否是走过的或者是否在列表中
                if (SubCellDataDic.ContainsKey(neighbor) && !visitedCellList.Contains(neighbor) &&
                    !SubCellDataDic[neighbor].isObstacle)
                {
                    result.Add(neighbor);
                    visitedCellList.Add(position);
                    var expand = SearchNeighbor(neighbor);
                    result.AddRange(expand);
                }
            }

            return result;
        }
    }
}
