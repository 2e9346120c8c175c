/*
 * Drives one row of the pass reward list, which has three slots per level: a free slot, a
 * golden-ticket slot, and a month-card slot. On levels 1 to 3 the golden slot can also be unlocked
 * by watching an ad. RecoveryView fills the row from a GoldenTicketData entry and a zero-based
 * index. It then works out the lock marks, received marks, grey-out, progress objects and glow
 * effects from the shared PassCardModule state. The click handlers check level and lock state,
 * claim rewards through the module, queue bubbles in PassCardDialog and call its RenewReceiveState
 * with the new level. OnEnable and OnDisable register and remove handlers for golden-ticket and
 * month-card purchase events, so an enabled row redraws its locks.
 */
using System;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class PassCardRewardItem : MonoBehaviour
    {
        public GameObject progressBg;
        public GameObject progress;
        public Image Icon;
        public Text Amount;
        public Text Level;
        public Text LevelGray;
        public Image TicketIcon;
        public Text TicketAmount;
        public Image TicketLock;
        public Image NorReceive;
        public Image TicketReceive;
        public Transform NormalEffect;
        public Transform HighEffect;
        public Transform GrayImage;
        public Animation NorAnimation;
        public Animation GoldenTickenAnim;
        public Animation MonthCardAnimation;
        public Image MonthCardLock;
        public Image MonthCardIcon;
        public Text MonthCardAmount;
        public Image MonthCardReceive;
        public Transform MonthCardEffect;
        public GameObject GoAd;
        /// <summary>
        /// One-based level of this row, set by RecoveryView from index + 1. Every comparison with
        /// CurrentLevel, WatchADIndex and the month-card indexes uses it.
        /// </summary>
        int ItemIndex;
        /// <summary>
        /// Whether the free reward of this row was already claimed, as passed into RecoveryView.
        /// RenvateHighTicketLock, RenewItemReceiveState and RenewGoldenTicketEffect read it.
        /// </summary>
        public bool isReceived;
        /// <summary>
        /// Local y of Icon, captured in AddEffect so CancelEffect can put the icon back. It stays 0
        /// until AddEffect has run.
        /// </summary>
        private float yPos;

        /// <summary>
        /// True when the row should offer an ad for its golden reward. That needs rows 1 to 3 only,
        /// a reached level, no golden ticket bought, CurrentLevel above 0, and WatchADIndex equal
        /// to this row. With WatchADIndex 2 and CurrentLevel 3, only row 2 shows it, so the ads
        /// unlock rows one after another.
        /// </summary>
        bool isShowAd
        {
            get
            {
                // 付费未领取检测
                PassCardModule passCardMD = Client.Ins.PassCardModule;
                if (ItemIndex > 3)
                {
                    return false;
                }
                if (passCardMD.CurrentLevel<ItemIndex)
                {
                    return false;
                }
                return !passCardMD.IsBuyGoldenTiket && passCardMD.CurrentLevel > 0 && passCardMD.WatchADIndex == ItemIndex;
            }
        }
        /// <summary>
        /// True once the ad for this row has been watched, meaning WatchADIndex has moved past it.
        /// Such a row is then treated like one whose golden ticket was bought.
        /// </summary>
        bool isHaveWatchAd
        {
            get { return Client.Ins.PassCardModule.WatchADIndex > ItemIndex; }
        }
        public void OnEnable()
        {
            // Handlers are removed again in OnDisable, so only enabled rows react to purchases.
            MergeForestGameModule.EventOnBuyHighPassTicket?.Register(EventRenovateHighTicketLock);
            PassCardModule.EventOnBuyMonthCardPass?.Register(EventRenovateMonthCardLock);

        }
        /// <summary>
        /// Integer division picks out ids 809900 to 809999. For example, 809912 / 100 is 8099, so
        /// that id goes to TokenChangeType, while any other id is returned unchanged.
        /// </summary>
        public int ChangeTokenToNext(int rewardId)
        {
            if (rewardId/100 == 8099)
            {
                return Client.Ins.MergeForest.TokenChangeType(rewardId);
            }
            return rewardId;
        }
        // 赋值初始化
        public void RecoveryView(GoldenTicketData data, int index, bool isReceive)
        {
            // Each slot's reward id passes through ChangeTokenToNext before its sprite is looked
            // up, and its amount is shown as X followed by the number.
            Icon.sprite = Utility.Ins.GetSpriteByID(ChangeTokenToNext(data.NormalReward));
            Icon.SetNativeSize();
            Amount.text = string.Format("X{0}", data.RewardAmount);

            TicketIcon.sprite = Utility.Ins.GetSpriteByID(ChangeTokenToNext(data.SuperReward));
            TicketIcon.SetNativeSize();
            TicketAmount.text = string.Format("X{0}", data.GoldenAmount);

            //月卡领取
            MonthCardIcon.sprite = Utility.Ins.GetSpriteByID(ChangeTokenToNext(data.MonthlyReward));
            MonthCardIcon.SetNativeSize();
            MonthCardAmount.text = string.Format("X{0}", data.MonthlyAmount);
            // Cleared here and set again by RenewItemMonthCardReceiveState further down.
            MonthCardReceive.gameObject.SetActive(false);

            Level.text = (index + 1).ToString();
            LevelGray.text = (index + 1).ToString();
            // ItemIndex must be set before isShowAd is read on the next line and before any
            // receive or effect logic, since all of them compare it with module state.
            ItemIndex = index + 1;
            NorReceive.gameObject.SetActive(isReceive);
            // GoAd has to be updated before SetTicketReceiveHide runs, because that method shows
            // the ticket lock only when the ad button is hidden.
            GoAd.SetActive(isShowAd);

            // The golden slot shows as received only when the row is claimed and the golden reward
            // is unlocked, either by purchase or by this row's ad.
            if (isReceive)
            {
                if (Client.Ins.PassCardModule.IsBuyGoldenTiket || isHaveWatchAd)
                {
                    SetTicketReceiveShow();
                }
                else
                {
                    SetTicketReceiveHide();
                }
            }
            else
            {
                SetTicketReceiveHide();
            }
            RenewItemMonthCardReceiveState();
            // At max level every row hides its grey overlay. Otherwise only rows up to
            // CurrentLevel do, and unreached rows hide the Level text so only LevelGray remains.
            // GrayImage is never switched on here, so it keeps whatever state it already had.
            if (Client.Ins.PassCardModule.CurrentIsMaxLevel())
            {
                GrayImage.gameObject.SetActive(false);
                LevelGray.gameObject.SetActive(false);
            }
            else
            {
                if (ItemIndex <= Client.Ins.PassCardModule.CurrentLevel)
                {
                    GrayImage.gameObject.SetActive(false);
                    LevelGray.gameObject.SetActive(false);
                }
                else
                {
                    Level.gameObject.SetActive(false);
                }
            }
            // The progress object shows whenever the grey overlay is off.
            if (GrayImage.gameObject.activeSelf)
            {
                progress.SetActive(false);
            }
            else
            {
                progress.SetActive(true);
            }

            // Row 1 hides both progress objects whatever its state.
            if (ItemIndex == 1)
            {
                progressBg.SetActive(false);
                progress.SetActive(false);
            }
            // isReceived must be stored before RenvateHighTicketLock, which reads it.
            isReceived = isReceive;
            RenvateHighTicketLock();
            AddEffect(isReceive);
        }
        // 特效累加
        void AddEffect(bool isReceive)
        {
            // The free and golden slots glow for unclaimed rows up to CurrentLevel, or for every
            // unclaimed row at max level. They never glow while PassCardDialog.Ins.isEnd is set,
            // and the golden glow also needs the ticket to be bought.
            yPos = Icon.transform.localPosition.y;
            PassCardModule passCard = Client.Ins.PassCardModule;
            // 当CurrentLevel等于最大等级时 显示特效
            if (isReceive == false && Client.Ins.PassCardModule.CurrentIsMaxLevel() && !PassCardDialog.Ins.isEnd)
            {
                NorAnimation.Play();
                SetNormalEffectVisible(true);
                if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
                {
                    GoldenTickenAnim.Play();
                    SetHighEffectVisible(true);
                }
                else
                {
                    GoldenTickenAnim.Stop();
                    SetHighEffectVisible(false);
                }
            }
            // 否则当item索引小于等于CurrentLevel时 显示特效
            else if (isReceive == false && ItemIndex  <= Client.Ins.PassCardModule.CurrentLevel && !PassCardDialog.Ins.isEnd)
            {
                NorAnimation.Play();
                SetNormalEffectVisible(true);
                if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
                {
                    GoldenTickenAnim.Play();
                    SetHighEffectVisible(true);
                }
                else
                {
                    GoldenTickenAnim.Stop();
                    SetHighEffectVisible(false);
                }
            }
            else
            {
                NorAnimation.Stop();
                GoldenTickenAnim.Stop();
                SetHighEffectVisible(false);
                SetNormalEffectVisible(false);
            }
            // 月卡领取特效
            if (passCard.MonthCardIndex >= 0 && passCard.MonthCardIndex != passCard.CurMonthCardIndex)
            {
                if (ItemIndex <= passCard.MonthCardIndex && ItemIndex > passCard.CurMonthCardIndex)
                {
                    MonthCardAnimation.Play();
                    SetMonthCardEffectVisible(true);
                }
                else
                {
                    MonthCardAnimation.Stop();
                    SetMonthCardEffectVisible(false);

                }
            }
            else
            {
                MonthCardAnimation.Stop();
                SetMonthCardEffectVisible(false);
            }
        }

        void SetNormalEffectVisible(bool isShow)
        {
            NormalEffect.gameObject.SetActive(isShow);
            if (isShow)
            {
                EffectManager.Ins.LightAction(NormalEffect.transform);
            }
        }
        /// <summary>
        /// Showing the golden glow also hides the ticket lock, but hiding the glow leaves the lock
        /// as it is.
        /// </summary>
        void SetHighEffectVisible(bool isShow)
        {
            HighEffect.gameObject.SetActive(isShow);
            if (isShow)
            {
                EffectManager.Ins.LightAction(HighEffect.transform);
                TicketLock.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Works like SetHighEffectVisible for the month-card slot. In addition, the lock is hidden
        /// whenever the shop reports a month card state other than NoBuy, even when the effect is
        /// being hidden.
        /// </summary>
        void SetMonthCardEffectVisible(bool isShow)
        {
            MonthCardEffect.gameObject.SetActive(isShow);
            if (isShow)
            {
                EffectManager.Ins.LightAction(MonthCardEffect.transform);
                MonthCardLock.gameObject.SetActive(false);
            }
            // 适配前置条件解锁
            if (Client.Ins.Shop.GetMonthBCardState(false) != MonthBuyCardState.NoBuy)
            {
                MonthCardLock.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Restores icon scale and position and stops all glows. The y value comes from the last
        /// AddEffect call.
        /// </summary>
        public void CancelEffect()
        {
            Icon.transform.localScale = Vector3.one;
            TicketIcon.transform.localScale = Vector3.one;
            Icon.transform.localPosition = new Vector3(0, yPos, 0);
            NorAnimation.Stop();
            MonthCardAnimation.Stop();
            GoldenTickenAnim.Stop();
            SetMonthCardEffectVisible(false);
            SetNormalEffectVisible(false);
            SetHighEffectVisible(false);
        }
        /// <summary>
        /// Turns on the golden glow for an unclaimed row unless the dialog is in its end state. It
        /// checks neither level nor purchase, so callers must.
        /// </summary>
        public void RenewGoldenTicketEffect()
        {
            if (isReceived == false && !PassCardDialog.Ins.isEnd)
            {
                GoldenTickenAnim.Play();
                SetHighEffectVisible(true);
            }
        }

        public void ClickPassCardReward()
        {
            // 超出等级限制点击提示
            if (!Client.Ins.PassCardModule.CurrentIsMaxLevel())
            {
                // Rows above CurrentLevel are blocked with a tip unless the pass is at max level,
                // where every row can be clicked.
                if (ItemIndex > Client.Ins.PassCardModule.CurrentLevel)
                {
                    // 点击跳转倒计时界面
                    CommonTip.Show(LocalizedUtil.T("PassCard_LevelDown"));
                    return;
                }
            }
            // Pending month-card rewards are granted locally before the server claim. The flag
            // decides whether GetMonthCardReward refreshes the dialog or shows a tip.
            GetMonthCardReward(PassCardDialog.Ins.isGetAllFreeReward);
            // ReceiveAllReward answers with a reward array and the new level. An empty array
            // returns before the flag is set or anything is refreshed. Missing ids fall back to
            // 140101, missing amounts to 1, and amounts of 0 or less are skipped.
            Client.Ins.PassCardModule.ReceiveAllReward(ItemIndex, ret =>
            {
                JArray rewardList = ret["reward"].OptArray();
                int newCurLevel = ret["level"].OptInt();
                if (rewardList.Count <= 0)
                {
                    return;
                }
                foreach (JToken rd in rewardList)
                {
                    int rId = rd["id"].OptInt(140101);
                    int amount = rd["amount"].OptInt(1);
                    if (amount > 0)
                    {
                        PassCardDialog.Ins.AddBubbleList(rId, amount);
                    }
                }
                // Records that the free claim was done in this dialog, which changes what later
                // clicks do in GetMonthCardReward and ClickMonthCardReward.
                PassCardDialog.Ins.isGetAllFreeReward = true;
                PassCardDialog.Ins.RenewReceiveState(newCurLevel);
                MainDialog.Ins.RenewPassCardRedPoint();
            });
        }

        public void ClickHighPassCardReward()
        {
            PassCardModule passCard = Client.Ins.PassCardModule;
            if (!passCard.CurrentIsMaxLevel())
            {
                if (ItemIndex > passCard.CurrentLevel)
                {
                    // 点击跳转倒计时界面
                    CommonTip.Show(LocalizedUtil.T("PassCard_LevelDown"));
                    return;
                }
            }
            // On the ad path, after the video the row's golden reward is claimed with
            // ReceiveADReward. ReceiveAllReward is then chained so the row's free rewards are
            // claimed as well.
            if (GoAd.activeSelf)
            {
                Utility.Ads_ShowVideo(() =>
                {
                    passCard.ReceiveADReward(ItemIndex, rewardList =>
                    {
                        // 处理广告奖励
                        if (rewardList.Count <= 0)
                        {
                            return;
                        }
                        foreach (JToken rd in rewardList)
                        {
                            int rId = rd["id"].OptInt(140101);
                            int amount = rd["amount"].OptInt(1);
                            if (amount > 0)
                            {
                                PassCardDialog.Ins.AddBubbleList(rId, amount);
                            }
                        }
                        // WatchADIndex is advanced locally before the refresh, so isShowAd moves
                        // to the next row and isHaveWatchAd turns true for this one.
                        Client.Ins.PassCardModule.WatchADIndex ++;
                        PassCardDialog.Ins.RenewReceiveState(passCard.CurrentLevel);
                        MainDialog.Ins.RenewPassCardRedPoint();
                        // 联动领取
                        passCard.ReceiveAllReward(ItemIndex, ret =>
                        {
                            JArray allRewardList = ret["reward"].OptArray();
                            int newCurLevel = ret["level"].OptInt();
                            if (allRewardList.Count <= 0)
                            {
                                return;
                            }
                            foreach (JToken rd in allRewardList)
                            {
                                int rId = rd["id"].OptInt(140101);
                                int amount = rd["amount"].OptInt(1);
                                if (amount > 0)
                                {
                                    PassCardDialog.Ins.AddBubbleList(rId, amount);
                                }
                            }
                            // Passing false grants pending month-card rewards without a tip or an
                            // extra refresh from GetMonthCardReward.
                            GetMonthCardReward(false);
                            PassCardDialog.Ins.RenewReceiveState(newCurLevel);
                            MainDialog.Ins.RenewPassCardRedPoint();

                        });
                    });
                });
            }
            else
            {
                // Without an ad button, a row whose ad was already watched has nothing left to
                // claim.
                if (isHaveWatchAd)
                {
                    CommonTip.Show(LocalizedUtil.T("REWARD_RECEIVED"));
                    return;
                }
                // Without the golden ticket the click only explains the lock, and only if the lock
                // is visible.
                if (passCard.IsBuyGoldenTiket == false)
                {
                    if (TicketLock.gameObject.activeSelf)
                    {
                        CommonTip.Show(LocalizedUtil.T("PassCard_GoldUnlockItem"));
                    }
                    return;
                }

                GetMonthCardReward(PassCardDialog.Ins.isGetAllFreeReward);
                passCard.ReceiveAllReward(ItemIndex, ret =>
                {
                    JArray rewardList = ret["reward"].OptArray();
                    int newCurLevel = ret["level"].OptInt();
                    if (rewardList.Count <= 0)
                    {
                        return;
                    }
                    // Here the flag is set before the bubbles are queued, and only when the array
                    // is not empty.
                    PassCardDialog.Ins.isGetAllFreeReward = true;
                    foreach (JToken rd in rewardList)
                    {
                        int rId = rd["id"].OptInt(140101);
                        int amount = rd["amount"].OptInt(1);
                        if (amount > 0)
                        {
                            PassCardDialog.Ins.AddBubbleList(rId, amount);
                        }
                    }
                    PassCardDialog.Ins.RenewReceiveState(newCurLevel);
                    MainDialog.Ins.RenewPassCardRedPoint();
                });
            }
        }

        public void ClickMonthCardReward()
        {
            if (!Client.Ins.PassCardModule.CurrentIsMaxLevel())
            {
                // Below max level, the row must be reached and its month-card lock hidden. At max
                // level both checks are skipped.
                if (ItemIndex > Client.Ins.PassCardModule.CurrentLevel)
                {
                    // 点击跳转倒计时界面
                    CommonTip.Show(LocalizedUtil.T("PassCard_LevelDown"));
                    return;
                }else if (MonthCardLock.gameObject.activeSelf)
                {
                    CommonTip.Show(LocalizedUtil.T("PassCard_MonthlyUnlockItem"));
                    return;
                }
            }

            // Rows up to CurMonthCardIndex were already paid out by GetMonthCardReward.
            if (ItemIndex <= Client.Ins.PassCardModule.CurMonthCardIndex)
            {
                CommonTip.Show(LocalizedUtil.T("REWARD_RECEIVED"));
                return;
            }
            GetMonthCardReward(PassCardDialog.Ins.isGetAllFreeReward);
            // The free claim is also sent while isGetAllFreeReward is still false.
            if (!PassCardDialog.Ins.isGetAllFreeReward)
            {

                Client.Ins.PassCardModule.ReceiveAllReward(ItemIndex, ret =>
                {
                    JArray rewardList = ret["reward"].OptArray();
                    int newCurLevel = ret["level"].OptInt();
                    if (rewardList.Count <= 0)
                    {
                        return;
                    }
                    foreach (JToken rd in rewardList)
                    {
                        int rId = rd["id"].OptInt(140101);
                        int amount = rd["amount"].OptInt(1);
                        if (amount > 0)
                        {
                            PassCardDialog.Ins.AddBubbleList(rId, amount);
                        }
                    }
                    PassCardDialog.Ins.isGetAllFreeReward = true;
                    PassCardDialog.Ins.RenewReceiveState(newCurLevel);
                    MainDialog.Ins.RenewPassCardRedPoint();
                });
            }
        }

        void GetMonthCardReward(bool isReceive)
        {
                //月卡联动发奖
                PassCardModule passCard = Client.Ins.PassCardModule;
                // Pays out month-card rewards on the client for every row between
                // CurMonthCardIndex and MonthCardIndex, then raises CurMonthCardIndex to
                // MonthCardIndex. Nothing happens when MonthCardIndex is 0 or less.
                var g = passCard.CurrentGoldenTicketList;
                if (passCard.MonthCardIndex > 0)
                {
                    // The list is zero-based while rows are one-based, so entry i belongs to row i
                    // + 1. With CurMonthCardIndex 2 and MonthCardIndex 5, entries 2, 3 and 4 pay
                    // rows 3, 4 and 5.
                    for (int i = passCard.CurMonthCardIndex;
                        i < passCard.MonthCardIndex; i++)
                    {
                        PassCardDialog.Ins.AddBubbleList(g[i].MonthlyReward, g[i].MonthlyAmount);
                    }

                    // receive records whether anything was paid. When isReceive is true, it
                    // chooses between refreshing the dialog and showing the already-received tip.
                    var receive = passCard.CurMonthCardIndex != passCard.MonthCardIndex;
                    passCard.CurMonthCardIndex = passCard.MonthCardIndex;
                    if (isReceive)
                    {
                        if (receive)
                        {
                            PassCardDialog.Ins.RenewReceiveState(Client.Ins.PassCardModule.CurrentLevel);
                        }
                        else
                        {
                            CommonTip.Show(LocalizedUtil.T("REWARD_RECEIVED"));
                        }
                    }
                }
        }
        // 适配前置条件解锁
        void EventRenovateHighTicketLock(ClientEvent clientEvent, object[] arguments)
        {
            // Runs when a golden-ticket purchase event fires while this row is enabled.
            RenvateHighTicketLock();
        }
        // 适配前置条件解锁
        void EventRenovateMonthCardLock(ClientEvent clientEvent, object[] arguments)
        {
            // Redraws the month-card received mark and lock, then reapplies the same month-card
            // glow rule used by AddEffect.
            if (Client.Ins.PassCardModule.CurMonthCardIndex < ItemIndex)
            {
                SetMonthCardReceiveHide();
            }
            else
            {
                SetMonthCardReceiveShow();
            }
            PassCardModule passCard = Client.Ins.PassCardModule;
            if (passCard.MonthCardIndex >= 0 && passCard.MonthCardIndex != passCard.CurMonthCardIndex)
            {
                if (ItemIndex <= passCard.MonthCardIndex && ItemIndex > passCard.CurMonthCardIndex)
                {
                    MonthCardAnimation.Play();
                    SetMonthCardEffectVisible(true);
                }
                else
                {
                    MonthCardAnimation.Stop();
                    SetMonthCardEffectVisible(false);

                }
            }
            else
            {
                MonthCardAnimation.Stop();
                SetMonthCardEffectVisible(false);
            }
        }

        public void RenvateHighTicketLock()
        {
            // When the golden slot is unlocked by purchase or by this row's ad, the lock is hidden
            // and the marks are refreshed. At max level with a claimed row,
            // RenewGoldenTicketEffect does nothing because of its own isReceived check, so only
            // the received mark is set. Otherwise, unclaimed rows up to CurrentLevel get the
            // golden glow.
            if (Client.Ins.PassCardModule.IsBuyGoldenTiket || isHaveWatchAd)
            {
                TicketLock.gameObject.SetActive(false);
                RenewItemReceiveState();
                if (Client.Ins.PassCardModule.CurrentIsMaxLevel() && isReceived == true)
                {
                    RenewGoldenTicketEffect();
                    SetTicketReceiveShow();
                }
                else
                {
                    if (ItemIndex <= Client.Ins.PassCardModule.CurrentLevel)
                    {
                        RenewGoldenTicketEffect();
                    }
                }
            }
            else
            {
                // While the slot is still locked, the lock icon gives way to the ad button when
                // that is shown.
                TicketLock.gameObject.SetActive(!GoAd.activeSelf);
            }
        }

        public void RenewItemReceiveState()
        {
            // GoAd is refreshed first because SetTicketReceiveHide reads it.
            GoAd.SetActive(isShowAd);
            if (Client.Ins.PassCardModule.IsBuyGoldenTiket || isHaveWatchAd)
            {
                if (isReceived)
                {
                    SetTicketReceiveShow();
                }
                else
                {
                    SetTicketReceiveHide();
                }
            }
            else
            {
                SetTicketReceiveHide();
            }
            // The free received mark is only switched on here, never off.
            if (isReceived)
            {
                NorReceive.gameObject.SetActive(true);
            }
            RenewItemMonthCardReceiveState();
        }

        void RenewItemMonthCardReceiveState()
        {
            // Rows up to CurMonthCardIndex show as received. Other rows show the month-card lock,
            // which the effect methods may hide again.
            if (Client.Ins.PassCardModule.CurMonthCardIndex >= ItemIndex)
            {
                SetMonthCardReceiveShow();
            }
            else
            {
                SetMonthCardReceiveHide();
            }
        }

        void SetTicketReceiveShow()
        {
            TicketReceive.gameObject.SetActive(true);
            TicketLock.gameObject.SetActive(false);
        }
        void SetTicketReceiveHide()
        {
            TicketReceive.gameObject.SetActive(false);
            // The lock ends up visible only when the ad button is hidden and the golden ticket is
            // not bought.
            TicketLock.gameObject.SetActive(!GoAd.activeSelf);
            if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
            {
                TicketLock.gameObject.SetActive(false);
            }
        }
        void SetMonthCardReceiveShow()
        {
            MonthCardReceive.gameObject.SetActive(true);
            MonthCardLock.gameObject.SetActive(false);
        }
        void SetMonthCardReceiveHide()
        {
            MonthCardReceive.gameObject.SetActive(false);
            MonthCardLock.gameObject.SetActive(true);
        }
        public void OnDisable()
        {
            // Pairs with the registration in OnEnable.
            MergeForestGameModule.EventOnBuyHighPassTicket?.Remove(EventRenovateHighTicketLock);
            PassCardModule.EventOnBuyMonthCardPass?.Remove(EventRenovateMonthCardLock);
        }
    }
}
