/*
 * Keeps the player's bag as a map from item ID to BagItemInfo and routes item gains. Ordinary
 * items change their bag entry, while experience, stamina, sub-stamina and VIP experience go to
 * their own modules. InitData first seeds an entry for every item table row at its initial amount,
 * so the item table must already be loaded; InitJson or InitProtobuf then overwrite amounts from
 * saved data. ToJsonValue and ToProtobuf write bag entries back out and add the stamina,
 * experience and sub-stamina records from the other modules under those items' IDs.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Auth;
using Google.Protobuf;
using Spine;
using UnityEngine;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using Animation = Spine.Animation;
using System.Linq;
using Game;

namespace GameClient
{
    public class BagModule : BaseModule
    {
        public static readonly ClientEvent ItemAmountChange = new ClientEvent();

        protected ObservableDictionary<int, BagItemInfo> itemList = new ObservableDictionary<int, BagItemInfo>(ObserveType.Main_Bag);
        /// <summary>
        /// Returns null rather than throwing when the bag has no entry for the ID.
        /// </summary>
        public BagItemInfo this[int itemID]
        {
            get
            {
                BagItemInfo result = null;
                itemList.TryGetValue(itemID, out result);
                return result;
            }
        }

        public List<BagItemInfo> GetItems(ItemType itemType)
        {
            // Filters a copy of the values, so the caller may change the returned list without
            // touching the bag.
            List<BagItemInfo> result = new List<BagItemInfo>(itemList.Values);
            result.RemoveAll(i => i.Data.ItemType != itemType);//只保留Item在List中
            return result;
        }

        public void AddItem(ItemType itemType, int amount = 1)
        {
            // Picks the first table item of the given type through AcquireItemInfo, which creates
            // the bag entry when it is missing.
            var info = AcquireItemInfo(itemType);
            info.ChangeAmount(amount);
        }

        public void AddItem(int itemID, int amount = 1)
        {
            // An ID missing from the item table is logged and nothing is stored.
            ItemData data = Client.Ins.Item[itemID];
            if(null == data)
            {
                Debug.LogError(string.Format("Item is {0} not exist", itemID));
                return;
            }
            // The listed types are stored in the bag. Exp, stamina, sub-stamina and VIP exp
            // go to their own modules. Any other type falls to default and is stored in the bag.
            switch (data.ItemType)
            {
                case ItemType.Gold:
                case ItemType.Diamond:
                case ItemType.CurrencyKey:
                case ItemType.Candy:
                case ItemType.Wheat:
                case ItemType.Strawberry:
                case ItemType.Corn:
                case ItemType.Tomato:
                case ItemType.DecoratePoint:
                case ItemType.Wood:
                case ItemType.Stone:
                    // Get-or-create, as AcquireItemInfo does. The amount goes through
                    // ChangeAmount, so a negative amount larger than the held count is refused and
                    // leaves the entry unchanged.
                    BagItemInfo itemInfo = null;
                    itemList.TryGetValue(itemID, out itemInfo);
                    if (null == itemInfo)
                    {
                        itemInfo = AcquireItemInfo(itemID);
                    }
                    itemInfo.ChangeAmount(amount);
                    break;
                case ItemType.Exp:
                    Client.Ins.Experience.AddExpFly(amount);
                    break;
                case ItemType.Stamina:
                    Client.Ins.Player.AddEnergyFly(amount);
                    break;
                case ItemType.SubStamina:
                    Client.Ins.SubPlayer.AddEnergy(amount);
                    break;
                case ItemType.VIPExp:
                    Client.Ins.VIP.AddExp(amount);
                    break;
                default:
                    AcquireItemInfo(itemID).ChangeAmount(amount);
                    break;
            }
        }
        /// <summary>
        /// 更新资产数量（设置奖励领取时）
        /// </summary>
        /// <param name="itemList"></param>
        public void ApplyItemAmount(List<RewardItemInfo> itemList)
        {
            // Null or empty lists do nothing. Each reward goes to its own ItemData.Sync, which
            // adds the amount as a delta and creates a missing entry only for a positive amount.
            // The parameter hides the bag field of the same name.
            if(null == itemList || itemList.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Data.Sync(itemList[i].Amount);
            }
        }

        public void RemoveItem(int itemID)
        {
            itemList.Remove(itemID);
        }

        #region implement IModule
        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // Reads the item module's table, so that module's InitData must run first. IDs already
            // present are kept, so a second call adds only new rows.
            foreach (KeyValuePair<int, ItemData> p in Client.Ins.Item.itemList)
            {
                if (!itemList.ContainsKey(p.Value.ID))
                {
                    // The constructor assigns InitAmount without the MaxAmount clamp that
                    // SetAmount applies.
                    BagItemInfo info = new BagItemInfo(p.Value.ID, p.Value.InitAmount);
                    itemList.Add(p.Value.ID, info);
                }
            }
            if(null != cb)
            {
                cb();
            }
        }

        public void InitJson(JObject json)
        {
            bool isStrengthInit = false;
            // Saved keys are item IDs written as text.
            List<JToken> list = json.ToList();
            // The entry whose key parses to 5 is moved to the front so it is applied before all
            // others. Every key must be numeric, since int.Parse throws otherwise.
            JToken strengthInfo = list.Find(it => int.Parse(it.Name) == 5);
            if (strengthInfo != null)
            {
                list.Remove(strengthInfo);
                list.Insert(0, strengthInfo);
            }
            foreach (JToken token in list)
            {
                int itemID = Convert.ToInt32(token.Name);
                ItemData item = Client.Ins.Item[itemID];
                if (item != null)
                {
                    // Every saved entry must carry an Amount field.
                    int amount = token["Amount"].AsInt();
                    switch (item.ItemType)
                    {
                        case ItemType.Gold:
                        case ItemType.Diamond:
                        case ItemType.CurrencyKey:
                        case ItemType.Candy:
                        case ItemType.Wheat:
                        case ItemType.Strawberry:
                        case ItemType.Corn:
                        case ItemType.Tomato:
                        case ItemType.DecoratePoint:
                        case ItemType.Wood:
                        case ItemType.Stone:
                        case ItemType.DrawCardTicket:
                            // The entry seeded by InitData is reused, and a new one is added only
                            // for IDs the seeding missed. SetAmount then clamps the saved value,
                            // so a saved 120 with MaxAmount 99 becomes 99.
                            BagItemInfo itemInfo = this[itemID];
                            if (null == itemInfo)
                            {
                                itemInfo = new BagItemInfo(itemID, amount);
                                itemList.Add(itemInfo.Data.ID, itemInfo);
                            }
                            itemInfo.SetAmount(amount);
                            break;
                        case ItemType.Exp:
                            // Add is optional and defaults to 0.
                            int add = token["Add"].OptInt(0);
                            Client.Ins.Experience.InitExp(amount, add);
                            break;
                        case ItemType.Stamina:
                            // Records that stamina came from the save, so the fallback after the
                            // loop is skipped.
                            isStrengthInit = true;
                            long time = token["Time"].OptLong(0);
                            Client.Ins.Player.InitStrength(amount, time);
                            break;
                        case ItemType.SubStamina:
                            long time2 = token["Time"].OptLong(0);
                            // A fresh SubMeInfo replaces any earlier one each time this entry is
                            // seen.
                            Client.Ins.SubPlayer.Me = new SubMeInfo();
                            Client.Ins.SubPlayer.Me.InitData(amount, time2);
                            break;
                        // Handled the same way as the listed bag types.
                        default:
                            BagItemInfo itemInfo1 = this[itemID];
                            if (null == itemInfo1)
                            {
                                itemInfo1 = new BagItemInfo(itemID, amount);
                                itemList.Add(itemInfo1.Data.ID, itemInfo1);
                            }
                            itemInfo1.SetAmount(amount);
                            break;
                    }
                }
                else
                    Debug.LogError("Can not find item with ID: " + itemID);
            }

            // After the loop, sub-player data exists even when the save had no sub-stamina entry.
            // Stamina gets InitStrength(-1, 0) when the save had none.
            SubPlayerModule subPlayer = Client.Ins.SubPlayer;
            if (subPlayer.Me == null)
                subPlayer.Me = new SubMeInfo();
            if (!isStrengthInit)
                Client.Ins.Player.InitStrength(-1, 0);
            // Runs after experience has been restored from the save; below level 8 the
            // fruit-collect switch is forced off.
            if (Client.Ins.Experience.NowLevel < 8)
                Client.Ins.Game.SwitchFruitCollect = false;
        }

        /// <summary>
        /// Mirrors InitJson for the binary save, whose map keys are also item IDs written as
        /// strings.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            PbBag obj = new PbBag();

            // A null message leaves an empty PbBag, so only the fallbacks after the loop take
            // effect.
            if(msg != null)
                obj.MergeFrom(msg);
            bool isStrengthInit = false;
            if (obj.Infos != null)
            {
                List<string> infosList = obj.Infos.Keys.ToList();
                // Same reordering as InitJson: key 5 is applied first.
                string strengthInfo = infosList.Find(it => int.Parse(it) == 5);
                if(strengthInfo != null )
                {
                    infosList.Remove(strengthInfo);
                    infosList.Insert(0, strengthInfo);
                }


                foreach (string token in infosList)
                {
                    PbBagInfo entry = obj.Infos[token];
                    int itemID = Convert.ToInt32(token);
                    ItemData item = Client.Ins.Item[itemID];
                    if (item != null)
                    {
                        // The protobuf amount is cast to int before use.
                        int amount = (int)entry.Amount;
                        switch (item.ItemType)
                        {
                            case ItemType.Gold:
                            case ItemType.Diamond:
                            case ItemType.CurrencyKey:
                            case ItemType.Candy:
                            case ItemType.Wheat:
                            case ItemType.Strawberry:
                            case ItemType.Corn:
                            case ItemType.Tomato:
                            case ItemType.DecoratePoint:
                            case ItemType.Wood:
                            case ItemType.Stone:
                            case ItemType.DrawCardTicket:
                                BagItemInfo itemInfo = this[itemID];
                                if (null == itemInfo)
                                {
                                    itemInfo = new BagItemInfo(itemID, amount);
                                    itemList.Add(itemInfo.Data.ID, itemInfo);
                                }
                                itemInfo.SetAmount(amount);
                                break;
                            case ItemType.Exp:
                                int add = entry.Add;
                                Client.Ins.Experience.InitExp(amount, add);
                                break;
                            case ItemType.Stamina:
                                isStrengthInit = true;
                                long time = entry.Time;
                                Client.Ins.Player.InitStrength(amount, time);
                                break;
                            case ItemType.SubStamina:
                                long time2 = entry.Time;
                                Client.Ins.SubPlayer.Me = new SubMeInfo();
                                Client.Ins.SubPlayer.Me.InitData(amount, time2);
                                break;
                            default:
                                BagItemInfo itemInfo1 = this[itemID];
                                if (null == itemInfo1)
                                {
                                    itemInfo1 = new BagItemInfo(itemID, amount);
                                    itemList.Add(itemInfo1.Data.ID, itemInfo1);
                                }
                                itemInfo1.SetAmount(amount);
                                break;
                        }
                    }
                    else
                        Debug.LogError("Can not find item with ID: " + itemID);
                }
            }

            // Same fallbacks as InitJson.
            SubPlayerModule subPlayer = Client.Ins.SubPlayer;
            if (subPlayer.Me == null)
                subPlayer.Me = new SubMeInfo();
            if (!isStrengthInit)
                Client.Ins.Player.InitStrength(-1, 0);
            if (Client.Ins.Experience.NowLevel < 8)
                Client.Ins.Game.SwitchFruitCollect = false;
        }

        public void Ready()
        {
            //模块在data中全部初始化完成后调用
        }
      
        public void Destroy()
        {}


        public string ToJsonKey()
        {
            // Key for this module's JSON data.
            return "Bag";
        }

        public JObject ToJsonValue()
        {
            Client mClient = Client.Ins;
            JObject result = new JObject();
            // An entry is written only when its table InitAmount or current amount is positive. An
            // item with InitAmount 0 and amount 0 is left out, and InitData recreates it at 0 on
            // load.
            foreach (BagItemInfo info in itemList.Values)
            {
                if (info.Data.InitAmount > 0 || info.Amount > 0)
                {
                    result.Add(info.Data.ID.ToString(), info.ToJson());
                }
            }
            // Stamina, experience and sub-stamina are read from their modules and added under the
            // first table item of each type. The loaders dispatch these entries back to those
            // modules by type.
            ItemData item = mClient.Item.FindItemByType(ItemType.Stamina);
            result.Add(item.ID.ToString(), Client.Ins.Player.GetStrengthInfo());
            item = mClient.Item.FindItemByType(ItemType.Exp);
            result.Add(item.ID.ToString(), mClient.Experience.GetExpJson());
            item = mClient.Item.FindItemByType(ItemType.SubStamina);
            // Relies on SubPlayer.Me, which both loaders create when the save lacked it.
            result.Add(item.ID.ToString(), Client.Ins.SubPlayer.Me.ToJson());
            return result;
        }
        public IMessage ToProtobuf()
        {
            Client mClient = Client.Ins;
            // Applies the same filter and extra entries as ToJsonValue, built as a string-keyed
            // map for PbBag.Infos.
            Dictionary<string, PbBagInfo> itemInfo = new Dictionary<string, PbBagInfo>();
            foreach (BagItemInfo info in itemList.Values)
            {
                if (info.Data.InitAmount > 0 || info.Amount > 0)
                {
                    itemInfo.Add(info.Data.ID.ToString(), info.ToProtobuf());
                }
            }
            ItemData item = mClient.Item.FindItemByType(ItemType.Stamina);
            itemInfo.Add(item.ID.ToString(), Client.Ins.Player.GetStrengthProtobuf());
            item = mClient.Item.FindItemByType(ItemType.Exp);
            itemInfo.Add(item.ID.ToString(), mClient.Experience.GetExpProtobuf());
            item = mClient.Item.FindItemByType(ItemType.SubStamina);
            itemInfo.Add(item.ID.ToString(), Client.Ins.SubPlayer.Me.ToProtobuf());
            PbBag result = new PbBag
            {
                Infos = { itemInfo }
            };
            return result;
        }

        public void Clear()
        {}
        #endregion


        /// <summary>
        /// Returns null when no table item has the type; otherwise returns the entry for the first
        /// match.
        /// </summary>
        public BagItemInfo AcquireItemInfo(ItemType itemType)
        {
            ItemData itemData = Client.Ins.Item.FindItemByType(itemType);
            if(null == itemData)
            {
                return null;
            }
            return AcquireItemInfo(itemData.ID);
        }

        public BagItemInfo AcquireItemInfo(int itemID)
        {
            // Get-or-create: a new entry starts at the table InitAmount. If the ID has no table
            // row, the new object is dropped, an error is logged and null is returned.
            BagItemInfo info = this[itemID];
            if (null == info)
            {
                info = new BagItemInfo(itemID);
                if (null == info.Data)
                {
                    Debug.LogError("Item " + itemID + " not exist !");
                    return null;
                }
                itemList.Add(info.Data.ID, info);
            }
            return info;
        }


        /// <summary>
        /// Returns the values collection for use in foreach, not an enumerator object.
        /// </summary>
        internal IEnumerable<BagItemInfo> GetEnumerator()
        {
            return itemList.Values;
        }

        //道具消耗货币购买
        public bool BuyProp(ItemType propType, int count)
        {
            // The cost is charged once per call, whatever the count, and gold is taken first. If
            // gold would fall below zero, ChangeAmount refuses, nothing changes and false is
            // returned. For example, 100 gold and a cost of 90 leave 10 gold, then count is added
            // to the prop.
            int cost = Client.Ins.Item.GetBuyPropCost(propType);
            BagItemInfo goldItemInfo = AcquireItemInfo(ItemType.Gold);
            if(!goldItemInfo.ChangeAmount(-cost))
            {
                return false;
            }
            BagItemInfo propItemInfo = AcquireItemInfo(propType);
            propItemInfo.ChangeAmount(count);
            return true;
        }
    }
}
