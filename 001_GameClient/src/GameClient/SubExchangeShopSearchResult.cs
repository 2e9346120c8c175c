/*
 * Holds the target of a shop search, which can be a cell id, a tile position or a map id. Each
 * setter stores its value and records in locType which of the three is in use.
 */
using UnityEngine;

namespace GameClient
{
    public class SubExchangeShopSearchResult
    {
        /// <summary>
        /// None is the default value of locType until one of the setters is called.
        /// </summary>
        public enum LocType
        {
            None,
            UseCellId,
            UsePos,
            UseMapId,
        }
        public int targetMapId;
        public string targetCellId;
        public Vector3Int targetLocPos;
        public LocType locType;

        public void SetTargetCellId(string cellId)
        {
            this.locType = LocType.UseCellId;
            this.targetCellId = cellId;
        }

        public void SetTargetLocPos(Vector3Int pos)
        {
            this.locType = LocType.UsePos;
            this.targetLocPos = pos;
        }

        public void SetTargetMapId(int id)
        {
            this.locType = LocType.UseMapId;
            this.targetMapId = id;
        }
    }
}
