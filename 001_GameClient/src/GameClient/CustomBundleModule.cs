/*
 * Keeps one time-limited custom bundle offer: which IAP product is on sale, when it expires, and
 * which items the player picked for it. InitData loads the selectable items for each product from
 * the SelectPackage table. InitProducts then waits for the client and the discount gift module,
 * groups IAP products by discount type, and either rolls a new offer or resumes a saved one with
 * an expiry timer. A new offer is rolled only when the discount gift module allows it, and a
 * successful roll marks the custom bundle as the last refreshed bundle. State is saved both as
 * JSON and as PbCustomBundle, and an expiry that happens while the dialog is open is deferred
 * through needReset.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Auth;
using FX;
using GameClient.DiscountGift;
using Google.Protobuf;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using XUI;
using Random = UnityEngine.Random;
namespace GameClient
{
    public class CustomBundleModule:BaseModule
    {
        /// <summary>
        /// IAP products grouped by their CustomBundleDiscountType. Products whose type is 0 are
        /// left out, and each list keeps the order returned by IAP.GetProductList.
        /// </summary>
        public Dictionary<CustomBundleDiscountType, List<IAPProduct>> Products = new Dictionary<CustomBundleDiscountType, List<IAPProduct>>();
        public ProductEnum CurrentSelectProduct;
        private long _endTime;
        /// <summary>
        /// For each product, the integer pairs parsed from its SelectItems column; filled once in
        /// InitData.
        /// </summary>
        private Dictionary<ProductEnum, List<(int, int)>> SelectableItemList = new Dictionary<ProductEnum, List<(int, int)>>();
        public List<(int,int)> SelectedItems = new List<(int, int)>();
        
        public static ClientEvent EventRefreshSelectItems = new ClientEvent();
        public static ClientEvent EventActivityEnd = new ClientEvent();
        public long EndTime
        {
            
            get => _endTime;
            set {
                _endTime = value;
                // Every assignment marks this module through SetAndSaveLocalUploadTime, including
                // assignments during loading and resets.
                Client.Ins.SetAndSaveLocalUploadTime(this);
            }
        }
        
        /// <summary>
        /// Added to TimeUtil.Timestamp when an offer is rolled, so each offer lasts 43200 timestamp
        /// units.
        /// </summary>
        const long EnableTime = 12 * 3600; 

        /// <summary>
        /// True only while an offer has been rolled and its end time is still ahead.
        /// </summary>
        public bool IsValid => EndTime > TimeUtil.Timestamp&& CurrentSelectProduct != 0;
        public const int MaxCanSelectItemsCount =3;

        private CustomBundleDiscountType lastType =CustomBundleDiscountType.None;
        private bool needReset;
        /// <summary>
        /// A roll is allowed only when the discount gift module is unlocked, its last refreshed
        /// bundle is DiscountGift or None, and no product is selected. RefreshProduct sets
        /// lastRefreshBundle to CustomBundle, so this stays false after a roll until that value
        /// changes back.
        /// </summary>
        private bool canRefresh
        {
            get
            {
                if (Client.Ins.DiscountGift.IsUnlocked &&
                    (Client.Ins.DiscountGift.lastRefreshBundle == TimeLimitBundleType.DiscountGift ||
                     Client.Ins.DiscountGift.lastRefreshBundle == TimeLimitBundleType.None))
                {
                    return CurrentSelectProduct == ProductEnum.NULL;
                }

                return false;
            }
        }

         public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            JsonLiteDB.TableReader reader = db["SelectPackage"].GetReader();
            while (reader.Read())
            {
                List<(int, int)> itemsInfo = new List<(int, int)>();
                // Each "|"-separated entry is split on ","; fields 1 and 2 become the pair and
                // field 0 is not read, so "a,101,5" yields (101, 5). A non-numeric field makes
                // int.Parse throw.
                foreach (string item in reader["SelectItems"].AsString().Split("|"))
                {
                    var iteminfo = item.Split(",");
                    itemsInfo.Add((int.Parse(iteminfo[1]), int.Parse(iteminfo[2])));
                }
                
                // Dictionary.Add throws if two rows share a GoodsID, and Enum.Parse throws if a
                // GoodsID names no ProductEnum member.
                SelectableItemList.Add(Enum.Parse<ProductEnum>(reader["GoodsID"].AsString()),itemsInfo);
            }
            // The callback runs before product grouping, which continues asynchronously after the
            // client reports it is ready.
            cb?.Invoke();
            InitProducts();
            DiscountGiftModule.ActivityEndEvent.Register(OnEventDiscountGiftEnd);
        }
        
        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public void InitJson(JObject json)
        {
            // Missing keys fall back to the Opt defaults. SelectedItems is appended to here, not
            // cleared first.
            CurrentSelectProduct = json["CurrentProduct"].OptEnum<ProductEnum>();
            EndTime =  json["EndTime"].OptLong();
            foreach (var items in json["SelectedItem"].OptArray())
            {
                var jArray = items as JArray;
                SelectedItems.Add((jArray[0].AsInt(), jArray[1].AsInt()));
            }
            lastType = json["LastType"].OptEnum<CustomBundleDiscountType>(CustomBundleDiscountType.None);
            needReset = json["NeedReset"].OptBool();
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public string ToJsonKey()
        {
            return "CustomBundle";
        }

        public IMessage ToProtobuf()
        {
            var value = new PbCustomBundle()
            {
                CurrentProduct = (int)CurrentSelectProduct,
                EndTime = EndTime,
                LastType = (int)lastType,
                NeedReset = needReset
            };
            foreach (var VARIABLE in SelectedItems)
            {
                // SelectedItems is written as a map keyed by each pair's first element, so a
                // repeated first element makes MapField.Add throw.
                value.SelectedItems.Add(VARIABLE.Item1,VARIABLE.Item2);
            }

            return value;
        }

        public void Clear()
        {
        }

        public void InitProtobuf(ByteString msg)
        {
            var pb_bagInfo = new PbCustomBundle();
            // With a null message every field keeps its protobuf zero value, so no product is set
            // and the end time becomes 0.
            if (msg != null)
            {
                pb_bagInfo.MergeFrom(msg);
            }

            CurrentSelectProduct = (ProductEnum)pb_bagInfo.CurrentProduct;
            EndTime = pb_bagInfo.EndTime;
            if (pb_bagInfo.SelectedItems != null)
            {
                foreach (var VARIABLE in pb_bagInfo.SelectedItems)
                {
                    SelectedItems.Add((VARIABLE.Key,VARIABLE.Value));
                }
            }
            lastType = (CustomBundleDiscountType)pb_bagInfo.LastType;
            needReset =  pb_bagInfo.NeedReset;
        }
        
         public JObject ToJsonValue()
        {
            var json = new JObject();
            json["CurrentProduct"] = (int)CurrentSelectProduct;
            json["EndTime"] = EndTime;
            // Each pick becomes a two-element array, the same shape InitJson reads back through
            // jArray[0] and jArray[1].
            JArray result = new JArray();
            foreach (var VAR in SelectedItems)
            {
                JArray itemInfo = new JArray();
                itemInfo.Add(VAR.Item1);
                itemInfo.Add(VAR.Item2);
                result.Add(itemInfo);
            }
            json["SelectedItem"] = result;
            json["LastType"] = (int)lastType;
            json["NeedReset"] = needReset;
            return json;
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        async Task InitProducts()
        {
            // Polls once per yielded continuation, first until the client is initialized and then
            // until the discount gift products are, so grouping starts only after both flags are
            // set.
            while (!Client.Ins.Inited)
            {
                await Task.Yield();
            }
            while (!Client.Ins.DiscountGift.productInitDone)
            {
                await Task.Yield();
            }
            foreach (var product in Client.Ins.IAP.GetProductList())
            {
                if (product.CustomBundleDiscountType != 0)
                {
                    if (Products.TryGetValue(product.CustomBundleDiscountType, out List<IAPProduct> list))
                    {
                        list.Add(product);
                    }
                    else
                    {
                        Products.Add(product.CustomBundleDiscountType,new List<IAPProduct>(){product});
                    }
                }
            }
            
            // A saved offer whose end time has passed is cleared first. This sets
            // CurrentSelectProduct to NULL, which can make canRefresh true.
            if (EndTime < TimeUtil.Timestamp)
            {
                ResetProduct();
            }
            // Rolling comes first when the discount gift sale has closed. Otherwise a saved offer
            // that is still valid gets its expiry timer armed again and its dialog queued again.
            if (Client.Ins.DiscountGift.SaleCloseTime < TimeUtil.Timestamp && canRefresh)
            {
                RefreshProduct();
            }
           
            else if (IsValid)
            {
                Utility.Ins.AddTimer(EndTime, ActivityEnd);
                CheckOpen();
            }
            
        }
        
        public IAPProduct RefreshProduct()
        {
            // The previous offer is cleared first, so a failed roll leaves no offer at all.
            ResetProduct();
            IAPProduct productInfo = null;
            DiscountGiftData data = Client.Ins.DiscountGift.GetTargetDiscountGiftData();
            // The discount gift module chooses the type from its current data and the previous
            // type. The result is stored as lastType even when no product of that type exists.
            var type = (CustomBundleDiscountType)Client.Ins.DiscountGift.GetTargetCustomBundleDiscountType(data,lastType);
            this.lastType = type;
            if (Products.TryGetValue(type, out List<IAPProduct> list) && list.Count>0)
            {
                // Random.Range with int bounds excludes the maximum, so index falls in 0..Count-1.
                var index = Random.Range(0, list.Count);
                productInfo = list[index];
            }
            if (productInfo != null)
            {
                CurrentSelectProduct = productInfo.PType;
                EndTime = TimeUtil.Timestamp + EnableTime;
                Client.Ins.DiscountGift.lastRefreshBundle = TimeLimitBundleType.CustomBundle;
                Utility.Ins.AddTimer(EndTime,ActivityEnd);
                // Queued as a Second-priority dialog named "CustomBundle"; DialogQueueModule opens
                // it once nothing else blocks the UI.
                Client.Ins.DialogQueue.Enqueue(()=>
                {
                    CustomBundleDialog.Show();
                },DialogType.Second,"CustomBundle");
            }

            // Null when no product matched the chosen type.
            return productInfo;

        }

        private void ActivityEnd()
        {
            // While CustomBundleDialog is open, the reset is postponed by setting needReset, which
            // CheckNeedReset later acts on. The end event fires in both cases.
            if (XUI.SingleUiBehaviour<CustomBundleDialog>.Ins)
            {
                needReset = true;
            }
            else
            {
                ResetProduct();
            }
            EventActivityEnd.Trigger();
        }
        private void ActivityForceEnd()
        {
            ResetProduct();
            EventActivityEnd.Trigger();
        }
        private void ResetProduct()
        {
            CurrentSelectProduct = ProductEnum.NULL;
            EndTime = 0;
            SelectedItems.Clear();
            needReset = false;
        }

        public void GetReward(List<(int,int)> rewardList,List<Transform> flyPosList,Action cb = null)
        {
            Singleton<EffectManager>.Ins.GetReward(rewardList,flyPosList,cb);
            // The timer is removed using the current EndTime, which is the time it was added with,
            // before ActivityForceEnd sets EndTime to 0. Reversing these two calls would pass 0
            // instead.
            Utility.Ins.RemoveTimer(EndTime,ActivityEnd);
            ActivityForceEnd();
        }

        /// <summary>
        /// Performs the reset that ActivityEnd deferred. Does nothing unless the offer expired
        /// while its dialog was open.
        /// </summary>
        public void CheckNeedReset()
        {
            if (needReset)
            {
                ResetProduct();
            }
        }

        private void OnEventDiscountGiftEnd(ClientEvent e, params object[] args)
        {
            if (canRefresh)
            {
                RefreshProduct();
            }
        }

        /// <summary>
        /// Replaces the whole selection with the given list.
        /// </summary>
        public void SelectItem(List<(int,int)> list)
        {
            SelectedItems.Clear();
            SelectedItems.AddRange(list);
        }

        /// <summary>
        /// Returns the table's own list for the current product rather than a copy, or null when
        /// the product has no SelectPackage row.
        /// </summary>
        public List<(int, int)> GetSelectableItems()
        {
            if (SelectableItemList.TryGetValue(CurrentSelectProduct, out var list))
            {
                return list;

            }

            return null;
        }

        /// <summary>
        /// Queues the offer dialog only while IsValid holds.
        /// </summary>
        private void CheckOpen()
        {
            if (IsValid)
            {
                Client.Ins.DialogQueue.Enqueue(()=>
                {
                    CustomBundleDialog.Show();
                },DialogType.Second,"CustomBundle");
            }
        }
    }
}
