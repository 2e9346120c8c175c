/*
 * Runs a shop popup with a main shop (material, build and special tabs) and a mysterious shop (one
 * items tab). Show passes its arguments through the menu overlay, and OnUIShow unpacks them by
 * position before InitShop activates a panel and, 0.1s later, picks a tab through UpChooseShop.
 * Every rebuild goes through UpdateShopings, which clears the content, filters the shop data for
 * the tab and creates items either all at once or staggered by a coroutine. Update counts down to
 * the stored refresh time each frame and rebuilds when it expires. Closing shows a reward dialog
 * for recorded purchases, and JumpBox drives a guide step on the special tab.
 */
using System;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using DG.Tweening;
using GameClient;
using FX;
using UI;

namespace Game
{
    public class ShopDialog : SingleUiBehaviour<ShopDialog>
    {
        #region UI
        /// <summary>
        /// Holds the group returned by the overlay call in Show so other code can refer to the open
        /// dialog.
        /// </summary>
        public static UIGroup ShopDialogGroup;
        public Transform Main;
        public Image Mask;
        public GameObject _shopItemPre;
        public GameObject _shopContent;
        public GameObject closeBtn;
        public Sprite[] chooseShopImage;
        /// <summary>
        /// Tab buttons indexed by ShopsType offset in InShopChangeBtnImage: type - 1 for this list
        /// and type - 5 for the mysterious list, so the order filled in OnUIShow matters.
        /// </summary>
        List<GameObject> chooseMainShopBtn = new List<GameObject>();
        List<GameObject> chooseMysteriousShopBtn = new List<GameObject>();
        public GameObject materialBtn;
        public GameObject buildBtn;
        public GameObject specialBtn;
        public GameObject itemsBtn;
        public GameObject tempBtns;
        public GameObject RewardBox;//众神硬币UI
        public Text RewardBox_Text;//众神硬币UI上的数量文本
        public GameObject RewardBox_TipIcon;//众神硬币UI上的图片
        public GameObject mainShop;
        public GameObject myteriousShop;
        public Text timeText;
        ShopNameType _shopNameType;
        ShopsType _shopsType;
        /// <summary>
        /// Position within the free-item index list for the next scroll target; starts at -1 so the
        /// first build with free items lands on entry 0.
        /// </summary>
        int nowFreeGoodsIndex = -1;
        public GameObject diamondRefresh;
        public GameObject videoRefresh;
        /// <summary>
        /// Daily cap on video-ad refreshes; below it the video button is offered, at or above it
        /// the diamond button.
        /// </summary>
        private int IntControlVideoTimes { get { return Client.Ins.Config.IntControlVideoTimes; } }
        /// <summary>
        /// Seconds passed to Kit_NumToHour for the initial timer text, shown until Update
        /// overwrites it on the next frame.
        /// </summary>
        long initStartTime = 6 * 3600;
        bool isUpdatingEnd = true;//剩余倒计时是否需要实时刷新
        DateTime normalEndLeft;//一般商店剩余倒计时
        TimeSpan intervalNor;//一般商店剩余倒计时
        long initMyStartTimeMy = 6 * 3600;
        bool isUpdatingEndMy = true;//剩余倒计时是否需要实时刷新
        DateTime normalEndLeftMy;//一般神秘商店剩余倒计时
        TimeSpan intervalNorMy;//一般神秘商店剩余倒计时
        Sequence boxSequence;
        #endregion

        #region 参数声明
        public List<int> HadBuyGoodsID = new List<int>();//在商店里买的物品
        /// <summary>
        /// When set, opening the main shop goes straight to the material tab instead of the tab
        /// chosen by JudgeShopFree.
        /// </summary>
        bool isComingOrder;
        bool isFromPlayerTask;
        /// <summary>
        /// Tab whose items were last fully created; compared against _shopsType to decide whether
        /// to reset the scroll position, and against button clicks to skip rebuilding the tab
        /// already shown.
        /// </summary>
        ShopsType _tempShopsType;
        /// <summary>
        /// Total items expected for the current build; _JumpBox waits until curShopCount matches
        /// it.
        /// </summary>
        int TempShopsCount;
        int curShopCount;
        #endregion

        #region UI事件
        public static void Show(ShopNameType type, bool isComingOrder = false, Action callBack = null, bool isFromPlayerTask = false)
        {
            // The arguments are packed in the order OnUIShow reads them: type, isComingOrder,
            // callBack, isFromPlayerTask.
            ShopDialogGroup = UI.ModMenu.Ins.Overlay(new string[] { "UI/ShopDialog" }, type, isComingOrder, callBack, isFromPlayerTask);
        }
        Action CallBack;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            List<ShopData> shopDatas = Client.Ins.Shop.ShopDatas;
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            chooseMainShopBtn.AddRange(new GameObject[] { materialBtn, buildBtn, specialBtn });
            chooseMysteriousShopBtn.AddRange(new GameObject[] { itemsBtn });
            HadBuyGoodsID.Clear();
            // Enum.ToObject accepts the boxed argument whether it arrives as the enum or as its
            // integer value.
            var shopNameType = (ShopNameType)Enum.ToObject(typeof(ShopNameType), args[0]);
            this._shopNameType = shopNameType;
            isComingOrder = (bool)args[1];
            // Read before InitShop because it picks the build tab instead of the usual one.
            isFromPlayerTask = (bool)args[3];
            InitShop(shopNameType);
            Singleton<AudioManager>.Ins.ShowShopDialogAudioClip();
            CallBack = (Action)args[2];
            // The callback waits 0.5s so it runs after the 0.1s tab selection queued by InitShop
            // has built the list.
            Singleton<Utility>.Ins.Delay(() =>
            {
                CallBack?.Invoke();
            }, 0.5f);

            // Shows either the video or the diamond refresh button, depending on how many videos
            // were watched.
            RefreshBtnShowState();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            Singleton<SmoothFollow>.Ins.IsCanMove = true;
        }
        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);

            // Camera following stays off while the dialog is back on top, and OnUIClose turns it
            // on again.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }
        private void InitShop(ShopNameType type)
        {
            // Both panels are hidden first so only the panel for the requested shop remains
            // visible.
            mainShop.SetActive(false);
            myteriousShop.SetActive(false);
            switch (type)
            {
                case ShopNameType.MainShop:
                    mainShop.SetActive(true);
                    // A flag set by MainDialog when the refresh time passed while the shop was
                    // closed; passing false to UpdateShopings also zeroes all buy counts.
                    if (MainDialog.Ins.IsShopTimeEnd)
                    {
                        MainDialog.Ins.IsShopTimeEnd = false;
                        UpdateShopings(false);
                    }

                    normalEndLeft = Client.Ins.Player.ShopUpdataEndTime.Stamp_StampToTime();
                    timeText.text = initStartTime.Kit_NumToHour();
                    // Clearing this flag lets Update start the main shop countdown.
                    isUpdatingEnd = false;
                    RedTipState();

                    if (!isFromPlayerTask)
                    {
                        // Tab selection is delayed 0.1s and is not made inline with panel
                        // activation.
                        Singleton<Utility>.Ins.Delay(() =>
                        {
                            UpChooseShop(ShopNameType.MainShop, isComingOrder ? ShopsType.MaterialShop : JudgeShopFree());
                        }, 0.1f);
                    }
                    else
                    {
                        Singleton<Utility>.Ins.Delay(() =>
                        {
                            UpChooseShop(ShopNameType.MainShop, ShopsType.BuildShop);
                        }, 0.1f);
                    }
                    break;
                case ShopNameType.MysteriousShop:
                    myteriousShop.SetActive(true);
                    normalEndLeftMy = Client.Ins.Player.ShopUpdataEndTimeMy.Stamp_StampToTime();
                    timeText.text = initMyStartTimeMy.Kit_NumToHour();
                    // Clearing this flag lets Update start the mysterious shop countdown.
                    isUpdatingEndMy = false;
                    Singleton<Utility>.Ins.Delay(() =>
                    {
                        UpChooseShop(ShopNameType.MysteriousShop, ShopsType.ItemsShop);
                    }, 0.1f);
                    break;
                default:
                    break;
            }

        }
        private void UpChooseShop(ShopNameType nameType, ShopsType type)
        {
            _shopNameType = nameType;
            _shopsType = type;
            // Passing true keeps the stored buy counts, so a tab switch never restores free items
            // already claimed.
            UpdateShopings(true);
        }
        void ClearShopContent(ShopNameType nameType, ShopsType type)
        {
            for (int i = 0; i < _shopContent.transform.childCount; i++)
            {
                // Each child tears itself down through DestroyItems before the new list is
                // created.
                _shopContent.transform.GetChild(i).GetComponent<ShopItems>().DestroyItems();
            }
            RedTipState();

            if (isFromPlayerTask)
            {
                // ShopsType.None falls back to the build tab for a player task, otherwise to the
                // tab JudgeShopFree picks.
                InShopChangeBtnImage(nameType, type == ShopsType.None ? ShopsType.BuildShop : type);
            }
            else
            {
                InShopChangeBtnImage(nameType, type == ShopsType.None ? JudgeShopFree() : type);
            }
        }
        void RefreshBtnShowState()
        {
            if (Client.Ins.Shop.MainShopWatchTimes < IntControlVideoTimes)
            {
                // Shows remaining/limit; with a limit of 3 and 1 video watched the label reads
                // "2/3". Child index 1 of the button holds the label.
                videoRefresh.SetActive(true);
                (videoRefresh.transform.GetChild(1).GetComponent<Text>()).text = (IntControlVideoTimes - Client.Ins.Shop.MainShopWatchTimes).ToString() + "/" + IntControlVideoTimes.ToString();
                diamondRefresh.SetActive(false);
            }
            else
            {
                videoRefresh.SetActive(false);
                diamondRefresh.SetActive(true);
            }
        }
        public void ClickUpdateShop()
        {
            StatEvent.Market_Fresh_Click.Trigger();
            // Below the cap a rewarded video is offered; past it the diamond refresh dialog opens
            // instead.
            if (Client.Ins.Shop.MainShopWatchTimes < IntControlVideoTimes)
            {
                Utility.Ads_ShowVideo(() =>
                {
                    // Both countdowns restart, and each restart also rebuilds the list. The watch
                    // count is raised and saved only after the video finishes.
                    RefershMyShop();
                    RefershMeterialShop();
                    UpdateShopings(false);
                    StatEvent.Market_Fresh_Finish.Trigger();
                    Client.Ins.Shop.MainShopWatchTimes++;
                    Client.Ins.SaveLocalGameData();
                    RefreshBtnShowState();
                });
            }
            else
            {
                ShopRefreshDialog.Show();
            }
        }
        public void UpdateShop()
        {
            // Nothing is refreshed when SpendDiamond(99) reports the purchase failed.
            if (Client.Ins.Player.SpendDiamond(99))
            {
                RefershMyShop();
                RefershMeterialShop();
                UpdateShopings(false);
                StatEvent.Market_Fresh_Finish.Trigger();
            }
        }
        private void UpdateShopings(bool isInSix)
        {
            // Stops a staggered build still running from an earlier call so it does not keep
            // adding items after the content is cleared.
            StopAllCoroutines();
            // A full refresh (false) zeroes every buy count so limited and free goods become
            // available again.
            if (isInSix == false) UpdateShopItemsCounts();
            ClearShopContent(_shopNameType, _shopsType);
            // The scroll content jumps back to its start only when the tab differs from the last
            // fully built one.
            if (_tempShopsType != _shopsType) _shopContent.GetComponent<RectTransform>().SetLocalPositionX(-741.6005f);
            List<ShopData> shopList = GetPointShopData(_shopNameType, _shopsType, isInSix);
            List<int> isHadFreeOrSoldOut = IsHadFreeOrSoldOut(shopList);
            // With any free item the whole list is built at once and scrolled to it; otherwise
            // items appear one per 0.1s. TempShopsCount holds the total that _JumpBox waits
            // for.
            TempShopsCount = 0;
            if (isHadFreeOrSoldOut.Count > 0)
            {
                CreaterShopItems(shopList, isHadFreeOrSoldOut);
                TempShopsCount = curShopCount = shopList.Count;
            }
            else
            {
                TempShopsCount = shopList.Count;
                StartCoroutine(TimeDeilyCreateItems(shopList, isHadFreeOrSoldOut));
            }
        }
        IEnumerator TimeDeilyCreateItems(List<ShopData> shopList, List<int> isHadFreeOrSoldOut)
        {
            // Counts created items one by one; _JumpBox compares it to TempShopsCount to tell when
            // the build is complete.
            curShopCount = 0;
            for (int i = 0; i < shopList.Count; i++)
            {
                GameObject childGameObject = GameObject.Instantiate(_shopItemPre, _shopContent.transform);
                ShopItems shopItem = childGameObject.transform.GetComponent<ShopItems>();
                shopItem.BindData(shopList[i].ItemID, shopList[i].ShopType, shopList[i].ItemAmount,
                    shopList[i].Price, shopList[i].CurrencyType, shopList[i].LimitCount, isHadFreeOrSoldOut);
                curShopCount++;
                if (i == shopList.Count - 1)
                {
                    // Recorded only once the last item exists, so the tab counts as shown only
                    // after a complete build.
                    _tempShopsType = _shopsType;
                }
                // One item per 0.1s; a 10-item tab takes about a second to fill.
                yield return new WaitForSeconds(0.1f);
            }
        }
        /// <summary>
        /// Returns positions within shopDatas, not item IDs, of free goods whose purchase limit is
        /// not used up. An item with price 0, free currency, LimitCount 1 and no purchase record
        /// gives 1 - 0 = 1 and is kept; after one purchase it gives 0 and is dropped.
        /// </summary>
        private List<int> IsHadFreeOrSoldOut(List<ShopData> shopDatas)
        {
            List<int> tempList = new List<int>();
            for (int i = 0; i < shopDatas.Count; i++)
            {
                if (shopDatas[i].Price == 0 && shopDatas[i].CurrencyType == (int)CurPayType.Free)
                {
                    // A missing record leaves haigoods null, which the ?? 0 below treats as zero
                    // purchases.
                    Client.Ins.Book.HadGoodsItems.TryGetValue(shopDatas[i].ItemID, out var haigoods);
                    int tempNum = 0;
                    switch ((CurPayType)shopDatas[i].CurrencyType)
                    {
                        case CurPayType.Free:
                            tempNum = shopDatas[i].LimitCount - (haigoods?.BuyCounts ?? 0);
                            break;
                        case CurPayType.Diamod:
                            tempNum = shopDatas[i].LimitCount - (haigoods?.BuyCountsDiamond ?? 0);
                            break;
                        default:
                            break;
                    }
                    if (tempNum > 0)
                        tempList.Add(i);
                }
            }
            return tempList;
        }
        private void CreaterShopItems(List<ShopData> shopList, List<int> isHadFreeOrSoldOut)
        {
            for (int i = 0; i < shopList.Count; i++)
            {
                GameObject childGameObject = GameObject.Instantiate(_shopItemPre, _shopContent.transform);
                ShopItems shopItem = childGameObject.transform.GetComponent<ShopItems>();
                shopItem.BindData(shopList[i].ItemID, shopList[i].ShopType, shopList[i].ItemAmount,
                    shopList[i].Price, shopList[i].CurrencyType, shopList[i].LimitCount, isHadFreeOrSoldOut);
                // Navigation runs after the last item exists, because it looks up a child by its
                // index.
                if (i == shopList.Count - 1)
                {
                    _tempShopsType = _shopsType;
                    // Each rebuild with free goods moves to the next one and wraps around: with
                    // free items at positions 3 and 7, successive rebuilds scroll to 3, then 7,
                    // then 3.
                    nowFreeGoodsIndex++;
                    if (nowFreeGoodsIndex >= isHadFreeOrSoldOut.Count)
                        nowFreeGoodsIndex = 0;
                    Singleton<ScrollviewNevigation>.Ins.Nevigate(_shopContent.transform.GetChild(isHadFreeOrSoldOut[nowFreeGoodsIndex]).GetComponent<RectTransform>(), isHadFreeOrSoldOut[nowFreeGoodsIndex], shopList.Count);
                }
            }
        }
        /// <summary>
        /// Zeroes the free and diamond purchase counters on every stored goods record.
        /// </summary>
        private void UpdateShopItemsCounts()
        {
            var items = Client.Ins.Book.HadGoodsItems;
            foreach (var goodsID in items.Keys)
            {
                items.TryGetValue(goodsID, out var value);
                value.BuyCounts = 0;
                value.BuyCountsDiamond = 0;
            }
        }
        /// <summary>
        /// Keeps records matching both the shop and the tab, then lets ShopManager.CheckSpecialShop
        /// adjust the list, with isInSix passed through.
        /// </summary>
        private List<ShopData> GetPointShopData(ShopNameType nameType, ShopsType type, bool isInSix)
        {
            List<ShopData> allShopDatas = Client.Ins.Shop.ShopDatas;
            List<ShopData> tempShopDatas = new List<ShopData>();
            for (int i = 0; i < allShopDatas.Count; i++)
            {
                if (allShopDatas[i].ShopNameType == (int)nameType)
                {
                    if (allShopDatas[i].ShopType == (int)type)
                    {
                        tempShopDatas.Add(allShopDatas[i]);
                    }
                }
            }
            tempShopDatas = Singleton<ShopManager>.Ins.CheckSpecialShop(type, tempShopDatas, isInSix);
            return tempShopDatas;
        }
        /// <summary>
        /// Updates the red dot on the special tab and then the shop indicator on the main dialog.
        /// </summary>
        public void RedTipState()
        {
            RedTipUpAndAction(JudgeShopFree());
            MainDialog.Ins.ShopRedTipState();
        }
        /// <summary>
        /// Scans free goods across all shop data, not only the current tab. If any of them has a
        /// stored record with BuyCounts at 0 or below, the special tab is chosen. Free goods with
        /// no record are ignored, and when none qualify the material tab is used.
        /// </summary>
        private ShopsType JudgeShopFree()
        {
            List<ShopData> datas = Client.Ins.Shop.ShopDatas;
            List<int> tempList = new List<int>();
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].Price == 0 && datas[i].CurrencyType == (int)CurPayType.Free)
                {
                    tempList.Add(datas[i].ItemID);
                }
            }
            for (int i = 0; i < tempList.Count; i++)
            {
                if (Client.Ins.Book.HadGoodsItems.ContainsKey(tempList[i]))
                {
                    Client.Ins.Book.HadGoodsItems.TryGetValue(tempList[i], out var value);
                    if (value.BuyCounts <= 0)
                    {
                        return ShopsType.SpecialShop;
                    }
                }
            }
            return ShopsType.MaterialShop;
        }
        private void RedTipUpAndAction(ShopsType type)
        {
            switch (type)
            {
                case ShopsType.SpecialShop:
                    // Child index 1 of the special button is its red-dot marker.
                    specialBtn.transform.GetChild(1).gameObject.SetActive(true);
                    break;
                default:
                    specialBtn.transform.GetChild(1).gameObject.SetActive(false);
                    break;
            }
        }
        public void ClickChooseShopBtn(Button gameObject)
        {
            // The highlight changes on every click, even when the tab is already shown and no
            // rebuild follows.
            ChangeBtnImage(gameObject);
            // The tab is chosen by the button's GameObject name, so renaming a button in the scene
            // breaks its case here.
            switch (gameObject.name)
            {
                case "materialBtn":
                    if (_tempShopsType != ShopsType.MaterialShop)
                    {
                        UpChooseShop(ShopNameType.MainShop, ShopsType.MaterialShop);
                        // Set right after the rebuild so a second click on the same tab is
                        // ignored.
                        _tempShopsType = ShopsType.MaterialShop;
                    }
                    break;
                case "buildBtn":
                    if (_tempShopsType != ShopsType.BuildShop)
                    {
                        UpChooseShop(ShopNameType.MainShop, ShopsType.BuildShop);
                        _tempShopsType = ShopsType.BuildShop;
                    }
                    break;
                case "specialBtn":
                    if (_tempShopsType != ShopsType.SpecialShop)
                    {
                        UpChooseShop(ShopNameType.MainShop, ShopsType.SpecialShop);
                        _tempShopsType = ShopsType.SpecialShop;
                    }
                    break;
                case "itemsBtn":
                    if (_tempShopsType != ShopsType.ItemsShop)
                    {
                        UpChooseShop(ShopNameType.MysteriousShop, ShopsType.ItemsShop);
                        _tempShopsType = ShopsType.ItemsShop;
                    }
                    break;
            }
        }
        /// <summary>
        /// Every tab button is first given the normal sprite and returned to its own shop panel.
        /// Only the clicked one then gets the selected sprite and sits under tempBtns.
        /// </summary>
        void ChangeBtnImage(Button gameObject)
        {
            for (int i = 0; i < chooseMainShopBtn.Count; i++)
            {
                chooseMainShopBtn[i].transform.GetComponent<Image>().sprite = chooseShopImage[0];
                chooseMainShopBtn[i].transform.SetParent(mainShop.transform);
            }
            for (int i = 0; i < chooseMysteriousShopBtn.Count; i++)
            {
                chooseMysteriousShopBtn[i].transform.GetComponent<Image>().sprite = chooseShopImage[0];
                chooseMysteriousShopBtn[i].transform.SetParent(myteriousShop.transform);
            }
            gameObject.transform.GetComponent<Image>().sprite = chooseShopImage[1];
            gameObject.transform.SetParent(tempBtns.transform);
        }
        /// <summary>
        /// Highlights one tab without resetting the others. It relies on the ShopsType offsets
        /// matching the button list order.
        /// </summary>
        void InShopChangeBtnImage(ShopNameType nameType, ShopsType type)
        {
            switch (nameType)
            {
                case ShopNameType.MainShop:
                    chooseMainShopBtn[(int)type - 1].transform.GetComponent<Image>().sprite = chooseShopImage[1];
                    chooseMainShopBtn[(int)type - 1].transform.SetParent(tempBtns.transform);
                    break;
                case ShopNameType.MysteriousShop:
                    chooseMysteriousShopBtn[(int)type - 5].transform.GetComponent<Image>().sprite = chooseShopImage[1];
                    chooseMysteriousShopBtn[(int)type - 5].transform.SetParent(tempBtns.transform);
                    break;
                default:
                    break;
            }
        }

        void Update()
        {
            // Only the countdown of the open shop advances; the other one stays frozen until that
            // shop is shown.
            switch (_shopNameType)
            {
                case ShopNameType.MainShop:
                    UpdateTime();
                    break;
                case ShopNameType.MysteriousShop:
                    UpdateTimeMy();
                    break;
            }
        }
        private void UpdateTime()
        {
            if (isUpdatingEnd)
                return;
            // Recomputed every frame from the stored end time, so the label keeps up with the wall
            // clock.
            intervalNor = normalEndLeft - DateTime.Now;
            if (intervalNor.TotalSeconds <= 0)
            {
                // Once the time has passed the shop refreshes itself, which also restarts the
                // countdown.
                RefershMyShop();
                return;
            }

            // Uses the Hours component, so 5h 3m 9s left shows as "05:03:09"; whole days are not
            // shown.
            string time = string.Format("{0}", $"{intervalNor.Hours.ToString().PadLeft(2, '0')}:{intervalNor.Minutes.ToString().PadLeft(2, '0')}:{intervalNor.Seconds.ToString().PadLeft(2, '0')}");
            timeText.text = time;
        }
        private void RefershMyShop()
        {
            isUpdatingEnd = true;
            // The stored update time and the box state are cleared before the end time is read
            // back, so the new countdown comes from the reset player data.
            Client.Ins.Player.ShopUpdataTime = 0;
            Client.Ins.Player.MainShop_BoxID = 0;
            Client.Ins.Player.MainShop_BoxID_Items.Clear();
            normalEndLeft = Client.Ins.Player.ShopUpdataEndTime.Stamp_StampToTime();
            timeText.text = initStartTime.Kit_NumToHour();
            isUpdatingEnd = false;
            // A full rebuild, which also zeroes the buy counts.
            UpdateShopings(false);
        }
        private void UpdateTimeMy()
        {
            if (isUpdatingEndMy)
                return;
            intervalNorMy = normalEndLeftMy - DateTime.Now;
            if (intervalNorMy.TotalSeconds <= 0)
            {
                RefershMeterialShop();
                return;
            }
            string time = string.Format("{0}", $"{intervalNorMy.Hours.ToString().PadLeft(2, '0')}:{intervalNorMy.Minutes.ToString().PadLeft(2, '0')}:{intervalNorMy.Seconds.ToString().PadLeft(2, '0')}");
            timeText.text = time;
        }
        /// <summary>
        /// Same reset for the mysterious shop; it does not touch the main shop box state.
        /// </summary>
        private void RefershMeterialShop()
        {
            isUpdatingEndMy = true;
            Client.Ins.Player.ShopUpdataTimeMy = 0;
            normalEndLeftMy = Client.Ins.Player.ShopUpdataEndTimeMy.Stamp_StampToTime();
            timeText.text = initMyStartTimeMy.Kit_NumToHour();
            isUpdatingEndMy = false;
            UpdateShopings(false);
        }
        /// <summary>
        /// Adds the ID once per unit bought, so an amount of 3 adds three entries and an amount of
        /// 0 or less adds none. The list is cleared in OnUIShow and read when the dialog closes.
        /// </summary>
        public void StrogBuyGoodsID(int goodsID, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                HadBuyGoodsID.Add(goodsID);
            }
        }
        //刷新宝箱UI上的报酬
        public void UpRewardBox()
        {
            RewardBox.SetActive(true);
            BoxAnimation();
            RewardBox_Text.text = Client.Ins.MergeForest.BubbleList.Count.ToString();
            // Reads the first bubble entry, so BubbleList must not be empty here.
            RewardBox_TipIcon.GetComponent<Image>().sprite = Singleton<Utility>.Ins.GetSpriteByID(Client.Ins.MergeForest.BubbleList[0]);
        }
        private void BoxAnimation()
        {
            // Starts from zero scale so the box grows to 1.14 over 0.3s and settles to 1 over
            // 0.1s.
            RewardBox.transform.localScale = Vector3.zero;
            boxSequence = DOTween.Sequence();
            boxSequence.Append(RewardBox.transform.DOScale(1.14f, 0.3f)).Append(RewardBox.transform.DOScale(1, 0.1f));
        }
        public void ClickClose()
        {
            // Everything below runs only after the close animation finishes.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<EffectManager>.Ins.StopLightAction();
                RewardBox.SetActive(false);
                if (BlackTipMask.Ins) BlackTipMask.Ins.CloseDialog();
                if (Singleton<TipsManager>.Ins) Singleton<TipsManager>.Ins.DespawnUITip();
                //关闭当前的商店对话框显示主对话框，如果显示那些获得奖励的框，新手引导请求主对话框
                ModMenu.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
                // During this guide step the bubble list is shown as the reward instead of the
                // recorded purchases.
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == (int)GuideBigStep._2MakeMoney)
                {
                    ShowGetRewardInShopDialog.Show(Client.Ins.MergeForest.BubbleList, null);
                }
                else
                {
                    if (HadBuyGoodsID.Count > 0)
                    {
                        ShowGetRewardInShopDialog.Show(HadBuyGoodsID, null);
                    }
                    else
                    {
                        // With nothing bought, the next queued dialog is taken from the dialog
                        // queue instead.
                        Client.Ins.DialogQueue.TryDequeue();
                    }
                }
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            });
        }
        #endregion

        //跳转商城礼包引导
        public void JumpBox(Action cb = null)
        {
            // Started on MainDialog, so StopAllCoroutines in UpdateShopings, which stops only this
            // dialog's coroutines, cannot end it.
            MainDialog.Ins.StartCoroutine(_JumpBox(cb));
        }
        IEnumerator _JumpBox(Action cb)
        {
            // Zeroed before switching tab, unless the special tab is already shown, so the wait
            // below cannot pass on the item count left by an earlier build of another tab.
            if (_tempShopsType != ShopsType.SpecialShop) TempShopsCount = 0;
            ClickChooseShopBtn(specialBtn.GetComponent<Button>());
            var scroll = _shopContent.transform.parent.GetComponent<ScrollRect>();
            // Passes once every item of the special tab has been created (curShopCount reaches
            // TempShopsCount).
            yield return new WaitUntil(() => { return TempShopsCount > 0 && TempShopsCount == curShopCount; });
            // After the build the list is scrolled to its end and horizontal scrolling is locked
            // until the highlighted item is clicked.
            scroll.horizontalNormalizedPosition = 1;
            scroll.horizontal = false;
            int max = _shopContent.transform.childCount;
            for (int i = 0; i < max; i++)
            {
                var child = _shopContent.transform.GetChild(i);
                var item = child.GetComponent<ShopItems>();
                // Only the first item with this ID gets the mask, tip and arrow. The loop then
                // stops, and scrolling is unlocked only in the mask's click callback.
                if (item.shopItemID == 510100)
                {
                    var fromObj = child.gameObject;
                    var pos = Client.Ins.Guide.Guide28.GetUGUIPos(fromObj);
                    var size = fromObj.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(pos, size.x, size.y, true, 1);
                    GuideTalkTip.Show(34);
                    Singleton<TipsManager>.Ins.InitArrowUI(child.transform, 2, 0, false, 0, -370);
                    BlackRectTipMask.Ins.SetClickCallback(() =>
                    {
                        scroll.horizontal = true;
                        cb?.Invoke();
                    });
                    break;
                }
            }
        }
    }
}
