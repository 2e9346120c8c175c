/*
 * Keeps the client-side state of character orders: a table of order definitions, one progress
 * record per regular character, a separate record for the special character, and a queue of at
 * most five characters. InitData loads the definitions from the "Order" table. It must run before
 * InitJson or InitProtobuf, because their final loops give every table order a record and an
 * OrderInfo entry. Progress is driven by server time. A Free character turns Ready with a random
 * unlocked order ReadyTime seconds after its last order ended. StartMakeOrder moves it to Produce,
 * the refresh pass moves it to Finish once its make time has passed, and EatOrder sets it back to
 * Free and refills the queue. Every property setter on these records calls
 * Client.Ins.SetAndSaveLocalUploadTime with this module, and state is saved as JSON or protobuf
 * using matching keys.
 */
using Auth;


using System.Collections.Generic;

using System.Linq;

using Game;

using System;

using XPlugin.Data.Json;

using XPlugin.Data.JsonLiteDB;

using Google.Protobuf;

using UI;

using XUI;

using UnityEngine;

using Random = UnityEngine.Random;



namespace GameClient

{

    /// <summary>

    /// 角色订单数据，在谁身上

    /// </summary>

    public class OrderCharacterInfo

    {

        private int characterID;

        public int CharacterID

        {

            get { return this.characterID; }

            set

            {

                this.characterID = value;

                // Every property setter in this file makes this call. Loading from JSON or
                // protobuf also goes through the setters, so each loaded field triggers it once,
                // while plain fields such as OrderState and OrderID do not.
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Picks the order source in RefreshCharacterFreeTime: when true, orders are drawn from the
        /// module-wide UnlockOrderID list instead of this record's own unlocked orders.
        /// </summary>
        private bool isSpeicalCharacter;

        public bool IsSpeicalCharacter

        {

            get { return this.isSpeicalCharacter; }

            set

            {

                this.isSpeicalCharacter = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Mirrors membership in OrderModule.OrderQueue. RefreshOrderQueue and RemoveFromOrderQueue
        /// keep the two in step, and loading rebuilds the queue from this flag.
        /// </summary>
        private bool isInOrderQueue;

        public bool IsInOrderQueue

        {

            get { return this.isInOrderQueue; }

            set

            {

                this.isInOrderQueue = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        

        /// <summary>

        /// 订单状态

        /// </summary>

        public OrderCharacterState OrderState;



        /// <summary>

        /// 正在进行的订单ID

        /// </summary>

        public int OrderID;



        /// <summary>
        /// Make time in seconds for the current order. StartMakeOrder sets it, and VIP or guild
        /// speed-ups reduce it. GetFinishTime and the produce check both add it to OrderStartTime.
        /// </summary>
        private float orderTime;

        /// <summary>

        /// 制作需要的时间

        /// </summary>

        public float OrderTime

        {

            get { return this.orderTime; }

            set

            {

                this.orderTime = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// When true, VIPSpeedUp leaves this order's time alone, so a reduction is never applied
        /// twice through that path.
        /// </summary>
        private bool hasSpeedUpByVIP;

        /// <summary>

        /// 是否享受了VIP带来的加速

        /// </summary>

        public bool HasSpeedUpByVIP

        {

            get { return this.hasSpeedUpByVIP; }

            set

            {

                this.hasSpeedUpByVIP = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Server time at which production began; every remaining-time calculation measures from
        /// this moment.
        /// </summary>
        private DateTime orderStartTime;

        /// <summary>

        /// 开始时间

        /// </summary>

        public DateTime OrderStartTime

        {

            get { return this.orderStartTime; }

            set

            {

                this.orderStartTime = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Set from the local clock in FinishOrder; GetFinishCharacterInfoInQueue sorts finished
        /// orders by this value.
        /// </summary>
        private DateTime orderFinishTime;

        /// <summary>

        /// 结束时间

        /// </summary>

        public DateTime OrderFinishTime

        {

            get { return this.orderFinishTime; }

            set

            {

                this.orderFinishTime = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Set by EatOrder. RefreshCharacterFreeTime waits ReadyTime seconds after this moment
        /// before giving the character a new order.
        /// </summary>
        private DateTime orderEndTime;

        /// <summary>

        /// 重回等待制作的时间

        /// </summary>

        public DateTime OrderEndTime

        {

            get { return this.orderEndTime; }

            set

            {

                this.orderEndTime = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }





        /// <summary>

        /// 已经解锁的订单种类

        /// </summary>

        public ObservableDictionary<int, OrderInfo> OrderInfoDict = new ObservableDictionary<int, OrderInfo>(ObserveType.Main_Order);



        /// <summary>
        /// Leaves every field at its default so InitData or InitProtobuf can fill it; OrderInfoDict
        /// starts empty.
        /// </summary>
        public OrderCharacterInfo()

        {



        }



        /// <summary>

        /// 初始化订单数据

        /// </summary>

        /// <param name="characterId">角色ID</param>

        /// <param name="isSpeicalCharacter">是否是特殊订单角色（主角）</param>

        public OrderCharacterInfo(int characterId, bool isSpeicalCharacter)

        {

            // Used for a character with no saved data; it starts Free with no orders until
            // CreateOrderInfo adds them.
            this.CharacterID = characterId;

            this.IsSpeicalCharacter = isSpeicalCharacter;

            this.OrderState = OrderCharacterState.Free;

        }



        /// <summary>

        /// 创建OrderInfo

        /// </summary>

        public void CreateOrderInfo(OrderData orderData)

        {

            // An existing entry is kept, so a saved unlock flag survives when the table is merged
            // in after loading. Newly created entries start locked.
            if (!this.OrderInfoDict.ContainsKey(orderData.OrderID))

            {

                this.OrderInfoDict.Add(orderData.OrderID, new OrderInfo(orderData.OrderID));

            }

        }



        /// <summary>

        /// 获取已经解锁的订单ID

        /// </summary>

        public List<int> GetAllUnlockOrderID()

        {

            // Collects unlocked IDs in the dictionary's enumeration order. An empty result means
            // RefreshCharacterFreeTime leaves a regular character Free.
            List<int> list = new List<int>();

            foreach (KeyValuePair<int, OrderInfo> pair in this.OrderInfoDict)

            {

                if (pair.Value.IsUnlock) list.Add(pair.Value.OrderID);

            }

            return list;

        }



        /// <summary>

        /// 解锁订单

        /// </summary>

        public void UnlockOrder(int orderID)

        {

            // Only marks an order already created for this character; an unknown ID is logged and
            // otherwise ignored.
            if (this.OrderInfoDict.ContainsKey(orderID))

            {

                this.OrderInfoDict[orderID].IsUnlock = true;

            }

            else

            {

                Debug.LogError("角色" + this.CharacterID + "不存在这个订单" + orderID);

            }

        }



        /// <summary>

        /// 开始制作订单

        /// </summary>

        public void StartMakeOrder()

        {

            //在这里加入了VIP的逻辑
          OrderData  orderData = Client.Ins.Order.GetOrderData(OrderID);

            // OrderID must name an order in the table, because GetOrderData returns null for an
            // unknown ID. With the month card open, the table time is cut by MonthTicketPerTime
            // first: Time 300 with a rate of 0.1 gives 270 seconds. The flag then makes VIPSpeedUp
            // skip this order.
            if (Client.Ins.Shop.GetMonthBCardIsOpen())

            {

                this.OrderTime = orderData.Time * (1 - Client.Ins.MergeForest.MonthTicketPerTime);

                HasSpeedUpByVIP = true;

            }

            else

            {

                this.OrderTime = orderData.Time;

                HasSpeedUpByVIP = false;

            }



            // The VIP adjustment is applied on top of whichever time was chosen above, so both
            // reductions can combine.
            this.OrderTime = Client.Ins.VIP.CalcVIPOrderTime(this.OrderTime);



            // The state is set before the start time is stamped, and listeners are told last.
            // RefreshCharacterProduceTime later compares elapsed server time against OrderTime.
            this.OrderState = OrderCharacterState.Produce;

            this.OrderStartTime = Singleton<Utility>.Ins.ServerTime.ToDateTime();

            OrderModule.EventOnOrderStateChange?.Trigger();

        }



        /// <summary>

        /// 完成订单

        /// </summary>

        public void FinishOrder()

        {

            // Makes a second call a no-op with a warning, so the finish stamp, list refresh and
            // event happen once per order.
            if (this.OrderState == OrderCharacterState.Finish)

            {

                Debug.LogWarning("订单重复完成");

                return;

            }



            this.OrderState = OrderCharacterState.Finish;

            this.OrderFinishTime = DateTime.Now;



            // The null-conditional only covers a missing OrderManager instance. The event and the
            // dialog guide check run once the state is already Finish.
            OrderManager.Ins?.mainCharacter.RefreshOrderList();



            OrderModule.EventOnOrderStateChange?.Trigger();

            if (SingleUiBehaviour<OrderDialog>.Ins)

            {

                SingleUiBehaviour<OrderDialog>.Ins.CheckInGuide(false);

            }

        }

       

        /// <summary>

        /// 1.完成的订单 2.制作完成的订单 3.正在制作的订单 4.角色空闲并且在订单队列中的

        /// </summary>

        public bool IsBefore(OrderCharacterInfo other)

        {

            // A lower sort key comes first, and equal keys fall back to ascending CharacterID so
            // the result does not depend on list order.
            int selfSort = this.TypeSort();

            int otherSort = other.TypeSort();

            if (selfSort == otherSort)

            {

                return this.CharacterID < other.CharacterID;

            }

            return selfSort < otherSort;

        }



        /// <summary>

        /// 对状态进行排序

        /// </summary>

        public int TypeSort()

        {

            // Keys are: Finish 1, Ready with enough materials 2, Produce 3, Ready lacking
            // materials 4, and any other state including Free 99999. A Ready character whose
            // materials run short therefore falls behind producing ones.
            switch (this.OrderState)

            {

                case OrderCharacterState.Finish:

                    return 1;

                case OrderCharacterState.Ready:

                    if (Client.Ins.Order.IsRawMaterialEnough(this.OrderID))

                    {

                        return 2;

                    }

                    return 4;

                case OrderCharacterState.Produce:

                    return 3;

            }

            return 99999;

        }

        #region 解析

        /// <summary>

        /// 解析Json

        /// </summary>

        public void InitData(JObject json)

        {

            // Keys must match ToJson, including the IfSpeical spelling. Booleans are stored as 0
            // or 1, and missing values default to 0.
            this.CharacterID = json["CID"].OptInt(0);

            this.IsSpeicalCharacter = json["IfSpeical"].OptInt(0) != 0;

            this.IsInOrderQueue = json["InQueue"].OptInt(0) != 0;

            // Entries are added rather than merged, so this expects a freshly built record with an
            // empty dictionary.
            foreach (JToken v in json["OrderInfoDict"].OptArray())

            {

                OrderInfo orderInfo = new OrderInfo();

                orderInfo.InitData(v.OptObject());

                this.OrderInfoDict.Add(orderInfo.OrderID, orderInfo);

            }

            this.OrderState = (OrderCharacterState)(json["State"].OptInt(0));

            this.OrderID = json["OID"].OptInt(0);

            this.OrderTime = json["NeedTime"].OptFloat(0f);

            this.HasSpeedUpByVIP = json["VIP"].OptInt(0) != 0;

            // Times are stored as stamps and turned back into DateTime with Stamp_StampToTime.
            this.OrderStartTime = json["StartTime"].OptLong(0L).Stamp_StampToTime();

            this.OrderFinishTime = json["FinishTime"].OptLong(0L).Stamp_StampToTime();

            this.OrderEndTime = json["EndTime"].OptLong(0L).Stamp_StampToTime();

        }



        public void InitProtobuf(PbOrderInfo pb)

        {

            this.CharacterID = pb.CID;

            this.IsSpeicalCharacter = pb.IfSpeical;

            this.IsInOrderQueue = pb.InQueue;

            // Entries from the repeated field are appended to OrderInfoDict in message order,
            // keyed by each entry's ID.
            if (pb.OrderInfoDict != null)

            {

                foreach (var v in pb.OrderInfoDict)

                {

                    OrderInfo orderInfo = new OrderInfo();

                    orderInfo.InitProtobuf(v);

                    this.OrderInfoDict.Add(orderInfo.OrderID, orderInfo);

                }

            }



            this.OrderState = (OrderCharacterState)(pb.State);

            this.OrderID = pb.OID;

            this.OrderTime = pb.NeedTime;

            this.HasSpeedUpByVIP = pb.VIP;

            this.OrderStartTime = pb.StartTime.Stamp_StampToTime();

            this.OrderFinishTime = pb.FinishTime.Stamp_StampToTime();

            this.OrderEndTime = pb.EndTime.Stamp_StampToTime();

        }

        #endregion



        #region  保存

        



        /// <summary>

        /// 保存Json

        /// </summary>

        public JObject ToJson()

        {

            // Mirror of InitData: each key written here is the key read back there, with booleans
            // written as 1 or 0.
            JObject json = new JObject();

            json["CID"] = this.CharacterID;

            json["IfSpeical"] = this.IsSpeicalCharacter ? 1 : 0;

            json["InQueue"] = this.IsInOrderQueue ? 1 : 0;

            JArray array = new JArray();

            foreach (KeyValuePair<int, OrderInfo> pair in this.OrderInfoDict)

            {

                array.Add(pair.Value.ToJson());

            }

            json["OrderInfoDict"] = array;

            json["State"] = (int)this.OrderState;

            json["OID"] = this.OrderID;

            json["NeedTime"] = this.OrderTime;

            json["VIP"] = this.HasSpeedUpByVIP ? 1 : 0;

            json["StartTime"] = this.OrderStartTime.Stamp_TimeToStamp();

            json["FinishTime"] = this.OrderFinishTime.Stamp_TimeToStamp();

            json["EndTime"] = this.OrderEndTime.Stamp_TimeToStamp();

            return json;

        }



        public PbOrderInfo ToProtobuf()

        {

            // The unlock flag of every order this character holds travels in the repeated
            // OrderInfoDict field.
            List<PbOrderDict> list = new List<PbOrderDict>();

            foreach (KeyValuePair<int, OrderInfo> pair in this.OrderInfoDict)

            {

                list.Add(pair.Value.ToProtobuf());

            }

            return new PbOrderInfo()

            {

                CID = this.CharacterID,

                IfSpeical = this.IsSpeicalCharacter,

                InQueue = this.IsInOrderQueue,

                State = (int)this.OrderState,

                OID = this.OrderID,

                NeedTime = this.OrderTime,

                VIP = this.HasSpeedUpByVIP,

                StartTime = this.OrderStartTime.Stamp_TimeToStamp(),

                FinishTime = this.OrderFinishTime.Stamp_TimeToStamp(),

                EndTime = this.OrderEndTime.Stamp_TimeToStamp(),

                OrderInfoDict = { list }

            };

        }

        #endregion

    }



    /// <summary>

    /// 订单数据

    /// </summary>

    public class OrderData

    {

        /// <summary>
        /// One row of the Order table. CharacterID ties the order to the character who offers it,
        /// and loading groups orders by this value.
        /// </summary>
        public int OrderID;



        public int CharacterID;

        /// <summary>

        /// 原料ID组

        /// </summary>

        public List<int> RawMaterialID;



        /// <summary>
        /// Paired by index with RawMaterialNum in IsRawMaterialEnough, so the two lists need the
        /// same length.
        /// </summary>
        public List<int> RawMaterialBagItemID;



        public List<int> RawMaterialNum;



        public List<int> RewardID;



        /// <summary>
        /// Base make time in seconds, before any month-card, VIP or guild reduction.
        /// </summary>
        public int Time;



        public int SpriteID;



        /// <summary>

        /// 订单分数

        /// </summary>

        public int Score;

        

        /// <summary>

        /// 物理研究力上限

        /// </summary>

        public int Land2PhyUp;

        /// <summary>

        /// 物理研究力下限

        /// </summary>

        public int Land2PhyLower;



        /// <summary>
        /// Every column except Score is read with AsInt or AsString; Score falls back to 0 when it
        /// is absent.
        /// </summary>
        public OrderData(JsonLiteDB.TableReader reader)

        {

            this.OrderID = reader["OrderID"].AsInt();

            this.CharacterID = reader["CharacterID"].AsInt();

            this.RawMaterialID = ReadDataHelper.StringToListInt(reader["RawMaterialID"].AsString());

            this.RawMaterialBagItemID = ReadDataHelper.StringToListInt(reader["RawMaterialBagItemID"].AsString());

            this.RawMaterialNum = ReadDataHelper.StringToListInt(reader["RawMaterialNum"].AsString());

            this.RewardID = ReadDataHelper.StringToListInt(reader["RewardID"].AsString());

            this.Time = reader["Time"].AsInt();

            this.SpriteID = reader["SpriteID"].AsInt();

            this.Score = reader["Score"].OptInt(0);

            this.Land2PhyUp = reader["Land2PhyUp"].AsInt();

            this.Land2PhyLower = reader["Land2PhyLower"].AsInt();

        }

    }



    /// <summary>

    /// 订单信息

    /// </summary>

    public class OrderInfo

    {

        /// <summary>
        /// Per-character unlock flag for one table order, keyed by this ID in OrderInfoDict.
        /// </summary>
        private int orderID;

        public int OrderID

        {

            get { return this.orderID; }

            set

            {

                this.orderID = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        private bool isUnlock;

        /// <summary>

        /// 是否解锁

        /// </summary>

        public bool IsUnlock

        {

            get { return this.isUnlock; }

            set

            {

                this.isUnlock = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        public OrderInfo()

        {

        }



        /// <summary>
        /// Sets its values through the setters, so construction also calls
        /// SetAndSaveLocalUploadTime.
        /// </summary>
        public OrderInfo(int ID, bool isUnlock = false)

        {

            this.OrderID = ID;

            this.IsUnlock = isUnlock;

        }



        #region 解析

        /// <summary>

        /// 解析Json

        /// </summary>

        public void InitData(JObject json)

        {

            // Missing keys give ID 0 and a locked order.
            this.OrderID = json["ID"].OptInt(0);

            this.IsUnlock = json["Unlock"].OptInt(0) != 0;

        }



        public void InitProtobuf(PbOrderDict pb)

        {

            this.OrderID = pb.ID;

            this.IsUnlock = pb.Unlock;

        }

        #endregion



        #region 保存



        /// <summary>

        /// 保存Json

        /// </summary>

        public JObject ToJson()

        {

            // Uses the same keys that InitData reads, with the flag written as 1 or 0.
            return new JObject

            {

                ["ID"] = this.OrderID,

                ["Unlock"] = this.IsUnlock ? 1 : 0

            };

        }

        /// <summary>

        /// 保存Protobuf

        /// </summary>

        public PbOrderDict ToProtobuf()

        {

            return new PbOrderDict()

            {

                ID = this.OrderID,

                Unlock = this.IsUnlock

            };

        }

        #endregion

    }



    public class OrderModule : BaseModule

    {

        /// <summary>
        /// Shared by every record. It is triggered after an order is started, finished, eaten or
        /// assigned.
        /// </summary>
        public static readonly ClientEvent EventOnOrderStateChange = new ClientEvent();

        /// <summary>
        /// Seconds a character stays Free after its order is eaten before RefreshCharacterFreeTime
        /// gives it a new one.
        /// </summary>
        public static readonly float ReadyTime = 10f;



        /// <summary>
        /// RefreshOrderQueue stops adding characters once OrderQueue holds this many.
        /// </summary>
        public static readonly int OrderQueueMaxLimit = 5;



        /// <summary>

        /// 所有订单数据

        /// </summary>

        public Dictionary<int, OrderData> OrderDatas = new Dictionary<int, OrderData>();



        /// <summary>

        /// 所有订单角色信息

        /// </summary>

        public ObservableDictionary<int, OrderCharacterInfo> OrderCharacterInfoDict = new ObservableDictionary<int, OrderCharacterInfo>(ObserveType.Main_Order);



        /// <summary>
        /// Kept outside OrderCharacterInfoDict. During loading it receives every table row whose
        /// CharacterID equals its own.
        /// </summary>
        public OrderCharacterInfo SpecialOrderCharacter;



        //已经解锁的订单ID

        public List<int> UnlockOrderID = new List<int>();



        /// <summary>
        /// Holds UnlockOrderID.Count as it was when the special character last received an order;
        /// it is saved as UnlockNum.
        /// </summary>
        private int unlockOrderNumSpecialOrderReady;

        public int UnlockOrderNumSpecialOrderReady

        {

            get { return this.unlockOrderNumSpecialOrderReady; }

            set

            {

                this.unlockOrderNumSpecialOrderReady = value;

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Order);

            }

        }



        /// <summary>
        /// Not saved itself. Loading rebuilds it from each record's IsInOrderQueue flag, and
        /// RefreshOrderQueue extends it.
        /// </summary>
        public List<OrderCharacterInfo> OrderQueue = new List<OrderCharacterInfo>();



        #region 解析数据

        /// <summary>

        /// 读表

        /// </summary>

        public void InitData(JsonLiteDB db, JObject json, Action cb)

        {

            // Fills OrderDatas from every row of the Order table; a repeated OrderID would make
            // Dictionary.Add throw. The json argument is not read here.
            var orderReader = db["Order"].GetReader();

            while (orderReader.Read())

            {

                OrderData data = new OrderData(orderReader);

                this.OrderDatas.Add(data.OrderID, data);

            }



            cb?.Invoke();

        }

        /// <summary>

        /// 解析Json数据

        /// </summary>

        public void InitJson(JObject json)

        {

            // Saved regular records are restored first. Their unlocked IDs and queue flags rebuild
            // UnlockOrderID and OrderQueue.
            JArray array = json["OrderInfos"].OptArray();

            if (array.Count > 0)

            {

                foreach (JToken v in array)

                {

                    OrderCharacterInfo orderCharacterInfo = new OrderCharacterInfo();

                    orderCharacterInfo.InitData(v.OptObject());

                    this.OrderCharacterInfoDict.Add(orderCharacterInfo.CharacterID, orderCharacterInfo);



                    // The keys were set from each OrderInfo's ID by InitData, so they are the
                    // unlocked order IDs.
                    foreach (KeyValuePair<int, OrderInfo> pair in orderCharacterInfo.OrderInfoDict)

                    {

                        if (pair.Value.IsUnlock)

                        {

                            this.UnlockOrderID.Add(pair.Key);

                        }

                    }

                    if (orderCharacterInfo.IsInOrderQueue)

                    {

                        this.OrderQueue.Add(orderCharacterInfo);

                    }

                }

            }



            // Without a saved special record, a new one is made for the first entry of
            // TokenHumanDatas, starting Free.
            JObject specialOrder = json["SpecialOrder"].OptObject(null);

            if (specialOrder != null)

            {

                this.SpecialOrderCharacter = new OrderCharacterInfo();

                this.SpecialOrderCharacter.InitData(specialOrder);



                if (this.SpecialOrderCharacter.IsInOrderQueue)

                {

                    this.OrderQueue.Add(this.SpecialOrderCharacter);

                }

            }

            else

            {

                this.SpecialOrderCharacter = new OrderCharacterInfo(Client.Ins.MergeForest.TokenHumanDatas[0].HumanID, true);

            }



            // Merging the table afterwards adds every order not yet present and creates records
            // for characters with no saved data, so orders added to the table also reach older
            // saves.
            this.UnlockOrderNumSpecialOrderReady = json["UnlockNum"].OptInt(0);

            foreach (KeyValuePair<int, OrderData> pair in this.OrderDatas)

            {

                int characterId = pair.Value.CharacterID;

                if (characterId == this.SpecialOrderCharacter.CharacterID)

                {

                    this.SpecialOrderCharacter.CreateOrderInfo(pair.Value);

                }

                else

                {

                    if (!this.OrderCharacterInfoDict.ContainsKey(characterId))

                    {

                        this.OrderCharacterInfoDict.Add(characterId, new OrderCharacterInfo(characterId, false));

                    }

                    this.OrderCharacterInfoDict[characterId].CreateOrderInfo(pair.Value);

                }

            }

            // Called last, so queue candidates are picked from fully built records.
            this.RefreshOrderQueue();

        }



        public void InitProtobuf(ByteString msg)

        {

            // A null message leaves pbOrder empty, which takes the first-run path: no saved
            // characters and a default special record.
            PbOrder pbOrder = new PbOrder();

            if (msg != null)

            {

                pbOrder.MergeFrom(msg);

            }

            if (pbOrder.OrderInfos != null)

            {

                foreach (PbOrderInfo v in pbOrder.OrderInfos)

                {

                    OrderCharacterInfo orderCharacterInfo = new OrderCharacterInfo();

                    orderCharacterInfo.InitProtobuf(v);

                    this.OrderCharacterInfoDict.Add(orderCharacterInfo.CharacterID, orderCharacterInfo);



                    foreach (KeyValuePair<int, OrderInfo> pair in orderCharacterInfo.OrderInfoDict)

                    {

                        if (pair.Value.IsUnlock)

                        {

                            this.UnlockOrderID.Add(pair.Key);

                        }

                    }

                    if (orderCharacterInfo.IsInOrderQueue)

                    {

                        this.OrderQueue.Add(orderCharacterInfo);

                    }

                }

            }



            // From here on the steps are the same as in InitJson.
            PbOrderInfo specialOrder = pbOrder.SpecialOrder;

            if (specialOrder != null)

            {

                this.SpecialOrderCharacter = new OrderCharacterInfo();

                this.SpecialOrderCharacter.InitProtobuf(specialOrder);



                if (this.SpecialOrderCharacter.IsInOrderQueue)

                {

                    this.OrderQueue.Add(this.SpecialOrderCharacter);

                }

            }

            else

            {

                this.SpecialOrderCharacter = new OrderCharacterInfo(Client.Ins.MergeForest.TokenHumanDatas[0].HumanID, true);

            }



            this.UnlockOrderNumSpecialOrderReady = pbOrder.UnlockNum;

            foreach (KeyValuePair<int, OrderData> pair in this.OrderDatas)

            {

                int characterId = pair.Value.CharacterID;

                if (characterId == this.SpecialOrderCharacter.CharacterID)

                {

                    this.SpecialOrderCharacter.CreateOrderInfo(pair.Value);

                }

                else

                {

                    if (!this.OrderCharacterInfoDict.ContainsKey(characterId))

                    {

                        this.OrderCharacterInfoDict.Add(characterId, new OrderCharacterInfo(characterId, false));

                    }

                    this.OrderCharacterInfoDict[characterId].CreateOrderInfo(pair.Value);

                }

            }

            this.RefreshOrderQueue();

        }

        #endregion



        public void Ready()

        {



        }



        public void Destroy()

        {



        }



        public EDataType GetDataType()

        {

            return EDataType.GameData;

        }

        public string ToJsonKey()

        {

            return "Order";

        }

        /// <summary>
        /// Regular records go under OrderInfos and the special one under SpecialOrder. OrderQueue
        /// and UnlockOrderID are not written, because loading rebuilds them from the records.
        /// </summary>
        public JObject ToJsonValue()

        {

            JObject json = new JObject();

            JArray array = new JArray();

            foreach (KeyValuePair<int, OrderCharacterInfo> pair in this.OrderCharacterInfoDict)

            {

                array.Add(pair.Value.ToJson());

            }



            json["OrderInfos"] = array;

            json["SpecialOrder"] = this.SpecialOrderCharacter.ToJson();

            json["UnlockNum"] = this.UnlockOrderNumSpecialOrderReady;

            return json;

        }



        /// <summary>
        /// Protobuf form with the same three parts as ToJsonValue.
        /// </summary>
        public IMessage ToProtobuf()

        {

            List<PbOrderInfo> list = new List<PbOrderInfo>();

            foreach (KeyValuePair<int, OrderCharacterInfo> pair in this.OrderCharacterInfoDict)

            {

                list.Add(pair.Value.ToProtobuf());

            }

            return new PbOrder()

            {

                OrderInfos = { list },

                SpecialOrder = this.SpecialOrderCharacter.ToProtobuf(),

                UnlockNum = this.UnlockOrderNumSpecialOrderReady

            };

        }



        public void Clear()

        {

        }

        #region 订单逻辑



        /// <summary>

        /// 解锁订单

        /// </summary>

        public void UnlockOrder(int OrderID)

        {

            // The order's table row decides whose record holds it: the special record when the
            // CharacterIDs match, otherwise the regular record. That record is marked unlocked
            // even when the ID is already listed; only the list add is skipped, with a warning.
            OrderData orderData = this.GetOrderData(OrderID);

            (orderData.CharacterID == this.SpecialOrderCharacter.CharacterID ? this.SpecialOrderCharacter : this.GetOrederCharacterInfo(orderData.CharacterID)).UnlockOrder(OrderID);

            if (this.UnlockOrderID.Contains(OrderID))

            {

                Debug.LogWarning("重复解锁订单");

                return;

            }

            this.UnlockOrderID.Add(OrderID);

        }



        /// <summary>

        /// 吃掉完成的订单

        /// </summary>

        public void EatOrder(OrderCharacterInfo characterInfo)

        {

            // Steps run in this order. The record goes Free with an end time from server time and
            // leaves the queue. Then RefreshOrderQueue may fill the freed slot, possibly with this
            // same character if it still stands in a building.
            characterInfo.OrderState = OrderCharacterState.Free;

            characterInfo.OrderEndTime = Singleton<Utility>.Ins.ServerTime.ToDateTime();

            this.RemoveFromOrderQueue(characterInfo);

            RefreshOrderQueue();

            EventOnOrderStateChange?.Trigger();

            // Completion is reported once for each parameter of running CompleteOrder tasks, then
            // once more with this order's ID.
            List<int> taskTargetIds = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.CompleteOrder);

            for (int i = 0; i < taskTargetIds.Count; i++)

            {

                TaskEvent.EventOnCompleteOrder.Trigger(taskTargetIds[i]);

            }

            TaskEvent.EventOnCompleteOrder.Trigger(characterInfo.OrderID);

           Debug.Log("世界树吃掉订单");

            Client.Ins.WorldTree.TriggerCurrentTask(6, 1);

        }



        /// <summary>

        /// 刷新订单序列

        /// </summary>

        public void RefreshOrderQueue()

        {

            // Candidates are the special character and each regular one that the terrain building
            // check reports as placed, as long as they are not already queued.
            List<OrderCharacterInfo> toAddInOrderQueue = new List<OrderCharacterInfo>();



            if (Client.Ins.TerrainBuilding.IsSpecialCharacterPutIntoBuilding && !this.SpecialOrderCharacter.IsInOrderQueue)

            {

                toAddInOrderQueue.Add(this.SpecialOrderCharacter);

            }

            foreach (KeyValuePair<int, OrderCharacterInfo> pair in this.OrderCharacterInfoDict)

            {

                if (Client.Ins.TerrainBuilding.IsCharacterPutIntoBuilding(pair.Value.CharacterID) && !pair.Value.IsInOrderQueue)

                {

                    toAddInOrderQueue.Add(pair.Value);

                }

            }



            // Shuffling first makes random which candidates get in when slots run short. With 3
            // queued and 4 candidates, 2 random candidates join and the other two wait for a later
            // refresh.
            ShuffleHelper.KnuthDurstenfeld(toAddInOrderQueue);

            foreach (OrderCharacterInfo addInfo in toAddInOrderQueue)

            {

                if (this.OrderQueue.Count >= OrderQueueMaxLimit)

                {

                    break;

                }

                addInfo.IsInOrderQueue = true;

                this.OrderQueue.Add(addInfo);

            }

        }



        /// <summary>

        /// 从队列中删除订单

        /// </summary>

        public void RemoveFromOrderQueue(OrderCharacterInfo removeInfo)

        {

            // Clears the flag as well, so RefreshOrderQueue can pick this character again.
            removeInfo.IsInOrderQueue = false;

            this.OrderQueue.Remove(removeInfo);

        }



        /// <summary>

        /// 根据OrderID来获取订单数据

        /// </summary>

        public OrderData GetOrderData(int orderID)

        {

            // An unknown ID is logged and gives null, so callers that use the result directly need
            // a valid ID.
            if (this.OrderDatas.ContainsKey(orderID))

            {

                return this.OrderDatas[orderID];

            }

            else

            {

                Debug.LogError("不存在对应的订单ID" + orderID);

                return null;

            }

        }



        /// <summary>

        /// 根据角色ID来获取角色订单信息

        /// </summary>

        public OrderCharacterInfo GetOrederCharacterInfo(int characterID)

        {

            // Only regular characters are in this dictionary; the special character's ID is logged
            // as unknown here and gives null.
            if (this.OrderCharacterInfoDict.ContainsKey(characterID))

            {

                return this.OrderCharacterInfoDict[characterID];

            }

            else

            {

                Debug.LogError("不存在对应的角色ID" + characterID);

                return null;

            }

        }



        /// <summary>

        /// 获取订单序列里面，有订单状态的角色，并根据订单状态为完成、制作完成、正在制作进行排序

        /// </summary>

        public List<OrderCharacterInfo> GetNotFreeCharacterInfoInQueue()

        {

            // States are refreshed first, so time-based moves to Ready or Finish show up in the
            // result. Free characters are left out.
            this.RefreshAllCharacterState();

            List<OrderCharacterInfo> notFreeCharacterInfos = new List<OrderCharacterInfo>();

            foreach (OrderCharacterInfo characterInfo in this.OrderQueue)

            {

                if (characterInfo.OrderState != OrderCharacterState.Free)

                {

                    notFreeCharacterInfos.Add(characterInfo);

                }

            }

            // Bubble sort using IsBefore. The flag records whether a pass swapped anything, and
            // the loop ends early after a pass with no swap.
            for (int i = 0; i < notFreeCharacterInfos.Count - 1; i++)

            {

                bool stop = false;

                for (int j = 0; j < notFreeCharacterInfos.Count - i - 1; j++)

                {

                    if (!notFreeCharacterInfos[j].IsBefore(notFreeCharacterInfos[j + 1]))

                    {

                        OrderCharacterInfo temp = notFreeCharacterInfos[j];

                        notFreeCharacterInfos[j] = notFreeCharacterInfos[j + 1];

                        notFreeCharacterInfos[j + 1] = temp;

                        stop = true;

                    }

                }

                if (!stop)

                {

                    break;

                }

            }

            return notFreeCharacterInfos;

        }



        /// <summary>

        /// 获取序列里面已经完成的订单，并按照完成时间进行排序

        /// </summary>

        public List<OrderCharacterInfo> GetFinishCharacterInfoInQueue()

        {

            // Keeps only finished records, with the oldest OrderFinishTime first.
            this.RefreshAllCharacterState();

            List<OrderCharacterInfo> finishOrderCharacterInfos = new List<OrderCharacterInfo>();

            foreach (OrderCharacterInfo characterInfo in this.OrderQueue)

            {

                if (characterInfo.OrderState == OrderCharacterState.Finish)

                {

                    finishOrderCharacterInfos.Add(characterInfo);

                }

            }

            return finishOrderCharacterInfos.OrderBy(temp => temp.OrderFinishTime).ToList();

        }



        /// <summary>

        /// 材料是否足够

        /// </summary>

        public bool IsRawMaterialEnough(int orderID)

        {

            // Compares each required amount with the bag amount, index by index. Needing 3 of an
            // item while the bag holds 2 returns false at that index. An order with no materials
            // counts as enough.
            OrderData orderData = this.GetOrderData(orderID);

            for (int i = 0; i < orderData.RawMaterialBagItemID.Count; i++)

            {

                if (Client.Ins.Bag.AcquireItemInfo(orderData.RawMaterialBagItemID[i]).Amount < orderData.RawMaterialNum[i])

                {

                    return false;

                }

            }

            return true;

        }



        /// <summary>

        /// 获取完成时间

        /// </summary>

        public DateTime GetFinishTime(OrderCharacterInfo characterInfo)

        {

            // Start time plus OrderTime seconds, so any speed-up already applied to OrderTime is
            // reflected.
            return characterInfo.OrderStartTime.AddSeconds(characterInfo.OrderTime);

        }



        /// <summary>

        /// 获取制作剩余时间，用于展示

        /// </summary>

        public int GetProduceLeftTime(OrderCharacterInfo characterInfo)

        {

            // Whole seconds left, truncated toward zero: OrderTime 120 with 45.5 s elapsed gives
            // 74. The value goes negative once the time is past.
            TimeSpan timeSpan = Singleton<Utility>.Ins.ServerTime.ToDateTime() - characterInfo.OrderStartTime;

            return (int)(characterInfo.OrderTime - timeSpan.TotalSeconds);

        }



        public static string LeftTimeToString(int leftTime)

        {

            // Zero or negative shows 00:00. Otherwise minutes and seconds are each padded to two
            // digits, so 125 becomes 02:05. Minutes are not capped, so 6000 shows 100:00.
            if (leftTime > 0)

            {

                int min = leftTime / 60;

                int second = leftTime % 60;

                return min.ToString().PadLeft(2, '0') + ":" + second.ToString().PadLeft(2, '0');

            }

            return "00:00";

        }



        /// <summary>

        /// 获取角色头像

        /// </summary>

        /// <param name="orderId">订单ID</param>

        public Sprite GetCharacterIcon(int orderId)

        {

            // Returns null when the order is unknown or no human data matches the order's
            // CharacterID.
            var data = GetOrderData(orderId);

            if (data != null)

            {

                var humanDataList = Client.Ins.MergeForest.GetHumanDataByItemID(data.CharacterID);

                if (humanDataList != null)

                {

                    return Utility.Ins.GetSpriteByID(humanDataList.AvatarID);

                }

            }

            return null;

        }



        /// <summary>

        /// VIP加速增加的情况下有可能错过完成订单的操作当VIP开启之后

        /// </summary>

        public void VIPSpeedUp()

        {

            // Covers orders already producing when VIP turns on. Only Produce records without the
            // flag have their remaining time cut, so repeating the call changes nothing.
            if (this.SpecialOrderCharacter.OrderState == OrderCharacterState.Produce)

            {

                if (!this.SpecialOrderCharacter.HasSpeedUpByVIP)

                {

                    this.VIPSpeedUpLeftTime(this.SpecialOrderCharacter);

                }

            }



            foreach (KeyValuePair<int, OrderCharacterInfo> pair in this.OrderCharacterInfoDict)

            {

                if (pair.Value.OrderState == OrderCharacterState.Produce)

                {

                    if (!pair.Value.HasSpeedUpByVIP)

                    {

                        this.VIPSpeedUpLeftTime(pair.Value);

                    }

                }

            }

        }



        private void VIPSpeedUpLeftTime(OrderCharacterInfo characterInfo)

        {



            // Only the part of the time still remaining is cut. With OrderTime 100 and 40 s
            // elapsed, 60 remain, and a MonthTicketPerTime of 0.2 would lower OrderTime by 12 to
            // 88.
            TimeSpan timeSpan = Singleton<Utility>.Ins.ServerTime.ToDateTime() - characterInfo.OrderStartTime;

            float leftTime = (float)(characterInfo.OrderTime - timeSpan.TotalSeconds);

            characterInfo.OrderTime -= Client.Ins.MergeForest.MonthTicketPerTime * leftTime;

            characterInfo.HasSpeedUpByVIP = true;

        }



        /// <summary>

        /// 给角色加速

        /// </summary>

        public void GetGuildSpeedUpHelp(OrderCharacterInfo characterInfo,int count)

        {

            // Each help removes speedUpOnce seconds, floored at zero, which lets the next produce
            // check finish the order. The flag is also set, so a later VIPSpeedUp skips this
            // order.
            characterInfo.OrderTime -= Client.Ins.Guild.speedUpOnce * count;

            characterInfo.OrderTime = Mathf.Max(0, characterInfo.OrderTime);

            characterInfo.HasSpeedUpByVIP = true;

        }



        /// <summary>

        /// 刷新角色空闲时间，如果完成空闲，随机给予订单

        /// </summary>

        public void RefreshCharacterFreeTime(OrderCharacterInfo characterInfo)

        {

            // Nothing happens until ReadyTime seconds of server time have passed since
            // OrderEndTime.
            if ((Singleton<Utility>.Ins.ServerTime.ToDateTime() - characterInfo.OrderEndTime).TotalSeconds >= ReadyTime)

            {

                if (characterInfo.IsSpeicalCharacter)

                {

                    characterInfo.OrderState = OrderCharacterState.Ready;

                    // The special character draws from every unlocked order in the module. With
                    // none unlocked it takes the first entry of its own OrderInfoDict, which needs
                    // at least one table row for it.
                    if (this.UnlockOrderID.Count == 0)

                    {

                        characterInfo.OrderID = this.SpecialOrderCharacter.OrderInfoDict.ToList()[0].Value.OrderID;

                    }

                    else

                    {

                        characterInfo.OrderID = this.UnlockOrderID[Random.Range(0, this.UnlockOrderID.Count)];

                    }

                    // Records how many orders were unlocked at the moment this order was assigned.
                    this.UnlockOrderNumSpecialOrderReady = this.UnlockOrderID.Count;

                    // The image refresh runs only after OrderManager has initialised; the state
                    // change itself does not depend on it.
                    if (OrderManager.Ins != null && OrderManager.Ins.hasInit)

                        OrderManager.Ins.GetOrderCharacter(characterInfo.CharacterID).RefreshOrderImage();

                    EventOnOrderStateChange?.Trigger();

                }

                else

                {

                    // A regular character draws only from its own unlocked orders. With none it
                    // stays Free and is checked again on the next refresh.
                    List<int> unlockOrderIDs = characterInfo.GetAllUnlockOrderID();

                    if (unlockOrderIDs.Count > 0)

                    {

                        characterInfo.OrderState = OrderCharacterState.Ready;

                        characterInfo.OrderID = unlockOrderIDs[Random.Range(0, unlockOrderIDs.Count)];

                        if (OrderManager.Ins != null && OrderManager.Ins.hasInit)

                            OrderManager.Ins.GetOrderCharacter(characterInfo.CharacterID).RefreshOrderImage();

                        EventOnOrderStateChange?.Trigger();

                    }

                }

            }

        }



        /// <summary>

        /// 刷新角色制作订单状态，如果在制作中，完成订单

        /// </summary>

        public void RefreshCharacterProduceTime(OrderCharacterInfo characterInfo)

        {

            // The comparison is strict, so at exactly OrderTime seconds the order is still
            // producing.
            if ((Singleton<Utility>.Ins.ServerTime.ToDateTime() - characterInfo.OrderStartTime).TotalSeconds > characterInfo.OrderTime)

            {

                characterInfo.FinishOrder();

            }

        }



        /// <summary>

        /// 刷新所有角色  订单状态

        /// </summary>

        public void RefreshAllCharacterState()

        {

            //刷新自己的订单状态

            this.RefreshCharacterState(SpecialOrderCharacter);



            // The special record is not in this dictionary, so it needs the separate call above.
            foreach (KeyValuePair<int, OrderCharacterInfo> pair in this.OrderCharacterInfoDict)

            {

                this.RefreshCharacterState(pair.Value);

            }

        }



        /// <summary>

        /// 刷新单个角色状态

        /// </summary>

        public void RefreshCharacterState(OrderCharacterInfo characterInfo)

        {

            // Only Free and Produce have time-based moves. Ready waits for StartMakeOrder and
            // Finish waits for EatOrder.
            switch (characterInfo.OrderState)

            {

                case OrderCharacterState.Free:

                    this.RefreshCharacterFreeTime(characterInfo);

                    break;

                case OrderCharacterState.Produce:

                    this.RefreshCharacterProduceTime(characterInfo);

                    break;

            }

        }



        #endregion    

    }

}
