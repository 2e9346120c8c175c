/*
 * Drives one shop cell. BindData records the item ID and currency, then InitComShop fills in the
 * icon, the texts, the remaining-purchase count and the price from the player's purchase record in
 * Client.Ins.Book.HadGoodsItems. ClickBuy looks up the cell's ShopData row again by item ID and
 * currency, checks the per-currency limit and the bubble capacity, spends coins or diamonds, and
 * raises the matching purchase counter. It then hands off to IsCanBugItems, which redraws the
 * cell, grants the items as bubbles, flies a copy of the icon to the reward box, fires task events
 * and advances the guide. BoxRewardData is a plain holder that the description dialog fills from
 * box rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game
{
    public class ShopItems : MonoBehaviour
    {
        public Text itemAmount;
        public Text price;
        public Text limitCount;
        public Text itemDec;

        public GameObject currencyType;
        public GameObject spriteName;
        public GameObject noFree;
        public GameObject Free;
        public GameObject SoldOut;
        public GameObject Light;
        public GameObject Lock;
        public Sprite[] payImages;

        public Material GrayUI;

        /// <summary>
        /// Item ID and PayType together are the key GetPriceAndCurPay uses to find this cell's
        /// ShopData row, so BindData must set both before any click handler runs.
        /// </summary>
        public int shopItemID;
        private GameClient.CurPayType PayType;


        /// <summary>
        /// PayType is assigned before InitComShop because InitComShop chooses the purchase counter
        /// by that field, not by its CurrencyType argument. The open animation plays only when
        /// IsHadFreeOrSoldOut is empty.
        /// </summary>
        public void BindData(int ItemID, int ShopType, int ItemAmount, int Price, int CurrencyType, int LimitCount, List<int> IsHadFreeOrSoldOut)
        {
            this.shopItemID = ItemID;
            this.PayType = (GameClient.CurPayType)CurrencyType;

            InitComShop(ItemID, ItemAmount, Price, CurrencyType, LimitCount);

            Singleton<FX.EffectManager>.Ins.LightAction(Light.transform);

            if (IsHadFreeOrSoldOut.Count <= 0)
            {
                gameObject.GetComponent<Animation>().Play();
            }
        }

        //通用商品显示信息
        private void InitComShop(int ItemID, int ItemAmount, int Price, int CurrencyType, int LimitCount)
        {
            spriteName.GetComponent<Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(ItemID);
            this.itemDec.text = LocalizedUtil.T(GameClient.Utility.Ins.GetLocallizedByID(ItemID));
            this.itemAmount.text = "X " + ItemAmount.ToString();

            // All three price overlays are hidden first, so a redraw after a purchase starts
            // clean; at most one is turned back on below.
            noFree.SetActive(false);
            Free.SetActive(false);
            SoldOut.SetActive(false);

            //已购买物品数据
            GameClient.HadGoodsData HadGoodsItemsKey;
            // If the item has no entry, HadGoodsItemsKey keeps its type's default value.
            GameClient.Client.Ins.Book.HadGoodsItems.TryGetValue(ItemID, out HadGoodsItemsKey);
            int BuyCounts = 0;
            // Remaining purchases are the limit minus the counter for this currency: coins and
            // free share BuyCounts, and diamonds use BuyCountsDiamond. Example: LimitCount 3 with
            // BuyCounts 1 gives 2. Any other pay type leaves BuyCounts at 0, which falls into the
            // sold-out branch.
            switch (PayType)
            {
                case GameClient.CurPayType.Free:
                case GameClient.CurPayType.Coins:
                    {
                        BuyCounts = LimitCount - HadGoodsItemsKey.BuyCounts;
                    }
                    break;
                case GameClient.CurPayType.Diamod:
                    {
                        BuyCounts = LimitCount - HadGoodsItemsKey.BuyCountsDiamond;
                    }
                    break;
                default:
                    break;
            }

            //剩余数量
            if (BuyCounts > 0)
            {
                this.limitCount.text = string.Format(LocalizedUtil.T("GAME_SHOPITEMS_INITCOMSHOP"), BuyCounts);
            }
            else
            {
                // Sold out: the count shows 0, the lock and sold-out badge replace the highlight,
                // and the icon is grayed. The early return leaves the price text as it was.
                this.limitCount.text = string.Format(LocalizedUtil.T("GAME_SHOPITEMS_INITCOMSHOP"), 0);

                SoldOut.SetActive(true);
                Light.SetActive(false);
                Lock.SetActive(true);

                spriteName.GetComponent<Image>().material = GrayUI;

                return;
            }

            //消费类型
            GameClient.CurPayType e = (GameClient.CurPayType)Enum.ToObject(typeof(GameClient.CurPayType), CurrencyType);
            switch (e)
            {
                case GameClient.CurPayType.Free:
                    Free.SetActive(true);
                    break;
                case GameClient.CurPayType.Coins:
                    noFree.SetActive(true);
                    currencyType.transform.GetComponent<Image>().sprite = payImages[0];
                    break;
                case GameClient.CurPayType.Diamod:
                    noFree.SetActive(true);
                    currencyType.transform.GetComponent<Image>().sprite = payImages[1];
                    break;
            }
            int priceData = Price;
            GameClient.ShopData shopdata = GetPriceAndCurPay();
            // With an IncrementPrice list, the shown price is the entry at the current diamond
            // purchase count, whatever the currency. Example: IncrementPrice {10, 20, 40} with
            // BuyCountsDiamond 1 shows 20.
            if (shopdata.IncrementPrice != null)
            {
                priceData = shopdata.IncrementPrice[HadGoodsItemsKey.BuyCountsDiamond];
            }
            this.price.text = priceData.ToString();
        }

        public void ClickItemDec()
        {
            // Opens the description dialog as a normal shop item; the second Show argument keeps
            // its default.
            ShopItemsDesDialog.Show(shopItemID);
        }

        public void ClickBuy()
        {
            // The cell reads its ShopData row again on every click instead of caching BindData's
            // arguments. If no row matches, the click ends silently.
            GameClient.ShopData shopItems = GetPriceAndCurPay();

            if (shopItems == null) return;

            GameClient.CurPayType e = (GameClient.CurPayType)shopItems.CurrencyType;

            //已购买物品数据
            GameClient.HadGoodsData HadGoodsItemsKey;
            GameClient.Client.Ins.Book.HadGoodsItems.TryGetValue(shopItems.ItemID, out HadGoodsItemsKey);

            switch (e)
            {
                case GameClient.CurPayType.Free:
                case GameClient.CurPayType.Coins:
                    {
                        // A buy goes ahead only while the limit exceeds the coin/free counter;
                        // otherwise nothing happens and no tip is shown.
                        if (shopItems.LimitCount > HadGoodsItemsKey.BuyCounts)
                        {
                            // Bubble cap: after the purchase the total must stay within 50
                            // bubbles. Example: 48 bubbles plus an ItemAmount of 3 makes 51, so
                            // the tip is shown and nothing is spent.
                            if (GameClient.Client.Ins.MergeForest.BubbleList.Count + shopItems.ItemAmount > 50)
                            {
                                //气泡已满
                                global::CommonTip.Show(LocalizedUtil.T("GAME_SHOPITEMS_CLICKBUY").ToString(), false);
                                return;
                            }
                            // Free items also go through SpendCoin with the row's Price. The
                            // counter is raised before IsCanBugItems so that its InitComShop
                            // redraw shows the new remaining count. Game data is saved only after
                            // a successful spend.
                            if (GameClient.Client.Ins.Player.SpendCoin(shopItems.Price))
                            {
                                HadGoodsItemsKey.BuyCounts += 1;

                                IsCanBugItems(shopItems);

                                GameClient.StatEvent.Market_Buy_Finish.Trigger("market_item_id", shopItems.ItemID);
                                GameClient.Client.Ins.SaveLocalGameData();
                            }
                        }
                        break;
                    }
                case GameClient.CurPayType.Diamod:
                    {
                        if (shopItems.LimitCount > HadGoodsItemsKey.BuyCountsDiamond)
                        {
                            if (GameClient.Client.Ins.MergeForest.BubbleList.Count + shopItems.ItemAmount > 50)
                            {
                                //气泡已满
                                global::CommonTip.Show(LocalizedUtil.T("GAME_SHOPITEMS_CLICKBUY").ToString(), false);
                                return;
                            }
                            // The diamond price is read at the count before this purchase,
                            // matching what InitComShop displayed, and the counter rises only once
                            // SpendDiamond succeeds. Example: IncrementPrice {10, 20, 40} with
                            // BuyCountsDiamond 2 charges 40, then the counter becomes 3.
                            int priceData = shopItems.Price;
                            if (shopItems.IncrementPrice != null)
                            {
                                priceData = shopItems.IncrementPrice[HadGoodsItemsKey.BuyCountsDiamond];
                            }
                            if (GameClient.Client.Ins.Player.SpendDiamond(priceData))
                            {
                                HadGoodsItemsKey.BuyCountsDiamond += 1;

                                IsCanBugItems(shopItems);

                                GameClient.StatEvent.Market_Buy_Finish.Trigger("market_item_id", shopItems.ItemID);
                                GameClient.Client.Ins.SaveLocalGameData();
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Post-purchase work shared by both currencies. In order, it redraws the cell, refreshes
        /// the shop's red tip, adds the items as bubbles and records the purchase with ShopDialog.
        /// It then plays the fly effect, raises task events and steps the guide.
        /// </summary>
        private void IsCanBugItems(GameClient.ShopData shopItem)
        {
            InitComShop(shopItem.ItemID, shopItem.ItemAmount, shopItem.Price, shopItem.CurrencyType, shopItem.LimitCount);
            ShopDialog.Ins.RedTipState();
            GameClient.Client.Ins.MergeForest.AddBubbleItem(shopItem.ItemID, shopItem.ItemAmount);
            ShopDialog.Ins.StrogBuyGoodsID(shopItem.ItemID, shopItem.ItemAmount);

            // The clone is spawned from the icon object and its material is cleared, because the
            // redraw above may already have grayed a cell that just sold out.
            GameObject clone = Singleton<FX.EffectManager>.Ins.UIPool.Spawn(spriteName);
            clone.GetComponent<Image>().material = null;
            clone.transform.position = spriteName.transform.position;
            // The pool canvas is lifted to sorting order 30 for the flight. The completion
            // callback puts it back to 10, destroys the clone and updates the reward box.
            Singleton<FX.EffectManager>.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 30;
            Singleton<FX.EffectManager>.Ins.DOBackForward(clone.transform, ShopDialog.Ins.RewardBox.transform, () =>
            {
                Destroy(clone);
                Singleton<FX.EffectManager>.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 10;

                ShopDialog.Ins.UpRewardBox();
            });

            // One PurchaseMarket event is triggered for each parameter returned by the in-progress
            // purchase tasks.
            List<int> getList = GameClient.Client.Ins.Tasks.GetDoingTaskAnyParam(GameClient.TaskType.PurchaseMarket);
            for (int i = 0; i < getList.Count; i++)
            {
                GameClient.TaskEvent.EventOnPurchaseMarket.Trigger(getList[i]);
            }

            // During guide big step 2, a purchase closes the dark mask and the UI tip when they
            // exist, then moves the third guide on by one step.
            if (GameClient.Client.Ins.Guide.IsGuiding && GameClient.Client.Ins.Guide.NowGuidingBigStep == 2)
            {
                if (GameClient.BlackTipMask.Ins)
                {
                    GameClient.BlackTipMask.Ins.CloseDialog();
                }
                if (Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
                GameClient.Client.Ins.Guide.Guide3.UpStep(1);
                GameClient.Client.Ins.Guide.Guide3.CheckGuide();
            }
        }

        private GameClient.ShopData GetPriceAndCurPay()
        {
            // Linear scan that returns the first row whose item ID and currency both match, or
            // null when none does.
            List<GameClient.ShopData> getShopDatas = GameClient.Client.Ins.Shop.ShopDatas;

            for (int i = 0; i < getShopDatas.Count; i++)
            {
                if (getShopDatas[i].ItemID == shopItemID && getShopDatas[i].CurrencyType == (int)PayType)
                {
                    return getShopDatas[i];
                }
            }
            return null;
        }

        public void DestroyItems()
        {
            // Stops the highlight effect that BindData started, then destroys the cell.
            Singleton<FX.EffectManager>.Ins.StopLightAction();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Box reward row for the description dialog: the reward library to draw from, the reward
    /// quantity range, and the title and title-picture IDs.
    /// </summary>
    public class BoxRewardData
    {
        public int LibiaryID;
        public int RewardMin;
        public int RewardMax;

        public int TitleId;
        public int TitlePicId;

        /// <summary>
        /// Parameter order is library, minimum, maximum, title, title picture. InitGoodDesBox
        /// passes RewardID, NumMin, NumMax, TitleID and TitlePicID in that order.
        /// </summary>
        public BoxRewardData(int libiaryID, int rewardMin, int rewardMax, int titleId, int titlePicId)
        {
            this.LibiaryID = libiaryID;
            this.RewardMax = rewardMax;
            this.RewardMin = rewardMin;

            this.TitleId = titleId;
            this.TitlePicId = titlePicId;

        }
    }
}
