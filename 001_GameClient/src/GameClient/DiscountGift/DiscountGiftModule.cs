/*
 * Picks and times a single limited-time discount pack for the player and saves that choice as game
 * data. InitData loads the VIP-level weight rows, the item table and the sale length of each type.
 * It then starts InitProducts, which waits until the store product list exists, groups the
 * products by type and priority, and may refresh or reopen a sale. RefreshProduct first works
 * through the five initial packs in order. After that it rolls a discount type by weight and walks
 * down that type's priorities. Timers, level-up and custom-bundle-end events, and GetReward end
 * the current sale, which clears CurrentSelectProduct and triggers ActivityEndEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using FX;
using Random = UnityEngine.Random;
using UI;

namespace GameClient.DiscountGift
{
    public class DiscountGiftModule : BaseModule
    {
        /// <summary>
        /// The five initial packs go into InitialProducts under keys 1 to 5, and RefreshProduct
        /// offers them in that order before any weighted roll.
        /// </summary>
        private const ProductEnum FirstPack1 = ProductEnum.forest_discount_initial_pack_1;
        private const ProductEnum FirstPack2 = ProductEnum.forest_discount_initial_pack_2;
        private const ProductEnum FirstPack3= ProductEnum.forest_discount_initial_pack_3;
        private const ProductEnum FirstPack4 = ProductEnum.forest_discount_initial_pack_4;
        private const ProductEnum FirstPack5 = ProductEnum.forest_discount_initial_pack_5;
        public ProductEnum CurrentSelectProduct = ProductEnum.NULL;
        /// <summary>
        /// Filled by InitProducts, and read by RefreshProduct and GetNextPriority. For each
        /// discount type, the store products are kept sorted by DiscountPriority.
        /// </summary>
        public Dictionary<DiscountType,SortedDictionary<int,IAPProduct>> Products = new Dictionary<DiscountType, SortedDictionary<int, IAPProduct>>();
        public SortedDictionary<int,IAPProduct> InitialProducts = new SortedDictionary<int, IAPProduct>();
        /// <summary>
        /// The key is vipLevel, kept in ascending order so that GetTargetDiscountGiftData can take
        /// the first row at or above the player's VIP level.
        /// </summary>
        public SortedDictionary<int,DiscountGiftData> GiftDatas = new SortedDictionary<int, DiscountGiftData>();
        public Dictionary<int,DiscountGoodsItemData> ItemDatas = new Dictionary<int, DiscountGoodsItemData>();
        /// <summary>
        /// The sale length for each discount type is added to UI.TimeUtil.Timestamp, so it is in
        /// the same unit as that timestamp.
        /// </summary>
        private Dictionary<DiscountType,int> SaleTimeDic = new Dictionary<DiscountType, int>();//持续时间
        /// <summary>
        /// Keeps the priority last handed out for each type. GetNextPriority stores -1 once no
        /// lower priority is left. The dictionary is saved in both the JSON and protobuf forms.
        /// </summary>
        private Dictionary<DiscountType,int> DiscountPriorityDic = new Dictionary<DiscountType, int>();//折扣类型
        /// <summary>
        /// Counts the initial packs shown so far and also serves as the next key into
        /// InitialProducts, which runs from 1 to 5.
        /// </summary>
        private int InitialProductShowed;
        private bool _initialPackEnd ;

        /// <summary>
        /// Like SaleCloseTime, every assignment, including loads in InitJson and InitProtobuf,
        /// calls SetAndSaveLocalUploadTime on this module.
        /// </summary>
        public bool InitialPackEnd
        {
            get => _initialPackEnd;
            set
            {
                _initialPackEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(this);
            }
        }

        public const int UnlockLevel = 6;
        public bool IsUnlocked => Client.Ins.Player.Me.Level >= UnlockLevel;
        /// <summary>
        /// A sale counts as showing only while the player is unlocked, the close time is still in
        /// the future, and a nonzero product is selected.
        /// </summary>
        public bool IsShowing => IsUnlocked && SaleCloseTime >UI.TimeUtil.Timestamp && CurrentSelectProduct != 0;
        
        private bool _isOpen;
        private long _saleCloseTime;
        public long SaleCloseTime
        {
            get { return _saleCloseTime; }
            set
            {
                _saleCloseTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(this);
            }
        }
        
        /// <summary>
        /// Holds the type rolled last. GetTargetDiscountType leaves it out of the next roll, so the
        /// same type is not drawn twice in a row.
        /// </summary>
        private DiscountType lastType = DiscountType.None;
        public bool productInitDone = false;
        public TimeLimitBundleType lastRefreshBundle = TimeLimitBundleType.None;
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true in two cases. The first is when
        /// the last bundle was CustomBundle or None and the custom bundle has ended. The second is
        /// when neither a custom bundle nor a discount sale has ever had an end time.
        /// </summary>
        private bool canRefresh => (lastRefreshBundle == TimeLimitBundleType.CustomBundle || lastRefreshBundle == TimeLimitBundleType.None)
                                   && Client.Ins.CustomBundle.EndTime < UI.TimeUtil.Timestamp || Client.Ins.CustomBundle.EndTime == 0 && Client.Ins.DiscountGift.SaleCloseTime ==0;

        public void InitData(JsonLiteDB db, JObject json, System.Action cb)
        {
            var reader =  db["LimitDiscounts"].GetReader();
            while (reader.Read())
            {
                var data = new DiscountGiftData(reader);
                GiftDatas.Add(data.vipLevel,data);
            }

            var reader2 = db["LimitDiscountsItems"].GetReader();
            while (reader2.Read())
            {
                DiscountGoodsItemData data = new DiscountGoodsItemData(reader2);
                ItemDatas.Add(data.ID,data);
            }

            // The durations come from string values, so int.Parse throws if a key is missing or
            // not numeric.
            SaleTimeDic.Add(DiscountType.One,int.Parse(Client.Ins.SubIsland.SpecialValueDic["1DiscountPackageTime"]));
            SaleTimeDic.Add(DiscountType.Three,int.Parse(Client.Ins.SubIsland.SpecialValueDic["3DiscountPackageTime"]));
            SaleTimeDic.Add(DiscountType.Five,int.Parse(Client.Ins.SubIsland.SpecialValueDic["5DiscountPackageTime"]));
            
            // InitProducts is not awaited, so cb runs before the products are grouped.
            // productInitDone reports when grouping has finished.
            InitProducts();
            ExperienceModule.ExpLevelUpEvent.Register(OnEventPlayerLvUp);
            CustomBundleModule.EventActivityEnd.Register(OnEventCustomBundleEnd);
            cb?.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        private void OnEventPlayerLvUp(ClientEvent e, params object[] args)
        {
            var lv = (int) args[0];
            //首次解锁
            if (lv >= UnlockLevel && SaleCloseTime == 0)
            {
                Singleton<Utility>.Ins.Delay(()=> {RefreshProduct();},0.2f);
            }
        }

        private void OnEventCustomBundleEnd(ClientEvent e, params object[] args)
        {
            // A new sale is started only if the custom bundle was the last thing refreshed and the
            // discount sale has already closed.
            if(lastRefreshBundle == TimeLimitBundleType.CustomBundle && SaleCloseTime < UI.TimeUtil.Timestamp) RefreshProduct();
        }


        public static ClientEvent OnDiscountGiftUnlock = new ClientEvent();
        public static ClientEvent ActivityEndEvent = new ClientEvent();//折扣活动
        
        async Task InitProducts()
        {
            // Wait for the client and for the store's products, which the packs below are read from.
            while (!Client.Ins.Inited || Client.Ins.IAP.GetProductList().Count == 0)
            {
                await Task.Yield();
            }

            var list = Client.Ins.IAP.GetProductList();
            foreach (var iapProduct in list)
            {
                if (iapProduct.DiscountType != DiscountType.None)
                {
                    // A type appears as a key only if at least one product has it. Two products
                    // with the same type and priority would make Add throw.
                    if (Products.TryGetValue(iapProduct.DiscountType,out var item))
                    {
                        item.Add(iapProduct.DiscountPriority,iapProduct);
                    }
                    else
                    {
                        Products.Add(iapProduct.DiscountType,new SortedDictionary<int, IAPProduct>()
                        {
                            {iapProduct.DiscountPriority,iapProduct},
                        });
                    }
                }
            }
            
            InitialProducts.Add(1,Client.Ins.IAP.GetProduct(FirstPack1));
            InitialProducts.Add(2,Client.Ins.IAP.GetProduct(FirstPack2));
            InitialProducts.Add(3,Client.Ins.IAP.GetProduct(FirstPack3));
            InitialProducts.Add(4,Client.Ins.IAP.GetProduct(FirstPack4));
            InitialProducts.Add(5,Client.Ins.IAP.GetProduct(FirstPack5));

            productInitDone = true;

            // On startup an unlocked player either gets a fresh pack, or, if a saved sale is still
            // running, has its end timer re-armed and its dialog queued again.
            if(IsUnlocked) {
                if (canRefresh) RefreshProduct();
                else {
                    if(IsShowing) {
                        Singleton<Utility>.Ins.AddTimer(SaleCloseTime, ActivityEnd);
                        CheckOpen();
                    }
                }
            }
        }

        void CheckOpen()
        {
            if (IsShowing)
            {
                Client.Ins.DialogQueue.Enqueue(DiscountGiftDialog.Show, DialogType.Second, "DiscountGift", false);
            }
        }
        public DiscountGiftData GetTargetDiscountGiftData()
        {
            foreach (var item in GiftDatas)
            {
                // Example: with rows keyed 0, 3 and 6, VIP 4 picks row 6 and VIP 0 picks row 0.
                // VIP 7 finds no row here and falls through to the last row, which is 6.
                if (item.Key >= (int)Client.Ins.Player.Me.VipLevel.Level)
                {
                    return item.Value;
                }
            }

            return GiftDatas.Values.ElementAt(GiftDatas.Count - 1);
        }

        public DiscountType GetTargetDiscountType(DiscountGiftData data)
        {
            int sum = 0;
            var probDic = new Dictionary<DiscountType, float>();
            foreach (var item in data.probabilityDic)
            {
                // Leaving out lastType removes its weight from the total, so the other weights are
                // rescaled to fill 100.
                if (item.Key == lastType) continue;
                sum += item.Value;
                probDic.Add(item.Key,item.Value);
            }

            // Example: weights One 50, Three 30 and Five 20, with Three rolled last. The sum is 70
            // and the factor is about 1.4286, giving One 71.43 and Five 28.57. A roll of 80 passes
            // One's running total of 71.43 and stops at Five, where the total reaches 100.
            var factor = 100 / (float)sum;
            var ratioDic = probDic.ToDictionary(it=>it.Key,it=>it.Value * factor);
            var randomRV = Random.Range(0f, 100f);
            float temP = 0;
            foreach (var item in ratioDic)
            {
                temP += item.Value;
                if (temP >= randomRV)
                {
                    return item.Key;
                }
            }
            
            // Covers float rounding, where the running total can end just under the roll. The last
            // type is returned in that case.
            return ratioDic.Keys.Last();
        }

        public DiscountType GetTargetCustomBundleDiscountType(DiscountGiftData data,CustomBundleDiscountType _lastType)
        {
            int sum = 0;
            var probDic = new Dictionary<DiscountType, float>();
            foreach (var item in data.probabilityDic)
            {
                // This matches the same rule as GetTargetDiscountType, but the type to skip comes
                // from the caller through a numeric cast, and lastType is neither read nor
                // updated.
                if (item.Key == (DiscountType)_lastType) continue;
                sum += item.Value;
                probDic.Add(item.Key,item.Value);
            }

            var factor = 100 / (float)sum;
            var ratioDic = probDic.ToDictionary(it=>it.Key,it=>it.Value * factor);
            var randomRV = Random.Range(0f, 100f);
            float temP = 0;
            foreach (var item in ratioDic)
            {
                temP += item.Value;
                if (temP >= randomRV)
                {
                    return item.Key;
                }
            }
            
            return ratioDic.Keys.Last();
        }
        
        private int GetNextPriority(DiscountType type)
        {
            var lastPriority = -1;
            if (DiscountPriorityDic.TryGetValue(type, out int p))
            {
                // Searches downward from just below the stored priority for the next key that
                // exists. Example: with priorities {1, 2, 4}, successive calls give 4, 2, 1 and
                // then -1.
                for (int i = p - 1; i >= 0; i--)
                {
                    if (Products[type].ContainsKey(i))
                    {
                        lastPriority = i;
                        break;
                    }
                }
            }
            else
            {
                // On the first call for a type the highest priority is used, since the
                // SortedDictionary's last value is the largest key.
                lastPriority = Products[type].Values.Last().DiscountPriority;
            }
            
            // A stored -1 makes the loop start at -2, so every later call also returns -1 and
            // RefreshProduct keeps picking at random.
            DiscountPriorityDic[type] = lastPriority;
            
            return lastPriority;
        }

        public IAPProduct RefreshProduct()
        {
            if(!IsUnlocked) return null;
            IAPProduct refreshedProduct = null;
            if (!InitialPackEnd)
            {
                // The counter goes up before the lookup, so the first refresh reads key 1. When it
                // reaches 5, InitialPackEnd is set and the next refresh takes the weighted path.
                InitialProductShowed++;
                if (InitialProductShowed == InitialProducts.Count)
                {
                    InitialPackEnd = true;
                }

                refreshedProduct = InitialProducts[InitialProductShowed];
                CurrentSelectProduct = refreshedProduct.PType;
                // Initial packs always use the One discount's sale length, whatever discount they
                // carry.
                SaleCloseTime = UI.TimeUtil.Timestamp + SaleTimeDic[DiscountType.One];
                Singleton<Utility>.Ins.AddTimer(SaleCloseTime, ActivityEnd);
                
                lastRefreshBundle = TimeLimitBundleType.DiscountGift;
                
                Client.Ins.DialogQueue.Enqueue(DiscountGiftDialog.Show, DialogType.Second, "DiscountGift", false);

                return refreshedProduct;
            }
            
            var giftData = GetTargetDiscountGiftData();
            var currDiscountType = GetTargetDiscountType(giftData);
            lastType = currDiscountType;
            var lastPriority = GetNextPriority(currDiscountType);
            var currDic = Products[currDiscountType];
            // Once every priority of this type is used up, any product of that type is picked
            // uniformly at random.
            if (lastPriority == -1)
            {
                var num = Random.Range(0, currDic.Count);
                refreshedProduct = currDic.Values.ElementAt(num);
            }
            else
            {
                refreshedProduct = currDic[lastPriority];
            }

            if (refreshedProduct != null)
            {
                SaleCloseTime = UI.TimeUtil.Timestamp + SaleTimeDic[currDiscountType];
                CurrentSelectProduct = refreshedProduct.PType;
                lastRefreshBundle = TimeLimitBundleType.DiscountGift;
                Singleton<Utility>.Ins.AddTimer(SaleCloseTime, ActivityEnd);
                
                Client.Ins.DialogQueue.Enqueue(DiscountGiftDialog.Show, DialogType.Second, "DiscountGift", false);
            }
            
            return refreshedProduct;
        }

        public void GetReward(JArray array,List<Transform> posList, System.Action cb = null)
        {
            Singleton<EffectManager>.Ins.GetReward(array,posList, cb);
            // The timer has to be removed before ActivityEnd, because ActivityEnd overwrites
            // SaleCloseTime, and that old value is the key the timer was added under.
            Singleton<Utility>.Ins.RemoveTimer(SaleCloseTime, ActivityEnd);
            ActivityEnd(UI.TimeUtil.Timestamp);
        }

        public DiscountGoodsItemData this[int id]
        {
            get
            {
                // An unknown id leaves item at its default, so the indexer returns null, and
                // GetSprite then falls back to Utility's lookup by id.
                ItemDatas.TryGetValue(id, out var item);
                return item;
            }
        }

        public Sprite GetSprite(int id)
        {
            var item = this[id];
            if (item != null)
            {
                return item.GetSprite();
            }
            else
            {
                return Singleton<Utility>.Ins.GetSpriteByID(id);
            }
        }

        private void ActivityEnd(long endTime)
        {
            CurrentSelectProduct = ProductEnum.NULL;
            // Setting the close time to the current time makes IsShowing false right away. It also
            // blocks the SaleCloseTime == 0 first-unlock check.
            SaleCloseTime = endTime;
            ActivityEndEvent.Trigger();
        }

        /// <summary>
        /// This overload clears the product and raises the event but leaves SaleCloseTime
        /// unchanged.
        /// </summary>
        private void ActivityEnd()
        {
            CurrentSelectProduct = ProductEnum.NULL;
            ActivityEndEvent.Trigger();
        }
        #region System And Net
        public void InitJson(JObject json)
        {
            // Missing keys fall back to defaults, so an empty object gives no sale, no product and
            // initial packs not finished.
            SaleCloseTime = json["CloseTime"].OptLong(0);
            CurrentSelectProduct = json["CurrentProduct"].OptEnum(ProductEnum.NULL);
            InitialPackEnd = json["InitialPackEnd"].OptBool(false);
            var dicObj = json["Priority"].OptObject();
            if (dicObj != null && !dicObj.IsNull)
            {
                foreach (var item in dicObj)
                {
                    // Keys are enum names written by ToJsonValue through ToString, and Enum.Parse
                    // throws on a name it does not know. Loaded entries are merged into the
                    // dictionary without clearing it first.
                    DiscountPriorityDic[Enum.Parse<DiscountType>(item.Name)] = (int)item.GetValue();
                }
            }
            InitialProductShowed = json["InitialProductShowed"].OptInt(0);
            lastType = json["LastType"].OptEnum(DiscountType.None);
            lastRefreshBundle = json["LastBundle"].OptEnum(TimeLimitBundleType.None);
        }

        public string ToJsonKey()
        {
            return "DiscountGift";
        }

        public JObject ToJsonValue()
        {
            var json = new JObject();
            json["CloseTime"] = SaleCloseTime;
            json["CurrentProduct"] = (int)CurrentSelectProduct;
            json["InitialPackEnd"] = InitialPackEnd;

            var dicObj = new JObject();
            foreach (var item in DiscountPriorityDic)
            {
                dicObj.Add(item.Key.ToString(),item.Value);
            }
            json["Priority"] = dicObj;
            json["InitialProductShowed"] = InitialProductShowed;
            json["LastType"] = (int)lastType;
            json["LastBundle"] = (int)lastRefreshBundle;

            return json;
        }

        public void InitProtobuf(ByteString msg)
        {
            var pb = new Auth.PbDiscountGift();
            // A null message leaves every protobuf field at its default, which loads the same
            // empty state that an empty JSON object gives.
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }

            SaleCloseTime = pb.SaleCloseTime;
            CurrentSelectProduct = (ProductEnum)pb.CurrentProduct;
            InitialPackEnd = pb.InitialPackEnd;
            if (pb.Priority != null)
            {
                foreach (var item in pb.Priority)
                {
                    DiscountPriorityDic[(DiscountType)item.Key] = item.Value;
                }
            }
            InitialProductShowed = pb.InitialProductShowed;
            lastType = (DiscountType)pb.LastType;
            lastRefreshBundle = (TimeLimitBundleType)pb.LastBundle;
        }

        public IMessage ToProtobuf()
        {
            var pb = new Auth.PbDiscountGift()
            {
                SaleCloseTime = SaleCloseTime,
                CurrentProduct = (int)CurrentSelectProduct,
                InitialPackEnd = InitialPackEnd,
                InitialProductShowed = InitialProductShowed,
                LastType = (int)lastType,
                LastBundle = (int)lastRefreshBundle
            };
            foreach (var item in DiscountPriorityDic)
            {
                // Enum keys are stored as ints here, while the JSON form stores enum names.
                pb.Priority.Add((int)item.Key,item.Value);
            }

            return pb;
        }

        public void Clear()
        {
            
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }
        #endregion
    }
}
