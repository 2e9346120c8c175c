/*
 * Bag entry for one item that keeps its amount from going negative. ChangeAmount and SetAmount
 * adjust the amount, Use checks that enough is held before handing off to the item data's OnUse,
 * and ToJson or ToProtobuf export only the amount.
 */
using System;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Security;

namespace GameClient
{
    public class SubBagInfo : SubItemInfo
    {
        
        //是否可以使用
        public bool redHot = false;

        /// <summary>
        /// 增减物品
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
        public bool ChangeAmount(int delta)
        {
            // A zero delta reports false and changes nothing.
            if (delta == 0)
                return false;

            // Rejects changes that would go below zero: with Amount 3, a delta of -5 returns false
            // and leaves 3, while -3 sets 0 and returns true.
            if (Amount + delta >= 0)
            {
                SetAmount(Amount + delta);
                return true;
            }

            else
                return false;
        }

        /// <summary>
        /// 设置物品数量
        /// </summary>
        /// <param name="amount"></param>
        public void SetAmount(int amount)
        {
            // Negative input is clamped to 0 instead of rejected.
            if (amount < 0)
            {
                Amount = 0;
            }
            else
            {
                Amount = amount;
            }
        }

        /// <summary>
        /// 使用物品，物品才会生效
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="values"></param>
        public void Use(int amount, object[] args = null, Action<bool> onDone = null)
        {
            // Asking for more than is held reports false through onDone. This method itself never
            // changes Amount; the rest is up to Data.OnUse.
            if (amount > Amount)
            {
                onDone?.Invoke(false);
                return;
            }
            Data.OnUse(amount, args, onDone);
        }

        public SubBagInfo(int itemID) : base(itemID)
        {
        }

        public SubBagInfo(int itemID, int amount) : base(itemID, amount)
        {
        }


        public JObject ToJson()
        {
            JObject jObject = new JObject();
            jObject["Amount"] = Amount.Value;
            return jObject;
        }

        public Auth.PbSubBagAmount ToProtobuf()
        {
            Auth.PbSubBagAmount pbSubBag = new Auth.PbSubBagAmount();
            pbSubBag.Amount = Amount.Value;
            return pbSubBag;
        }
    }
}
