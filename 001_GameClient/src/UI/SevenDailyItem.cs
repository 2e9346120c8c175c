/*
 * Renders one day's tile in the seven-day reward track and handles claiming its rewards. BindData
 * sets the tile's background, lock mask and ad button from whether the advanced gift is bought and
 * where the tile sits relative to today. It then calls InitItemsData, IsGetReward and ShowLights
 * in that order, so later SetActive calls override earlier ones. Day indices are zero-based: the
 * gift config dictionary is keyed by day number (index + 1) and the claim-state dictionary by
 * index. ClickItems claims every unclaimed coin, diamond and item reward from day 0 through today
 * in one request, and GetCoin, GetDiamond and GetItems set the claimed flags on the shared
 * SevenDayGotInfo objects as they sum them.
 */
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SevenDailyItem : MonoBehaviour
    {
        /// <summary>
        /// Background sprites: indices 3 and 0 are used when the gift is bought (other day, today),
        /// and 2 and 1 when it is not.
        /// </summary>
        public Sprite[] ItemSp;
        /// <summary>
        /// Lock overlay sprites: the first mask child always gets index 0, and the second gets 0
        /// when bought or 1 when not.
        /// </summary>
        public Sprite[] LockSp;
        /// <summary>
        /// Index 0 is the coin sprite and index 1 the diamond sprite, matching reward type ids 1
        /// and 2.
        /// </summary>
        public Sprite[] CoinDiamondSp;
        public GameObject Giftbg;
        public Text DateDay;
        public GameObject LightFree;
        public GameObject LightBuy1;
        public GameObject LightBuy2;
        public GameObject LightBg;
        public GameObject MaskItem;
        public GameObject GotSpFree;
        public GameObject ItemFree;
        public Text FreeCount;
        public GameObject GotSpBuy;
        public GameObject ItemBuy1;
        public Text BuyCount1;
        public GameObject ItemBuy2;
        public Text BuyCount2;
        public Button Btnitem2;
        public GameObject ObjADS;
        /// <summary>
        /// Applied to purchase-tier icons while the advanced gift is unbought.
        /// </summary>
        public Material GrayUI;
        /// <summary>
        /// Gift config keyed by day number starting at 1, read live from the activity module.
        /// </summary>
        private Dictionary<int, SevenDayGiftData> SevenDayGiftDatas => Client.Ins.Activity.SevenDayGiftInfos;
        /// <summary>
        /// Claim flags keyed by zero-based day index; the Get* methods below change these shared
        /// objects.
        /// </summary>
        private Dictionary<int, SevenDayGotInfo> SevenDayGotDatas => Client.Ins.Activity.SevenDayGotInfos;
        /// <summary>
        /// Zero-based day of this tile, kept so ClickItems knows which day's claim record to check.
        /// </summary>
        private int WhichItem;
        /// <summary>
        /// Zero-based current day from CheckToday; the reward-collecting loops run up to and
        /// including it.
        /// </summary>
        private int Today;

        public void BindData(SevenDayGiftData data,int index,int today)
        {
            WhichItem = index;
            Today = today;
            Btnitem2.onClick.AddListener(delegate { ClickItemByADS(index); });

            // The title receives the 1-based day, so index 2 shows day 3.
            DateDay.text = string.Format(LocalizedUtil.T("SevenDay_Title"),index + 1);

            // When bought, today's tile hides the ad button because the purchase tier is claimed
            // directly.
            if (Client.Ins.Activity.isBuySevenDayGift)
            {
                Giftbg.GetComponent<Image>().sprite = ItemSp[3];
                if (index == today)
                {
                    Giftbg.GetComponent<Image>().sprite = ItemSp[0];

                    LightBg.SetActive(true);

                    ObjADS.SetActive(false);
                }
            }
            else 
            {
                Giftbg.GetComponent<Image>().sprite = ItemSp[2];
                if (index == today)
                {
                    // When unbought, today's tile shows the ad button here, but IsGetReward may
                    // hide it again.
                    Giftbg.GetComponent<Image>().sprite = ItemSp[1];

                    LightBg.SetActive(true);

                    ObjADS.SetActive(true);
                }
            }
            // Future days get the lock overlay and lose the ad button and second-tier glow;
            // BindData turns on no mask or highlight for past days.
            if (index>today)
            {
                MaskItem.SetActive(true);
                MaskItem.transform.GetChild(0).GetComponent<Image>().sprite = LockSp[0];
                MaskItem.transform.GetChild(1).GetComponent<Image>().sprite = Client.Ins.Activity.isBuySevenDayGift?LockSp[0] : LockSp[1];

                ObjADS.SetActive(false);
                LightBuy2.SetActive(false);
            }
            // IsGetReward and ShowLights both set LightFree, LightBuy1 and LightBuy2, so the
            // values from ShowLights win. Both return early for future days.
            InitItemsData(data,index);
            IsGetReward(index,today);
            ShowLights(index);
        }

        /// <summary>
        /// Shows claimed stamps, glows and the ad button for today and earlier days. When the day
        /// has no claim record, TryGetValue leaves data null and everything is hidden. Example:
        /// unbought, FreeGot true and BuyGot2 false shows the free stamp, LightBuy2 and the ad
        /// button.
        /// </summary>
        private void IsGetReward(int index,int today)
        {
            if (index>today)
            {
                return;
            }
            else if (index <= today)
            {
                SevenDayGotDatas.TryGetValue(index, out var data);
                GotSpFree.SetActive(data !=null && data.FreeGot);   
                GotSpBuy.SetActive(data !=null && data.BuyGot2);
                
                LightFree.SetActive(data != null  &&  !data.FreeGot);
                LightBuy1.SetActive(data != null  &&  Client.Ins.Activity.isBuySevenDayGift  &&  !data.BuyGot1);
                LightBuy2.SetActive(data != null  &&  data.FreeGot);
                // The ad button appears only while unbought, after the free reward is claimed and
                // before the second reward is.
                ObjADS.SetActive(data != null  &&  !Client.Ins.Activity.isBuySevenDayGift &&  data.FreeGot  &&  !data.BuyGot2);
            }
        }
        
        /// <summary>
        /// Recomputes the glows and starts light effects for past and current days that have a
        /// claim record. Unlike IsGetReward, LightBuy2 is on when either the free reward is claimed
        /// or the gift is bought. LightAction runs for every unclaimed flag, whatever the light's
        /// active state.
        /// </summary>
        private void ShowLights(int index)
        {
            if (index > Today)
            {
                return;
            }
            
            SevenDayGotDatas.TryGetValue(index, out var data);
            if (data == null)
            {
                return;
            }
            LightFree.SetActive(!data.FreeGot);
            LightBuy1.SetActive(Client.Ins.Activity.isBuySevenDayGift && !data.BuyGot1);
            LightBuy2.SetActive(data.FreeGot || Client.Ins.Activity.isBuySevenDayGift);

            if (!data.FreeGot)
            {
                EffectManager.Ins.LightAction(LightFree.transform);
            }
            if (!data.BuyGot1)
            {
                EffectManager.Ins.LightAction(LightBuy1.transform);
            }
            if (!data.BuyGot2)
            {
                EffectManager.Ins.LightAction(LightBuy2.transform);
            }
        }
        
        /// <summary>
        /// The config entry must belong to this tile, so index 0 expects Day 1. On a mismatch the
        /// error is logged and the reward icons stay unset.
        /// </summary>
        private void InitItemsData(SevenDayGiftData data, int index)
        {
            if (data.Day != index+1)
            {
                Debug.LogError("出现了不可告人的错误");
                return;
            }
            
            SevenDayGotDatas.TryGetValue(index, out var datas);
            
            ShowItemsSp(data.FreeID, ItemFree, FreeCount);
            ShowItemsSp(data.BuyID1, ItemBuy1, BuyCount1, true);
            // The second purchase slot shows in colour once that day's free reward is claimed,
            // because it can then be unlocked by ad even when unbought.
            ShowItemsSp(data.BuyID2, ItemBuy2, BuyCount2, true,datas != null && datas.FreeGot);
        }

        /// <summary>
        /// data is [typeId, count] and needs at least two elements. Type ids 1 and 2 use the coin
        /// or diamond sprite, and other ids use GetTaskInfoSprite. Purchase slots are grey unless
        /// bought, and isNotGrey lifts the grey only for non-currency types. Example: [1, 500]
        /// shows the coin sprite and "x500".
        /// </summary>
        private void ShowItemsSp(List<int> data, GameObject item, Text count,bool isNeedBuy = false, bool isNotGrey = false)
        {
            if (isNeedBuy)
            {
                item.GetComponent<Image>().material = Client.Ins.Activity.isBuySevenDayGift?null:GrayUI;
            }
            switch (data[0])
            {
                case 1:
                    item.GetComponent<Image>().sprite = CoinDiamondSp[0];
                    break;
                case 2:
                    item.GetComponent<Image>().sprite = CoinDiamondSp[1];
                    break;
                default:
                    item.GetComponent<Image>().sprite 
                        = Utility.Ins.GetTaskInfoSprite(data[0]);
                    if (isNeedBuy)
                    {
                        item.GetComponent<Image>().material = Client.Ins.Activity.isBuySevenDayGift || isNotGrey?null:GrayUI;
                    }

                    break;
            }
            count.text = "x" + data[1];
        }

        /// <summary>
        /// type 0 is the free claim and type 1 the purchase-tier claim. Type 0 stops if the free
        /// reward is already claimed. Type 1 stops if unbought or if both bought rewards are
        /// claimed. Past these checks, every unclaimed reward up to Today is collected, not only
        /// this tile's.
        /// </summary>
        public void ClickItems(int type)
        {
            XUI.SingleUiBehaviour<ActivityDialog>.Ins?.ForbidDialog(1.5f);

            SevenDayGiftDatas.TryGetValue(WhichItem + 1, out var giftData);
            SevenDayGotDatas.TryGetValue(WhichItem, out var data);
            switch (type)
            {
                case 0:
                    if (data != null  &&  data.FreeGot)
                    {
                        return;
                    }
                    break;
                case 1:
                    if (!Client.Ins.Activity.isBuySevenDayGift)
                    {
                        return;
                    }

                    if (data!=null  &&  data.BuyGot1 && data.BuyGot2)
                    {
                        return;
                    }
                    break;
            }

            // GetCoin, GetDiamond and GetItems each mark the flags of what they count, so every
            // unclaimed reward is counted by exactly one of them, by type (1, 2 or other). The
            // flags are set before SevenGetRewardOnce is called.
            var coin = GetCoin();
            var coinItem = ItemFree.transform;
            coinItem.GetComponent<Image>().sprite = CoinDiamondSp[0];
            var diamond = GetDiamond();
            var diamondItem = ItemFree.transform;
            diamondItem.GetComponent<Image>().sprite = CoinDiamondSp[1];
            var item = GetItems();

            // After the grant, on any day but the first and only while unbought, the current day
            // is stored in DisDay and the bundle offer opens; that dialog picks its price from
            // DisDay.
            Client.Ins.Activity.SevenGetRewardOnce(coin, coinItem, diamond, diamondItem, item,
                () =>
                {
                    if (Today != 0 &&  !Client.Ins.Activity.isBuySevenDayGift)
                    {
                        Client.Ins.Activity.DisDay = Client.Ins.Activity.CheckToday();
                        SeventDailyBundleShowDialog.Show();
                    }
                });

            // Updates this tile's stamps right away; the event then makes SevenDayGiftPrefab
            // rebuild every tile.
            IsGetReward(WhichItem,Today);
            ActivityModule.RefreshSevenDayEvent?.Trigger();
            
            StatEvent.Seven_Reward_Normal_Reward?.Trigger("normal_reward_day",Today);
            if (Client.Ins.Activity.isBuySevenDayGift)
            {
                StatEvent.Seven_Reward_Advanced_Reward?.Trigger("advanced_reward_day",Today);
            }
        }

        /// <summary>
        /// Needs both a config entry and a claim record, or it does nothing. When bought it acts as
        /// a type 1 claim. Otherwise, if the free reward is claimed and the second reward is not,
        /// it plays a rewarded video.
        /// </summary>
        public void ClickItemByADS(int index)
        {
            Debug.Log(index);
            SevenDayGotDatas.TryGetValue(index,out var sevenDayGotData);
            SevenDayGiftDatas.TryGetValue(index+1, out var sevenDayGiftData);
            if (sevenDayGotData != null  &&  sevenDayGiftData !=null)
            {
                if (Client.Ins.Activity.isBuySevenDayGift)
                {
                    ClickItems(1);
                    return;
                }
                
                if (sevenDayGotData.FreeGot)
                {
                    if (!sevenDayGotData.BuyGot2)
                    {
                        Utility.Ads_ShowVideo(() =>
                        {
                            // The flag is set before the grant, so the Get* loops will not count
                            // this reward again.
                            sevenDayGotData.BuyGot2 = true;
                            Debug.Log("领取了");
                            XUI.SingleUiBehaviour<ActivityDialog>.Ins?.ForbidDialog(1.5f);
                            // Only the second purchase reward is granted, passed as a single-entry
                            // item dictionary with zero coins and diamonds.
                            Client.Ins.Activity.SevenGetRewardOnce(0, null, 0, null,
                                new Dictionary<int, int>() {{sevenDayGiftData.BuyID2[0], sevenDayGiftData.BuyID2[1]}}, null);       

                            IsGetReward(index,Today);  
                            ActivityModule.RefreshSevenDayEvent?.Trigger();  
                        });
                    
                        return;
                    }

                }
            }
            
        }
        

        /// <summary>
        /// Sums unclaimed coin rewards (type 1) over days 0..Today and marks each one claimed;
        /// purchase-tier rewards count only when bought. Example: Today 1 with unclaimed free
        /// rewards [1,100] and [1,200] returns 300 and sets both FreeGot flags.
        /// </summary>
        private int GetCoin()
        {
            int Coin = 0;
            for (int i = 0; i <= Today; i++)
            {
                SevenDayGotDatas.TryGetValue(i, out var data);
                SevenDayGiftDatas.TryGetValue(i + 1, out var dataItem);
                
                if (data != null && !data.FreeGot && dataItem!=null && dataItem.FreeID[0] ==1)
                {
                   Coin += dataItem.FreeID[1];
                   data.FreeGot = true;
                }

                if (data != null && dataItem !=null && Client.Ins.Activity.isBuySevenDayGift)
                {
                    if (!data.BuyGot1 && dataItem.BuyID1[0] ==1)
                    {
                        Coin += dataItem.BuyID1[1];
                        data.BuyGot1 = true;
                    }
                    if (!data.BuyGot2 && dataItem.BuyID2[0] ==1)
                    {
                        Coin += dataItem.BuyID2[1];
                        data.BuyGot2 = true;
                    }
                }
                
            }
            return Coin;
        }
        
        /// <summary>
        /// Same as GetCoin for diamond rewards (type 2).
        /// </summary>
        private int GetDiamond()
        {
            int Diamond = 0;
            for (int i = 0; i <= Today; i++)
            {
                SevenDayGotDatas.TryGetValue(i, out var data);
                SevenDayGiftDatas.TryGetValue(i + 1, out var dataItem);
                
                if (data != null && !data.FreeGot && dataItem!=null && dataItem.FreeID[0] ==2)
                {
                   Diamond += dataItem.FreeID[1];
                   data.FreeGot = true;
                }

                if (data != null && dataItem !=null && Client.Ins.Activity.isBuySevenDayGift)
                {
                    if (!data.BuyGot1 && dataItem.BuyID1[0] ==2)
                    {
                        Diamond += dataItem.BuyID1[1];
                        data.BuyGot1 = true;
                    }
                    if (!data.BuyGot2 && dataItem.BuyID2[0] ==2)
                    {
                        Diamond += dataItem.BuyID2[1];
                        data.BuyGot2 = true;
                    }
                }
                
            }
            return Diamond;
        }
        
        /// <summary>
        /// Collects non-currency rewards over days 0..Today by type id, summing the same id across
        /// days and tiers and marking each one claimed. Example: [7,1] on two days yields {7: 2}.
        /// </summary>
        private Dictionary<int, int> GetItems()
        {
            var Item = new Dictionary<int, int>();
            for (int i = 0; i <= Today; i++)
            {
                SevenDayGotDatas.TryGetValue(i, out var data);
                SevenDayGiftDatas.TryGetValue(i + 1, out var dataItem);
                
                if (data != null && !data.FreeGot && dataItem!=null &&dataItem.FreeID[0] != 1  && dataItem.FreeID[0] != 2)
                {
                    if (!Item.ContainsKey(dataItem.FreeID[0]))
                    {
                        Item.Add(dataItem.FreeID[0], dataItem.FreeID[1]);
                    }
                    else
                    {
                        Item[dataItem.FreeID[0]] += dataItem.FreeID[1];
                    }
                    data.FreeGot = true;
                }

                if (data != null && dataItem!=null && Client.Ins.Activity.isBuySevenDayGift)
                {
                    if (!data.BuyGot1 && dataItem.BuyID1[0] != 1  && dataItem.BuyID1[0] != 2)
                    {
                        if (!Item.ContainsKey(dataItem.BuyID1[0]))
                        {
                            Item.Add(dataItem.BuyID1[0], dataItem.BuyID1[1]);
                        }
                        else
                        {
                            Item[dataItem.BuyID1[0] ] += dataItem.BuyID1[1];
                        }                    
                        data.BuyGot1 = true;
                    }
                    if (!data.BuyGot2 && dataItem.BuyID2[0] != 1   && dataItem.BuyID2[0] != 2)
                    {
                        if (!Item.ContainsKey(dataItem.BuyID2[0]))
                        {
                            Item.Add(dataItem.BuyID2[0], dataItem.BuyID2[1]);
                        }
                        else
                        {
                            Item[dataItem.BuyID2[0] ] += dataItem.BuyID2[1];
                        }                    
                        data.BuyGot2 = true;
                    }
                }
                
            }
            return Item;
        }
    }
}
