/*
 * Shows a pick-three bundle offer. It reads the current product and end time from the custom
 * bundle module, prices the product, and fills exactly three reward slots from the module's
 * selected items, leaving any unfilled slot empty. Tapping a slot opens the selection dialog,
 * which writes back to the module and raises EventRefreshSelectItems; this dialog listens for that
 * event while enabled and redraws its slots. Buying needs three chosen items and runs a coroutine
 * that waits for the store callback, fires analytics, waits out any VIP experience popup, then
 * hands the slot transforms to the module, which closes the dialog when the reward flow ends.
 */
using DG.Tweening;
using FX;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class CustomBundleDialog : SingleUiBehaviour<CustomBundleDialog>
    {
        public Image mask;
        public Transform main;

        public ActivityCountDownItem countDown;
        public Transform itemParent;

        public Text originPrice;
        public Text price;
        public GameObject itemPrefab;
        public Text discountPercentText;

        /// <summary>
        /// Slot views created in SetData, in slot order; RefreshItems and the reward hand-off rely
        /// on this order matching module.SelectedItems.
        /// </summary>
        private List<CustomBundleItem> items = new();

        private CustomBundleModule module => Client.Ins.CustomBundle;
        private IAPProduct currentProduct;

        /// <summary>
        /// Set while a purchase is pending; close, buy and slot taps check it and do nothing until
        /// the purchase fails or the reward flow closes the dialog. Public so CustomBundleItem can
        /// read it.
        /// </summary>
        [NonSerialized]
        public bool isBuying = false;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/CustomBundle/CustomBundleDialog" });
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
            // Lets the module decide whether its selection must be reset once the dialog is gone,
            // then lets the dialog queue show its next entry.
            module.CheckNeedReset();
            Client.Ins.DialogQueue.TryDequeue();
        }

        /// <summary>
        /// Registering on enable and removing on disable keeps the handler live only while the
        /// dialog object is active.
        /// </summary>
        private void OnEnable()
        {
            CustomBundleModule.EventRefreshSelectItems.Register(OnEventRefreshItems);
        }

        private void OnDisable()
        {
            CustomBundleModule.EventRefreshSelectItems.Remove(OnEventRefreshItems);
        }

        private void SetData()
        {
            currentProduct = Client.Ins.IAP.GetProduct(module.CurrentSelectProduct);
            countDown.SetEndTime(module.EndTime);
            price.text = "$" + currentProduct.USPrice.ToString();
            // The discount enum's integer value acts as the price in tenths of the original: with
            // a value of 3 and a price of 2.99, the original is 2.99 * 10 / 3 = 9.97 and the badge
            // reads (10 - 3) * 10 = 70%.
            originPrice.text = "$" + (currentProduct.USPrice * 10f / (int)currentProduct.CustomBundleDiscountType).ToString("F2");
            discountPercentText.text = ((10 - (int)currentProduct.CustomBundleDiscountType) * 10).ToString() + "%";

            // Always builds three slots; slots past the end of the current selection get null,
            // which CustomBundleItem draws as an empty placeholder.
            for (int i = 0; i < 3; i++)
            {
                GameObject obj = Instantiate(itemPrefab, itemParent);
                CustomBundleItem icon = obj.GetComponent<CustomBundleItem>();
                items.Add(icon);

                if (i < module.SelectedItems.Count)
                {
                    icon.SetData(module.SelectedItems[i]);
                }
                else
                {
                    icon.SetData(null);
                }
            }
        }

        /// <summary>
        /// Rebinds data on the slot views built in SetData without creating new ones.
        /// </summary>
        public void RefreshItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                CustomBundleItem icon = items[i];
                if (i < module.SelectedItems.Count)
                {
                    icon.SetData(module.SelectedItems.ElementAt(i));
                }
                else
                {
                    icon.SetData(null);
                }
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

        public void CloseDialog()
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
            // A purchase starts only with a full selection of three; otherwise a tip asks the
            // player to finish choosing.
            if (module.SelectedItems.Count == 3)
            {
                isBuying = true;
                WaitTip.Show(false);
                StartCoroutine(BuyPackage(module.SelectedItems));
            }
            else
            {
                CommonTip.Show(LocalizedUtil.T("SelectPackage_Buy_Tips"));
            }
        }

        private IEnumerator BuyPackage(List<(int, int)> rewardList)
        {
            bool buyDone = false;
            bool buySuccess = false;
            // Read before paying, since the purchase itself may change the VIP level.
            bool isMax = Client.Ins.Player.Me.VipLevel.IsMaxLevel;

            currentProduct.Consumable((XPlugin.Data.Json.JArray rewardArray) =>
            {
                buyDone = true;
                // A null reward array from the store callback counts as a failed purchase.
                buySuccess = rewardArray != null;
            });

            yield return new WaitUntil(() => buyDone);

            WaitTip.Hide();
            if (buySuccess)
            {
                Hit(currentProduct.CustomBundleDiscountType, currentProduct.USPrice);
                // Below max VIP, the two waits let the VIP experience popup appear and then be
                // dismissed before rewards play.
                if (!isMax)
                {
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins != null);
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins == null);
                }
                // The slot transforms go in slot order with the reward list, and CloseDialog is
                // the completion callback; on success this coroutine leaves isBuying set.
                module.GetReward(rewardList, items.Select(it => it.transform).ToList(), CloseDialog);
            }
            else
            {
                // Only the failure path clears isBuying, letting the player retry or close.
                isBuying = false;
            }
        }

        private void OnEventRefreshItems(ClientEvent e, params object[] args)
        {
            RefreshItems();
        }

        /// <summary>
        /// Fires the analytics event matching the discount tier; any other tier sends nothing.
        /// </summary>
        private void Hit(CustomBundleDiscountType type, float price)
        {
            switch (type)
            {
                case CustomBundleDiscountType.One:
                    StatEvent.forest_select_pack_1.Trigger("id", price);
                    break;
                case CustomBundleDiscountType.Three:
                    StatEvent.forest_select_pack_3.Trigger("id", price);
                    break;
                case CustomBundleDiscountType.Five:
                    StatEvent.forest_select_pack_5.Trigger("id", price);
                    break;
            }
        }
    }
}
