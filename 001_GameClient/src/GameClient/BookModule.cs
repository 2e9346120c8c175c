using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Google.Protobuf;

namespace GameClient
{
    /// <summary>
    /// 图鉴. Two things: the goods now on the board (the "map", by type and level, filled by the
    /// grids as items land, leave or come out of fog, and emptied on each scene change), and the
    /// goods ever had (HadGoodsItems, saved: first-find rewards and shop purchase counts).
    /// Goods on a blocked grid stay out of the map until their area is opened (RemoveBlockItems).
    /// </summary>
    public class BookModule : BaseModule
    {
        public ObservableDictionary<int, HadGoodsData> HadGoodsItems = new ObservableDictionary<int, HadGoodsData>(ObserveType.Main_Book);

        /// <summary>
        /// Every goods on the map, in the order they came.
        /// </summary>
        public List<BaseGoods> MapGoods = new List<BaseGoods>();

        /// <summary>
        /// The ripe fruit on the map (gathered all at once by GatherAllFruit).
        /// </summary>
        public List<BaseGoods> FruitGoods = new List<BaseGoods>();

        /// <summary>
        /// Whether the book's tutorial may still run.
        /// </summary>
        public bool isCanGuide = true;

        private readonly Dictionary<MergeForestItemType, Dictionary<int, LinkedList<BaseGoods>>> _map =
            new Dictionary<MergeForestItemType, Dictionary<int, LinkedList<BaseGoods>>>();

        private bool _canShowTransferView;

        /// <summary>
        /// Whether world-tree goods were on the board, so the coin transfer notice may be shown
        /// after the season ends.
        /// </summary>
        public bool CanShowTransferView
        {
            get { return _canShowTransferView; }
        }

        #region BaseModule

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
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
            return "Book";
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        public void InitJson(JObject json)
        {
            HadGoodsItems.Clear();
            foreach (JToken t in json["Had"].OptObject())
            {
                if (int.TryParse(t.Name, out int id))
                {
                    HadGoodsItems[id] = new HadGoodsData(t.OptObject());
                }
            }
            _canShowTransferView = json["Transfer"].OptBool();
            isCanGuide = json["Guide"].OptBool(true);
        }

        public void InitProtobuf(ByteString msg)
        {
            HadGoodsItems.Clear();
            var pb = new Auth.PbBook();
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }
            foreach (var kv in pb.Had)
            {
                HadGoodsItems[kv.Key] = new HadGoodsData(kv.Value.Received, kv.Value.Num, kv.Value.GemNum);
            }
            _canShowTransferView = pb.Transfer;
            isCanGuide = !pb.GuideDone;
        }

        public JObject ToJsonValue()
        {
            var had = new JObject();
            foreach (var kv in HadGoodsItems)
            {
                had[kv.Key.ToString()] = kv.Value.TOJson();
            }
            return new JObject
            {
                ["Had"] = had,
                ["Transfer"] = _canShowTransferView,
                ["Guide"] = isCanGuide,
            };
        }

        public IMessage ToProtobuf()
        {
            var pb = new Auth.PbBook
            {
                Transfer = _canShowTransferView,
                GuideDone = !isCanGuide,
            };
            foreach (var kv in HadGoodsItems)
            {
                pb.Had[kv.Key] = new Auth.PbHadGoods
                {
                    Received = kv.Value.IsGetReward,
                    Num = kv.Value.BuyCounts,
                    GemNum = kv.Value.BuyCountsDiamond,
                };
            }
            return pb;
        }

        public void Clear()
        {
        }

        #endregion

        #region Goods ever had

        /// <summary>
        /// Records a goods ID as had (once).
        /// </summary>
        public void SaveHadGoodsID(int goodsId)
        {
            if (HadGoodsItems.ContainsKey(goodsId))
            {
                return;
            }
            HadGoodsItems.Add(goodsId, new HadGoodsData(false, 0, 0));
        }

        public void SetCanShowTransferView(bool canShow)
        {
            _canShowTransferView = canShow;
            Client.Ins.SetAndSaveLocalUploadTime(this);
        }

        /// <summary>
        /// Whether world-tree goods (nutrients, weeders) are on the board; if so the coin transfer
        /// notice is armed.
        /// </summary>
        public bool HaveCanTransferGoods()
        {
            bool have = CountOf(MergeForestItemType.Nutrients) + CountOf(MergeForestItemType.Weeder) > 0;
            if (have && !_canShowTransferView)
            {
                SetCanShowTransferView(true);
            }
            return have;
        }

        private int CountOf(MergeForestItemType type)
        {
            if (!_map.TryGetValue(type, out var levels))
            {
                return 0;
            }
            return levels.Values.Sum(l => l.Count);
        }

        #endregion

        #region Goods on the map

        /// <summary>
        /// Puts goods on the map; what lands is recorded as had too. fromFog marks goods already
        /// on the board whose fog just lifted.
        /// </summary>
        public void AddToMap(MergeForestItemType type, int level, BaseGoods goods, bool fromFog)
        {
            if (goods == null)
            {
                return;
            }
            if (!_map.TryGetValue(type, out var levels))
            {
                levels = new Dictionary<int, LinkedList<BaseGoods>>();
                _map[type] = levels;
            }
            if (!levels.TryGetValue(level, out var list))
            {
                list = new LinkedList<BaseGoods>();
                levels[level] = list;
            }
            if (!list.Contains(goods))
            {
                list.AddLast(goods);
            }
            if (!MapGoods.Contains(goods))
            {
                MapGoods.Add(goods);
            }
            if (IsFruit(type) && !FruitGoods.Contains(goods))
            {
                FruitGoods.Add(goods);
            }
            if (goods.item != null && goods.item.gameItemInfo != null)
            {
                SaveHadGoodsID(goods.item.gameItemInfo.ID);
            }
        }

        public void RemoveFromMap(MergeForestItemType type, int level, BaseGoods goods)
        {
            if (goods == null)
            {
                return;
            }
            if (_map.TryGetValue(type, out var levels) && levels.TryGetValue(level, out var list))
            {
                list.Remove(goods);
            }
            MapGoods.Remove(goods);
            FruitGoods.Remove(goods);
        }

        /// <summary>
        /// Takes goods off the map wherever they are filed (an item picked up to be dragged).
        /// </summary>
        public void RemoveCurrentGoods(BaseGoods goods)
        {
            if (goods == null)
            {
                return;
            }
            foreach (var levels in _map.Values)
            {
                foreach (var list in levels.Values)
                {
                    list.Remove(goods);
                }
            }
            MapGoods.Remove(goods);
            FruitGoods.Remove(goods);
        }

        /// <summary>
        /// Empties the map (the board goes away with the scene).
        /// </summary>
        public void ClearLinkList()
        {
            _map.Clear();
            MapGoods.Clear();
            FruitGoods.Clear();
        }

        /// <summary>
        /// The first goods of the type and level on the map, or null. canLocked: goods still
        /// locked (or under fog) may be returned; canBusy: goods busy building may be returned.
        /// </summary>
        public BaseGoods GetFromMap(MergeForestItemType type, int level = 1, bool canLocked = true, bool canBusy = true)
        {
            return GetFromMapCount(type, level, canLocked, canBusy).FirstOrDefault();
        }

        /// <summary>
        /// All goods of the type and level on the map that pass the same filters as GetFromMap.
        /// </summary>
        public LinkedList<BaseGoods> GetFromMapCount(MergeForestItemType type, int level = 1, bool canLocked = true, bool canBusy = true)
        {
            var result = new LinkedList<BaseGoods>();
            if (!_map.TryGetValue(type, out var levels) || !levels.TryGetValue(level, out var list))
            {
                return result;
            }
            foreach (var goods in list)
            {
                if (goods == null)
                {
                    continue;
                }
                var info = goods.goodsInfo;
                if (!canLocked && info != null && (info.IsLock || info.IsFogAreaLock || goods.isAreaLock))
                {
                    continue;
                }
                if (!canBusy && info != null && info.IsBuilding)
                {
                    continue;
                }
                result.AddLast(goods);
            }
            return result;
        }

        /// <summary>
        /// All goods of the type on the map by level, or null when none was ever filed.
        /// </summary>
        public Dictionary<int, LinkedList<BaseGoods>> GetFromMapNoLevel(MergeForestItemType type)
        {
            _map.TryGetValue(type, out var levels);
            return levels;
        }

        /// <summary>
        /// An area was opened: the goods on its grids, kept out of the map while blocked, are
        /// filed now.
        /// </summary>
        public void RemoveBlockItems(int mapID)
        {
            var manager = GameManager.Ins;
            if (manager == null)
            {
                return;
            }
            foreach (var grid in manager.AllGridItems)
            {
                if (grid == null || grid.IsBlock || (int)grid.gridInfo.Area != mapID)
                {
                    continue;
                }
                var item = grid.gridInfo.CurrentItem;
                if (item == null || item.goods == null || grid.gridInfo.IsFogLock)
                {
                    continue;
                }
                AddToMap(item.gameItemInfo.Type, item.gameItemInfo.Level, item.goods, true);
            }
        }

        private static bool IsFruit(MergeForestItemType type)
        {
            int t = (int)type;
            return t >= 1200 && t < 1300;
        }

        #endregion
    }
}
