/*
 * Handles in-app purchases. The code loads the product list from the server, passes store IDs to
 * the native layer for pricing, and grants currency and VIP experience from the server's pay
 * results. InitData registers two native events: "IAP.Update" merges native prices into config,
 * and "IAP.Result" re-queries pay results and grants them. InitProducts runs one chain: reload
 * products, push store IDs, rebuild month-card totals, fire OnUpdateIapProducts, then query and
 * grant results. IAPPayOrder fetches the product list and creates server orders that it hands to a
 * native pay function. The module persists nothing, because its JSON and protobuf accessors return
 * null.
 */
using System;
using System.Collections.Generic;
using Auth;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using XPlugin.XGameCenter;

namespace GameClient
{
    public class IAPModule : BaseModule
    {
        /// <summary>
        /// Triggered by InitProducts once products are reloaded and the month-card totals are
        /// rebuilt.
        /// </summary>
        public static ClientEvent OnUpdateIapProducts = new ();
        
        private Dictionary<int, IAPProduct> Products = new ();
        public Dictionary<int, int> MonthCardTotalRewards = new ();
        
        /// <summary>
        /// Only these item types are granted from pay-result payloads; other entries are skipped by
        /// UpdateResults.
        /// </summary>
        private List<ItemType> AutoRestoreItemTypeList = new List<ItemType>(){
            ItemType.Gold,
            ItemType.Diamond,
            ItemType.VIPExp};
        
        #region 接口
        public void InitJson(JObject json)
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            Client.Ins.Native.RegisterEvent("IAP.Update", (JObject result) =>
            {
                // The native result is merged into the existing IAPPrice config object and sent
                // back wrapped under the same key.
                var joPrice = new JObject { ["IAPPrice"] = Client.Ins.Config["IAPPrice"].OptObject().Merge(result) };
                Client.Ins.Config.UpdateNativeConfig(joPrice);
            });
            Client.Ins.Native.RegisterEvent("IAP.Result", (JObject result) =>
            {
                this.QueryResults((JArray info, List<int> idList) =>
                {
                    UpdateResults(info, idList, isRestore:true);
                });
            });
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
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }
        #endregion 接口
        
        #region 业务逻辑
        private void InitMonthCardTotalReward()
        {
            // Sums the item rewards of the month-card product. For example, pairs [1,100], [1,50],
            // [2,5] give {1:150, 2:5}. The map is reset first, so a missing product leaves it
            // empty.
            var monthCardDesp = GetProduct(ProductEnum.forest_special_offer_9_99);
            MonthCardTotalRewards = new Dictionary<int, int>();
            if (monthCardDesp == null) return;

            foreach (var good in monthCardDesp.Goods)
            {
                // Each Goods element is cast to an array of [itemID, count] pairs.
                foreach (JArray element in (JArray)good)
                {
                    var itemID = element[0].AsInt(); 
                    var itemCount = element[1].AsInt();
                    
                    if (MonthCardTotalRewards.ContainsKey(itemID)) 
                        MonthCardTotalRewards[itemID] += itemCount;
                    else
                        MonthCardTotalRewards.Add(itemID, itemCount);
                }
            }
        }
        
        public void InitProducts()
        {
            UpdateProducts(() =>
            {
                var joStore = new JObject();
                foreach (var p in Products.Values)
                {
                    // Maps each store ID to the integer product type for the native price lookup.
                    joStore.Add(p.StoreID, (int) p.Type);
                }
                Client.Ins.Native.UpdatePrice(joStore);
                InitMonthCardTotalReward();
                OnUpdateIapProducts.Trigger();
                QueryResults((JArray info, List<int> idList) =>
                {
                    UpdateResults(info, idList);
                });
            });
        }

        public void UpdateProducts(System.Action cb)
        {
            // Products is emptied before the request, so until the callback GetProduct returns
            // null and GetProductList is empty. The callback's dictionary then replaces it
            // wholesale.
            Products.Clear();
            IAPPayOrder.GetProductList((Dictionary<int, IAPProduct> list) =>
            {
                Products = list;
                cb?.Invoke();
            });
        }
        
        public void QueryResults(Action<JArray, List<int>> callback)
        {
            Client.Ins.NewNetWork.Req("Order.GetPayResult",
                new JObject { ["pkgType"] = XGameCenter.AppConfig.PkgType },
                false,
                ret =>
                {
                    // A null response or a non-array result reports (null, null), which
                    // UpdateResults ignores.
                    if (ret == null || !ret.Ret.IsArray)
                    {
                        callback(null, null);
                        return;
                    }

                    // Flattens every order's payload into one array and records each order's
                    // iapId, so two orders for the same product add its VIP experience twice.
                    var all = new JArray();
                    var IDList = new List<int>();
                    foreach (var orderInfo in ret.Ret.AsArray())
                    {
                        var orderObj = orderInfo.AsObject();
                        var arr = orderObj["payload"].AsArray();
                        all.AddRange(arr);
                        IDList.Add(orderObj["iapId"].AsInt());
                    }

                    callback(all, IDList);
                }
            );
        }

        public void UpdateResults(JArray result, List<int> idList, bool isRestore = false)
        {
            // Both the payload and the ID list must be non-empty, or nothing is granted.
            if (result == null || result.Count <= 0 || idList == null || idList.Count == 0) return;

            Dictionary<ItemType, int> itemDic = new();

            // Each entry is [type, amount] and is summed per allowed type. For example,
            // [Gold,100], [Gold,50], [Diamond,10] give Gold 150 and Diamond 10.
            foreach (var item in result)
            {
                var itemType = item[0].OptEnum<ItemType>();
                if (AutoRestoreItemTypeList.Contains(itemType))
                {
                    if (itemDic.ContainsKey(itemType))
                    {
                        itemDic[itemType] += item[1].OptInt();
                    }
                    else
                    {
                        itemDic.Add(itemType, item[1].OptInt());
                    }

                }
            }

            foreach (var item in itemDic)
            {
                Client.Ins.Bag.AddItem((int)item.Key, item.Value);
            }
            
            // VIP experience comes from the product table, not the payload; IDs missing from
            // Products add nothing.
            var vipExp = 0;
            foreach (var id in idList)
            {
                if (!Products.TryGetValue(id, out IAPProduct product)) continue;
                vipExp += product.VIPExp;
            }
            Client.Ins.VIP.AddExp(vipExp, true);

            // The bag is marked for saving before the upload check so that the granted items are
            // included.
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Bag);
            Client.Ins.CheckUploadData();
        }

        public List<IAPProduct> GetProductList()
        {
            var list = new List<IAPProduct>();
            foreach (var p in Products.Values) list.Add(p);
            // 按OrderIndex排序
            list.Sort((lhs, rhs) =>
            {
                // Subtracting the indexes sorts ascending, so a lower OrderIndex comes first.
                if (lhs == rhs) return 0;
                return lhs.OrderIndex - rhs.OrderIndex;
            });
            return list;
        }

        /// <summary>
        /// Returns the first product with a matching PType, or null when none matches or products
        /// are not loaded yet.
        /// </summary>
        public IAPProduct GetProduct(ProductEnum type)
        {
            foreach (var product in Products.Values)
            {
                if (product.PType == type) return product;
            }

            return null;
        }
        

        private void InitFirstChargeTotalReward()
        {
        }
        #endregion
    }
    
    public class IAPPayOrder : XGamePayOrder
    {
        private IAPPayOrder(JObject data) : base(data)
        {
            
        }

        public static void GetProductList(Action<Dictionary<int, IAPProduct>> cb)
        {
            var inputObj = new JObject();
            inputObj.Add("pkgType", Client.Ins.Native.GetPkgType());
            
            // A new dictionary is built per call. A failed request or an empty array passes it on
            // empty, and UpdateProducts then replaces Products with it. A repeated product ID
            // would throw on Add.
            var list = new Dictionary<int, IAPProduct>();
            Client.Ins.NewNetWork.Req("Order.GetList", inputObj, false, ret =>
            {
                if (ret.Success && ret.Ret.AsArray().Count > 0)
                {
                    foreach (var obj in ret.Ret.AsArray())
                    {
                        var prod = new IAPProduct(new IAPPayOrder(obj as JObject));
                        list.Add(prod.ID, prod);
                    }
                }
                
                cb?.Invoke(list);
            });
        }
        
        public void StartPay(int count, JObject otherInfo, NativePayFunc nativePayFunc, Action<JObject> cb)
        {
            // Test-buy mode returns null at once without creating an order, the same value a
            // failed order gives.
            if (Client.IsTestBuy)
            {
                cb?.Invoke(null);
                return;
            }
            Client.Ins.NewNetWork.Req("Order.CreateOrder", new JObject
            {
                ["pkgType"] = Client.Ins.Native.GetPkgType(),
                ["id"] = ID,
                ["count"] = count,
                ["payType"] = otherInfo["payType"].OptString()
            }, false, ret =>
            {
                // Any failed, null or non-object response ends with cb(null).
                if (!ret.Success || ret.Ret.IsNull || !ret.Ret.IsObject)
                {
                    cb(null);
                    return;
                }
                // Combines product fields, the server's prices, order ID and ext with the caller's
                // desc and productType, then hands everything with cb to the native pay function.
                JObject jo = new JObject();
                jo["id"] = ID;
                jo["name"] = Name;
                jo["storeID"] = StoreID;
                jo["usPrice"] = ret.Ret["usPrice"].AsFloat();
                jo["cnPrice"] = ret.Ret["cnPrice"].AsFloat();
                jo["orderId"] = ret.Ret["orderId"].AsString();
                jo["count"] = count;
                jo["desc"] = otherInfo["desc"].OptString();
                jo["type"] = otherInfo["productType"].OptInt();
                jo["ext"] = ret.Ret["ext"].OptObject();
                
                nativePayFunc.Invoke(jo, cb);
            });
        }
    }
}
