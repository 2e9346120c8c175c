/*
 * Overlay offering the advanced seven-day gift at a price chosen from Client.Ins.Activity.DisDay,
 * which SevenDailyItem sets just before opening it. OnUIShow resolves the IAP product, then InitUI
 * totals the purchase-tier rewards over all days and fills up to four fixed reward slots. Buying
 * sets the bought flag, raises RefreshSevenDayEvent and closes once the VIP dialogs are gone.
 * Waiving swaps to SeventDailyBundleBuyDialog.
 */
using System.Collections;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using System.Linq;

namespace UI
{
    public class SeventDailyBundleShowDialog : XUI.UIBehaviour
    {
        public SevenDailyDisItem[]Prefab_SevenDailyDisItems;
        public Text TxtBtnPrice;
        public Text TxtPrice;
        public Transform main;
        public Image mask;

        private int day;
        private IAPProduct _product;
        
        /// <summary>
        /// Reward totals by type id, filled by InitUI.
        /// </summary>
        private Dictionary<int, int> SevenDayGift = new Dictionary<int, int>();

        public static void Show()
        {
            XUI.UIMod<ModMenu>.Ins.Overlay("UI/Activity/SevenDaily/SeventDailyBundleShowDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            
            main.localScale = Vector3.zero;
            EffectManager.Ins.PopupDialogShow(main, mask,null);
            
            // Example: DisDay 3 selects SevenDayGift_8_99 and the text "8.99".
            day = Client.Ins.Activity.DisDay;
            _product = Client.Ins.IAP.GetProduct(ProductMatch(day));
            InitUI();
        }
        
        /// <summary>
        /// Days outside 1..6, including 0, fall back to the 6.99 product.
        /// </summary>
        private ProductEnum ProductMatch(int p)
        {
            switch (p)
            {
                case 1:
                case 2:
                    return ProductEnum.SevenDayGift_9_99;
                case 3:
                case 4:
                case 5:
                    return ProductEnum.SevenDayGift_8_99;
                case 6:
                    return ProductEnum.SevenDayGift_6_99;
                default:
                    return ProductEnum.SevenDayGift_6_99;
                    
            }
        }
        
        /// <summary>
        /// Mirrors ProductMatch; the shown price is this fixed text, not read from the product.
        /// </summary>
        private string PriceMatch(int p)
        {
            switch (p)
            {
                case 1:
                case 2:
                    return "9.99";
                
                case 3:
                case 4:
                case 5:
                    return "8.99";
                case 6:
                    return "6.99";
                default:
                    return "6.99";
                    
            }
        }
        
        private Dictionary<int, SevenDayGiftData> SevenDayGiftDatas => Client.Ins.Activity.SevenDayGiftInfos;
        private Dictionary<int, SevenDayGotInfo> SevenDayGiftInfos => Client.Ins.Activity.SevenDayGotInfos;

        /// <summary>
        /// For day i it reads config key i+1 and claim record i, and both must exist. BuyID1 is
        /// always added and BuyID2 only while unclaimed. Example: two days with BuyID1 [1,100] and
        /// day 0's BuyID2 [2,5] unclaimed give {1:200, 2:5}.
        /// </summary>
        private void InitUI()
        {
            TxtBtnPrice.text = "$"+ PriceMatch(day);
            TxtPrice.text = PriceMatch(day)+"$";
            for (int i = 0; i < SevenDayGiftDatas.Count; i++)
            {
                SevenDayGiftDatas.TryGetValue(i + 1, out var data);
                SevenDayGiftInfos.TryGetValue(i, out var datas);
                //付费物品
                if (!SevenDayGift.ContainsKey(data.BuyID1[0]))
                {
                    SevenDayGift.Add(data.BuyID1[0], data.BuyID1[1]);
                }
                else
                {
                    SevenDayGift[data.BuyID1[0]] +=data.BuyID1[1];
                }
                //免费物品
                if (!datas.BuyGot2)
                {
                    if (!SevenDayGift.ContainsKey(data.BuyID2[0]))
                    {
                        SevenDayGift.Add(data.BuyID2[0], data.BuyID2[1]);
                    }
                    else
                    {
                        SevenDayGift[data.BuyID2[0]] +=data.BuyID2[1];
                    }
                }
            }
            // Slots are filled by key lookup, so the sort does not change what shows. Slot 0 is
            // coins, slot 1 diamonds, and slots 2 and 3 two fixed item ids. Other ids are not
            // shown, and an absent id hides its slot.
            var sortedGift = SevenDayGift.OrderBy(o=>o.Key).ToDictionary(p=>p.Key,p=>p.Value);
            if (sortedGift.ContainsKey(1))
            {
                Prefab_SevenDailyDisItems[0].InitUI(1,sortedGift[1]);
            }
            else
            {
                Prefab_SevenDailyDisItems[0].gameObject.SetActive(false);
            } 
            if (sortedGift.ContainsKey(2))
            {
                Prefab_SevenDailyDisItems[1].InitUI(2,sortedGift[2]);
            }
            else
            {
                Prefab_SevenDailyDisItems[1].gameObject.SetActive(false);
            }
            if (sortedGift.ContainsKey(510100))
            {
                Prefab_SevenDailyDisItems[2].InitUI(510100,sortedGift[510100]); 
            }
            else
            {
                Prefab_SevenDailyDisItems[2].gameObject.SetActive(false);
            }
            if (sortedGift.ContainsKey(510200))
            {
                Prefab_SevenDailyDisItems[3].InitUI(510200,sortedGift[510200]); 
            }
            else
            {
                Prefab_SevenDailyDisItems[3].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same purchase flow as SevenDayGiftPrefab.ClickBuy. Success sets the bought flag and
        /// fires the refresh event so an open seven-day tab rebuilds.
        /// </summary>
        public void OnClickBuy()
        {
            WaitTip.Show(false);
            _product.Consumable(delegate(JArray goods)
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }

                //购买成功
                Client.Ins.Activity.isBuySevenDayGift = true;

                // Started by name, so the string must match the coroutine's method name.
                StartCoroutine("CloseCoroutine");
                ActivityModule.RefreshSevenDayEvent?.Trigger();
                StatEvent.Seven_Reward_Advanced_Buy?.Trigger();
            });
        }
        
        /// <summary>
        /// Closes and opens the buy dialog, whose Back reopens this one.
        /// </summary>
        public void OnClickWaive()
        {
            EffectManager.Ins.PopupDialogClose(main, mask, () =>
            {
                XUI.UIMod<ModMenu>.Ins.Back();
                SeventDailyBundleBuyDialog.Show();
            });
        }

        private void Close()
        {
            EffectManager.Ins.PopupDialogClose(main, mask, () => { XUI.UIMod<ModMenu>.Ins.Back(); });
        }
        
        /// <summary>
        /// Waits until none of the three VIP dialogs exist before closing this overlay.
        /// </summary>
        private IEnumerator CloseCoroutine()
        {
            yield return new WaitUntil(() => XUI.SingleUiBehaviour<GetVIPExpDialog>.Ins == null
                                             && XUI.SingleUiBehaviour<VIPLevelUpDialog>.Ins == null
                                             && XUI.SingleUiBehaviour<VIPDialog>.Ins == null);
            Close();
        }
        
    }
}
