/*
 * Drives one entry of the sweet book grid. Init stores the item, shows its icon, localized name
 * and colour frame, and then sets the reward tip. While the entry is enabled it listens to
 * SweetRewardIsGotEvent and refreshes the tip whenever that event fires. Clicking the gift claims
 * the book reward: bubble items are queued, coin and diamond animations are chained, and the
 * reward dialog is shown. Clicking the item itself raises a bubble event whose text depends on
 * whether the book entry is unlocked. Init must run before any event or click, because every other
 * method reads the stored item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class SweetBookItemUI : MonoBehaviour
    {
        public SweetBookTip Tip;
        public Text TxtName;
        public Image Icon;
        public Sprite[] SpImgColor;
        public Image ImgColor;
        /// <summary>
        /// Set only by Init. ChangeTipState and both click handlers read its ID, so they depend on
        /// Init having run first.
        /// </summary>
        private SweetItemData _data;

        void OnEnable()
        {
            // Registering here and removing in OnDisable means only enabled entries react when a
            // reward is marked as got.
            InventionModule.SweetRewardIsGotEvent?.Register(SweetRewardIsGotEvent);
        }

        void OnDisable()
        {
            InventionModule.SweetRewardIsGotEvent?.Remove(SweetRewardIsGotEvent);
        }

        public void SweetRewardIsGotEvent(ClientEvent clientEvent, object[] args)
        {
            ChangeTipState();
        }

        public void Init(SweetItemData data)
        {
            _data = data;
            _data.LoadIcon(Icon);
            TxtName.text = LocalizedUtil.T(_data.Name);
            // A Color of -1 skips the frame, and other values index SpImgColor from 1, so Color 1
            // uses SpImgColor[0]. Only colours 2 and 3 override the child outline colour; any
            // other colour keeps whatever outline the prefab has.
            if (_data.Color != -1)
            {
                ImgColor.sprite = SpImgColor[_data.Color - 1];
                if (_data.Color == 2)
                {
                    GetComponentInChildren<BetterOutline>().effectColor = new Color(0.6666667f, 0.29411766f, 0.7058824f,
                        0.8f);
                }
                else if (_data.Color == 3)
                {
                    GetComponentInChildren<BetterOutline>().effectColor = new Color(0.6666667f, 0.39215687f,
                        0.11764706f, 0.8f);
                }
            }

            ChangeTipState();
        }

        /// <summary>
        /// GetBookUnLock returns whether the tip is visible and reports through its out argument
        /// whether the reward is still open. Tip.SetData then picks between the gift and rewarded
        /// markers.
        /// </summary>
        void ChangeTipState()
        {
            bool isCanShow = Client.Ins.SweetInvention.GetBookUnLock(_data.ID, out bool isCanReward);
            // While Guide25.IsMoreGuide(11, 16) is true, both flags are forced false, so the tip
            // stays hidden during that guide range.
            if (Client.Ins.Guide.Guide25.IsMoreGuide(11, 16))
            {
                isCanShow = false;
                isCanReward = false;
            }

            Tip.gameObject.SetActive(isCanShow);
            if (isCanShow)
            {
                Tip.SetData(isCanReward);
            }
        }

        public void OnClieckGift()
        {
            // isCanGetReward works as a click lock. It is cleared before the reward flow starts
            // and set back only in the dialog's close callback, so clicks made while the
            // animations or dialog are running are ignored.
            if (!Client.Ins.SweetInvention.isCanGetReward)
            {
                return;
            }

            // The request is sent first. The local reward flow then runs only if the entry exists
            // in BookMap and its Reward flag is still false.
            Client.Ins.SweetInvention.GetBookReward(_data.ID);
            if (Client.Ins.SweetInvention.BookMap.ContainsKey(_data.ID))
            {
                Client.Ins.SweetInvention.BookMap.TryGetValue(_data.ID, out SweetBookInfo bookInfo);
                if (bookInfo != null)
                {
                    if (!bookInfo.Reward)
                    {
                        Client.Ins.SweetInvention.isCanGetReward = false;
                        List<int> BubbleList = new List<int>();
                        List<SweetReward> listReward = new List<SweetReward>();
                        // Rewards of Type 1 expand into one bubble ID per unit: a Type 1 reward
                        // with ID 7 and Amount 3 adds 7 three times. Every other reward is set
                        // aside for the coin and diamond totals.
                        for (int l = 0; l < bookInfo.Data.Rewards.Count; l++)
                        {
                            if (bookInfo.Data.Rewards[l].Type == 1)
                            {
                                for (int k = 0; k < bookInfo.Data.Rewards[l].Amount; k++)
                                {
                                    BubbleList.Add(bookInfo.Data.Rewards[l].ID);
                                }
                            }
                            else
                            {
                                listReward.Add(bookInfo.Data.Rewards[l]);
                            }
                        }

                        int _coinAmount = 0;
                        int _diamondAmount = 0;
                        // Only the Coin and Diamond IDs are summed; any other non-bubble reward is
                        // ignored here. For example, coin rewards of 50 and 20 give a coin total
                        // of 70.
                        for (int i = 0; i < listReward.Count; i++)
                        {
                            if ((RewardID)listReward[i].ID == RewardID.Coin)
                            {
                                _coinAmount += listReward[i].Amount;
                            }
                            else if ((RewardID)listReward[i].ID == RewardID.Diamond)
                            {
                                _diamondAmount += listReward[i].Amount;
                            }
                        }

                        // The branch depends on which totals are positive. A coin total of 70 with
                        // no diamonds plays only the coin animation. When both totals are
                        // positive, the diamond animation starts in the coin animation's callback.
                        // The dialog and AddBubbleItemList always run after the last animation, or
                        // at once when neither total is positive.
                        if (_coinAmount > 0 && _diamondAmount == 0)
                        {
                            Client.Ins.Activity.GiveOutRewards(1, _coinAmount, Icon.transform, () =>
                            {
                                ShowGetRewardInShopDialog.Show(BubbleList, () =>
                                {
                                    Client.Ins.SweetInvention.isCanGetReward = true;
                                });
                                Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                            });
                        }
                        else if (_coinAmount == 0 && _diamondAmount > 0)
                        {
                            Client.Ins.Activity.GiveOutRewards(2, _diamondAmount, Icon.transform, () =>
                            {
                                ShowGetRewardInShopDialog.Show(BubbleList, () =>
                                {
                                    Client.Ins.SweetInvention.isCanGetReward = true;
                                });
                                Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                            });
                        }
                        else if (_coinAmount > 0 && _diamondAmount > 0)
                        {
                            Client.Ins.Activity.GiveOutRewards(1, _coinAmount, Icon.transform, () =>
                            {
                                Client.Ins.Activity.GiveOutRewards(2, _diamondAmount, Icon.transform, () =>
                                {
                                    ShowGetRewardInShopDialog.Show(BubbleList, () =>
                                    {
                                        Client.Ins.SweetInvention.isCanGetReward = true;
                                    });
                                    Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                                });
                            });
                        }
                        else
                        {
                            ShowGetRewardInShopDialog.Show(BubbleList, () =>
                            {
                                Client.Ins.SweetInvention.isCanGetReward = true;
                            });
                            Client.Ins.MergeForest.AddBubbleItemList(BubbleList);
                        }

                        // The entry is marked rewarded straight away, without waiting for the
                        // animations. ChangeTipState then re-reads the unlock state to update the
                        // tip.
                        Client.Ins.SweetInvention.BookMap[_data.ID].GetReward();
                        ChangeTipState();
                    }
                }
            }
            else
            {
                Debug.LogError("BookMap里面没有这个物品");
            }
        }

        public void ClickCreateItem()
        {
            bool isCanShow = false;
            bool isCanReward = false;
            // While Guide25.IsStayGuide is true, the item counts as shown but not rewardable, so
            // neither event fires. Otherwise a locked item triggers "CreateText", an unlocked and
            // rewardable item triggers "CreateOrder", and an unlocked item that is not rewardable
            // does nothing.
            if (!Client.Ins.Guide.Guide25.IsStayGuide())
            {
                isCanShow = Client.Ins.SweetInvention.GetBookUnLock(_data.ID, out isCanReward);
            }
            else
            {
                isCanShow = true;
            }

            if (isCanShow)
            {
                if (isCanReward)
                {
                    InventionModule.SweetUpItemBubbleEvent?.Trigger(_data, Icon.transform.position, "CreateOrder");
                }
            }
            else
            {
                InventionModule.SweetUpItemBubbleEvent?.Trigger(_data, Icon.transform.position, "CreateText");
            }
        }
    }
}
