/*
 * Loads the side island's stage rows from the Fudao_Map table into SubChooseLevelDatas, and keeps
 * for each stage a sorted item-id map of regrowing pickups, merchant items and honey combs, with
 * end times in Unix seconds. GetRevivingItemInfo is the read path: on refresh of the current stage
 * it rebuilds that stage from Client.Ins.SubIsland and records a local upload time, then marks as
 * done any entry whose end time has passed. The reviving map is saved under "SubChooseLevel" as
 * JSON ("Reviving", stage ids as string keys) or as Auth.PbSubChooseLevel. Both loaders clear it
 * first and pick each entry's class from its stored Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameClient;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace SubItem
{
    /// <summary>
    /// 选择关卡. The side island's stages (table Fudao_Map, as SubChooseLevelData) and, per stage,
    /// the pickups that grow back over time (merchant items, honey combs) with their timers, as
    /// last seen: the current stage is read afresh from the island, the others keep what was read
    /// when they were current (their timers keep running).
    /// </summary>
    public class SubChooseLevelModule : BaseModule
    {
        /// <summary>
        /// Keyed by row ID; a repeated ID keeps the last row read.
        /// </summary>
        public Dictionary<int, SubChooseLevelData> SubChooseLevelDatas = new Dictionary<int, SubChooseLevelData>();

        /// <summary>
        /// Stage id to item id to info; SortedDictionary keeps items in ascending item id, so the
        /// saved lists come out in that order.
        /// </summary>
        public Dictionary<int, SortedDictionary<int, RevivingItemInfoBase>> RevivingItemDic =
            new Dictionary<int, SortedDictionary<int, RevivingItemInfoBase>>();

        /// <summary>
        /// Seconds since the Unix epoch, independent of time zone, read anew at each use and
        /// compared with endTime and respawnTime.
        /// </summary>
        private static long Now
        {
            get { return DateTimeOffset.Now.ToUnixTimeSeconds(); }
        }

        /// <summary>
        /// The growing-back pickups of a stage by item id; refresh reads the current stage from
        /// the island first.
        /// </summary>
        public SortedDictionary<int, RevivingItemInfoBase> GetRevivingItemInfo(int stage, bool refresh)
        {
            // Only the current stage is rebuilt, and only when the island exists; other stages
            // return what was stored, with their timers still checked below.
            if (refresh && Client.Ins.SubIsland != null && stage == Client.Ins.SubIsland.CurrentStage)
            {
                RevivingItemDic[stage] = ReadCurrentStage();
                Client.Ins.SetAndSaveLocalUploadTime(this);
            }
            // An unknown stage gets an empty map stored, so it is saved from then on with an empty
            // list.
            if (!RevivingItemDic.TryGetValue(stage, out var infos))
            {
                infos = new SortedDictionary<int, RevivingItemInfoBase>();
                RevivingItemDic[stage] = infos;
            }
            foreach (var info in infos.Values)
            {
                // An end time of 0 or less never turns done here, and done is never reset here;
                // endTime 1000 counts as done once Now reaches 1000.
                if (!info.hasDone && info.endTime > 0 && info.endTime <= Now)
                    info.hasDone = true;
            }
            return infos;
        }

        private SortedDictionary<int, RevivingItemInfoBase> ReadCurrentStage()
        {
            var island = Client.Ins.SubIsland;
            var infos = new SortedDictionary<int, RevivingItemInfoBase>();
            foreach (var merchant in island.merchantInfoList.Values)
            {
                // A merchant item counts as done when it is on show now or its respawn time has
                // passed.
                bool done = merchant.isShowing || merchant.respawnTime <= Now;
                infos[merchant.itemId] = new MerchantRevivingInfo(merchant.itemId, merchant.respawnTime, done);
            }
            foreach (var obstacle in island.ObstaclesInfos.Values)
            {
                // Obstacles without restore data or produce are skipped, and only the first
                // produced item is used.
                if (obstacle.honeyTreeRestore == null || obstacle.Data == null || obstacle.Data.ProduceList == null ||
                    obstacle.Data.ProduceList.Count == 0)
                    continue;
                int itemId = obstacle.Data.ProduceList[0].ItemId;
                long end = obstacle.honeyTreeRestore.EndTime;
                // The latest end time wins per item: combs of item 7 ending at 500 and 800 keep
                // the 800 one, and a merchant entry is replaced only by a later comb.
                if (!infos.ContainsKey(itemId) || end > infos[itemId].endTime)
                    infos[itemId] = new CombRevivingInfo(itemId, end, end <= Now);
            }
            return infos;
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Fudao_Map"].GetReader();
            while (reader.Read())
            {
                var data = new SubChooseLevelData(reader);
                SubChooseLevelDatas[data.ID] = data;
            }
            // The callback runs at once, after every row has been read.
            cb?.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public string ToJsonKey()
        {
            return "SubChooseLevel";
        }

        public EDataType GetDataType()
        {
            return EDataType.SubIslandRim;
        }

        public void InitJson(JObject json)
        {
            RevivingItemDic.Clear();
            foreach (JToken stage in json["Reviving"].OptObject())
            {
                // Stage names that are not integers are dropped.
                if (!int.TryParse(stage.Name, out int stageId))
                    continue;
                var infos = new SortedDictionary<int, RevivingItemInfoBase>();
                foreach (JToken t in stage.OptArray())
                {
                    int itemId = t["Item"].OptInt();
                    long end = t["End"].OptLong();
                    bool done = t["Done"].OptBool();
                    // Any Type other than CombRevivingInfo becomes a MerchantRevivingInfo; a
                    // repeated item id keeps the last entry.
                    infos[itemId] = (RevivingItemType)t["Type"].OptInt() == RevivingItemType.CombRevivingInfo
                        ? new CombRevivingInfo(itemId, end, done)
                        : new MerchantRevivingInfo(itemId, end, done);
                }
                RevivingItemDic[stageId] = infos;
            }
        }

        public void InitProtobuf(ByteString msg)
        {
            RevivingItemDic.Clear();
            var pb = new Auth.PbSubChooseLevel();
            // A null message leaves an empty message, so the map stays empty.
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            foreach (var stage in pb.Reviving)
            {
                var infos = new SortedDictionary<int, RevivingItemInfoBase>();
                foreach (var t in stage.Value.Items)
                {
                    infos[t.Item] = (RevivingItemType)t.Type == RevivingItemType.CombRevivingInfo
                        ? new CombRevivingInfo(t.Item, t.End, t.Done)
                        : new MerchantRevivingInfo(t.Item, t.End, t.Done);
                }
                RevivingItemDic[stage.Key] = infos;
            }
        }

        public JObject ToJsonValue()
        {
            var reviving = new JObject();
            foreach (var kv in RevivingItemDic)
            {
                var list = new JArray();
                foreach (var info in kv.Value.Values)
                {
                    list.Add(new JObject
                    {
                        ["Item"] = info.itemId,
                        ["End"] = info.endTime,
                        ["Done"] = info.hasDone,
                        ["Type"] = (int)info.type,
                    });
                }
                // Stage ids become strings because JSON object keys are strings; InitJson parses
                // them back with int.TryParse.
                reviving[kv.Key.ToString()] = list;
            }
            return new JObject { ["Reviving"] = reviving };
        }

        public IMessage ToProtobuf()
        {
            var pb = new Auth.PbSubChooseLevel();
            foreach (var kv in RevivingItemDic)
            {
                var stage = new Auth.PbSubRevivingStage();
                foreach (var info in kv.Value.Values)
                {
                    stage.Items.Add(new Auth.PbSubRevivingItem
                    {
                        Item = info.itemId,
                        End = info.endTime,
                        Done = info.hasDone,
                        Type = (int)info.type,
                    });
                }
                pb.Reviving[kv.Key] = stage;
            }
            return pb;
        }

        /// <summary>
        /// Does nothing; RevivingItemDic is emptied only by InitJson and InitProtobuf.
        /// </summary>
        public void Clear()
        {
        }
    }
}
