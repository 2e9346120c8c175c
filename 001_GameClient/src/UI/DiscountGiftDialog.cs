/*
 * Shows a discounted gift offer from the discount gift module. It loads the current product, sets
 * the countdown to the sale close time, picks the background skin by discount tier, and builds one
 * goods cell per reward entry in the product payload. Prices come from the product's US price and
 * discount type, with a separate rule for the Six type. Buying runs a coroutine that waits for the
 * store callback, sends analytics, waits out any VIP experience popup, then passes the returned
 * rewards and the goods cell transforms to the module, which closes the dialog when done.
 */
using DG.Tweening;
using FX;
using GameClient;
using GameClient.DiscountGift;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class DiscountGiftDialog : SingleUiBehaviour<DiscountGiftDialog>
    {
        /// <summary>
        /// Layout spacing keyed by how many reward entries the product holds; a count not listed
        /// keeps the layout's existing spacing.
        /// </summary>
        private Dictionary<int, float> goodsItemLayoutSpaceDic = new() { { 1, 0f }, { 2, -355.83f }, { 3, -94.58f }, { 4, 7.94f } };
        public Transform main;
        public Image mask;
        private IAPProduct currentProduct;
        /// <summary>
        /// Set during a purchase so close and buy taps are ignored; only a failed purchase clears
        /// it.
        /// </summary>
        private bool isBuying;
        private bool isActivityEnd = false;
        public ActivityCountDownItem countDownItem;
        public Transform goodsParent;
        public Text priceText;
        public Text discountText;
        public Text originPriceText;
        public GameObject goodPrefab;
        public HorizontalLayoutGroup goodsLayout;
        public Image bg;
        public Image closeBtnImg;

        [ReorderableList]
        public Sprite[] bgSprites;

        [ReorderableList]
        public Sprite[] closeBtnSprites;

        [ReorderableList]
        public GameObject[] particles;
        /// <summary>
        /// Goods cell transforms in payload order, handed to the module as the reward display
        /// targets.
        /// </summary>
        private List<Transform> rewardTransList = new List<Transform>();

        private DiscountGiftModule module => Client.Ins.DiscountGift;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/DiscountGift/DiscountGiftDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            Singleton<EffectManager>.Ins.PopupDialogShow(main, mask);
            SetData();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Client.Ins.DialogQueue.TryDequeue();
        }

        private void SetData()
        {
            currentProduct = Client.Ins.IAP.GetProduct(module.CurrentSelectProduct);
            countDownItem.SetEndTime(module.SaleCloseTime);
            SetBg();

            if (goodsItemLayoutSpaceDic.TryGetValue(currentProduct.PayOrder.Payload.Count, out float spacing))
            {
                goodsLayout.spacing = spacing;
            }

            foreach (JToken item in currentProduct.PayOrder.Payload)
            {
                // Each payload entry is an array of item id, then amount.
                JArray rewardArray = item as JArray;
                GameObject obj = GameObject.Instantiate(goodPrefab, goodsParent);
                obj.GetComponent<DiscountGoodsItem>().SetData(rewardArray[0].AsInt(), rewardArray[1].AsInt());
                rewardTransList.Add(obj.transform);
            }
            // Invariant culture keeps the decimal point as a dot whatever the device locale.
            priceText.text = "$" + currentProduct.USPrice.ToString(CultureInfo.InvariantCulture);
            if (currentProduct.DiscountType != DiscountType.Six)
            {
                originPriceText.text = "$" + (currentProduct.USPrice * 10f / (int)currentProduct.DiscountType).ToString("F2");
                discountText.text = ((10 - (int)currentProduct.DiscountType) * 10).ToString() + "%";
            }
            else
            {
                originPriceText.text = "$" + (currentProduct.USPrice * 10f).ToString("F2");
                discountText.text = "90%";
                // Initial packs 3 to 5 divide by a further 0.5, so the original is twenty times
                // the price; 1.99 gives 39.80, shown as 95%.
                if (currentProduct.PType is ProductEnum.forest_discount_initial_pack_3 or ProductEnum.forest_discount_initial_pack_4 or ProductEnum.forest_discount_initial_pack_5)
                {
                    originPriceText.text = "$" + (currentProduct.USPrice * 10f / 0.5f).ToString("F2");
                    discountText.text = 95f.ToString() + "%";
                }
            }
        }

        private void SetBg()
        {
            DiscountType type = currentProduct.DiscountType;
            // Initial products always use the first skin, whatever their discount type.
            if (Client.Ins.DiscountGift.InitialProducts.Values.Contains(currentProduct))
            {
                type = DiscountType.One;
            }
            // Types outside One, Three and Five leave the prefab's background, close button and
            // particles unchanged; bgSprites and closeBtnSprites need three entries and particles
            // two.
            switch (type)
            {
                case DiscountType.One:
                    bg.sprite = bgSprites[0];
                    closeBtnImg.sprite = closeBtnSprites[0];
                    particles[0].SetActive(true);
                    particles[1].SetActive(false);
                    break;
                case DiscountType.Three:
                    bg.sprite = bgSprites[1];
                    closeBtnImg.sprite = closeBtnSprites[1];
                    particles[0].SetActive(true);
                    particles[1].SetActive(false);
                    break;
                case DiscountType.Five:
                    bg.sprite = bgSprites[2];
                    closeBtnImg.sprite = closeBtnSprites[2];
                    particles[0].SetActive(false);
                    particles[1].SetActive(true);
                    break;
            }
        }

        public void OnClickClose()
        {
            if (isBuying)
            {
                return;
            }

            CloseDialog();
        }

        private void CloseDialog()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
            });
        }

        public void OnClickBuy()
        {
            if (isBuying)
            {
                return;
            }

            isBuying = true;
            WaitTip.Show(false);
            StartCoroutine(BuyPackage());
        }

        private IEnumerator BuyPackage()
        {
            JArray rewardArray = null;
            bool buyDone = false;
            // Captured before paying, since the purchase may change the VIP level.
            bool isMax = Client.Ins.Player.Me.VipLevel.IsMaxLevel;

            currentProduct.Consumable((JArray reward) =>
            {
                // The reward array is both the success signal and the reward list passed to the
                // module.
                rewardArray = reward;
                buyDone = true;
            });

            yield return new WaitUntil(() => buyDone);
            
            WaitTip.Hide();
            if (rewardArray != null)
            {
                // Two analytics calls fire on success: one by discount tier and one by initial
                // pack product.
                Hit(currentProduct.DiscountType, currentProduct.USPrice);
                Hit2(currentProduct.PType);

                // Below max VIP, waits for the VIP experience popup to open and then close before
                // rewards play.
                if (!isMax)
                {
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins != null);
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins == null);
                }
                // CloseDialog is the completion callback, so on success the dialog closes through
                // the module rather than here.
                module.GetReward(rewardArray, rewardTransList, CloseDialog);
            }
            else
            {
                isBuying = false;
            }
        }

        private void Hit(DiscountType type, float price)
        {
            switch (type)
            {
                case DiscountType.One:
                    StatEvent.forest_discount_pack_1.Trigger("id", price);
                    break;
                case DiscountType.Three:
                    StatEvent.forest_discount_pack_3.Trigger("id", price);
                    break;
                case DiscountType.Five:
                    StatEvent.forest_discount_pack_5.Trigger("id", price);
                    break;
            }
        }

        /// <summary>
        /// Only the five initial pack products send an event; other products send none.
        /// </summary>
        private void Hit2(ProductEnum type)
        {
            switch (type)
            {
                case ProductEnum.forest_discount_initial_pack_1:
                    StatEvent.forest_discount_initial_pack_1.Trigger();
                    break;
                case ProductEnum.forest_discount_initial_pack_2:
                    StatEvent.forest_discount_initial_pack_2.Trigger();
                    break;
                case ProductEnum.forest_discount_initial_pack_3:
                    StatEvent.forest_discount_initial_pack_3.Trigger();
                    break;
                case ProductEnum.forest_discount_initial_pack_4:
                    StatEvent.forest_discount_initial_pack_4.Trigger();
                    break;
                case ProductEnum.forest_discount_initial_pack_5:
                    StatEvent.forest_discount_initial_pack_5.Trigger();
                    break;
            }
        }
    }
}
