/*
 * Wraps one purchasable store product built from an IAPPayOrder. The constructor copies the
 * order's JSON Info fields, prices and payload into fields, and turns each payload entry into a
 * ProductItem. Consumable starts payment through the order, then either takes a test shortcut or
 * asks Client.Ins.IAP for the results, granting VIP experience before passing the goods to the
 * callback. Restore and CheckSubscription hand the order JSON to Client.Ins.Native and report back
 * through their callbacks. Every entry point first checks PayOrder, which stays null when the
 * constructor got null, and then answers with null or false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameClient
{
    public class IAPProduct
    {
        public int ID;
        public string Name;
        public string Desc;
        public string ImgName;
        public IAPProductType Type;
        /// <summary>
        /// Raw payload array from the order; each entry is read as an array of two ints when
        /// GoodsItem is built.
        /// </summary>
        public XPlugin.Data.Json.JArray Goods;
        public float CNPrice;
        public float USPrice;
        public int OrderIndex;
        public string StoreID;
        /// <summary>
        /// Set only by CheckSubscription from the native answer, so it stays false until a check
        /// returns data.
        /// </summary>
        public bool IsAvailable;

        public IAPPayOrder PayOrder;

        /// <summary>
        /// Extra JSON sent with every StartPay call; it is built once in the constructor, so later
        /// changes to Type or Desc do not reach it.
        /// </summary>
        private XPlugin.Data.Json.JObject OtherInfo;
        public List<ProductItem> GoodsItem = new List<ProductItem>();
        public ProductEnum PType;
        public int VIPExp;
        public DiscountGift.DiscountType DiscountType;
        public CustomBundleDiscountType CustomBundleDiscountType;
        public int DiscountPriority;

        public string LocalPrice
        {
            get
            {
                // Picks the price string in this order: the US price with a dollar sign, then the
                // CN price when the language is zh, and both give way to a per-StoreID string
                // under the IAPPrice config entry when one exists. For example, USPrice 0.99 shows
                // "$0.99" unless the config holds IAPPrice[StoreID].
                string price = "$" + USPrice.ToString();
                if(XPlugin.Localization.Localization.Language == XPlugin.Localization.LanguageEnum.zh)
                    price = "￥" + CNPrice.ToString();
                if (Client.Ins.Config["IAPPrice"].IsValid && Client.Ins.Config["IAPPrice"][StoreID].IsValid)
                    price = Client.Ins.Config["IAPPrice"][StoreID].OptString(price);

                return price;
            }
        }

        public IAPProduct(IAPPayOrder info)
        {
            // A null order leaves every field at its default and PayOrder null, so Consumable,
            // Restore and CheckSubscription answer null or false at once.
            if(info == null)
                return;
            PayOrder = info;
            ID = info.ID;
            VIPExp = info.Info["vipExp"].OptInt(0);
            Name = info.Info["name"].OptString();
            Desc = info.Info["desc"].OptString();
            ImgName = info.Info["img"].OptString();
            // A missing type falls back to Consumable, which also makes Restore refuse the
            // product.
            Type = info.Info["type"].OptEnum(IAPProductType.Consumable);
            Goods = info.Payload;
            CNPrice = info.CnPrice;
            USPrice = info.UsPrice;
            OrderIndex = info.OrderIndex;
            StoreID = info.StoreID;

            OtherInfo = new XPlugin.Data.Json.JObject()
            {
                ["productType"] = (int)Type,
                ["desc"] = Desc,
                ["payType"] = Client.Ins.Config.TypeName,
            };
            PType = info.Info["ptype"].OptEnum(ProductEnum.NULL);
            DiscountType = info.Info["discount"].OptEnum(DiscountGift.DiscountType.None);
            DiscountPriority = info.Info["priority"].OptInt(0);
            this.CustomBundleDiscountType = info.Info["customBundleDiscount"].OptEnum(CustomBundleDiscountType.None);
            // Each payload entry becomes a ProductItem from its first two elements, with 0 for a
            // missing one; for example, [101, 5] gives ProductItem(101, 5).
            foreach (var item in Goods)
            {
                var productItem = new ProductItem(item[0].OptInt(0),item[1].OptInt(0));
                GoodsItem.Add(productItem);
            }
        }

        public void Consumable(System.Action<XPlugin.Data.Json.JArray> callback, bool isOnline = false)
        {
            if (PayOrder == null)
            {
                callback?.Invoke(null);
                return;
            }
            // Asks for a quantity of 1 and passes the native order routine; the lambda runs when
            // payment returns.
            PayOrder.StartPay(1, OtherInfo, Client.Ins.Native.Order,ret =>
            {
                Debug.Log(Client.IsTestBuy.ToString() + "  isbuy");
                // With the client-wide test flag set, VIP experience is granted and the order's
                // own payload is returned whatever ret holds, even null.
                if (Client.IsTestBuy)
                {
                    GetVIPExp();
                    callback?.Invoke(PayOrder.Payload);
                    return;
                }
                
                if (ret == null)
                {
                    callback?.Invoke(null);
                    return;
                }

                // A result whose type is "test" takes the same shortcut as the test flag.
                if (ret["type"].OptString("") == "test")
                {
                    GetVIPExp();
                    callback?.Invoke(PayOrder.Payload);
                    return;   
                }
                
                // Otherwise the goods come from querying purchase results. VIP experience is added
                // only when the query returns data, and the callback gets that data rather than
                // the product payload.
                Client.Ins.IAP.QueryResults((info, idList) =>
                {
                    if (info == null)
                    {
                        callback?.Invoke(null);
                        return;
                    }
                    GetVIPExp();
                    callback?.Invoke(info);
                });
            });
        }

        /// <summary>
        /// Zero or negative VIPExp adds nothing.
        /// </summary>
        private void GetVIPExp()
        {
            if (VIPExp > 0)
            {
                Client.Ins.VIP.AddExp(VIPExp,false);
            }
        }
        public void Restore(System.Action<XPlugin.Data.Json.JArray> callback)
        {
            if (PayOrder == null)
            {
                callback?.Invoke(null);
                return;
            }
            // Consumables are never restored, so the callback gets null at once.
            if (Type == IAPProductType.Consumable)
            {
                callback?.Invoke(null);
                Debug.Log("This Product is Consumable, can not restore!");
                return;
            }
            Client.Ins.Native.Restore(PayOrder.ToJson(), success =>
            {
                if (success == null)
                {
                    callback?.Invoke(null);
                    return;
                }
                // Any non-null native answer counts as success, and the callback gets this
                // product's Goods rather than the native data.
                callback?.Invoke(Goods);
            });
        }

        public void CheckSubscription(System.Action<bool> callback)
        {
            if (PayOrder == null)
            {
                callback?.Invoke(false);
                return;
            }

            // Only Subscription products are checked; every other type reports false.
            if (Type != IAPProductType.Subscription)
            {
                callback?.Invoke(false);
                Debug.Log("This Product is Subscription, can not check!");
                return;
            }
            Client.Ins.Native.CheckSubscription(PayOrder.ToJson(), info =>
            {
                // IsAvailable changes only when the native call returns data. The callback's bool
                // says whether data came back, not whether the subscription is active.
                if(info != null)
                    IsAvailable = info["IsAvailable"].OptBool(false);
                callback?.Invoke(info != null);
            });
        }
    }
}
