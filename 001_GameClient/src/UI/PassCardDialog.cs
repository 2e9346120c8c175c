/*
 * Shows the pass reward track, sells the golden ticket for diamonds and the month card through
 * in-app purchase, and flies reward icons into a reward box. Show opens the overlay with up to
 * four arguments, which OnUIShow reads by position before it fills the title, the level and the
 * price texts. It builds one reward item per golden ticket from a server query. The purchase
 * handlers call PassCardModule, and AddBubbleList records each granted unit in
 * PassCardRewardsList, which CreateAutoReceive animates and OnUIClose queues into a reward dialog.
 * When isEnd is set, the activity is over: the price becomes ExtraPrice and closing goes through
 * follow-up offers first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;
using JObject = XPlugin.Data.Json.JObject;

namespace UI
{
    public class PassCardDialog : SingleUiBehaviour<PassCardDialog>
    {
        /// <summary>
        /// Rewards passed as the fourth Show argument; in end mode they fly into the box on open
        /// and are granted by AddRewardList on close.
        /// </summary>
        public List<int> CurRewardsList = new();
        /// <summary>
        /// Holds one entry per unit of each reward granted while open, so an id with amount 3
        /// appears three times; read by the box, the reward dialog and the refusal dialog.
        /// </summary>
        public List<int> PassCardRewardsList = new();

        /// <summary>
        /// One item per golden ticket entry, in list order, so position i is the item for ticket i.
        /// </summary>
        public List<PassCardRewardItem> PassCardList = new();
        public List<int> PassEndRewardsList = new();

        public Transform Root;
        public RectTransform Content;
        public RectTransform PassTicketLevel;
        public Image Black;
        public Text Text_Title;
        public Text Text_ResidueTime;
        public Text Text_Level;
        public Text Text_Amount;
        public Text Text_MonthCardPrice;
        public GameObject RewardBox;
        public Text RewardBox_Text;
        public GameObject RewardBox_TipIcon;
        public GameObject PassCardRewardItem;
        public GameObject RewardSprite;
        public Button BtnBuy;
        public bool ClickClose;
        /// <summary>
        /// True when the activity has ended: the countdown is not updated, purchases use ExtraPrice
        /// and DealLastInfo, and closing shows offers first.
        /// </summary>
        public bool isEnd;
        /// <summary>
        /// Makes the first close in end mode show a purchase offer and any later close show the
        /// refusal dialog.
        /// </summary>
        bool isShowNextReward = false;
        /// <summary>
        /// Diamond price used in end mode, set from the ticket entry chosen by the passID argument.
        /// </summary>
        int ExtraPrice;

        /// <summary>
        /// Ticket level of the chosen entry; it is distinct from PassCardModule.CurrentLevel and
        /// marks items as received only when the server query fails.
        /// </summary>
        int CurrentLevel;
        public bool isGetAllFreeReward = false;
        /// <summary>
        /// IsIndex lets only the first unclaimed item set CurrentLevelIndex, which stays 0 if no
        /// item is unclaimed.
        /// </summary>
        bool IsIndex = false;
        int CurrentLevelIndex;
        private Sequence boxSequence;

        private List<GoldenTicketData> GoldenTicketDatas => Client.Ins.PassCardModule.CurrentGoldenTicketList;
        /// <summary>
        /// True only at max level once WatchADIndex has passed the module level; it hides the buy
        /// button.
        /// </summary>
        bool isWatchAllAd => Client.Ins.PassCardModule.CurrentIsMaxLevel() && Client.Ins.PassCardModule.WatchADIndex > Client.Ins.PassCardModule.CurrentLevel;

        /// <summary>
        /// Returns without opening if an instance already exists or the scene is not TileScene; all
        /// four arguments are passed so OnUIShow can index them.
        /// </summary>
        public static void Show(bool _isEnd = false, List<int> rewardList = null, int passID = 0, List<int> curRewardList = null)
        {
            if (Ins != null || EffectManager.Ins.sceneType != LoadingScene.TileScene)
                return;
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PassCardDialog", _isEnd, rewardList, passID, curRewardList);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            isEnd = (bool)args[0];
            if (args.Length > 1)
            {
                PassEndRewardsList = (List<int>)args[1];
            }

            if (args.Length > 2)
            {
                // passID -1 takes the first entry's ticket price and a fixed level of 11. Any
                // other id is looked up by ID, and an id with no match leaves ExtraPrice and
                // CurrentLevel at 0.
                if ((int)args[2] == -1)
                {
                    ExtraPrice = Client.Ins.PassCardModule.GoldenTicketDataList[0].TicketPrice;
                    CurrentLevel = 11;
                }
                else
                {
                    GetExtraPrice((int)args[2]);
                }
            }

            if (args.Length > 3)
            {
                CurRewardsList = (List<int>)args[3];
            }

            Game.SmoothFollow.Ins.IsCanMove = false;
            AudioManager.Ins.ShowDialogAudioClip();
            EffectManager.Ins.PopupDialogShow(Root, Black);
            // Fresh progress, with score 0 and level 0, resets the month card index to 0 and the
            // ad index to 1 before RefreshMonthCard runs.
            if (Client.Ins.PassCardModule.NowScore == 0 && Client.Ins.PassCardModule.CurrentLevel == 0)
            {
                Client.Ins.PassCardModule.CurMonthCardIndex = 0;
                Client.Ins.PassCardModule.WatchADIndex = 1;
            }

            Client.Ins.PassCardModule.RefreshMonthCard();//存储月卡信息
            // The items are built in a query callback, so PassCardList can still be empty when the
            // following calls and any early clicks run.
            InitialContent();
            RenovateTitile();
            RenovateViewInfo();
            RefreshMonthCardState();

            // The box stays hidden until the first icon lands; in end mode the CurRewardsList
            // icons start flying after 0.5 s.
            if (!isEnd)
                RewardBox.gameObject.SetActive(false);
            else
            {
                RewardBox.gameObject.SetActive(false);
                Utility.Ins.Delay(() =>
                {
                    CreateAutoReceive(CurRewardsList);
                }, .5f);
            }

            if (!Client.Ins.MergeForest.IsFirstOpenPassCard)
            {
                Client.Ins.MergeForest.IsFirstOpenPassCard = true;
            }
        }

        /// <summary>
        /// Ids whose value divided by 100 is 8099 are converted by TokenChangeType first. The
        /// converted id goes to MergeForest and is appended amount times, so 140101 with amount 2
        /// adds two entries.
        /// </summary>
        public void AddBubbleList(int rId, int amount)
        {
            if (rId / 100 == 8099)
            {
                rId = Client.Ins.MergeForest.TokenChangeType(rId);
            }

            Client.Ins.MergeForest.AddBubbleItem(rId, amount);
            for (int i = 0; i < amount; i++)
            {
                PassCardRewardsList.Add(rId);
            }
        }

        private void InitialContent()
        {
            // On success, entry i of "infos" gives the receive flag for ticket i; if infos is
            // missing, every item is shown as received. On failure, items below CurrentLevel - 1
            // count as received, so level 11 marks items 0 to 9.
            Client.Ins.PassCardModule.QueryGamePassData((success, ret) =>
            {
                if (success)
                {
                    var info = ret["infos"].OptArray();
                    for (int i = 0; i < GoldenTicketDatas.Count; i++)
                    {
                        PassCardRewardItem item = Instantiate(PassCardRewardItem, Content).GetComponent<PassCardRewardItem>();
                        if (info != null && info != "null")
                        {
                            var isReceive = info[i]["receive"].OptBool(false);
                            if (isReceive == false && IsIndex == false)
                            {
                                IsIndex = true;
                                CurrentLevelIndex = i;
                            }

                            item.RecoveryView(GoldenTicketDatas[i], i, isReceive);
                        }
                        else
                        {
                            item.RecoveryView(GoldenTicketDatas[i], i, true);
                        }

                        PassCardList.Add(item);
                    }
                }
                else
                {
                    for (int i = 0; i < GoldenTicketDatas.Count; i++)
                    {
                        PassCardRewardItem item = Instantiate(PassCardRewardItem, Content).GetComponent<PassCardRewardItem>();
                        item.RecoveryView(GoldenTicketDatas[i], i, i < CurrentLevel - 1);
                        PassCardList.Add(item);
                    }
                }

                // True when the first unclaimed item is at or beyond the module level, meaning
                // every reached level has been claimed.
                isGetAllFreeReward = CurrentLevelIndex >= Client.Ins.PassCardModule.CurrentLevel;
                // Caps the scroll target at Count - 4; with 20 tickets an index of 18 becomes 16.
                if (CurrentLevelIndex >= GoldenTicketDatas.Count - 4)
                    CurrentLevelIndex = GoldenTicketDatas.Count - 4;
                // The offset is the first child's width times the index, so all items are taken to
                // have equal width. Index 5 with width 200 scrolls to -1000 over 0.6 s.
                float endX = Content.GetChild(0).GetComponent<RectTransform>().rect.width * CurrentLevelIndex;
                Content.DOLocalMoveX(-endX, 0.1f * (CurrentLevelIndex + 1));
            });
        }

        /// <summary>
        /// Opens the ticket details. In end mode below max level it opens AlmostSuccessDialog
        /// instead, and with no tickets it does nothing.
        /// </summary>
        public void ClickOnSpecify()
        {
            if (GoldenTicketDatas.Count <= 0)
                return;
            if (isEnd)
            {
                if (Client.Ins.PassCardModule.CurrentIsMaxLevel())
                {
                    PassCardTicketDialog.Show(GoldenTicketDatas[0].TicketPrice, isEnd, ExtraPrice);
                }
                else
                {
                    AlmostSuccessDialog.Show(GoldenTicketDatas[0].TicketPrice, isEnd, ExtraPrice);
                }
            }
            else
            {
                PassCardTicketDialog.Show(GoldenTicketDatas[0].TicketPrice, isEnd, ExtraPrice);
            }
        }

        public void ClickOnMonthCardSpecify()
        {
            PassCardMonthCardDialog.Show();
        }

        /// <summary>
        /// In end mode it checks diamonds against ExtraPrice and asks DealLastInfo(true) for the
        /// final rewards. Otherwise it refuses a second purchase and calls BuyHighPass with
        /// GoldenTicketAmount. In both cases diamonds are spent only inside the server callback,
        /// and too few diamonds opens the diamond shop.
        /// </summary>
        public void ClickTriggerGoldenTicket()
        {
            StatEvent.Pass_Vip_Click.Trigger("pass_VIP_click_type", Client.Ins.PassCardModule.GoldenTicketType.ToString());
            if (isEnd)
            {
                if (Client.Ins.Player.Diamond >= ExtraPrice)
                {
                    Client.Ins.PassCardModule.DealLastInfo(true, (ret) =>
                    {
                        if (ret["isReward"].OptBool(false))
                        {
                            foreach (var item in ret["rewards"].OptArray())
                            {
                                // Missing ids default to 140101. A missing amount defaults to 0
                                // here, so that reward is skipped, while the normal branch
                                // defaults to 1.
                                int rId = item["id"].OptInt(140101);
                                int amount = item["amount"].OptInt(0);
                                if (amount > 0)
                                {
                                    AddBubbleList(rId, amount);
                                }
                            }
                        }

                        // The close animation starts before the diamonds are spent; its callback
                        // reads PassCardRewardsList, which is already filled by then.
                        EffectManager.Ins.PopupDialogClose(Root, Black, () =>
                        {
                            UIMod<ModMenu>.Ins.Back(true);
                            if (PassCardRewardsList.Count > 0)
                            {
                                Game.ShowGetRewardInShopDialog.Show(PassCardRewardsList);
                            }
                        });

                        Client.Ins.Player.SpendDiamond(ExtraPrice);
                        StatEvent.Pass_Vip_Buy_Success.Trigger("pass_VIP_success_type", Client.Ins.PassCardModule.GoldenTicketType.ToString());
                    });
                }
                else
                {
                    StatEvent.Pass_Vip_Buy_Fail.Trigger();
                    DiamondShopDialog.Show();
                }
            }
            else
            {
                if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
                {
                    StatEvent.Pass_Vip_Buy_Fail.Trigger();
                    CommonTip.Show(LocalizedUtil.T("Already_Unlock_Golden_Ticket"));
                    return;
                }

                if (Client.Ins.Player.Diamond >= Client.Ins.PassCardModule.GoldenTicketAmount)
                {
                    Client.Ins.PassCardModule.BuyHighPass((ret) =>
                    {
                        JToken highPass = ret["reward"];
                        // Nothing is spent or granted unless the server confirms highPass.
                        if (ret["highPass"].OptBool(false))
                        {
                            Client.Ins.Player.SpendDiamond(Client.Ins.PassCardModule.GoldenTicketAmount);
                            StatEvent.Pass_Vip_Buy_Success.Trigger("pass_VIP_success_type", Client.Ins.PassCardModule.GoldenTicketType.ToString());
                            Client.Ins.PassCardModule.RenovateBuyHighPass();
                            RenewActivityedInfo();
                            for (int i = 0; i < highPass.Count; i++)
                            {
                                int rId = highPass[i]["id"].OptInt(140101);
                                int amount = highPass[i]["amount"].OptInt(1);
                                if (amount > 0)
                                {
                                    AddBubbleList(rId, amount);
                                }
                            }

                            // The whole accumulated list is flown, including entries added earlier
                            // in this session.
                            CreateAutoReceive(PassCardRewardsList);
                            RenewViewForBuyHighTicket();
                        }
                    });
                }
                else
                {
                    StatEvent.Pass_Vip_Buy_Fail.Trigger();
                    DiamondShopDialog.Show();
                }
            }
        }

        void RenovateTitile()
        {
            // A ticket type other than these three leaves the title text unchanged.
            if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Box)
            {
                Text_Title.text = LocalizedUtil.T("Pass_Box_Title");
            }
            else if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Merge)
            {
                Text_Title.text = LocalizedUtil.T("Pass_Merge_Title");
            }
            else if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Order)
            {
                Text_Title.text = LocalizedUtil.T("Pass_Order_Title");
            }

            if (isEnd)
            {
                Text_ResidueTime.text = LocalizedUtil.T("Activity_Over");
                Text_Amount.text = ExtraPrice.ToString();
            }
            else
            {
                RenewActivityedInfo();
            }
        }

        public void RenewActivityedInfo()
        {
            // After purchase the price label switches to the activated text, otherwise it shows
            // the first ticket's price.
            if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
            {
                Text_Amount.text = LocalizedUtil.T("PassCard_Activityed");
            }
            else
            {
                Text_Amount.text = Client.Ins.PassCardModule.CurrentGoldenTicketList[0].TicketPrice.ToString();
            }
        }

        void RenovateViewInfo()
        {
            var width = PassTicketLevel.rect.width;
            // The score inside the current level is the total minus the score of all lower levels,
            // floored at 0; 350 total with 300 below and 100 needed gives 0.5.
            int NowLevelScore = Client.Ins.PassCardModule.NowScore - Client.Ins.PassCardModule.GetCurrentLevelBeforeAllScore();
            if (NowLevelScore <= 0)
                NowLevelScore = 0;
            float z = (float)NowLevelScore / Client.Ins.PassCardModule.NowLevelNeedScore();
            if (Client.Ins.PassCardModule.CurrentIsMaxLevel())
                z = 1f;
            if (z >= 1)
                z = 1;
            Text_Level.text = Client.Ins.PassCardModule.CurrentLevel.ToString();

            CheckBtnBuyGrey();
        }

        /// <summary>
        /// Marks every item below level as received, so level 3 marks items 0 to 2. It then
        /// refreshes them, stops their effects and flies the accumulated rewards.
        /// </summary>
        public void RenewReceiveState(int level)
        {
            for (int i = 0; i < PassCardList.Count; i++)
            {
                if (i < level)
                {
                    PassCardList[i].isReceived = true;
                    PassCardList[i].RenewItemReceiveState();
                    PassCardList[i].CancelEffect();
                }
            }

            CreateAutoReceive(PassCardRewardsList);
            CheckBtnBuyGrey();
        }

        void CheckBtnBuyGrey()
        {
            BtnBuy.gameObject.SetActive(!isWatchAllAd);
        }

        /// <summary>
        /// After the golden ticket is bought, only already-received items are redrawn.
        /// </summary>
        public void RenewViewForBuyHighTicket()
        {
            for (int i = 0; i < PassCardList.Count; i++)
            {
                if (PassCardList[i].isReceived)
                {
                    PassCardList[i].RenewItemReceiveState();
                }
            }
        }

        /// <summary>
        /// Linear scan by ID; if several entries match, the last one wins, and with no match the
        /// fields keep their values.
        /// </summary>
        void GetExtraPrice(int index)
        {
            for (int i = 0; i < Client.Ins.PassCardModule.GoldenTicketDataList.Count; i++)
            {
                if (Client.Ins.PassCardModule.GoldenTicketDataList[i].ID == index)
                {
                    ExtraPrice = Client.Ins.PassCardModule.GoldenTicketDataList[i].ExtraPrice;
                    CurrentLevel = Client.Ins.PassCardModule.GoldenTicketDataList[i].TicketLevel;
                }
            }
        }

        /// <summary>
        /// Runs only in end mode: each id is granted one unit and added to the temporary bubble
        /// list, which OnUIClose shows in preference.
        /// </summary>
        void AddRewardList()
        {
            if (!isEnd)
                return;
            if (CurRewardsList != null)
                for (int i = 0; i < CurRewardsList.Count; i++)
                {
                    PassCardRewardsList.Add(CurRewardsList[i]);
                    Client.Ins.MergeForest.AddBubbleItem(CurRewardsList[i], 1);
                    Client.Ins.MergeForest.AddTempBubbleItem(CurRewardsList[i]);
                }
        }

        /// <summary>
        /// Spawns a pooled icon per id at RewardSprite and raises the pool canvas to order 30 while
        /// it flies. On each landing it lowers the order to 10 and redraws the box, so the box
        /// count shows the full total from the first landing.
        /// </summary>
        void CreateAutoReceive(List<int> rewardList)
        {
            if (rewardList == null)
                return;
            for (int i = 0; i < rewardList.Count; i++)
            {
                int index = i;
                var clone = EffectManager.Ins.UIPool.Spawn(RewardSprite);
                clone.SetActive(true);
                clone.GetComponent<Image>().material = null;
                clone.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(rewardList[index]);
                clone.transform.position = RewardSprite.transform.position;
                EffectManager.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 30;
                EffectManager.Ins.DOBackForward(clone.transform, RewardBox.transform, () =>
                {
                    Destroy(clone);
                    EffectManager.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 10;
                    UpRewardBox(rewardList);
                });
            }
        }

        /// <summary>
        /// The count is the list size and the icon is the last id; this is reached only from
        /// landings, so the list has entries.
        /// </summary>
        void UpRewardBox(List<int> rewardList)
        {
            RewardBox.SetActive(true);
            RewardBox_Text.text = rewardList.Count.ToString() ?? "";
            RewardBox_TipIcon.GetComponent<Image>().sprite =
                    Utility.Ins.GetSpriteByID(rewardList[rewardList.Count - 1]);
            BoxAnimation();
        }

        /// <summary>
        /// Outside end mode, ClickClose makes the dialog close once when the main timer reaches
        /// zero, and the countdown text is refreshed every frame.
        /// </summary>
        private void Update()
        {
            if (isEnd)
                return;
            if (MainDialog.Ins.RemainTime <= 0 && !ClickClose)
            {
                ClickOnClose();
                ClickClose = true;
            }

            Text_ResidueTime.text = MainDialog.Ins.RemainTime.Kit_NumToHour();
        }

        public void ClickOnClose()
        {
            // With end rewards pending, the dialog does not close itself; it shows an offer or the
            // refusal dialog and advances the dialog queue.
            if (isEnd && CurRewardsList != null && CurRewardsList.Count > 0)
            {
                if (!isShowNextReward)
                {
                    isShowNextReward = true;
                    if (Client.Ins.PassCardModule.CurrentIsMaxLevel())
                    {
                        PassCardTicketDialog.Show(GoldenTicketDatas[0].TicketPrice, isEnd, ExtraPrice, true);
                    }
                    else
                    {
                        AlmostSuccessDialog.Show(GoldenTicketDatas[0].TicketPrice, isEnd, ExtraPrice);
                    }
                }
                else
                {
                    RefuseBuyDialog.Show(PassCardRewardsList);
                }

                Client.Ins.DialogQueue.TryDequeue();
                return;
            }

            // The queue advances only after the close animation and the back navigation finish.
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();

                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public void ClickTip()
        {
            // The tips dialog takes the ticket type value minus one.
            PassCardTipsDialog.Show((int)Client.Ins.PassCardModule.GoldenTicketType - 1);
        }

        public void ClickBuyMonthCard()
        {
            // If the month card is not buyable, the player gets a tip and no purchase starts.
            if (Client.Ins.Shop.GetMonthBCardState() != MonthCardState.CanBuy)
            {
                CommonTip.Show(LocalizedUtil.T("PassCard_Activityed"));
                return;
            }

            WaitTip.Show();
            Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Consumable(goods =>
            {
                WaitTip.Hide();
                // A null or empty goods list counts as a failed purchase.
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }
                Client.Ins.Shop.BuyPassBCardSuccess();
                RefreshMonthCardState();
                Client.Ins.PassCardModule.RefreshMonthCard();
                PassCardModule.EventOnBuyMonthCardPass.Trigger();
            });
        }

        /// <summary>
        /// End rewards are granted first. After 0.2 s one reward dialog is queued, using the
        /// temporary bubble list if it is non-empty and PassCardRewardsList otherwise. End mode
        /// also reports DealLastInfo(false) and resets the pass state on the main dialog.
        /// </summary>
        public override void OnUIClose()
        {
            base.OnUIClose();
            AddRewardList();
            Utility.Ins.Delay(() =>
            {
                if (Client.Ins.MergeForest.TempBubbleList.Count > 0) //临时奖励飞完之后在弹出
                {
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        Game.ShowGetRewardInShopDialog.Show(Client.Ins.MergeForest.TempBubbleList);
                    }, DialogType.Second, "通行证奖励");
                }
                else if (PassCardRewardsList.Count > 0)
                {
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        Game.ShowGetRewardInShopDialog.Show(PassCardRewardsList);
                    }, DialogType.Second, "通行证奖励");
                }

                if (isEnd)
                {
                    Client.Ins.PassCardModule.DealLastInfo(false, (ret) => { });
                    MainDialog.Ins.RenovatePassCardState(false);
                }
            }, .2f);
        }

        /// <summary>
        /// Pops the box from scale 0 to 1.14 in 0.3 s and settles to 1 in 0.1 s; boxSequence keeps
        /// the latest sequence.
        /// </summary>
        void BoxAnimation()
        {
            RewardBox.transform.localScale = Vector3.zero;
            boxSequence = DOTween.Sequence();
            boxSequence.Append(
                    RewardBox.transform.DOScale(1.14f, 0.3f))
                .Append(RewardBox.transform.DOScale(1, 0.1f));
        }

        public void RefreshMonthCardState()
        {
            MonthCardState state = Client.Ins.Shop.GetMonthBCardState();
            // Buyable state shows the fixed price text, and any other state shows the activated
            // text.
            Text_MonthCardPrice.text = state == MonthCardState.CanBuy ? "$5.99" : LocalizedUtil.T("PassCard_Activityed");
        }
    }
}
