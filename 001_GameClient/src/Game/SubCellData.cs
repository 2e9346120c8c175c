/*
 * Describes one map cell. Its id and position are fixed at construction, while cloud, unlock,
 * obstacle and blocking state are read live from SubIsland on each access. MapAreaTable writes
 * CurrentAreaId and currentState into it.
 */
using System.Collections.Generic;
using System.Linq;
using GameClient;
using UnityEngine;
using Util;

namespace Game
{
    public class SubCellData
    {
        private string obstacleInfoId;
        public string cellId;
        public ObstacleBase obstacleBase;
        public Vector3Int tilePos;
        public int CurrentAreaId;
        public ObstacleState currentState;
        public bool neighborCanGet;
        public bool hasCloud => !Client.Ins.SubIsland.HasRemovedCloud.Contains(cellId);
        public int unlockId => Client.Ins.SubIsland.GetCellUnlockId(tilePos);
        public ObstacleInfo obstacleInfo
        {
            get
            {
                // The id is captured once in the constructor; the info is null when there is no id
                // or the obstacle is no longer in ObstaclesInfos.
                if (string.IsNullOrEmpty(obstacleInfoId)) return null;
                Client.Ins.SubIsland.ObstaclesInfos.TryGetValue(obstacleInfoId, out var info);
                return info;
            }
        }
        public bool isObstacle
        {
            get
            {
                if (Client.Ins.SubIsland.CurrentMapData.ForceOpenPoints.Contains(tilePos))
                {
                    return false;
                }

                if (obstacleInfo != null && obstacleInfo.obstacleBase != null)
                {
                    if (obstacleInfo.obstacleBase.IsOnFloor)
                    {
                        return false;
                    }
                }

                // && binds tighter than ||: a cell blocks if it has an obstacle, or if it has an
                // unlock id and its cloud is still present.
                return obstacleInfo != null || unlockId != 0 && hasCloud;
            }
        }
        public List<SubCellData> neighborDatas
        {
            get
            {
                // Null for non-obstacle cells and before the area table exists.
                if (obstacleInfo != null && Client.Ins.SubIsland.mapAreaTable != null)
                {
                    return Client.Ins.SubIsland.mapAreaTable.GetCellDatas(obstacleInfo.GetNeighborPos().ToList());
                }

                return null;
            }
        }

        public SubCellData(Vector2Int pos)
        {
            cellId = GALTAVIOUtil.Vector3IntToId(pos.ToVector3Int());
            tilePos = pos.ToVector3Int();
            obstacleInfoId = Client.Ins.SubIsland.GetCellToBuildId(tilePos);
        }
    }
}
