/*
 * Lists each golden ticket's monthly reward and sells the month card through in-app purchase.
 * After a successful purchase it updates the open PassCardDialog and the pass module. It then
 * closes at once for a max-level VIP, or otherwise after a VIP experience dialog has appeared and
 * gone away. isClosing lets the close run only once.
 */
using System.Collections;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class PassCardMonthCardDialog : SingleUiBehaviour<PassCardMonthCardDialog>
    {
        [HideInInspector] public List<int> PassCardEndRewardsList = new List<int>();
        public Transform Root;
        public Transform Content;
        public Image Black;
        public GameObject TicketItem;
        public Text TextTicketPrice;
        bool isClosing;
        private MonthCardState state;
        List<GoldenTicketData> GoldenTicketDatas => Client.Ins.PassCardModule.CurrentGoldenTicketList;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PassCardMonthCardDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            RecovaryView();
            EffectManager.Ins.PopupDialogShow(Root, Black);
            // The state captured at open is checked on click together with the current shop state.
            state = Client.Ins.Shop.GetMonthBCardState();
            TextTicketPrice.text = state == MonthCardState.CanBuy ? "$5.99" : LocalizedUtil.T("PassCard_Activityed");

        }

        void RecovaryView()
        {
            for (int i = 0; i < GoldenTicketDatas.Count; i++)
            {
                Instantiate(TicketItem, Content).GetComponent<GoldTicketItem>()
                    .RecoveryView(GoldenTicketDatas[i].MonthlyReward, GoldenTicketDatas[i].MonthlyAmount);
            }
        }

        public void AddBubbleList(int rId, int amount)
        {
            Client.Ins.MergeForest.AddBubbleItem(rId, amount);
            for (int i = 0; i < amount; i++)
            {
                PassCardEndRewardsList.Add(rId);
            }
        }

        public void ClickTriggerGoldenTicket()
        {
            if (state != MonthCardState.CanBuy)
            {
                CommonTip.Show(LocalizedUtil.T("PassCard_Activityed"));
                return;
            }

            if (Client.Ins.Shop.GetMonthBCardState() != MonthCardState.CanBuy)
                return;

            WaitTip.Show();
            // Captured before purchasing so the callback uses the VIP level from before the
            // purchase.
            bool isMax = Client.Ins.Player.Me.VipLevel.IsMaxLevel;
            Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Consumable(goods =>
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }

                Client.Ins.Shop.BuyPassBCardSuccess();
                // Relies on PassCardDialog still being open, because this dialog is opened from
                // it.
                PassCardDialog.Ins.RefreshMonthCardState();
                Client.Ins.PassCardModule.RefreshMonthCard();
                PassCardModule.EventOnBuyMonthCardPass.Trigger();
                if (isMax)
                {
                    ClickOnClose();
                }
                else
                {
                    StartCoroutine(WaitClose());
                }
            });
        }

        /// <summary>
        /// Waits for GetVIPExpDialog to appear and then to close; if it never appears, this dialog
        /// stays open.
        /// </summary>
        IEnumerator WaitClose()
        {
            yield return new WaitUntil(() => GetVIPExpDialog.Ins != null);
            yield return new WaitUntil(() => GetVIPExpDialog.Ins == null);
            ClickOnClose();
        }

        public void ClickOnClose()
        {
            if (isClosing)
                return;
            isClosing = true;
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                Game.SmoothFollow.Ins.IsCanMove = false;
            });
        }

        /// <summary>
        /// Returns to the main dialog group instead of one step back, without the isClosing guard.
        /// </summary>
        public void BackMainDialog()
        {
            EffectManager.Ins.PopupDialogClose(Root, Black,
                () => { UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup); });
        }
    }
}
