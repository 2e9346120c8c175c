/*
 * Wraps a reward as an item and an amount, optionally tied to the item it came from. OnUIGet sends
 * the reward to that original item's handler when one is set, otherwise to its own.
 * EncodeListParam turns a list into ID and amount pairs.
 */
namespace GameClient
{
    using Auth;
    using XPlugin.Data;
    using XPlugin.Data.Json;
    using XPlugin.Security;
    using System.Collections.Generic;
    using static UnityEngine.ParticleSystem;

    /// <summary>
    /// 奖励道具对象
    /// </summary>
    public class RewardItemInfo : ItemInfo
    {
        public ItemInfo OriginItem;
        public int NowAmount
        {
            get
            {
                // Creates the bag entry if it is missing, so reading this may add the item to the
                // bag.
                return Client.Ins.Bag.AcquireItemInfo(Data.ID).Amount;
            }
        }

        public void OnUIGet()
        {
            if (OriginItem != null)
            {
                OriginItem.Data.OnUIGet(this);
            }
            else
            {
                Data.OnUIGet(this);
            }
        }


        public RewardItemInfo(int itemID, int amount = 0) : base(itemID, amount) { }
        public RewardItemInfo(ItemData data, int amount = 0) : base(data, amount) { }

        public RewardItemInfo(ItemInfo info) : base(info.Data, info.Amount) { }

        public static JArray EncodeListParam(List<RewardItemInfo> itemsList)
        {
            // Two rewards, ID 3 amount 5 and ID 8 amount 1, give [[3,5],[8,1]]; an empty list
            // gives [].
            JArray result = new JArray();
            int n = 0;
            foreach (RewardItemInfo item in itemsList)
            {
                JArray itemParam = new JArray();
                itemParam.Add(item.Data.ID);
                itemParam.Add(item.Amount.Value);
                result.Add(itemParam);
                ++n;
            }
            return result;
        }
    }
}
