/*
 * Holds one row of the LimitDiscounts table: the VIP level bound it applies to, and a weight for
 * each of the One, Three and Five discount types.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.DiscountGift{
    public class DiscountGiftData
    {
        public int vipLevel;
        public Dictionary<DiscountType,int> probabilityDic = new Dictionary<DiscountType, int>();
        public DiscountGiftData(JsonLiteDB.TableReader db)
        {
            vipLevel = db["VIPRange"].AsInt();
            probabilityDic.Add(DiscountType.One,db["1Discount"].AsInt());
            probabilityDic.Add(DiscountType.Three, db["3Discount"].AsInt());
            probabilityDic.Add(DiscountType.Five, db["5Discount"].AsInt());
        }
    }
}
