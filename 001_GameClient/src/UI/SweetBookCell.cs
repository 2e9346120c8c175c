/*
 * A book cell for one SweetItemData. It shows the item's icon fitted within IconMaxSize, a stripe
 * on even ColorIndex, and a reward tip whose state comes from SweetInvention.GetBookUnLock,
 * overridden while guide 25 is active. OnClieckGift claims the book reward. It splits the entry's
 * rewards into bubble item IDs and the summed amounts for reward IDs 1 and 2, plays reward
 * flights, shows a reward dialog and adds the bubble items. The shared isCanGetReward flag blocks
 * further claims until that chain ends. ClickCreateItem raises a bubble event whose tag depends on
 * the unlock and reward state.
 */
using System.Collections.Generic;
using OSA;
using System;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using DG.Tweening;
using GameClient;


namespace UI
{
    public class SweetBookCell : SimpleCellView
    {
        public Image BG;
        public Image Icon;
        private SweetItemData _info;
        public SweetBookTip Tip;
        public Vector2 IconMaxSize = new Vector2(110, 110);
        /// <summary>
        /// Set on the first gift click; ChangeTipState reads it only inside the guide override.
        /// </summary>
        bool isClick = false;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _info = data as SweetItemData;
            BG.gameObject.SetActive(_info.ColorIndex % 2 == 0);
            Icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteByID(_info.Icon);
            // The sprite is scaled to fit inside IconMaxSize, which defaults to 110 by 110.
            Icon.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(Icon.sprite, IconMaxSize);
            ChangeTipState();
        }

        private void ChangeTipState()
        {
            var isUnLock = GameClient.Client.Ins.SweetInvention.GetBookUnLock(_info.ID, out var isGotReward);
            // While guide 25 is active, the real state is ignored and every tip is hidden except
            // item 1001 during guide steps 11 to 16. Before the click that tip shows as unlocked
            // with no reward taken; after it, as taken.
            if (GameClient.Client.Ins.Guide.Guide25.IsStayGuide())
            {
                isUnLock = false;
                isGotReward = false;

                if (_info.ID == 1001 && GameClient.Client.Ins.Guide.Guide25.IsMoreGuide(11, 16) && !isClick)
                {
                    isUnLock = true;
                }
                if (_info.ID == 1001 && GameClient.Client.Ins.Guide.Guide25.IsMoreGuide(11, 16) && isClick)
                {
                    isUnLock = true;
                    isGotReward = true;
                }
            }
            Tip.gameObject.SetActive(isUnLock);
            if (isUnLock)
            {
                Tip.SetData(isGotReward);
            }
        }

        public void OnClieckGift()  //礼物领取
        {
            isClick = true;
            // isCanGetReward is shared on SweetInvention and stays false while an earlier claim's
            // flights and dialog are running, so a second click returns here. isClick is already
            // set by then.
            if (!GameClient.Client.Ins.SweetInvention.isCanGetReward) return;
            GameClient.Client.Ins.SweetInvention.GetBookReward(_info.ID);

            // The entry is read after GetBookReward. The claim goes on only if the entry exists
            // and its Reward is still false.
            if (GameClient.Client.Ins.SweetInvention.BookMap.ContainsKey(_info.ID))
            {
                SweetBookInfo infoBook;
                GameClient.Client.Ins.SweetInvention.BookMap.TryGetValue(_info.ID, out infoBook);
                if (infoBook != null && !infoBook.Reward)
                {
                    GameClient.Client.Ins.SweetInvention.isCanGetReward = false;

                    List<int> BubbleList = new List<int>();//泡泡道具List
                    List<SweetReward> Coinds = new List<SweetReward>();//金币钻石List

                    int count = 0;//金币数量
                    int count2 = 0;//钻石数量

                    // Type 1 rewards are expanded into one ID per unit; for example, ID 5 with
                    // Amount 3 adds 5, 5, 5. All other types go to Coinds.
                    for (int i = 0; i < infoBook.Data.Rewards.Count; i++)
                    {
                        if (infoBook.Data.Rewards[i].Type == 1)
                        {
                            for (int j = infoBook.Data.Rewards[i].Amount; j > 0; j--)
                            {
                                BubbleList.Add(infoBook.Data.Rewards[i].ID);
                            }
                        }
                        else
                        {
                            Coinds.Add(infoBook.Data.Rewards[i]);
                        }
                    }

                    // Coinds amounts are summed by ID, with ID 1 into count and ID 2 into count2;
                    // other IDs are dropped. For example, (1,100), (1,50), (2,10) give count 150
                    // and count2 10.
                    for (int i = 0; i < Coinds.Count; i++)
                    {
                        if (Coinds[i].ID == 1)
                        {
                            count += Coinds[i].Amount;
                        }
                        if (Coinds[i].ID == 2)
                        {
                            count2 += Coinds[i].Amount;
                        }
                    }


                    // A flight runs for each positive count of count and count2, and the dialog
                    // follows the last flight.
                    if (count > 0 && count2 == 0)
                    {
                        // This is the only branch that advances guide 25. It closes the guide's
                        // other page first, and NextGuide runs when the reward dialog closes.
                        if (GameClient.Client.Ins.Guide.Guide25.IsStayGuide())
                        {
                            GameClient.Client.Ins.Guide.Guide25.CloseOtherPage();
                        }
                        GameClient.Client.Ins.Activity.GiveOutRewards(1, count, Icon.transform, () =>
                         {
                             ShowGetRewardInShopDialog.Show(BubbleList, () =>
                            {
                                GameClient.Client.Ins.Guide.Guide25.NextGuide();
                                GameClient.Client.Ins.SweetInvention.isCanGetReward = true;
                            });
                             GameClient.Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                         });
                    }
                    else
                    if (count == 0 && count2 > 0)
                    {
                        GameClient.Client.Ins.Activity.GiveOutRewards(2, count2, Icon.transform, () =>
                    {
                        ShowGetRewardInShopDialog.Show(BubbleList, () =>
                        {
                            GameClient.Client.Ins.SweetInvention.isCanGetReward = true;
                        });
                        GameClient.Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                    });
                    }
                    else if (count > 0 && count2 > 0)
                    {
                        // The second flight starts inside the first flight's callback, so they
                        // play one after the other.
                        GameClient.Client.Ins.Activity.GiveOutRewards(1, count, Icon.transform, () =>
                        {
                            GameClient.Client.Ins.Activity.GiveOutRewards(2, count2, Icon.transform, () =>
                            {
                                ShowGetRewardInShopDialog.Show(BubbleList, () =>
                                {
                                    GameClient.Client.Ins.SweetInvention.isCanGetReward = true;
                                });
                                GameClient.Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                            });
                        });
                    }
                    else if (BubbleList.Count > 0)
                    {
                        // With no flights, the dialog is shown and the bubble items are added
                        // straight away.
                        ShowGetRewardInShopDialog.Show(BubbleList, () =>
                        {
                            GameClient.Client.Ins.SweetInvention.isCanGetReward = true;
                        });
                        GameClient.Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                    }
                    else
                    {
                        // Nothing to hand out, so the flag is reset at once and later claims are
                        // not blocked.
                        GameClient.Client.Ins.SweetInvention.isCanGetReward = true;
                    }



                    // The entry is marked as rewarded as soon as the flights start, not when they
                    // end. ChangeTipState then redraws the tip from the new state, and both events
                    // tell listeners about the claim.
                    GameClient.Client.Ins.SweetInvention.BookMap[_info.ID].GetReward();
                    ChangeTipState();  //刷新领取状态

                    InventionModule.SweetRewardIsGotEvent?.Trigger();
                    InventionModule.SweetBookEvent?.Trigger();
                }


            }
            else
            {
                Debug.LogError("BookMap里面没有这个物品");
            }
        }

        /// <summary>
        /// Unlocked with the reward taken raises CreateOrder, and locked raises CreateText.
        /// Unlocked with the reward still pending raises nothing.
        /// </summary>
        public void ClickCreateItem()
        {
            var isUnLock = GameClient.Client.Ins.SweetInvention.GetBookUnLock(_info.ID, out var isGotReward);
            if (isUnLock)
            {
                if (isGotReward) // 制造订单
                {
                    InventionModule.SweetUpItemBubbleEvent?.Trigger(_info, Icon.transform.position, "CreateOrder");
                }
            }
            else
            {
                InventionModule.SweetUpItemBubbleEvent?.Trigger(_info, Icon.transform.position, "CreateText");
            }
        }
    }
}
