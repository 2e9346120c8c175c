/*
 * Keeps item counts for the secondary bag in an observable dictionary keyed by item ID, plus a
 * list of item IDs ever obtained. AddItem(int, int) is the central path for gains and losses: it
 * flags first-time items, changes the amount, saves, and notifies the task, island story,
 * item-change event, sprite map and prop list. InitData seeds an entry for each SubItem record.
 * InitJson or InitProtobuf then apply a one-time starting bag from the Land2InitBag setting,
 * followed by the saved counts. Saving leaves out prop-type items and items with no amount.
 */
using System;
using System.Collections.Generic;
using XUI;
using Auth;
using Google.Protobuf;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;

namespace GameClient
{
    public class SubBagModule : BaseModule
    {
        /// <summary>
        /// Whether the starting bag has been applied; it is saved so the starting items are granted
        /// only once.
        /// </summary>
        private bool Init = false;
        public ObservableDictionary<int, SubBagInfo> itemList = new ObservableDictionary<int, SubBagInfo>(ObserveType.SubBag);
        /// <summary>
        /// IDs in order of first gain; AddItem scans it linearly, and it is saved with the bag.
        /// </summary>
        public List<int> historyItemGet = new List<int>();

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public SubBagInfo this[int itemID]
        {
            get
            {
                SubBagInfo ret = null;
                itemList.TryGetValue(itemID, out ret);
                return ret;
            }
        }

        /// <summary>
        /// Copies all values into a new list and then removes other currencies, so the dictionary
        /// itself is unchanged.
        /// </summary>
        public List<SubItemInfo> GetItems(SubCurrency itemType)
        {
            List<SubItemInfo> ret = new List<SubItemInfo>(itemList.Values);
            ret.RemoveAll(el => el.Data.Currency != itemType);
            return ret;
        }

        /// <summary>
        /// Unlike GetItems, this also drops entries whose amount is zero or below.
        /// </summary>
        public List<SubItemInfo> GetItemsByItemType(SubItemType type)
        {
            return new List<SubItemInfo>(itemList.Values).FindAll(item => item.Data.SubItemType == type && item.Amount > 0);
        }
        /// <summary>
        /// Resolves the currency to its item and changes the amount directly, skipping the history,
        /// save and notifications done by the ID overload.
        /// </summary>
        public void AddItem(SubCurrency itemType, int amount = 1)
        {
            AcquireItemInfo(itemType).ChangeAmount(amount);
        }
        /// <summary>
        /// amount may be negative, as ConsumeItem passes.
        /// </summary>
        public void AddItem(int itemID, int amount = 1)
        {
            SubBagInfo subBagInfo = null;
            itemList.TryGetValue(itemID, out subBagInfo);
            if (subBagInfo == null)
            {
                subBagInfo = AcquireItemInfo(itemID);
            }
            // An item counts as a first gain only when its amount is 0 and its ID is not yet in
            // history. Example: gaining item 5 for the first time adds 5 to history and sets
            // redHot. After it is spent to 0, gaining it again finds 5 in history and leaves
            // redHot unset.
            if (subBagInfo.Amount == 0)
            {
                bool isExist = false;
                for (int i = 0; i < historyItemGet.Count; i++)
                {
                    if (historyItemGet[i] == subBagInfo.Data.Id)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    Debug.Log("新增物品:" + subBagInfo.Data.Name);
                    historyItemGet.Add(subBagInfo.Data.Id);
                    subBagInfo.redHot = true;
                }
            }

            subBagInfo.ChangeAmount(amount);
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubBag);
            Client.Ins.SubTask.TriggerCurTask(ESubTargetType.GetItem, itemID, amount);

            // The save and the task trigger above run for losses too; the story, item-change event
            // and sprite map unlock run only for gains.
            if (amount > 0)
            {
                Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.getItem, itemID);
                SubIslandModule.itemChangeEvent.Trigger(itemID, amount);

                Client.Ins.SpriteMap.UnlockBook(itemID);
            }
            // Runs on every change, positive or negative.
            Client.Ins.SubIsland.AddPropList(subBagInfo.Data);
        }
        public void AddItem(List<SubItemAmount> list)
        {
            foreach (var el in list)
            {
                AddItem(el.ItemId, el.Amount);
            }
        }


        /// <summary>
        /// The parameter hides the itemList field, so this loop only calls Sync on each reward's
        /// own Data and never touches the bag dictionary. A null or empty list returns at once.
        /// </summary>
        public void ApplyItemAmount(List<RewardItemInfo> itemList)
        {
            if (itemList == null || itemList.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Data.Sync(itemList[i].Amount);
            }
        }

        /// <summary>
        /// Drops the entry along with its amount and redHot state; historyItemGet keeps the ID.
        /// </summary>
        public void RemoveItem(int itemID)
        {
            itemList.Remove(itemID);
        }

        /// <summary>
        /// Adds an entry with NowAmount for each SubItem record not already present; existing
        /// entries keep their amounts, and json is not read.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            foreach (var item in Client.Ins.SubItem.SubItemDatas)
            {
                if (!itemList.ContainsKey(item.Value.Id))
                {
                    SubBagInfo info = new SubBagInfo(item.Value.Id, item.Value.NowAmount);
                    itemList.Add(item.Value.Id, info);
                }
            }
            cb?.Invoke();
        }

        #region IModule
        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public EDataType GetDataType()
        {
            return EDataType.SubIslandRim;
        }

        public string ToJsonKey()
        {
            return "SubBag";
        }

        /// <summary>
        /// Returns null when SubItem has no item of this currency.
        /// </summary>
        public SubBagInfo AcquireItemInfo(SubCurrency itemType)
        {
            SubItemData itemData = Client.Ins.SubItem.FindItemByType(itemType);
            if (itemData == null)
                return null;
            return AcquireItemInfo(itemData.Id);
        }

        /// <summary>
        /// Creates and registers a missing entry under info.Data.Id, and returns null without
        /// registering when the ID has no item data.
        /// </summary>
        public SubBagInfo AcquireItemInfo(int itemID)
        {
            SubBagInfo info = this[itemID];
            if (info == null)
            {
                info = new SubBagInfo(itemID);
                if (info.Data == null)
                    return null;
                itemList.Add(info.Data.Id, info);
            }

            return info;
        }
        internal IEnumerable<SubItemInfo> GetEnumerator()
        {
            return itemList.Values;
        }

        //JSON解析
        public void InitJson(JObject json)
        {
            // If Land2InitBag is absent, Init stays false and the next load tries the starting bag
            // again.
            Init = json["Init"].OptBool(false);
            if (!Init)
            {
                if (Client.Ins.SubIsland.SpecialValueDic.ContainsKey("Land2InitBag"))
                {
                    Init = true;
                    string initBag = Client.Ins.SubIsland.SpecialValueDic["Land2InitBag"];

                    // Land2InitBag holds id,amount pairs joined by '|'. For example, "101,3|102,1"
                    // sets item 101 to 3 and item 102 to 1. Pieces with fewer than two comma
                    // fields are skipped, and non-numeric fields throw.
                    foreach (string item in initBag.Split("|"))
                    {
                        string[] element = item.Split(",");
                        if (element.Length >= 2)
                        {
                            int ItemID = int.Parse(element[0]);
                            int Amount = int.Parse(element[1]);

                            SubBagInfo info = this[ItemID];
                            if (info == null)
                            {
                                info = new SubBagInfo(ItemID, Amount);
                                if (info.Data != null)
                                {
                                    itemList.Add(info.Data.Id, info);
                                }
                                else
                                {
                                    Debug.LogError("Can not find item with ID: " + ItemID);
                                }
                            }
                            else
                            {
                                // An existing entry is overwritten with the starting amount, not
                                // added to.
                                info.SetAmount(Amount);
                            }
                        }
                    }
                }
            }

            // Saved counts are applied after the starting bag, so they win for the same IDs.
            // Unknown IDs are dropped here without logging.
            foreach (var item in json["items"].OptObject())
            {
                int ItemID = Convert.ToInt32(item.Name);
                int Amount = item["Amount"].OptInt(0);

                SubBagInfo info = this[ItemID];
                if (info == null)
                {
                    info = new SubBagInfo(ItemID, Amount);
                    if (info.Data != null)
                        itemList.Add(info.Data.Id, info);
                }
                else
                {
                    info.SetAmount(Amount);
                }
            }
            // IDs are appended to whatever history already holds.
            foreach (var item in json["historyGet"].OptArray())
            {
                historyItemGet.Add(item.OptInt(0));
            }
        }

        // protobuf解析
        public void InitProtobuf(ByteString msg)
        {
            PbSubBag pbInfo = new PbSubBag();
            if (msg != null)
                pbInfo.MergeFrom(msg);

            // Unlike InitJson, this applies the starting bag whenever Init is false, and it
            // requires the Land2InitBag key to exist, because the indexer throws
            // KeyNotFoundException otherwise.
            Init = pbInfo.Init;
            if (!Init)
            {
                Init = true;
                string initBag = Client.Ins.SubIsland.SpecialValueDic["Land2InitBag"];
                foreach (string item in initBag.Split("|"))
                {
                    string[] element = item.Split(",");
                    if (element.Length >= 2)
                    {
                        int ItemID = int.Parse(element[0]);
                        int Amount = int.Parse(element[1]);
                        SubBagInfo info = this[ItemID];
                        if (info == null)
                        {
                            info = new SubBagInfo(ItemID, Amount);
                            if (info.Data != null)
                                itemList.Add(info.Data.Id, info);
                        }
                        else
                        {
                            info.SetAmount(Amount);
                        }
                    }
                }
            }

            // As in InitJson, saved counts overwrite starting amounts for the same IDs.
            if (pbInfo.Infos != null)
            {
                foreach (var item in pbInfo.Infos)
                {
                    int ItemID = Convert.ToInt32(item.Key);
                    int Amount = item.Value.Amount;

                    SubBagInfo info = this[ItemID];
                    if (info == null)
                    {
                        info = new SubBagInfo(ItemID, Amount);
                        if (info.Data != null)
                            itemList.Add(info.Data.Id, info);
                    }
                    else
                    {
                        info.SetAmount(Amount);
                    }
                }
            }

            if (pbInfo.HistoryGet != null)
            {
                foreach (var item in pbInfo.HistoryGet)
                {
                    historyItemGet.Add(item);
                }
            }
        }

        //JSON包装
        public JObject ToJsonValue()
        {
            JObject ret = new JObject();
            JObject infos = new JObject();
            JArray history = new JArray();
            foreach (var it in itemList.Values)
            {
                // An entry is saved when either its data's NowAmount or its bag amount is
                // positive, and it is not a prop; props are never saved.
                if ((it.Data.NowAmount > 0 || it.Amount > 0) && !ItemIsProp(it.Data))
                {
                    infos.Add(it.Data.Id.ToString(), it.ToJson());
                }
            }
            for (int i = 0; i < historyItemGet.Count; i++)
            {
                history.Add(historyItemGet[i]);
            }
            ret["Init"] = Init;
            ret["items"] = infos;
            ret["historyGet"] = history;
            return ret;
        }

        //Protobuf包装
        public IMessage ToProtobuf()
        {
            // Uses the same filter as ToJsonValue, so the JSON and protobuf saves hold the same
            // items.
            Auth.PbSubBag pbInfo = new PbSubBag();
            pbInfo.Init = Init;
            foreach (var it in itemList.Values)
            {
                if ((it.Data.NowAmount > 0 || it.Amount > 0) && !ItemIsProp(it.Data))
                {
                    pbInfo.Infos.Add(it.Data.Id.ToString(), it.ToProtobuf());
                }
            }
            for (int i = 0; i < historyItemGet.Count; i++)
            {
                pbInfo.HistoryGet.Add(historyItemGet[i]);
            }
            return pbInfo;
        }

        public void Clear()
        {
        }
        #endregion

        /// <summary>
        /// Prop-type items are the ones left out of saves and listed by GetSubBagPropList.
        /// </summary>
        private bool ItemIsProp(SubItemData data)
        {
            return data.SubItemType == SubItemType.Prop;
        }

        /// <summary>
        /// A missing entry fails the check, and an empty list returns true. Each entry is checked
        /// alone, so two entries for one item are each compared with the full count rather than
        /// with their sum.
        /// </summary>
        public bool HasEnoughSubMeterial(List<SubItemAmount> list)
        {
            foreach (var el in list)
            {
                var item = this[el.ItemId];
                if (item == null || item.Amount < el.Amount)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns 0 for an ID with no entry.
        /// </summary>
        public int GetSubitemCount(int id)
        {
            SubBagInfo subBag = this[id];
            if (subBag == null)
            {
                return 0;
            }
            return subBag.Amount;
        }
        /// <summary>
        /// Each amount goes through AddItem negated, so nothing here checks that the bag holds
        /// enough; HasEnoughSubMeterial does that check.
        /// </summary>
        public void ConsumeItem(List<SubItemAmount> list)
        {
            foreach (var el in list)
            {
                AddItem(el.ItemId, -el.Amount);
            }
        }
        public List<SubBagInfo> GetSubBagPropList()
        {
            List<SubBagInfo> ret = new List<SubBagInfo>();
            foreach (var el in itemList.Values)
            {
                if (ItemIsProp(el.Data))
                {
                    ret.Add(el);
                }
            }
            return ret;
        }
        /// <summary>
        /// IDs are collected first, and then Amount is set to 0 directly. Entries stay in the
        /// dictionary, and no save, history update or notification runs.
        /// </summary>
        public void ClearBagProp()
        {
            var items = GetSubBagPropList().ConvertAll(prop => prop.Data.Id);
            foreach (var el in items)
            {
                itemList[el].Amount = 0;
            }
        }

        /// <summary>
        /// An ID with no bag entry adds null to the result, so callers can receive null elements.
        /// </summary>
        public List<SubBagInfo> GetSatisfyItemList()
        {
            List<SubBagInfo> subBagInfos = new List<SubBagInfo>();

            var list = Client.Ins.SubItem.GetSatisfyItemIdList();

            foreach (var el in list)
            {
                var item = this[el];
                subBagInfos.Add(item);
            }

            return subBagInfos;


        }
    }
}
