/*
 * Loads every row of the Land2Item table into an ID-keyed dictionary of SubItemData and collects
 * each row's UnlockTaskIdForExShop into a set, then answers lookups over that dictionary by ID,
 * currency, stage, satisfaction points and unlock ID. InitData must run before any lookup, since
 * every query reads SubItemDatas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Collections;
using UnityEngine;
using XPlugin;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.SubItem
{
    public class SubItemModule : BaseModule
    {
        public Dictionary<int, SubItemData> SubItemDatas = new Dictionary<int, SubItemData>();
        public HashSet<int> UnlockIds = new HashSet<int>();

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Land2Item"].GetReader();
            while (reader.Read())
            {
                var data = new SubItemData(reader);
                // Dictionary.Add throws on a repeated ItemID, so the table must hold unique IDs;
                // the set stores each unlock ID once, including 0 if any item has it.
                SubItemDatas.Add(data.Id, data);
                
                // 记录所有可能的解锁ID，刷新数据的时候直接取这里的值，否则需要遍历所有道具判断一次
                UnlockIds.Add(data.UnlockTaskIdForExShop);
            }
            cb?.Invoke();
        }

        public SubItemData this[int id]
        {
            get
            {
                // TryGetValue leaves data null for an unknown ID, so callers get null instead of
                // an exception.
                SubItemDatas.TryGetValue(id, out var data);
                return data;
            }
        }
        
        public SubItemData FindItemByType(SubCurrency itemType)
        {
            foreach (var data in SubItemDatas.Values)
            {
                // Returns the first match in dictionary enumeration order, so only one item per
                // currency is reachable here; null when none matches.
                if (data.Currency == itemType)
                    return data;
            }

            return null;
        }

        public List<SubItemData> GetItemListByStage(int stage)
        {
            var list = new List<SubItemData>();
            foreach (var data in SubItemDatas.Values)
            {
                // An item is added once if its FromMap contains the stage; an empty list means no
                // item belongs to that stage.
                if (data.FromMap.Contains(stage))
                    list.Add(data);
            }

            return list;
        }
        
        public List<int> GetSatisfyItemIdList()
        {
            List<int> idList = new List<int>();
            foreach (var data in SubItemDatas.Values)
            {
                // Only items with a positive SatisfactionPoint qualify; zero or negative values
                // are skipped.
                if (data.SatisfactionPoint > 0)
                {
                    idList.Add(data.Id);
                }
            }

            return idList;
        }

        /// <summary>
        /// 根据ExShop属性uid重置时需要寻找对应的道具，传进来的unlockId必须大于0
        /// </summary>
        public List<SubItemData> GetItemsByUnlockId(int unlockId)
        {
            // Scans every item on each call; an unlockId of 0 would match all items whose
            // UnlockTaskIdForExShop is 0.
            return SubItemDatas.Values.ToList().FindAll(it => it.UnlockTaskIdForExShop == unlockId);
        }
        
        #region 常规扩展
        
        public void Ready()
        {
            
        }

        public void Destroy()
        {
            
        }

        public void InitJson(JObject json)
        {
            
        }

        public void InitProtobuf(ByteString msg)
        {
            
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }
        
        #endregion
    }
}
