/*
 * Shows a popup that sells the golden ticket for diamonds. In end mode it instead charges an extra
 * price to settle the final pass rewards. Show opens it through the menu overlay with price, end
 * flag, extra price and auto flag, and OnUIShow reads them back in that order, fills the reward
 * list and picks which price to display. ClickTriggerGoldenTicket checks the diamond balance,
 * calls the pass module, and on success spends diamonds, queues reward bubbles and closes the
 * popup. When diamonds are short it opens the diamond shop instead.
 */
using System.Collections.Generic;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class PassCardTicketDialog : SingleUiBehaviour<PassCardTicketDialog>
    {
        public Transform Root = null;
        public Transform Content = null;
        public Image Black = null;
        public GameObject TicketItem;
        public Text TextTicketPrice;
        public GameObject goConfirm = null;
        public GameObject goActivityed = null;
        int TicketPrice;
        /// <summary>
        /// Filled by AddBubbleList with one entry per unit of each reward.
        /// </summary>
        public List<int> PassCardEndRewardsList = new List<int>();
        /// <summary>
        /// End mode, set from the second Show argument. It switches the listed rewards, the
        /// displayed price, the purchase call and the close behaviour.
        /// </summary>
        bool isEnd;
        int ExtraPrice;
        bool isAutoShow;
        List<GoldenTicketData> GoldenTicketDatas => Client.Ins.PassCardModule.CurrentGoldenTicketList;
        // 上限情况下不显示
        public static void Show(int price,bool _isEnd,int _extraPrice = 0, bool isAuto = false)
        {
            // The popup is skipped entirely when the pass is at max level and WatchADIndex is past
            // CurrentLevel.
            if (Client.Ins.PassCardModule.CurrentIsMaxLevel() && Client.Ins.PassCardModule.WatchADIndex > Client.Ins.PassCardModule.CurrentLevel)
            {
                return;
            }
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PassCardTicketDialog", price,_isEnd,_extraPrice,isAuto);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            TicketPrice = (int)args[0];
            // Later arguments are optional, and when absent their fields keep earlier values. Show
            // always passes all four.
            if (args.Length > 1)
            {
                isEnd = (bool)args[1];
            }
            
            if (args.Length > 2)
            {
                ExtraPrice = (int)args[2];
            }
            if (args.Length > 3)
            {
                //关卡内不是手动点击弹
                isAutoShow = (bool)args[3];
            }
            RecovaryView();
            EffectManager.Ins.PopupDialogShow(Root, Black);
            if (isEnd)
            {
                TextTicketPrice.text = ExtraPrice.ToString();
            }
            else
            {
                TextTicketPrice.text = TicketPrice.ToString();
            }

            //已激活显示不可购买按钮购买领取 关闭按钮直接关闭界面

            goActivityed.SetActive(Client.Ins.PassCardModule.IsBuyGoldenTiket);
            // Exactly one of the confirm and activated buttons is visible.
            goConfirm.SetActive(!goActivityed.activeSelf);
        }


        private void RecovaryView()
        {
            // Adds one item under Content per reward each time the popup opens. End mode lists
            // PassCardDialog's end rewards with amount 1 each; normal mode lists each level's
            // golden reward and amount.
            if (isEnd)
            {
                for (int i = 0; i < PassCardDialog.Ins.PassEndRewardsList.Count; i++)
                {
                    GameObject _goldItem = Instantiate(TicketItem, Content);
                    _goldItem.GetComponent<GoldTicketItem>().RecoveryView(PassCardDialog.Ins.PassEndRewardsList[i], 1);
                }
            }
            else
            {
                for (int i = 0; i < GoldenTicketDatas.Count; i++)
                {
                    GameObject _goldItem = Instantiate(TicketItem, Content);
                    _goldItem.GetComponent<GoldTicketItem>().RecoveryView(GoldenTicketDatas[i].SuperReward, GoldenTicketDatas[i].GoldenAmount);
                }
            }
        }

        public void AddBubbleList(int rId, int amount)
        {
            // Gives the reward to MergeForest and records the id once per unit, so rId 7 with
            // amount 3 adds three entries.
            Client.Ins.MergeForest.AddBubbleItem(rId, amount);
            for (int i = 0; i < amount; i++)
            {
                PassCardEndRewardsList.Add(rId);
            }
        }
        // 确认领取
        public void ClickTriggerGoldenTicket()
        {
            StatEvent.Pass_Vip_Click.Trigger("pass_VIP_click_type", Client.Ins.PassCardModule.GoldenTicketType.ToString());
            Debug.Log(isEnd.ToString() + "   end==");

            // In end mode, DealLastInfo(true) settles the pass. Rewards whose amount is missing
            // default to 0 and are skipped.
            if (isEnd)
            {
                Debug.Log(ExtraPrice.ToString()+"  extraprice ++");
                if (Client.Ins.Player.Diamond >= ExtraPrice)
                {
                    Client.Ins.PassCardModule.DealLastInfo(true, ret =>
                    {
                        bool isReward = ret["isReward"].OptBool();
                        if (isReward)
                        {
                            JArray rewards = ret["rewards"].OptArray();
                            foreach (JToken rd in rewards)
                            {
                                int rId = rd["id"].OptInt(140101);
                                int amount = rd["amount"].OptInt(0);
                                if (amount > 0)
                                {
                                    AddBubbleList(rId, amount);
                                }
                            }
                        }

                        BackMainDialog();

                        // ExtraPrice is deducted locally after the close has started, whatever
                        // isReward was.
                        Client.Ins.Player.SpendDiamond(ExtraPrice);
                        StatEvent.Pass_Vip_Buy_Success.Trigger("pass_VIP_success_type",
                            Client.Ins.PassCardModule.GoldenTicketType.ToString());
                    });
                }
                else
                {
                    StatEvent.Pass_Vip_Buy_Fail.Trigger();
                    DiamondShopDialog.Show();
                }
                return;
            }

            // Normal mode refuses a second purchase.
            if (Client.Ins.PassCardModule.IsBuyGoldenTiket)
            {
                StatEvent.Pass_Vip_Buy_Fail.Trigger();
                CommonTip.Show(LocalizedUtil.T("Already_Unlock_Golden_Ticket"));
                return;
            }
            // The balance is checked against GoldenTicketAmount, but the amount deducted is the
            // cost the server returns.
            if (Client.Ins.Player.Diamond >= Client.Ins.PassCardModule.GoldenTicketAmount)
            {
                Client.Ins.PassCardModule.BuyHighPass(ret =>
                {
                    JToken rewardList = ret["reward"];
                    // Nothing happens when highPass is false.
                    if (ret["highPass"].OptBool())
                    {
                        Client.Ins.Player.SpendDiamond(ret["cost"].AsInt());
                        StatEvent.Pass_Vip_Buy_Success.Trigger("pass_VIP_success_type",
                            Client.Ins.PassCardModule.GoldenTicketType.ToString());

                        // 触发激活状态
                        Client.Ins.PassCardModule.RenovateBuyHighPass();

                        // Reward bubbles reach PassCardDialog only after the close animation,
                        // while RenewActivityedInfo below runs at once.
                        EffectManager.Ins.PopupDialogClose(Root, Black, () =>
                        {
                            UIMod<ModMenu>.Ins.Back(true);
                            SmoothFollow.Ins.IsCanMove = false;
                            for (int i = 0; i < rewardList.Count; i++)
                            {
                                int rId = rewardList[i]["id"].OptInt(140101);
                                int amount = rewardList[i]["amount"].OptInt(1);
                                if (amount > 0)
                                {
                                    PassCardDialog.Ins.AddBubbleList(rId, amount);
                                }
                            }
                        });
                        PassCardDialog.Ins.RenewActivityedInfo();
                    }
                });
            }
            else
            {
                StatEvent.Pass_Vip_Buy_Fail.Trigger();
                DiamondShopDialog.Show();
            }
        }

        public void ClickOnClose()
        {
            if (isEnd)
            {
                // In end mode, closing asks for confirmation instead of closing.
                ConfirmCloseDialog.Show(isEnd);
                return;
            }
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                SmoothFollow.Ins.IsCanMove = false;
            });
        }

        public void BackMainDialog()
        {
            // Returns to the main dialog group rather than going back one step.
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
            });
        }
        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
