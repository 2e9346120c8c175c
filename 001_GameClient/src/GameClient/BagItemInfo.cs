/*
 * Holds a bag entry's amount and keeps it within bounds. ChangeAmount refuses zero or underflowing
 * deltas, and SetAmount clamps to zero and, when MaxAmount is positive, to MaxAmount. ToJson and
 * ToProtobuf write only the amount, since the item ID is stored as the key elsewhere.
 */
using XPlugin.Security;
using XPlugin.Data.Json;
using XPlugin.Data;
using UnityEngine;
using Auth;
using System;
using Google.Protobuf;

namespace GameClient
{
    public class BagItemInfo:ItemInfo
    {
        /// <summary>
        /// Returns true whenever the sum is not negative, even if SetAmount then clamps it. With
        /// Amount 5 and MaxAmount 8, a delta of 10 stores 8, while a delta of -6 keeps 5 and
        /// returns false.
        /// </summary>
        public bool ChangeAmount(int delta)
        {
            if(0 == delta)
            {
                return false;
            }
            if (Amount + delta >= 0)
            {
                SetAmount(Amount + delta);
                return true;
            }
            return false;
        }

        public void SetAmount(int amount)
        {
            if (amount < 0)
            {
                Amount = 0;
            }
            else if (Data.MaxAmount > 0 && amount > Data.MaxAmount)
            {
                Amount = Data.MaxAmount;
            }
            else
            {
                Amount = amount;
            }
        }

        /// <summary>
        /// Only checks that enough is held and deducts nothing here; the result is left to OnUse,
        /// whose base version reports false.
        /// </summary>
        public void Use(int amount, object[] args = null, Action<bool> onDone = null)
        {
            if(amount > Amount)
            {
                onDone?.Invoke(false);
                return;
            }


            Data.OnUse(amount, args, onDone);
        }

        public BagItemInfo(int itemID):base(itemID)
        {
            
        }

        public BagItemInfo(int itemID, int amount):base(itemID, amount) { }

        public JObject ToJson()
        {
            JObject result = new JObject
            {
                { "Amount", Amount.Value }
            };
            return result;
        }

        public PbBagInfo ToProtobuf()
        {
            PbBagInfo result = new PbBagInfo();
            result.Amount = Amount;
            return result;
        }
    }
}
