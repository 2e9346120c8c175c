/*
 * Offers to buy, for diamonds, the food materials the player is short of. Show passes two parallel
 * lists, item IDs and missing counts, through UIMod as overlay args. OnUIShow fills the fixed row
 * of BuyFoodMaterialItem slots and sums their prices into totalPrice, which OnBtnBuyClick later
 * spends. ShowAnim and CloseAnim share anim_Fade and the isClosed flag, so closing kills the
 * opening tween, and a second close or a buy during the exit animation is ignored.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class BuyFoodMaterialDialog : UIBehaviour
    {
        public Image BlackBG;

        public CanvasGroup content;

        private bool isClosed;

        private Sequence anim_Fade;

        public Text txt_Price, txt_DiamondPrice;

        public BuyFoodMaterialItem[] foodMaterialItems;
        public GameObject BtnGoShop;
        private List<int> bagItemID;
        private List<int> lackNum;
        /// <summary>
        /// Sum of the shown slots' prices. It is reset in OnUIShow so a reopened dialog does not
        /// add onto the previous total.
        /// </summary>
        private int totalPrice;

        public static void Show(List<int> bagItemID, List<int> lackNum)
        {
            UIMod.Ins.Overlay("UI/BuyFoodMaterialDialog", bagItemID, lackNum);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            totalPrice = 0;
            AudioManager.Ins.ShowDialogAudioClip();
            bagItemID = (List<int>)args[0];
            lackNum = (List<int>)args[1];
            // Slots beyond bagItemID.Count are hidden, and lackNum must have at least as many
            // entries. For example, two IDs with DPrice 5 short 3 and DPrice 2 short 4 give 15 + 8
            // = 23 diamonds.
            for (int i = 0; i < foodMaterialItems.Length; i++)
            {
                if (i < bagItemID.Count)
                {
                    foodMaterialItems[i].gameObject.SetActive(true);
                    foodMaterialItems[i].Init(bagItemID[i], lackNum[i]);
                    totalPrice += foodMaterialItems[i].price;
                }
                else
                {
                    foodMaterialItems[i].gameObject.SetActive(false);
                }
            }

            txt_Price.text = string.Format(LocalizedUtil.T("UI_BUYFOODMATERIALDIALOG_ONUISHOW"), totalPrice);
            txt_DiamondPrice.text = totalPrice.ToString();
            // The shortcut to the shop only appears once the third guide has ended.
            BtnGoShop.SetActive(Client.Ins.Guide.Guide3.IsEnd);

            ShowAnim();
        }

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            anim_Fade = DOTween.Sequence();
            // Scale overshoots to 1.14, 0.92 and 1.04 and settles at 1 after 0.6s in all.
            // Meanwhile the content fades in and the backdrop reaches 0.6 alpha during the first
            // 0.4s.
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }

        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            isClosed = true;
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    UIMod.Ins.Back();
                    cb?.Invoke();
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
            AudioManager.Ins.CloseDialogAudioClip();
        }

        public void OnBtnGoShopClick()
        {
            // Pops back to the main dialog group without playing the close animation, then opens
            // the main shop.
            UIMod.Ins.BackTo(MainDialog.mainDialogUIGroup);
            ShopDialog.Show(ShopNameType.MainShop);
        }

        public void OnBtnBuyClick()
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            // If SpendDiamond returns false nothing changes and the dialog stays open. Otherwise
            // each item's bag amount grows by its missing count before the order dialog refreshes.
            if (Client.Ins.Player.SpendDiamond(totalPrice))
            {
                for (int i = 0; i < bagItemID.Count; i++)
                {
                    Client.Ins.Bag.AcquireItemInfo(bagItemID[i])
                        .ChangeAmount(lackNum[i]);
                }

                OrderDialog.Ins.RefreshOrderData();
                CloseAnim();
            }
        }
    }
}
