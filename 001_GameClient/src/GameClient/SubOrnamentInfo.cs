/*
 * Places a sprite ornament by moving its feet transform to the FeetPos parameter and setting its
 * sorting order from the feet's world y. OrnamentInfo is a plain data record for that setup.
 * RevivingItemInfoBase is a timed item record whose show check is true once it is done or once it
 * has a positive end time.
 */
using UI;
using Util;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 饰品基类
    /// </summary>
    public class OrnamentBase : MonoBehaviour
    {
        public Transform FeetTr;
        public SpriteRenderer SRenderer;

        OrnamentInfo info;

        [Header("编辑器使用")]
        public string ParamStr;
        public JObject ExParam;

        public virtual void Init(OrnamentInfo info)
        {
            this.info = info;
            ExParam = this.info.exParam;
            // ExParam must be non-null here; without a FeetPos entry the feet transform keeps its
            // current local position.
            var parmStr = ExParam["FeetPos"].OptString();
            if (!string.IsNullOrEmpty(parmStr))
            {
                Vector3 feetPos = GALTAVIOUtil.ParsePos(parmStr);
                FeetTr.transform.localPosition = feetPos;
            }
            // Sorting is computed after the feet are moved, so it uses their new world y.
            SRenderer.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(FeetTr.transform.position.y);
        }

    }

    public class OrnamentInfo
    {
        /// <summary>
        /// 信息的世界坐标
        /// </summary>
        public Vector3 worldPos;

        /// <summary>
        /// 物品ID
        /// </summary>
        public int itemId;

        /// <summary>
        /// 额外参数
        /// </summary>
        public JObject exParam;

        /// <summary>
        /// 建筑数据
        /// </summary>
        public ObstacleData data;
    }

    public class RevivingItemInfoBase
    {
        public RevivingItemInfoBase(int _itemId, long _endTime, bool _hasDone)
        {
            this.itemId = _itemId;
            this.endTime = _endTime;
            this.hasDone = _hasDone;
        }

        public int itemId;
        public long endTime;
        public bool hasDone;
        /// <summary>
        /// Not set by the constructor; it stays 0 unless assigned.
        /// </summary>
        public int restoreInterval;

        public RevivingItemType type;

        public virtual bool CheckCanShow()
        {
            // hasDone false with endTime 0 or less hides the item; subclasses may override this
            // check.
            return hasDone || endTime > 0;
        }
    }
}
