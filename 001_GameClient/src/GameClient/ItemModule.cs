/*
 * Loads the item table into ItemData objects keyed by ID and answers lookups by ID, by type and by
 * ItemID. Each row may be built as a subclass found by reflection from its type's numeric value.
 * The module saves nothing of its own. It also changes a dragged item's sprite through shader
 * properties during a fast-worker drag over an unfinished build.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Auth;
using UnityEngine;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using Coffee.UIExtensions;
using Game;
using System.Linq;


namespace GameClient
{
    public class ItemModule : BaseModule
    {
        /// <summary>
        /// Filled once by InitData; BagModule.InitData seeds the bag from it.
        /// </summary>
        public Dictionary<int, ItemData> itemList = new Dictionary<int, ItemData>();

        public ItemData this[int itemID]
        {
            get
            {
                ItemData result = null;
                itemList.TryGetValue(itemID, out result);
                return result;
            }
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order, or null if no row has the type.
        /// </summary>
        public ItemData FindItemByType(ItemType itemType)
        {
            foreach (ItemData data in itemList.Values)
            {
                if (data.ItemType == itemType)
                    return data;
            }
            return null;
        }

        public List<ItemData> GetItems(ItemType itemType)
        {
            List<ItemData> result = new List<ItemData>(itemList.Values);
            result.RemoveAll(i => i.ItemType != itemType);
            return result;
        }

        #region implement IModule
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            JsonLiteDB.TableReader reader = db["Item"].GetReader();
            while (reader.Read())
            {
                ItemData item = CreateItemData(reader["ItemType"].AsEnum<ItemType>(), reader);
                // Dictionary.Add throws on a duplicate ID, so table IDs must be unique.
                itemList.Add(item.ID, item);
            }
            if(null != cb)
            {
                cb();
            }
        }

        public void InitJson(JObject json)
        {
            
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
            
        }

        public void Ready()
        {
            //模块在data中全部初始化完成后调用
        }
      
        public void Destroy()
        {}


        /// <summary>
        /// An empty key, a null value and a null message mean this module writes no save data.
        /// </summary>
        public string ToJsonKey()
        {
            return "";
        }

        public JObject ToJsonValue()
        {
            return null;
        }
        public Google.Protobuf.IMessage ToProtobuf()
        {
            return null;
        }
      

        public void Clear()
        {}
        #endregion

        internal IEnumerable<ItemData> GetEnumerator()
        {
            return itemList.Values;
        }


        private static ItemData CreateItemData(ItemType itemType, JsonLiteDB.TableReader reader)
        {
            Type tSelf = typeof(ItemModule);
            // The class name is the namespace plus the type's numeric value, so a value of 12
            // gives GameClient.12. When the assembly has no such type, a plain ItemData is made;
            // otherwise that type's constructor taking a TableReader is invoked.
            string className = tSelf.Namespace + "." + (int)itemType;
            Type tItem = tSelf.Assembly.GetType(className);
            if (null == tItem)
            {
                return new ItemData(reader);
            }
            else
            {
                var constructor = tItem.GetConstructor(new Type[] { typeof(JsonLiteDB.TableReader) });
                return constructor.Invoke(new object[] { reader }) as ItemData;
            }
        }

        public int GetBuyPropCost(ItemType type)
        {
            // Returns a fixed cost of 90 for every type.
            return 90;
        }

        public void OnDragItemHighlightsEvent(MergeForestItemType type, Game.Item item, bool isBegin)
        {
            // Only a fast-worker drag over a buildable item whose build is unfinished and whose
            // grid cell is not blocked changes the sprite. isBegin chooses which set of values is
            // written.
            if (type == MergeForestItemType.FastWorker && item.goods.isBuildable && !item.goods.goodsInfo.IsBuildFinish && !item.gameItemInfo.CurrentGridItem.IsBlock)
            {
                ItemHighlights(item._spriteRenderer, isBegin);
            }
        }
           public void ItemHighlights(SpriteRenderer spriteRenderer,bool isBegin)
        {
            // The renderer's current block is read first, so properties not set here keep their
            // values. Begin writes full channel weights, zero saturation and a 0.4 flash; the
            // other branch writes its own fixed values and a flash of 0.
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            if (isBegin) 
            {
                spriteRenderer.GetPropertyBlock(mpb);
                //灰度化
                mpb.SetFloat("_RInt", 1);
                mpb.SetFloat("_GInt", 1);
                mpb.SetFloat("_BInt", 1);
                mpb.SetFloat("_AlphaInt", 1);
                mpb.SetFloat("_Brightness", 1.2f);
                mpb.SetFloat("_Saturation", 0);
                mpb.SetFloat("_Flash", 0.4f);
                spriteRenderer.SetPropertyBlock(mpb);
            }
            else
            {
                spriteRenderer.GetPropertyBlock(mpb);
                mpb.SetFloat("_RInt", 0.2125f);
                mpb.SetFloat("_GInt", 0.3f);
                mpb.SetFloat("_BInt", 0.0721f);
                mpb.SetFloat("_AlphaInt", 0.8f);
                mpb.SetFloat("_Brightness", 1.7f);
                mpb.SetFloat("_Saturation", 1);
                mpb.SetFloat("_Flash", 0);
                spriteRenderer.SetPropertyBlock(mpb);
            }
        }
        /// <summary>
        /// 将道具ID列表转换为对应的货币列表
        /// </summary>
        /// <returns></returns>
        public List<int> GetItemToCurrencyIdList(List<int> list)
        {
            // Matches on ItemID, not ID, and returns the table IDs of all matches. An empty input
            // gives an empty list, and one ItemID can give several IDs.
            return itemList.Values.Where(data => list.Contains(data.ItemID)).Select(data => data.ID).ToList();
        }
    }
}
