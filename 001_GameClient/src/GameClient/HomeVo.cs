/*
 * Holds the player's own home (level, exp, exchange points and three id-keyed dictionaries of
 * rooms, decoration bag and trim bag) and converts it to and from JSON and Auth.PbHome, along with
 * decorating copies, cake state and the state of a visited home. InitData and InitProtobuf replace
 * each dictionary with a new one, so code still holding an old dictionary keeps the old contents.
 * ToJson and ToProtobuf write back the same six values, so the Temp*, cake and Friend* fields are
 * in neither saved form. AddExchangePoint and SpendExchangePoint change points and trigger
 * HomeModel.EventRefreshPrenontation, while AddExchangePointNoRefresh changes them silently.
 */
using System.Collections.Generic;
using XPlugin.Data.Json;
using XPlugin.RPC;

namespace GameClient
{
    /// <summary>
    /// 家园数据VO: the own home (level, exp, exchange points, rooms, decoration and trim bags),
    /// saved under "HomeData" (JSON) or as Auth.PbHome, plus the state of a visited home (the
    /// Friend* fields, used while isNoMyHome) and the cake state.
    /// </summary>
    public class HomeVo : BaseVO
    {
        public int Level = 1;
        public int Exp;
        /// <summary>
        /// Starts at 100, the same fallback InitData uses when the JSON has no "ExchangePoint", so
        /// a fresh object and one loaded from empty JSON agree.
        /// </summary>
        public int ExchangePoint = 100;

        /// <summary>
        /// Keyed by RoomInfo.RoomID; when loading meets two rooms with the same id, the later one
        /// overwrites the earlier.
        /// </summary>
        public Dictionary<int, RoomInfo> RoomInfoDict = new Dictionary<int, RoomInfo>();
        public Dictionary<int, DecorateItemBagInfo> DecorateItemBagInfoDict = new Dictionary<int, DecorateItemBagInfo>();
        public Dictionary<int, TrimBagInfo> TrimBagInfoDict = new Dictionary<int, TrimBagInfo>();

        //装修缓存 (a copy of the own home while decorating, restored on cancel)
        public bool HaveTemp;
        /// <summary>
        /// These have no initializer, so they are null until assigned.
        /// </summary>
        public Dictionary<int, RoomInfo> TempRoom;
        public Dictionary<int, DecorateItemBagInfo> TempDecorateBag;
        public Dictionary<int, TrimBagInfo> TempTrimBag;

        //蛋糕
        public int curCakeNum;
        public float cakeRecoveryTime;
        public float rewardClearTime;
        public List<EatCakeInfo> eatCakeRewardInfoList = new List<EatCakeInfo>();

        //好友家园
        public bool isNoMyHome;
        public BaseUserInfo CurHomeUserData;
        public int FriendLevel = 1;
        public int FriendCakeNum;
        public float FriendCakeRecoveryTime;
        public bool FriendCakeEatToday;
        public int eatCakeTime;
        public Dictionary<int, RoomInfo> FriendRoomInfoDict = new Dictionary<int, RoomInfo>();
        public Dictionary<int, DecorateItemBagInfo> FriendDecorateItemBagInfoDict = new Dictionary<int, DecorateItemBagInfo>();
        public Dictionary<int, TrimBagInfo> FriendTrimBagInfoDict = new Dictionary<int, TrimBagInfo>();

        /// <summary>
        /// Reads 0 while no visited home user is set.
        /// </summary>
        public int CurHomeUserID => CurHomeUserData != null ? CurHomeUserData.ID : 0;

        /// <summary>
        /// The visited home belongs to one of the player's friends.
        /// </summary>
        public bool isMyFriend => isNoMyHome && CurHomeUserData != null &&
                                  Client.Ins.Friend.FriendMap.ContainsKey(CurHomeUserData.ID);

        /// <summary>
        /// The count is added as given with no bound, so a negative count lowers the points without
        /// the balance check SpendExchangePoint makes.
        /// </summary>
        public void AddExchangePoint(int count)
        {
            ExchangePoint += count;
            HomeModel.EventRefreshPrenontation?.Trigger();
        }

        /// <summary>
        /// Same sum as AddExchangePoint, but no refresh event is triggered.
        /// </summary>
        public void AddExchangePointNoRefresh(int count)
        {
            ExchangePoint += count;
        }

        /// <summary>
        /// Takes count points when there are enough; false (and nothing taken) otherwise.
        /// </summary>
        public bool SpendExchangePoint(int count)
        {
            // Equal is enough: with 30 points, count 30 leaves 0 and returns true, while count 50
            // returns false and leaves 30.
            if (ExchangePoint < count)
                return false;
            ExchangePoint -= count;
            // The event fires only when points were actually taken.
            HomeModel.EventRefreshPrenontation?.Trigger();
            return true;
        }

        public void InitData(JObject json)
        {
            // The fallbacks 1, 0 and 100 match the field defaults.
            Level = json["Level"].OptInt(1);
            Exp = json["Exp"].OptInt(0);
            ExchangePoint = json["ExchangePoint"].OptInt(100);
            // A new dictionary instead of Clear, so nothing from a previous load survives.
            RoomInfoDict = new Dictionary<int, RoomInfo>();
            foreach (var item in json["Rooms"].OptArray())
            {
                var info = new RoomInfo();
                info.InitData(item.OptObject());
                RoomInfoDict[info.RoomID] = info;
            }
            DecorateItemBagInfoDict = new Dictionary<int, DecorateItemBagInfo>();
            foreach (var item in json["DecorateBag"].OptArray())
            {
                var info = new DecorateItemBagInfo();
                info.InitData(item.OptObject());
                DecorateItemBagInfoDict[info.DecorateItemID] = info;
            }
            TrimBagInfoDict = new Dictionary<int, TrimBagInfo>();
            foreach (var item in json["TrimBag"].OptArray())
            {
                var info = new TrimBagInfo();
                info.InitData(item.OptObject());
                TrimBagInfoDict[info.TrimID] = info;
            }
        }

        /// <summary>
        /// Writes exactly the keys InitData reads, so a ToJson result fed back to InitData restores
        /// the same level, exp, points and three collections.
        /// </summary>
        public JObject ToJson()
        {
            var rooms = new JArray();
            foreach (var info in RoomInfoDict.Values)
                rooms.Add(info.ToJson());
            var decorates = new JArray();
            foreach (var info in DecorateItemBagInfoDict.Values)
                decorates.Add(info.ToJson());
            var trims = new JArray();
            foreach (var info in TrimBagInfoDict.Values)
                trims.Add(info.ToJson());
            var json = new JObject();
            json["Level"] = Level;
            json["Exp"] = Exp;
            json["ExchangePoint"] = ExchangePoint;
            json["Rooms"] = rooms;
            json["DecorateBag"] = decorates;
            json["TrimBag"] = trims;
            return json;
        }

        /// <summary>
        /// Rooms come as a repeated list; the two bags come as maps.
        /// </summary>
        public void InitProtobuf(Auth.PbHome pb)
        {
            Level = pb.Level;
            Exp = pb.Exp;
            ExchangePoint = pb.ExchangePoint;
            RoomInfoDict = new Dictionary<int, RoomInfo>();
            foreach (var item in pb.RoomInfoArray)
            {
                var info = new RoomInfo();
                info.InitProtobuf(item);
                RoomInfoDict[info.RoomID] = info;
            }
            DecorateItemBagInfoDict = new Dictionary<int, DecorateItemBagInfo>();
            foreach (var item in pb.DecorateBagData)
            {
                var info = new DecorateItemBagInfo();
                // The map key is not used; the entry is keyed by the DecorateItemID the value
                // itself carries.
                info.InitProtobuf(item.Value);
                DecorateItemBagInfoDict[info.DecorateItemID] = info;
            }
            TrimBagInfoDict = new Dictionary<int, TrimBagInfo>();
            foreach (var item in pb.TrimBagData)
            {
                var info = new TrimBagInfo();
                info.InitProtobuf(item.Value);
                TrimBagInfoDict[info.TrimID] = info;
            }
        }

        public Auth.PbHome ToProtobuf()
        {
            var pb = new Auth.PbHome
            {
                Level = Level,
                Exp = Exp,
                ExchangePoint = ExchangePoint
            };
            foreach (var info in RoomInfoDict.Values)
                pb.RoomInfoArray.Add(info.ToProtobuf());
            // The dictionary key becomes the map key; the loaders fill the dictionaries by each
            // value's own id, so key and id agree after a load.
            foreach (var kv in DecorateItemBagInfoDict)
                pb.DecorateBagData[kv.Key] = kv.Value.ToProtobuf();
            foreach (var kv in TrimBagInfoDict)
                pb.TrimBagData[kv.Key] = kv.Value.ToProtobuf();
            return pb;
        }

        /// <summary>
        /// Empty: this VO handles no RPC action.
        /// </summary>
        public override void DispatchReq(string action, RPCResp resp)
        {
        }
    }
}
