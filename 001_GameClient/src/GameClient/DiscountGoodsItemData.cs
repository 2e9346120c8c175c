/*
 * Holds one discount gift table row, reading ID and AtlasId from the reader; GetSprite resolves
 * AtlasId to a sprite through Utility on each call.
 */
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 特惠礼包表格数据结构
    /// </summary>
    public class DiscountGoodsItemData
    {
        public int ID;
        public int AtlasId;

        public DiscountGoodsItemData(JsonLiteDB.TableReader db)
        {
            ID = db["ID"].AsInt();
            AtlasId = db["AtlasId"].AsInt();
        }

        public Sprite GetSprite()
        {
            return Utility.Ins.GetSpriteByID(AtlasId);
        }
    }
}
