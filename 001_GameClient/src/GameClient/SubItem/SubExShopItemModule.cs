using System;
using System.Collections.Generic;
using GameClient;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace SubItem
{
    /// <summary>
    /// 副岛交易商店. The rows of table Land2Exchange (SubExShopItemData, keyed by ID from 1) and
    /// the offers drawn from them (SubExItemInfos, keyed by row index from 0), which the shop
    /// dialog draws, refreshes and saves. An item is offered only once the side task that
    /// unlocks it (its TaskUnlock) is done.
    /// </summary>
    public class SubExShopItemModule : BaseModule
    {
        /// <summary>
        /// Asks the stage map to point at a stage (args[0]: stage id).
        /// </summary>
        public static readonly ClientEvent PointCanGetTagsEvent = new ClientEvent();

        public ObservableDictionary<int, SubExItemInfo> SubExItemInfos = new ObservableDictionary<int, SubExItemInfo>(ObserveType.SubExShopItem);

        public Dictionary<int, SubExShopItemData> SubExShopItemDatas = new Dictionary<int, SubExShopItemData>();

        private ValueTuple<bool, int> _showStageDialog;
        private DateTime _showStageDialogUntil;

        /// <summary>
        /// A pending request to show a stage (Item1) and which stage (Item2); it lapses after the
        /// time given to SetShowStageDialog.
        /// </summary>
        public ValueTuple<bool, int> showStageDialogDelay
        {
            get
            {
                if (_showStageDialog.Item1 && DateTime.Now > _showStageDialogUntil)
                    _showStageDialog = new ValueTuple<bool, int>(false, 0);
                return _showStageDialog;
            }
        }

        public void SetShowStageDialog(ValueTuple<bool, int> value, float seconds)
        {
            _showStageDialog = value;
            _showStageDialogUntil = DateTime.Now.AddSeconds(seconds);
        }

        /// <summary>
        /// Whether the shop may ask for or give this item: items with no unlocking task always,
        /// the others once their side task is done.
        /// </summary>
        public bool ExShopItemUnlocked(int itemId)
        {
            var data = Client.Ins.SubItem[itemId];
            if (data == null)
                return false;
            if (data.UnlockTaskIdForExShop <= 0)
                return true;
            return Client.Ins.SubTask.TaskHasDone(data.UnlockTaskIdForExShop);
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["Land2Exchange"].GetReader();
            while (reader.Read())
            {
                var data = new SubExShopItemData(reader);
                SubExShopItemDatas[data.ID] = data;
            }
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
            return "SubExShopItem";
        }

        public EDataType GetDataType()
        {
            return EDataType.SubIslandRim;
        }

        public void InitJson(JObject json)
        {
            SubExItemInfos.Clear();
            foreach (JToken t in json["Infos"].OptObject())
            {
                if (!int.TryParse(t.Name, out int index))
                    continue;
                var items = new List<List<int>>();
                foreach (JToken pair in t["Items"].OptArray())
                {
                    var list = new List<int>();
                    foreach (JToken v in pair.OptArray())
                        list.Add(v.OptInt());
                    items.Add(list);
                }
                var reward = new List<int>();
                foreach (JToken v in t["Reward"].OptArray())
                    reward.Add(v.OptInt());
                SubExItemInfos.Add(index, new SubExItemInfo(items, reward, t["Exchanged"].OptBool()));
            }
        }

        public void InitProtobuf(ByteString msg)
        {
            SubExItemInfos.Clear();
            var pb = new Auth.PbSubExShop();
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            foreach (var kv in pb.Infos)
            {
                var items = new List<List<int>>();
                foreach (var cost in kv.Value.Items)
                {
                    items.Add(new List<int>(cost.Values));
                }
                SubExItemInfos.Add(kv.Key, new SubExItemInfo(items, new List<int>(kv.Value.Reward), kv.Value.Exchanged));
            }
        }

        public JObject ToJsonValue()
        {
            var infos = new JObject();
            foreach (var kv in SubExItemInfos)
            {
                var items = new JArray();
                foreach (var pair in kv.Value.CanchangeItems)
                {
                    var list = new JArray();
                    foreach (var v in pair)
                        list.Add(v);
                    items.Add(list);
                }
                var reward = new JArray();
                foreach (var v in kv.Value.ChangeReward)
                    reward.Add(v);
                infos[kv.Key.ToString()] = new JObject
                {
                    ["Items"] = items,
                    ["Reward"] = reward,
                    ["Exchanged"] = kv.Value.IsExchange,
                };
            }
            return new JObject { ["Infos"] = infos };
        }

        public IMessage ToProtobuf()
        {
            var pb = new Auth.PbSubExShop();
            foreach (var kv in SubExItemInfos)
            {
                var info = new Auth.PbSubExItem { Exchanged = kv.Value.IsExchange };
                foreach (var pair in kv.Value.CanchangeItems)
                {
                    var cost = new Auth.PbSubExCost();
                    cost.Values.Add(pair);
                    info.Items.Add(cost);
                }
                info.Reward.Add(kv.Value.ChangeReward);
                pb.Infos[kv.Key] = info;
            }
            return pb;
        }

        public void Clear()
        {
        }
    }
}
