/*
 * Loads the Illustrate table into rows and an index from item ID to row. It keeps one
 * SpriteMapInfo per item ID for the unlocked and reward-claimed flags, restored from JSON or
 * protobuf and written back to both. Defaults are added only for rows already present, so InitData
 * has to run before InitJson or InitProtobuf. UnlockBook and RecivedReward change flags and fire
 * RefreshSpriteMapEvent. GetSpriteMapItemsState builds display state for every item in a row from
 * other client modules' ownership data, not from the stored flags.
 */
using System;
using System.Collections.Generic;
using Auth;
using Game;
using Google.Protobuf;
using UI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XUI;

namespace GameClient
{
    public class SpriteMapModule : BaseModule
    {
        /// <summary>
        /// Rows in table order, each listing several item IDs.
        /// </summary>
        public List<SpriteMapData> SpriteMapData = new List<SpriteMapData>();
        /// <summary>
        /// Add throws ArgumentException if any item ID appears twice across the table, so each ID
        /// may belong to only one row.
        /// </summary>
        public Dictionary<int, SpriteMapData> SpriteMapDataDic = new Dictionary<int, SpriteMapData>();
        /// <summary>
        /// Keyed by item ID, not by row.
        /// </summary>
        public Dictionary<int, SpriteMapInfo> SpriteMapInfos = new Dictionary<int, SpriteMapInfo>();
        /// <summary>
        /// Static, so a single event is shared by every module instance.
        /// </summary>
        public static readonly ClientEvent RefreshSpriteMapEvent = new ClientEvent();

        #region 状态初始化
        /// <summary>
        /// Reads every row and registers each of its item IDs in SpriteMapDataDic; the json
        /// argument is not read. cb runs only after the whole table is loaded.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            JsonLiteDB.TableReader reader = db["Illustrate"].GetReader();
            while (reader.Read())
            {
                SpriteMapData data = new SpriteMapData(reader);
                SpriteMapData.Add(data);
                for (int i = 0; i < data.ItemID.Count; i++)
                {
                    SpriteMapDataDic.Add(data.ItemID[i], data);
                }
            }
            cb?.Invoke();
        }
        public void InitJson(JObject json)
        {
            if (json != null)
            {
                // If the Infos value is missing or not an object, nothing is restored and only
                // defaults are created.
                JObject jitemInfos = json["Infos"].OptObject(null);
                if (jitemInfos != null)
                {
                    foreach (var item in jitemInfos)
                    {
                        // Saved keys are item IDs stored as strings. Because Add is used, this
                        // must run on an empty SpriteMapInfos; Clear does not empty it.
                        int key = int.Parse(item.Name);
                        SpriteMapInfos.Add(key, new SpriteMapInfo(item.OptObject()));
                    }
                }
            }
            // Every item ID in the table that has no saved entry gets one. Six hard-coded IDs
            // start unlocked, all others start locked, and none start with the reward claimed.
            foreach (var item in SpriteMapData)
            {
                List<int> itemIDs = item.ItemID;
                for (int i = 0; i < itemIDs.Count; i++)
                {
                    if (!SpriteMapInfos.ContainsKey(itemIDs[i]))
                    {
                        if (itemIDs[i] == 899900 || itemIDs[i] == 909912 || itemIDs[i] == 800001 || itemIDs[i] == 890000 || itemIDs[i] == 900012 || itemIDs[i] == 920008)
                        {
                            SpriteMapInfo info = new SpriteMapInfo(true, false);
                            SpriteMapInfos.Add(itemIDs[i], info);
                        }
                        else
                        {
                            SpriteMapInfo info = new SpriteMapInfo(false, false);
                            SpriteMapInfos.Add(itemIDs[i], info);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Protobuf counterpart of InitJson, with the same key parsing and default filling; a null
        /// msg leaves the message empty, so only defaults are created.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            PbSpriteMap pbInfo = new PbSpriteMap();
            if (msg != null)
                pbInfo.MergeFrom(msg);
            if (pbInfo.Infos != null)
            {
                foreach (var item in pbInfo.Infos)
                {
                    int key = int.Parse(item.Key);
                    SpriteMapInfos.Add(key, new SpriteMapInfo(item.Value));
                }
            }
            foreach (var item in SpriteMapData)
            {
                List<int> itemIDs = item.ItemID;
                for (int i = 0; i < itemIDs.Count; i++)
                {
                    if (!SpriteMapInfos.ContainsKey(itemIDs[i]))
                    {
                        if (itemIDs[i] == 899900 || itemIDs[i] == 909912 || itemIDs[i] == 800001 || itemIDs[i] == 890000 || itemIDs[i] == 900012 || itemIDs[i] == 920008)
                        {
                            SpriteMapInfo info = new SpriteMapInfo(true, false);
                            SpriteMapInfos.Add(itemIDs[i], info);
                        }
                        else
                        {
                            SpriteMapInfo info = new SpriteMapInfo(false, false);
                            SpriteMapInfos.Add(itemIDs[i], info);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// For five listed IDs, id is replaced by the SmallID of the TokenHumanData whose HumanID
        /// matches. With goods, the id is passed to MainDialog's FlyToSpriteMap; without goods, the
        /// entry is unlocked at once.
        /// </summary>
        public void RefreshSpriteMap(BaseGoods baseGoods, int id, SpriteMapUnLockItemsType type)
        {
            List<TokenHumanData> peopleList = Client.Ins.MergeForest.TokenHumanDatas;
            if (id == 899900 || id == 890100 || id == 890200 || id == 890300 || id == 890400)
            {
                for (int i = 0; i < peopleList.Count; i++)
                {
                    if (id == peopleList[i].HumanID)
                    {
                        id = peopleList[i].SmallID;
                    }
                }
            }
            if (baseGoods != null)
            {
                // If no MainDialog instance exists, the ?. skips the call and this method unlocks
                // nothing.
                SingleUiBehaviour<MainDialog>.Ins?.FlyToSpriteMap(baseGoods, id);
            }
            else
            {
                UnlockBook(id);
            }
        }

        /// <summary>
        /// IDs with no entry are ignored and the event is not fired. SubBagModule.AddItem calls
        /// this for every positive gain.
        /// </summary>
        public void UnlockBook(int id)
        {
            SpriteMapInfo data;
            SpriteMapInfos.TryGetValue(id, out data);
            if (data != null)
            {
                data.SetUnLock();
                RefreshSpriteMapEvent?.Trigger();
            }
        }

        /// <summary>
        /// Returns false only when the ID has no entry; it does not check whether the entry is
        /// unlocked or already claimed.
        /// </summary>
        public bool RecivedReward(int id)
        {
            SpriteMapInfo data;
            SpriteMapInfos.TryGetValue(id, out data);
            if (data != null)
            {
                data.GetReward();
                RefreshSpriteMapEvent?.Trigger();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the ID, after the remapping below, is in no row. Otherwise returns one
        /// state per distinct item ID of that row, keyed by ID.
        /// </summary>
        public Dictionary<int, SpriteMapItemState> GetSpriteMapItemsState(int itemID)
        {
            if (itemID == 890100)
            {//是掷出了多图标，找到掷出前的单图标
                itemID = 900112;
            }
            if (itemID == 890200)
            {
                itemID = 900212;
            }
            if (itemID == 890300)
            {
                itemID = 900312;
            }
            if (itemID == 890400)
            {
                itemID = 900412;
            }
            Dictionary<int, SpriteMapItemState> spriteMapItemState = new Dictionary<int, SpriteMapItemState>();
            SpriteMapData data;
            SpriteMapDataDic.TryGetValue(itemID, out data);
            if (data == null) return null;
            List<int> itemIDs = data.ItemID;
            List<int> marks = data.Mark;
            // For the two human tag types, state depends on position. Example: a row [a,b,c,d]
            // takes a and b from the book's owned goods, c from HumanOwned through GetHadPeoIndex,
            // and d from whether CategoryID is placed in a building. isLock is true when the item
            // counts as obtained.
            if ((SpriteMapTagType)Enum.ToObject(typeof(SpriteMapTagType), data.Tag) == SpriteMapTagType.NpcAndHuman
                || (SpriteMapTagType)Enum.ToObject(typeof(SpriteMapTagType), data.Tag) == SpriteMapTagType.HumanSprite)
            {
                for (int i = 0; i < itemIDs.Count; i++)
                {
                    // A repeated ID in a row keeps the state and mark of its first position.
                    if (!spriteMapItemState.ContainsKey(itemIDs[i]))
                    {
                        bool isLock = false;
                        if (i == itemIDs.Count - 1)
                        {//npc
                            isLock = Client.Ins.TerrainBuilding.IsCharacterPutIntoBuilding(data.CategoryID);
                        }
                        else if (i == itemIDs.Count - 2)
                        {//分身
                            int[] peoArr = Client.Ins.MergeForest.HumanOwned;
                            isLock = GetHadPeoIndex(peoArr).Contains(data.CategoryID);
                        }
                        else
                        {//精灵
                            isLock = Client.Ins.Book.HadGoodsItems.ContainsKey(itemIDs[i]);
                        }
                        // Mark must have at least as many entries as ItemID, or this indexing
                        // throws.
                        SpriteMapMarkType mark = (SpriteMapMarkType)Enum.ToObject(typeof(SpriteMapMarkType), marks[i]);
                        SpriteMapItemState state = new SpriteMapItemState(isLock, mark);
                        spriteMapItemState.Add(itemIDs[i], state);
                    }
                }
            }
            else
            {
                // All other tags check every item against the book's owned goods.
                for (int i = 0; i < itemIDs.Count; i++)
                {
                    if (!spriteMapItemState.ContainsKey(itemIDs[i]))
                    {
                        bool isLock = Client.Ins.Book.HadGoodsItems.ContainsKey(itemIDs[i]);
                        SpriteMapMarkType mark = (SpriteMapMarkType)Enum.ToObject(typeof(SpriteMapMarkType), marks[i]);
                        SpriteMapItemState state = new SpriteMapItemState(isLock, mark);
                        spriteMapItemState.Add(itemIDs[i], state);
                    }
                }
            }

            return spriteMapItemState;
        }

        /// <summary>
        /// Collects the indexes where peoArr is 1, then returns HumanID of TokenHumanDatas at
        /// each collected index after the first. For example, {1,0,1,1} gives indexes {0,2,3} and
        /// returns the HumanIDs at positions 2 and 3.
        /// </summary>
        private List<int> GetHadPeoIndex(int[] peoArr)
        {
            List<int> indexs = new List<int>();
            for (int i = 0; i < peoArr.Length; i++)
            {
                if (peoArr[i] == 1)
                {
                    indexs.Add(i);
                }
            }
            List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;
            List<int> data = new List<int>();
            for (int i = 1; i < indexs.Count; i++)
            {
                data.Add(tokenHumanDatas[indexs[i]].HumanID);
            }
            return data;
        }
        /// <summary>
        /// Returns true exactly when Book.HadGoodsItems holds a non-null entry for the ID;
        /// SpriteMapInfos is not consulted.
        /// </summary>
        public bool ItemIsLock(int itemID)
        {
            HadGoodsData goodsData;
            Client.Ins.Book.HadGoodsItems.TryGetValue(itemID, out goodsData);
            if (goodsData != null)
            {
                return true;
            }
            return false;
        }

        #region IModule
        public void Ready() { }
        public void Destroy() { }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public string ToJsonKey()
        {
            return "SpriteMap";
        }

        /// <summary>
        /// Writes every entry, untouched defaults included, under Infos with the item ID as a
        /// string key, which is the shape InitJson reads back.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject js = new JObject();
            JObject jinfos = new JObject();
            foreach (var item in SpriteMapInfos)
            {
                jinfos.Add(item.Key.ToString(), item.Value.TOJson());
            }
            js["Infos"] = jinfos;
            return js;
        }

        /// <summary>
        /// Mirrors ToJsonValue, producing the map that InitProtobuf reads.
        /// </summary>
        public IMessage ToProtobuf()
        {
            Auth.PbSpriteMap pbInfo = new PbSpriteMap();
            foreach (var item in SpriteMapInfos)
            {
                pbInfo.Infos.Add(item.Key.ToString(), item.Value.ToProtobuf());
            }
            return pbInfo;
        }

        public void Clear()
        {
        }
        #endregion
    }
}
