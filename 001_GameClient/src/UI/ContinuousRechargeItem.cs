/*
 * One card in the recharge sequence. It draws its rewards, highlights itself when it is the
 * current step, and picks its button label and icon from the unlock type, the player level, the
 * month card state and the first-charge time. Clicking the current, unlocked card claims directly,
 * buys through IAP, or opens ContinuousRechargeTipsDialog. Claiming runs BuySuccess, which
 * advances the shop's recharge index and grants items, resources and avatars while the dialog mask
 * blocks input. It waits for each reward popup, then asks ContinuousRechargeDialog to remove this
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using Random = UnityEngine.Random;

namespace UI
{
    public class ContinuousRechargeItem : MonoBehaviour
    {
        [HeaderAttribute("奖励")]
        public GameObject[] Reward;
        
        public Sprite[] spBgs;
        public Sprite spBtnBuyBg;
        public Sprite spBtnNormalBg;
        [HeaderAttribute("按钮")]
        public Text TxtSingle;
        public Sprite spMonthCard;
        public Sprite spGift;
        public Image ImgIcon;
        public Text TxtHaveIcon;
        public Button btnGetReward;
        
        public Image imgBg;
        
        public GameObject goArrow;
        
        public GameObject goLock;
        
        [HeaderAttribute("外发光")]
        public GameObject goOutline;

        /// <summary>
        /// Set by SetData. Every other method reads it, so SetData must run first.
        /// </summary>
        private ContinuousRechargeData _data;

        private string strFree => LocalizedUtil.T("CommonSpeedUpDialog_Content_BtnFreeSpeedUp_Text");

        public void SetData(int index)
        {
            // Each reward entry is read as three ints: kind, id and count. Reward must have at
            // least as many slots as there are entries, each slot with an icon as child 0 and a
            // count label as child 1.
            _data = GameClient.Client.Ins.Shop.GetContinuousRechargeData(index);
            for (int i = 0; i < _data.Reward.Count; i++)
            {
                int[] rewards = _data.Reward[i];
                Image img = Reward[i].transform.GetChild(0).GetComponent<Image>();
                Text txtCount = Reward[i].transform.GetChild(1).GetComponent<Text>();
                int resId = _data.RewardImg[i];
                img.sprite = Utility.Ins.GetSpriteByID(resId);
                // The first reward gets a 120 by 120 size limit; the others get 100 by 100.
                Vector2 limit = i == 0 ? new Vector2(120, 120) : new Vector2(100, 100);
                img.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img.sprite, limit);
                txtCount.text = "X" + rewards[2];
            }
            Refresh();
        }

        public void Refresh()
        {
            int index1 = GameClient.Client.Ins.Shop.CurRechargeIndex;
            // Data IDs are one-based while CurRechargeIndex is zero-based, so ID 3 matches index
            // 2.
            int index2 = _data.ID - 1;
            // The arrow is hidden on the current card and shown on every other card.
            goArrow.SetActive(index2 != index1);
            if (index2 == GameClient.Client.Ins.Shop.ContinuousRechargeCount - 1 && index2 == index1)
            {
                goArrow.SetActive(false);
            }
            // Only the current card gets the first background and the outline.
            if (index2 == index1)
            {
                imgBg.sprite = spBgs[0];
                goOutline.SetActive(true);
            }
            else
            {
                imgBg.sprite = spBgs[1];
                goOutline.SetActive(false);
            }
            UpdateBtnState();
        }

        public void UpdateBtnState()
        {
            //按钮的状态
            UnlockType typeLock = _data.UnlockType;
            //特殊状态
            int index1 = GameClient.Client.Ins.Shop.CurRechargeIndex;
            // The lock is shown on cards past the current step.
            int index2 = _data.ID - 1;
            //锁
            goLock.SetActive(index1 < index2);
            int curLevel = GameClient.Client.Ins.Experience.NowLevel;

            if (typeLock != UnlockType.MonthCard)
            {
                // The free label is the default; the branches below may replace it.
                ShowSingle(strFree);
                if (typeLock == UnlockType.Free)
                {
                    // A free step can still require a player level. With LevelUnlock 10 and the
                    // player at level 8, the current card shows the level text and a lock.
                    if (index1 == index2 && _data.LevelUnlock > 0 && curLevel < _data.LevelUnlock)
                    {
                        TxtSingle.text = LocalizedUtil.T("ContinuousRechargeItem_Free", _data.LevelUnlock);;
                        goLock.SetActive(true);
                    }
                }
                else
                {
                    // Index 1 gets further handling below, based on the first-charge time; other
                    // paid steps keep this price label.
                    TxtSingle.text = index2 == 1 ? "$0.99" : "$9.99";
                    if (index2 == 1)
                    {
                        long time = GameClient.Client.Ins.Shop.firstChargeBuyTime;
                        // A first charge made after RechargeStarTime makes this step free, and one
                        // made earlier leaves it at the price. With no first charge at all, the
                        // gift icon is shown instead.
                        if (time > 0)
                        {
                            if (time > GameClient.Client.Ins.Shop.RechargeStarTime)
                            {
                                ShowSingle(strFree);
                            }
                            else
                            {
                                ShowSingle("$0.99");
                            }
                        }
                        else
                        {
                            ShowDouble(strFree, false);
                        }
                    }
                }
            }
            else
            {
                // Owning either month card makes the step free; otherwise the month card icon is
                // shown.
                if (GameClient.Client.Ins.Shop.GetMonthBCardState() != ShopModule.BuyState.No ||
                    GameClient.Client.Ins.Shop.GetMonthSCardState() != ShopModule.BuyState.No)
                {
                    ShowSingle(strFree);
                }
                else
                {
                    ShowDouble(strFree, true);
                }
            }

            // Shifts the icon group 30 units left when the lock is visible.
            ImgIcon.transform.parent.SetLocalPositionX(goLock.activeSelf ? -30 : 0);
            // A single label starting with '$' marks a price and gets the buy sprite and outline
            // color; every other state uses the normal sprite.
            if (TxtSingle.gameObject.activeSelf && TxtSingle.text[0] == '$')
            {
                btnGetReward.image.sprite = spBtnBuyBg;
                TxtSingle.GetComponent<BetterOutline>().effectColor = new Color(0.13f, 0.47f, 0.61f, 1);
            }
            else
            {
                btnGetReward.image.sprite = spBtnNormalBg;
            }
        }

        void ShowDouble(string txt, bool isMonthCard)
        {
            ImgIcon.gameObject.SetActive(true);
            TxtHaveIcon.gameObject.SetActive(true);
            TxtSingle.gameObject.SetActive(false);

            ImgIcon.sprite = isMonthCard ? spMonthCard : spGift;
            ImgIcon.SetNativeSize();
            TxtHaveIcon.text = txt;
        }

        void ShowSingle(string txt)
        {
            ImgIcon.gameObject.SetActive(false);
            TxtHaveIcon.gameObject.SetActive(false);
            TxtSingle.gameObject.SetActive(true);
            TxtSingle.text = txt;
        }

        public void OnBtnClick()
        {
            // Clicks are ignored while the dialog slides the strip.
            if(ContinuousRechargeDialog.Ins.isMoving)
            {
                return;
            }
            int index1 = GameClient.Client.Ins.Shop.CurRechargeIndex;
            int index2 = _data.ID - 1;
            // Only the current step reacts; any other card just shows a tip.
            if (index1 == index2)
            {
                UnlockType typeLock = _data.UnlockType;
                // On a locked current card, TxtSingle holds the level requirement, and that text
                // becomes the tip.
                if (!goLock.activeSelf)
                {
                    // These branches mirror UpdateBtnState. Index 1 claims for free, buys, or
                    // opens the first-charge tips. Index 4 claims or opens the month card tips.
                    if (index2 == 1)
                    {
                        long time = GameClient.Client.Ins.Shop.firstChargeBuyTime;
                        if (time > 0)
                        {
                            if (time > GameClient.Client.Ins.Shop.RechargeStarTime)
                            {
                                StartCoroutine(BuySuccess());
                            }
                            else
                            {
                                Buy();
                            }
                        }
                        else
                        {
                            ContinuousRechargeTipsDialog.Show(false);
                        }
                    }
                    else if (index2 == 4)
                    {
                        if (GameClient.Client.Ins.Shop.GetMonthBCardState() != ShopModule.BuyState.No ||
                            GameClient.Client.Ins.Shop.GetMonthSCardState() != ShopModule.BuyState.No)
                        {
                            StartCoroutine(BuySuccess());
                        }
                        else
                        {
                            ContinuousRechargeTipsDialog.Show(true);
                        }
                    }
                    else if(_data.UnlockType == UnlockType.Buy)
                    {
                        Buy();
                    }
                    else
                    {
                        StartCoroutine(BuySuccess());
                    }
                }
                else
                {
                    CommonTip.Show(TxtSingle.text);
                }
            }
            else
            {
                CommonTip.Show( LocalizedUtil.T("ContinuousRechargeItem_Tips"));
            }
        }

        void Buy()
        {
            // A non-positive UnlockPar gives no product, so nothing happens. Otherwise the value
            // is cast to ProductEnum to look up the product.
            if (_data.UnlockPar <= 0)
            {
                return;
            }
            IAPProduct product =  GameClient.Client.Ins.IAP.GetProduct((ProductEnum)_data.UnlockPar) ;
            if (product != null)
            {
                WaitTip.Show();
                // The wait tip stays up until the purchase callback runs; a null result grants
                // nothing.
                product.Consumable((goods) =>
                {
                    WaitTip.Hide();
                    if (goods != null)
                    {
                        StartCoroutine(BuySuccess());
                    }
                });
            }
        }

        IEnumerator BuySuccess()
        {
            //屏蔽操作
            ContinuousRechargeDialog.Ins.IsMask = true;
            var CS = GameClient.Client.Ins.Shop;
            // The index advances before any reward is shown, so the later Refresh treats the next
            // card as current.
            CS.CurRechargeIndex++;
            List<int> item = new List<int>();
            Dictionary<int, int> resource = new Dictionary<int, int>();
            List<int> avatar = new List<int>();
            // Kind 1 adds the item id count times, both to the popup list and as bubble items.
            // Kind 2 sums counts per resource id. Any other kind adds the avatar id count times.
            for (int i = 0; i < _data.Reward.Count; i++)
            {
                int[] rewards = _data.Reward[i];
                if (rewards[0] == 1)
                {
                    for (int j = 0; j < rewards[2]; j++)
                    {
                        item.Add(rewards[1]);
                        Client.Ins.MergeForest.AddBubbleItem(rewards[1]);
                    }
                }
                else if (rewards[0] == 2)
                {
                    if (resource.ContainsKey(rewards[1]))
                    {
                        resource[rewards[1]] += rewards[2];
                    }
                    else
                    {
                        resource.Add(rewards[1], rewards[2]);
                    }
                }
                else
                {
                    for (int j = 0; j < rewards[2]; j++)
                    {
                        avatar.Add(rewards[1]);
                    }
                }
            }

            if (resource.Count != 0)
            {
                foreach (KeyValuePair<int, int> pair in resource)
                {
                    // Gold and diamond fly from this card; other resource types change their
                    // amount directly.
                    switch ((ItemType)pair.Key)
                    {
                        case ItemType.Gold:
                            Client.Ins.Player.AddCoinFly(pair.Value, true, transform);
                            break;
                        case ItemType.Diamond:
                            Client.Ins.Player.AddDiamondFly(pair.Value, true, transform);
                            break;
                        default:
                            Client.Ins.Item.FindItemByType((ItemType)pair.Key).ChangeAmount(pair.Value);
                            break;
                    }
                }
                // Waits half a second only when resource id 1 or 2 was granted.
                if (resource.ContainsKey(1) || resource.ContainsKey(2))
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            if (avatar.Count > 0)
            {
                // Each avatar is granted and its dialog shown; the loop waits until that dialog
                // closes before moving to the next avatar.
                foreach (int avatarId in avatar)
                {
                    Client.Ins.Player.GetNewAvatar(avatarId);
                    bool isCloseAvatar = false;
                    GetAvatarDialog.Show(avatarId, ()=> { isCloseAvatar=true; });
                    yield return new WaitUntil(() => isCloseAvatar);
                }
            }

            // Stays true when no items were granted, so the wait below passes at once.
            bool isOk = true;
            if (item.Count > 0)
            {
                isOk = false;
                Game.ShowGetRewardInShopDialog.Show(item, () => {isOk = true; });
            }
            yield return new WaitUntil(()=>isOk);
            ContinuousRechargeDialog.Ins.IsMask = false;
            // Unmasks and lets the dialog remove its first card, which is this card because the
            // cards start at the current index.
            ContinuousRechargeDialog.Ins.Refresh();
        }
    }
}
