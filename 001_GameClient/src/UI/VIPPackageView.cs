/*
 * Detail view for one VIP package. SetData fills one reward slot per reward entry, using the
 * background-slot array for avatar backgrounds and the normal array otherwise, then shows one of
 * three purchase-state panels. Buying goes through the VIP module; on success it refreshes the
 * view, registers any avatar and runs a chain of reward popups. The shop button returns to
 * whichever main screen has an instance, then opens the diamond shop.
 */
using GameClient;
using System.Collections.Generic;
using UI.UI;
using UI.UI.VIP;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    /// <summary>
    /// VIP商品详情视图
    /// </summary>
    public class VIPPackageView : MonoBehaviour
    {
        public VIPPackageViewItem[] viewItems;
        public VIPPackageViewItem[] viewItemsBG;
        public CanvasGroup canvasGroup;

        [Header("可以购买")]
        public GameObject canBuyObj;
        public Text priceText;
        public Text originPriceText;


        [Header("能购买但是经验不够")]
        public GameObject levelLessObj;
        public Text levelLessOriginPriceText;
        public Text levelLessPriceText;

        [Header("不可购买")]
        public GameObject cannotBuyObj;
        public Text cannotBuyText;
        private VIPPackage data;

        public void SetData(VIPPackage _data)
        {
            data = _data;
            int i = 0;
            foreach (var item in viewItems)
            {
                item.gameObject.SetActive(true);
            }
            // Background slots may be null, hence the null-conditional when enabling and hiding
            // them.
            for (int j = 0; j < viewItemsBG.Length; j++)
            {
                viewItemsBG[j]?.gameObject.SetActive(true);
            }

            i = 0;
            // Rewards fill slots in enumeration order, so both arrays need at least as many
            // entries as rewardList. An AvatarBG entry also requires viewItemsBG[i] to be set.
            foreach (var item in data.rewardList)
            {
                if (item.Key == VIPPackageItemType.AvatarBG)
                {
                    viewItems[i].gameObject.SetActive(false);
                    viewItemsBG[i].SetData(item.Value);
                }
                else
                {
                    viewItemsBG[i]?.gameObject.SetActive(false);
                    viewItems[i].SetData(item.Value);
                }



                i++;
            }
            // All three state panels are hidden before exactly one is chosen below.
            SetFalse();
            int playerVipLevel = (int)Client.Ins.Player.Me.VipLevel.Level;//玩家的VIP等级
            // Priority: already bought wins, then a VIP level below the package level, then
            // buyable. For example, VIP level 2 viewing an unbought level-3 package shows the
            // level-short prices.
            if (data.hasBought)
            {
                cannotBuyObj.SetActive(true);
                cannotBuyText.text = LocalizedUtil.T("VIPPACKAGEVIEW_SETDATA");
            }
            else if (playerVipLevel < data.level)
            {
                levelLessObj.SetActive(true);
                levelLessPriceText.text = data.price.ToString();
                levelLessOriginPriceText.text = data.originPrice.ToString();
            }
            else
            {
                canBuyObj.SetActive(true);
                priceText.text = data.price.ToString();
                originPriceText.text = data.originPrice.ToString();
            }
        }

        void SetFalse()
        {
            canBuyObj.SetActive(false);
            cannotBuyObj.SetActive(false);
            levelLessObj.SetActive(false);
        }

        public void OnClickLevelLessBtn()
        {
            // The package level is passed as the argument of the localized message.
            CommonTip.Show(LocalizedUtil.T("VIPPACKAGEVIEW_SETDATA_1", data.level), false);
        }

        public void OnClickBuy()
        {
            // Home experience is read before buying; the trim dialog is given the new value minus
            // this one as the gain.
            int oriHomeExp = Client.Ins.Home.Vo.Exp;
            Client.Ins.VIP.BuyPackage(data.level, (bool success) =>
            {
                if (success)
                {
                    //刷新按钮状态
                    SetData(data);

                    //头像区
                    if (data.rewardList.TryGetValue(VIPPackageItemType.AvatarBG, out VIPPackageItemData packageItemData))
                    {
                        Client.Ins.Player.GetNewAvatar(packageItemData.itemID);
                    }

                    // Reward chain: the trim dialog with its item and the home experience gain,
                    // then the normal item repeated amount times, then either the avatar dialog or
                    // a currency fly. TrimItem and NormalItem are read by indexer, so the package
                    // must contain both; Currency is needed only when there is no AvatarBG.
                    UI.VIP.GetTrimDialog.Show(data.rewardList[VIPPackageItemType.TrimItem].itemID, (Client.Ins.Home.Vo.Exp - oriHomeExp), () =>
                     {
                         //发放奖励

                         //home装扮
                         List<int> itemIDs = new List<int>();
                         VIPPackageItemData d = data.rewardList[VIPPackageItemType.NormalItem];
                         // One entry per unit. For example, amount 3 of item 501 gives [501, 501,
                         // 501].
                         for (int i = 0; i < d.amount; i++)
                         {
                             itemIDs.Add(d.itemID);
                         }
                         Game.ShowGetRewardInShopDialog.Show(itemIDs, () =>
                                {
                                    //头像区
                                    if (data.rewardList.TryGetValue(VIPPackageItemType.AvatarBG, out VIPPackageItemData packageItemData1))
                                    {
                                        GetAvatarDialog.Show(packageItemData1.itemID);
                                    }
                                    else
                                    {//钻石
                                        // Coins fly from the price label, and the coin canvas
                                        // sorting order is set to 0 once the fly finishes.
                                        Client.Ins.Player.CoinFly(data.rewardList[VIPPackageItemType.Currency].amount, priceText.transform, false, () =>
                                        {
                                            FX.EffectManager.Ins.Coin.GetComponent<Canvas>().sortingOrder = 0;
                                        });
                                    }
                                });
                     });
                }
            });
        }

        public void OnClickShop()
        {
            // Checks the main screens in this order and returns to the first with an instance. If
            // none has one, the shop opens without going back.
            if (SingleUiBehaviour<MainDialog>.Ins)
            {
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
            }
            else if (SingleUiBehaviour<HomeMainBoard>.Ins)
            {
                UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup, true);
            }
            else if (SingleUiBehaviour<SubisLandMainDialog>.Ins)
            {
                UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup, true);
            }
            Singleton<Diamond>.Ins.OnBtnDimondShopClick();
        }
    }
}
