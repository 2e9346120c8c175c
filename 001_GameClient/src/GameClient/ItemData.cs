/*
 * Describes one row of the item table and links it to the player's bag. MyInfo looks up the bag
 * entry by ID, NowAmount reads it, and ChangeAmount and Sync create the entry on demand before
 * changing it. The virtual OnUIGet, OnUse and Sync let a subclass built by ItemModule replace the
 * default behaviour for its item type.
 */
using Auth;
using System;
using UnityEngine.SceneManagement;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;
using XPlugin.Security;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    /// <summary>
    /// 道具数据对象
    /// </summary>
    public class ItemData
    {
        public int ID;
        public int ItemID;
        public ItemType ItemType;
        public cint InitAmount;
        public cint MaxAmount;
        public int DPrice;
        public string Name;

        public BagItemInfo MyInfo
        {
            get
            {
                return Client.Ins.Bag[ID];
            }
        }

        /// <summary>
        /// With no bag entry, gold reports its table InitAmount and every other type reports 0.
        /// </summary>
        public cint NowAmount
        {
            get
            {
                BagItemInfo mBagItemInfo = MyInfo;
                if (mBagItemInfo != null)
                {
                    return mBagItemInfo.Amount;
                }
                else if (ItemType == ItemType.Gold)
                {
                    return InitAmount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool ChangeAmount(int delta)
        {
            BagItemInfo mBagItemInfo = MyInfo;
            if (mBagItemInfo == null)
            {
                mBagItemInfo = Client.Ins.Bag.AcquireItemInfo(ID);
            }
            return mBagItemInfo.ChangeAmount(delta);
        }

        /// <summary>
        /// Adds amount as a delta rather than setting it. A missing entry is created only for a
        /// positive amount, so Sync(0) or Sync(-3) on an unowned item does nothing.
        /// </summary>
        public virtual void Sync(int amount)
        {
            BagItemInfo mBagItemInfo = MyInfo;
            //仅拥有时更新
            if (mBagItemInfo == null)
            {
                if (amount <= 0)
                    return;
                mBagItemInfo = Client.Ins.Bag.AcquireItemInfo(ID);
            }
            mBagItemInfo.ChangeAmount(amount);
        }

        public virtual void OnUIGet(RewardItemInfo info)
        {

        }

        /// <summary>
        /// The default reports failure without changing any amount.
        /// </summary>
        public virtual void OnUse(int amount, object[] args = null, Action<bool> onDone = null)
        {
            onDone?.Invoke(false);
        }

        public ItemData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            ItemID = reader["ItemID"].AsInt();
            ItemType = reader["ItemType"].AsEnum<ItemType>();
            InitAmount = reader["InitAmount"].AsInt();
            MaxAmount = reader["MaxAmount"].AsInt();
            DPrice = reader["DPrice"].AsInt();
            Name = reader["Name"].AsString();
        }

        public string GetLocalizedName()
        {
            // The localization key uses ItemID, not the table ID: ItemID 12 gives ITEM_12.
            return LocalizedUtil.T("ITEM_" + ItemID);
        }
    }
}
