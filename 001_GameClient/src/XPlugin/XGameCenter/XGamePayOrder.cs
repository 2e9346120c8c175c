/*
 * Represents a purchasable order item and runs its purchase flow against XGameCenter. GetOrderList
 * builds items in one of two ways: from a JSON string passed in, with each item marked isOffine,
 * or from the Order.GetList reply. StartPay assembles the data handed to a caller-supplied
 * NativePayFunc. Offline items use their own prices, while online items first call
 * Order.CreateOrder and take prices, orderId and ext from its reply. GetPayResult fetches pay
 * results and expands each result's payload by its count. Each request carries the app ID, package
 * type, UDID and current uid.
 */
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;

namespace XPlugin.XGameCenter
{
    public class XGamePayOrder
    {
        public delegate void NativePayFunc(JObject data, Action<JObject> cb);

        /// <summary>
        /// Reads every field from one order object; only appStoreID is read as optional.
        /// </summary>
        protected XGamePayOrder(JObject data)
        {
            ID = data["id"].AsInt();
            Name = data["name"].AsString();
            Payload = data["payload"].AsArray();
            Info = data["info"].AsObject();
            UsPrice = data["usPrice"].AsFloat();
            CnPrice = data["cnPrice"].AsFloat();
            StoreID = data["appStoreID"].OptString();
            OrderIndex = data["order"].AsInt();
        }

        public static void GetOrderList(Action<List<XGamePayOrder>> cb, string offineIAP = null)
        {
            // A non-empty offineIAP is parsed as a JSON array of order objects. In that case cb
            // runs before this method returns and no request is made.
            if (!string.IsNullOrEmpty(offineIAP))
            {
                List<XGamePayOrder> offineOrders = new List<XGamePayOrder>();
                var arr = JArray.OptParse(offineIAP);

                foreach (var t in arr)
                {
                    var jobj = t.AsObject();
                    var order = new XGamePayOrder(jobj);
                    order.isOffine = true;
                    offineOrders.Add(order);
                }

                cb(offineOrders);
                return;
            }


            XGameCenter.RequestAPI("Order.GetList",
                    new JObject
                    {
                        ["appId"] = XGameCenter.AppConfig.AppID,
                        ["pkgType"] = XGameCenter.AppConfig.PkgType,
                        ["udid"] = XGameCenter.AppConfig.UDID,
                        ["uid"] = XGameCenter.CurUid
                    },
                    (netErr, err, ret) =>
                    {
                        List<XGamePayOrder> orders = new List<XGamePayOrder>();

                        // A null reply still gives cb an empty list rather than null, so an empty
                        // list covers both failure and an empty catalogue.
                        if (ret != null)
                            foreach (var orderJObj in ret.OptArray())
                            {
                                orders.Add(new XGamePayOrder(orderJObj.AsObject()));
                            }


                        cb(orders);
                    }
                );
        }

        /// <summary>
        /// otherInfo supplies desc and productType (default 0) on both paths, and payType only on
        /// the online path.
        /// </summary>
        public void StartPay(int count, JObject otherInfo, NativePayFunc nativePayFunc, Action<JObject> cb)
        {
            // Offline items skip the server: they pay with the prices held on the item and send no
            // orderId or ext.
            if (isOffine)
            {
                JObject data = new JObject();
                data["id"] = ID;
                data["name"] = Name;
                data["storeID"] = StoreID;
                data["uid"] = XGameCenter.CurUid;
                data["usPrice"] = UsPrice;
                data["cnPrice"] = CnPrice;
                data["count"] = count;
                data["desc"] = otherInfo["desc"].OptString();
                data["type"] = otherInfo["productType"].OptInt(0);

                nativePayFunc(data, cb);
                return;
            }

            XGameCenter.RequestAPI("Order.CreateOrder", new JObject()
            {
                ["appId"] = XGameCenter.AppConfig.AppID,
                ["pkgType"] = XGameCenter.AppConfig.PkgType,
                ["udid"] = XGameCenter.AppConfig.UDID,
                ["uid"] = XGameCenter.CurUid,

                ["id"] = ID,
                ["count"] = count,
                ["payType"] = otherInfo["payType"].OptString(),
            }, (netErr, err, ret) =>
            {
                // A missing or non-object reply ends with cb(null), and nativePayFunc is not
                // called.
                if (ret == null || !ret.IsObject)
                {
                    cb(null);
                    return;
                }

                JObject data = new JObject();
                data["id"] = ID;
                data["name"] = Name;
                data["storeID"] = StoreID;
                data["uid"] = XGameCenter.CurUid;
                // Prices here come from the server reply, not from the item's own fields.
                data["usPrice"] = ret["usPrice"].AsFloat();
                data["cnPrice"] = ret["cnPrice"].AsFloat();
                data["orderId"] = ret["orderId"].AsString();
                data["count"] = count;
                data["desc"] = otherInfo["desc"].OptString();
                data["type"] = otherInfo["productType"].OptInt(0);
                data["ext"] = ret["ext"].OptObject();

                nativePayFunc(data, cb);
            });
        }

        /// <summary>
        /// Builds the item summary without count, orderId, payload or Info.
        /// </summary>
        public JObject ToJson()
        {
            var jobj = new JObject();
            jobj["id"] = ID;
            jobj["name"] = Name;
            jobj["storeID"] = StoreID;
            jobj["uid"] = XGameCenter.CurUid;
            jobj["usPrice"] = UsPrice;
            jobj["cnPrice"] = CnPrice;
            return jobj;
        }

        public static void GetPayResult(Action<JArray> cb)
        {
            XGameCenter.RequestAPI("Order.GetPayResult",
                    new JObject
                    {
                        ["appId"] = XGameCenter.AppConfig.AppID,
                        ["pkgType"] = XGameCenter.AppConfig.PkgType,
                        ["udid"] = XGameCenter.AppConfig.UDID,
                        ["uid"] = XGameCenter.CurUid
                    },
                    (netErr, err, ret) =>
                    {
                        // A reply that is not an array gives cb(null); an empty array gives an
                        // empty JArray.
                        if (ret == null || !ret.IsArray)
                        {
                            cb(null);
                            return;
                        }
                        var arr = ret.AsArray();
                        JArray payload = new JArray();
                        foreach (JToken i in arr)
                        {
                            var obj = i.AsObject();
                            var list = obj["payload"].AsArray();
                            int count = obj["count"].AsInt();
                            // Each result's payload is appended count times. For example, payload
                            // [a,b] with count 3 adds a,b,a,b,a,b, and a count of 0 adds nothing.
                            for (int j = 0; j < count; j++)
                            {
                                payload.AddRange(list);
                            }
                        }
                        cb(payload);
                    }
                );
        }

        #region XGamePayOrder Attributes
        //-------------------------------------------
        //序号
        public int ID;
        //名称
        public string Name;
        //物品列表
        public JArray Payload;
        //额外数据
        public JObject Info;
        //价格
        public float UsPrice;
        public float CnPrice;
        //排序
        public int OrderIndex;
        //苹果支付编号
        public string StoreID;

        //离线订单
        public bool isOffine;
        #endregion
    }
}
