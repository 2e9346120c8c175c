/*
 * Shows a pop-up that lists rewards and charges diamonds to claim them, in one of two modes chosen
 * by the end flag. Show passes price, end flag and extra price to OnUIShow, which stores them,
 * rebuilds the reward list and shows ExtraPrice in the end mode or TicketPrice otherwise. In the
 * end mode the trigger button settles the final claim through DealLastInfo; otherwise it buys the
 * high pass through BuyHighPass. Diamonds are deducted locally only after the server reply, and
 * the diamond shop opens when the player cannot afford the price.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;
using Object = UnityEngine.Object;

namespace UI {
    public class AlmostSuccessDialog : SingleUiBehaviour<AlmostSuccessDialog> {
        public Transform Root;
        public Transform Content;
        public Image     Black;
        public GameObject TicketItem;
        public Text TextTicketPrice;

        /// <summary>
        /// Only displayed; the purchase check compares against PassCardModule.GoldenTicketAmount
        /// instead.
        /// </summary>
        private int TicketPrice;
        private bool isEnd;
        private int ExtraPrice;

        /// <summary>
        /// Holds one entry per reward unit, so an id with amount 3 is added three times by
        /// AddBubbleList.
        /// </summary>
        public List<int> PassCardEndRewardsList = new List<int>();

        /// <summary>
        /// Read from the pass card module on every access, so each use sees its current list.
        /// </summary>
        private List<GoldenTicketData> GoldenTicketDatas {
            get { return Client.Ins.PassCardModule.CurrentGoldenTicketList; }
        }

        public static void Show(int price, bool _isEnd,int _extraPrice = 0) {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/PassCard/AlmostSuccessDialog" }, new object[] { price, _isEnd, _extraPrice });
        }

        public override void OnUIShow(params object[] args) {
            base.OnUIShow(args);
            TicketPrice = (int) args[0];
            // Fields are only overwritten when the argument is present, so a shorter argument list
            // keeps the values from an earlier show.
            if(args.Length >1) isEnd = (bool) args[1];
            if(args.Length > 2) ExtraPrice = (int)args[2];
            RecovaryView();
            EffectManager.Ins.PopupDialogShow(Root, Black);
            if (isEnd) {
                TextTicketPrice.text = ExtraPrice.ToString();
            }
            else {
                TextTicketPrice.text = TicketPrice.ToString();
            }
            
        }
        /// <summary>
        /// Clears all children of Content except the TicketItem template, which must survive
        /// because every row is cloned from it.
        /// </summary>
        private void RecovaryView() {
            for (int i = Content.childCount - 1; i >= 0; i--) {
                GameObject child = Content.GetChild(i).gameObject;
                if (child != TicketItem) {
                    Object.Destroy(child);
                }
            }
            
            if (isEnd) {
                // In the end mode each entry of PassCardDialog's end reward list becomes a row
                // with amount 1.
                for (int i = 0;i < SingleUiBehaviour<PassCardDialog>.Ins.PassEndRewardsList.Count;i++) {
                    GameObject obj = Object.Instantiate(TicketItem,Content);
                    obj.GetComponent<GoldTicketItem>().RecoveryView(SingleUiBehaviour<PassCardDialog>.Ins.PassEndRewardsList[i],1);
                }
            }
            else {
                for (int i = 0;i < GoldenTicketDatas.Count;i++) {
                    GameObject obj = Object.Instantiate(TicketItem,Content);
                    obj.GetComponent<GoldTicketItem>().RecoveryView(GoldenTicketDatas[i].SuperReward,GoldenTicketDatas[i].GoldenAmount);
                }
            }
        }

        public void ClickTriggerGoldenTicket() {
            Debug.Log(isEnd + "   end==");
            // The end mode checks the balance against ExtraPrice, not TicketPrice.
            if (isEnd == true) {///代表通关 最后领取
                Debug.Log(ExtraPrice + "  extraprice ++");
                if (Client.Ins.Player.Diamond >= ExtraPrice) {
                    Client.Ins.PassCardModule.DealLastInfo(true, (JObject ret) => {
                        if (ret["isReward"].OptBool()) {
                        
                            foreach (var gift in ret["rewards"].OptArray()) {
                                // A missing id falls back to 140101, and entries whose amount is
                                // zero or absent are skipped.
                                int id = gift["id"].OptInt(140101);
                                int amount = gift["amount"].OptInt();
                                if (amount > 0) {
                                    AddBubbleList(id,amount);
                                }
                            
                            }
                        }
                        // The close animation starts before the local diamond deduction, and both
                        // happen whatever isReward says.
                        BackMainDialog();
                        Client.Ins.Player.SpendDiamond(ExtraPrice);
                    });
                } else {
                    DiamondShopDialog.Show();
                }
            }
            else {
                // A pass that is already bought only shows a tip, and no request is sent.
                if (Client.Ins.PassCardModule.IsBuyGoldenTiket == true) {
                    CommonTip.Show(LocalizedUtil.T("Already_Unlock_Golden_Ticket"));
                    return;
                }
                if (Client.Ins.Player.Diamond >= Client.Ins.PassCardModule.GoldenTicketAmount) {
                    Client.Ins.PassCardModule.BuyHighPass((JObject ret) => {
                        JToken rewardList = ret["reward"];
                        // When highPass is false nothing happens and the dialog stays open.
                        if (ret["highPass"].OptBool() == true) {
                            // Deducts the cost that the server returns, not the locally checked
                            // amount.
                            Client.Ins.Player.SpendDiamond(ret["cost"].AsInt());
                            Client.Ins.PassCardModule.RenovateBuyHighPass();
					
                            // Rewards reach PassCardDialog only after the close animation
                            // finishes, and there a missing amount counts as 1. The
                            // RenewActivityedInfo call below runs right away, before that
                            // callback.
                            EffectManager.Ins.PopupDialogClose(Root, Black, () => {
                                UIMod<ModMenu>.Ins.Back();
                                SmoothFollow.Ins.IsCanMove = false;
                                for (int i = 0; i < rewardList.Count;i++) {
                                    int id = rewardList[i]["id"].OptInt(140101);
                                    int amount = rewardList[i]["amount"].OptInt(1);
                                    if (amount > 0) {
                                        SingleUiBehaviour<PassCardDialog>.Ins.AddBubbleList(id,amount);
                                    }
                                }

                            });
                            SingleUiBehaviour<PassCardDialog>.Ins.RenewActivityedInfo();
                        }
                    
                    });
                }
                else {
                    DiamondShopDialog.Show();
                }
            
             }
        }
        /// <summary>
        /// Credits the item to MergeForest and also records the id once per unit in
        /// PassCardEndRewardsList.
        /// </summary>
        public void AddBubbleList(int rId,int amount) {
            Client.Ins.MergeForest.AddBubbleItem(rId,amount);
            for (int i = 0;i < amount;i++) {
                PassCardEndRewardsList.Add(rId);
            }
        }
  
        /// <summary>
        /// In the end mode closing needs confirmation from ConfirmCloseDialog; otherwise the dialog
        /// pops one layer and stops camera following.
        /// </summary>
        public void ClickOnClose() {
            if (isEnd == true) {
                ConfirmCloseDialog.Show(isEnd);
            }
            else {
                EffectManager.Ins.PopupDialogClose(Root, Black, () => {
                    UIMod<ModMenu>.Ins.Back();
                    SmoothFollow.Ins.IsCanMove = false;
                });
            }
        }

        /// <summary>
        /// Unwinds the UI stack back to the main dialog group rather than popping only this layer.
        /// </summary>
        public void BackMainDialog() {
            EffectManager.Ins.PopupDialogClose(Root, Black, () => {
          
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
              
            });
        }

        public override void OnUIClose() {
            base.OnUIClose();
        }
    }
}
