/*
 * Exchange shop dialog: it generates rows of random exchange offers, stores them in SubExItemInfos
 * keyed by row index, builds one SubLandShopItem per row, and counts down to the next automatic
 * refresh. Offers are regenerated in several cases: when fewer rows are stored than are
 * configured, when a row lacks ingredients or a reward, or when the main dialog flags the shop
 * timer as ended. They are also regenerated when the countdown in Update reaches zero, or when the
 * player pays for a refresh by video or diamonds. Each row draws three distinct unlocked
 * ingredients from three candidate pools, chosen by stage progress, plus one random reward.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Random = UnityEngine.Random;

namespace UI
{
    public class SubisLandShopDialog : SingleUiBehaviour<SubisLandShopDialog>
    {
        public Transform Main;
        public Image Mask;
        
        public GameObject SubLandShopItem;
        public GameObject shopContent;
        public GameObject rewardBox;
        public Text rewardBox_Text;
        public GameObject rewardBox_TipIcon;
        
        public GameObject btn_refreshDiamond;
        public Text refresh_Diamond;
        public GameObject btn_refreshVideo;
        
        public Transform energyFlyTarget;
        
        /// <summary>
        /// Passed to Kit_NumToHour to fill the timer text before the first Update tick replaces it.
        /// </summary>
        private long initStartTime = 21600;
        DateTime normalEndLeft;
        TimeSpan intervalNor;
        public Text timeText;
        SubExShopItemData subExShopItemData;
        private bool IsExchange;//是否交换过
        /// <summary>
        /// While this is true, UpdateTime does nothing; it starts true and is set to false whenever
        /// a new end time is loaded.
        /// </summary>
        private bool isUpdatingEnd = true;
        private List<List<int>> CanchangeItems = new List<List<int>>();
        private List<int> ChangeReward = new List<int>();
        private SubIslandShopOpenType openType;

        public static void Show(SubIslandShopOpenType type = SubIslandShopOpenType.MainScene)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SubisLand/SubisLandShopDialog" }, type);
            GameClient.StatEvent.SubExShop_Enter.Trigger("user_id",Client.Ins.Player.Me.ID);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask);
            // args[0] must be a SubIslandShopOpenType; Show always supplies one.
            openType = (SubIslandShopOpenType) args[0];
            InitItemsDate();
            InitRefreshType();
        }

        private void InitItemsDate()
        {
            // A stored set smaller than the configured row count is dropped, so CreateContentItem
            // regenerates every row.
            if (Client.Ins.SubExShopItem.SubExItemInfos.Count < Client.Ins.SubExShopItem.SubExShopItemDatas.Count)
            {
                Client.Ins.SubExShopItem.SubExItemInfos.Clear();
            }

            if (SubisLandMainDialog.Ins.ExShopTimeEnd)
            {
                SubisLandMainDialog.Ins.ExShopTimeEnd = false;
                Client.Ins.SubExShopItem.SubExItemInfos.Clear();
            }
                // The countdown target is read from ExShopUpdataEndTime, not computed here.
                normalEndLeft = SUtility.Stamp_StampToTime(Client.Ins.SubPlayer.ExShopUpdataEndTime);
                timeText.text = SUtility.Kit_NumToHour(initStartTime);
                isUpdatingEnd = false;
            
            CreateContentItem();
        }

        private void InitRefreshType()
        {
            // The video button shows until a refresh has happened; after that, only the diamond
            // button shows, with its price.
            btn_refreshVideo.SetActive(!Client.Ins.SubPlayer.ExShopIsVideo);
            btn_refreshDiamond.SetActive(Client.Ins.SubPlayer.ExShopIsVideo);

            if (Client.Ins.SubPlayer.ExShopIsVideo)
            {
                refresh_Diamond.text = GetDiamond().ToString();
            }
        }

        private int GetDiamond()
        {
            Client.Ins.SubIsland.SpecialValueDic.TryGetValue("Land2ExchangeRefreshPrice1", out string refreashOne);
            Client.Ins.SubIsland.SpecialValueDic.TryGetValue("Land2ExchangeRefreshPriceUP", out string refreashUp);
            Client.Ins.SubIsland.SpecialValueDic.TryGetValue("Land2ExchangePriceMax", out string MaxNum);
            
            int MaxDiamond = int.Parse(MaxNum ?? "100");
            // Price is base + step × refresh count, capped at the maximum, with defaults of 2, 2
            // and 100 when keys are missing. Example: with the defaults and 3 earlier refreshes, 2
            // + 2×3 = 8; at 49 refreshes, 2 + 98 = 100 reaches the cap.
            int CurPirce = int.Parse(refreashOne ?? "2") + int.Parse(refreashUp ?? "2")*Client.Ins.SubPlayer.ExShopRefreshTimes;
            return Mathf.Min(CurPirce,MaxDiamond);
        }

        private List<List<int>> GetSureExchangeItems(SubExShopItemData listData)
        {
            var passStage =Client.Ins.SubPlayer.PassedStage + 1;
            List<List<int>> chooseItems = new List<List<int>>();
            // A value of 2 or less uses pools 1–3, and 3 or more uses pools 4–6, so the two
            // branches cover every case.
            if (passStage <= 2)
            {
                chooseItems = GetExChangeItems(chooseItems,listData.Exchange_Need1, listData.Exchange_Need2, listData.Exchange_Need3);
            }
            else if (passStage >= 3)
            {
                chooseItems = GetExChangeItems(chooseItems,listData.Exchange_Need4, listData.Exchange_Need5, listData.Exchange_Need6);
            }

            return chooseItems;
        }

        private List<List<int>> GetExChangeItems(List<List<int>> chooseItems,List<List<int>> need1, List<List<int>> need2, List<List<int>> need3)
        {
            // object1 is drawn first and removed from pool 2's candidates before object2 is drawn.
            // Both are removed from pool 3's candidates before object3 is drawn, so the three ids
            // differ even when the pools overlap. Example: if every pool unlocks {10, 11, 12} and
            // object1 is 11, object2 is drawn from {10, 12}.
            int object1 = Utility.GetRandomElementFromArray(GetFirstArray(need1));
            List<int> readyArr = GetFirstArray(need2);
            List<int> readyArrLast = GetLastArray(readyArr, object1);
            int object2 = Utility.GetRandomElementFromArray(readyArrLast);
            List<int> need3Arr = GetFirstArray(need3);
            List<int> need3Last = GetLastArray(need3Arr, object1);
            List<int> need3Last2 = GetLastArray(need3Last, object2);
            int object3 = Utility.GetRandomElementFromArray(need3Last2);
            // Each chosen id is mapped back to its full [id, amount] entry in its own pool.
            chooseItems.Add(GetChooseItem(object1, need1));
            chooseItems.Add(GetChooseItem(object2, need2));
            chooseItems.Add(GetChooseItem(object3, need3));
            return chooseItems;
        }

        //获取每一组第一个出来的 然来循环取要交换的列表
        private List<int> GetFirstArray(List<List<int>> data)
        {
            // Collects only the id of each entry, and only when ExShopItemUnlocked reports it
            // unlocked.
            List<int> oneArr = new List<int>();
            for (int i = 0; i < data.Count; i++)
            {
                var itemId = data[i][0];
                if (Client.Ins.SubExShopItem.ExShopItemUnlocked(itemId))
                {
                    oneArr.Add(itemId);
                }
            }
            return oneArr;
        }
        
        //先rand出来的数剔除 不然又出来一样的物品
        private List<int> GetLastArray(List<int> data, int vaule)
        {
            // Removes only the first match and changes the list passed in, which here is always a
            // fresh list from GetFirstArray.
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i] == vaule)
                {
                    data.Remove(data[i]);
                    break;
                }
            }
            return  data;
        }
        
        //从开始rand出来的数从列表里面取出这个数据
        private List<int> GetChooseItem(int Vaule, List<List<int>> VauleArr)
        {
            for (int i = 0; i < VauleArr.Count; i++)
            {
                if (VauleArr[i][0] == Vaule)
                {
                    return VauleArr[i];
                }
            }

            // Returns null when no entry in the pool starts with the given id.
            return null;
        }

        private List<int> GetSureReward(SubExShopItemData listData)
        {
            return Utility.GetRandomElementFromArray(listData.Exchange_Reward);
        }

        public void RefreshVideo()
        {
            // All refresh work runs in the ad callback. It sets ExShopIsVideo, so later refreshes
            // cost diamonds, but it does not raise the refresh count.
            Utility.Ads_ShowVideo(() =>
            {
                ClearData();
                CreateContentItem();
                Client.Ins.SubPlayer.ExShopIsVideo = true;
                InitRefreshType();
                
            });
        }

        public void ClickRefresh()
        {
            // Nothing changes if SpendDiamond returns false; each paid refresh raises
            // ExShopRefreshTimes and with it the next price.
            if (Client.Ins.Player.SpendDiamond(GetDiamond()))
            {
                ClearData();
                CreateContentItem();
                Client.Ins.SubPlayer.ExShopIsVideo = true;
                Client.Ins.SubPlayer.ExShopRefreshTimes += 1;
                InitRefreshType();
            }
        }

        private void ClearData()
        {
            // Emptying SubExItemInfos makes CreateContentItem regenerate every row, and the timer
            // restarts from the stored end time.
            Client.Ins.SubExShopItem.SubExItemInfos.Clear();
            Client.Ins.SubPlayer.ExShopUpdataTime = 0;
                normalEndLeft = SUtility.Stamp_StampToTime(Client.Ins.SubPlayer.ExShopUpdataEndTime);
                timeText.text = SUtility.Kit_NumToHour(initStartTime);
                isUpdatingEnd = false;
        }

        public void CreateContentItem()
        {
            for (int i = 0; i < shopContent.transform.childCount; i++)
            {
                shopContent.transform.GetChild(i).GetComponent<SubLandShopItem>().DestroyItems();
            }

            // Regeneration happens before the rows are built, so the loop below finds an entry for
            // each index from 0.
            if (Client.Ins.SubExShopItem.SubExItemInfos.Count < Client.Ins.SubExShopItem.SubExShopItemDatas.Count ||
                !JudgeDataIsHave())
            {
                RefreshExchangeItems();
            }
            
            for (int i = 0; i < Client.Ins.SubExShopItem.SubExShopItemDatas.Count; i++)
            {
                // Rows are read here with keys 0 to n-1, matching how RefreshExchangeItems stores
                // them.
                Client.Ins.SubExShopItem.SubExItemInfos.TryGetValue(i, out var infos);
                CanchangeItems = infos.CanchangeItems;
                ChangeReward = infos.ChangeReward;
                IsExchange = infos.IsExchange;
                GameObject subLandShopItem = Instantiate(SubLandShopItem, shopContent.transform);
                subLandShopItem.transform.GetComponent<SubLandShopItem>().BandData(CanchangeItems, ChangeReward,IsExchange,i,shopContent,openType);
            }
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubExShopItem);
        }

        public void RefreshExchangeItems()
        {
            Client.Ins.SubExShopItem.SubExItemInfos.Clear();
            for (int i = 0; i < Client.Ins.SubExShopItem.SubExShopItemDatas.Count; i++)
            {
                // Configuration key i + 1 is stored under row index i; for example, config entry 1
                // becomes row 0.
                Client.Ins.SubExShopItem.SubExShopItemDatas.TryGetValue(i + 1, out var data);
                subExShopItemData = data;
                CanchangeItems = GetSureExchangeItems(data);
                ChangeReward = GetSureReward(data);
                IsExchange = false;
                SubItem.SubExItemInfo infos = new SubItem.SubExItemInfo(CanchangeItems,ChangeReward,IsExchange);
                if (!Client.Ins.SubExShopItem.SubExItemInfos.ContainsKey(i))
                {
                    Client.Ins.SubExShopItem.SubExItemInfos.Add(i,infos);
                }
            }
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubExShopItem);
        }

        private bool JudgeDataIsHave()
        {
            // Only rows that are present are checked; any row with a null or empty ingredient or
            // reward list returns false and triggers regeneration.
            for (int i = 0; i < Client.Ins.SubExShopItem.SubExItemInfos.Count; i++)
            {
                Client.Ins.SubExShopItem.SubExItemInfos.TryGetValue(i, out var info);
                if (info != null)
                {
                    if (info.CanchangeItems == null || info.CanchangeItems.Count <= 0 || info.ChangeReward == null ||
                        info.ChangeReward.Count <= 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void UpRewardBox()
        {
            rewardBox.SetActive(true);
            rewardBox_Text.text = Client.Ins.MergeForest.BubbleList.Count.ToString();
            // The tip icon shows the first bubble's item; this is called after an item reward has
            // added bubbles.
            rewardBox_TipIcon.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(Client.Ins.MergeForest.BubbleList[0]);
        }

        private void Update()
        {
            UpdateTime();
        }

        private void UpdateTime()
        {
            if (!isUpdatingEnd)
            {
                // The countdown compares local DateTime.Now against the stored end time.
                intervalNor = normalEndLeft - DateTime.Now;
                if (intervalNor.TotalSeconds <= 0)
                {
                    // On expiry the shop is cleared and rebuilt; ClearData reloads the end time
                    // and sets the flag back to false, so the countdown resumes.
                    isUpdatingEnd = true;
                    ClearData();
                    CreateContentItem();
                }
                else
                {
                    // Only hours, minutes and seconds are shown; any whole days in the interval
                    // are left out.
                    timeText.text = string.Format("{0}",intervalNor.Hours.ToString().PadLeft(2, '0') + ":" + intervalNor.Minutes.ToString().PadLeft(2, '0') + ":" + intervalNor.Seconds.ToString().PadLeft(2, '0'));
                    
                }
            }
            
        }
        
        public void CloseDialog(System.Action cb = null)
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(
                Main, Mask, () =>
                {
                    // Back runs before the callback, so callers such as ExchangeSmallItem act
                    // after the shop has left the menu stack.
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                });
        }

        public void OnClickClose()
        {
            CloseDialog();
        }
    }
}
