/*
 * Offers to pay diamonds for the tickets a ten draw is missing. The per-draw price is price10 / 10
 * using integer division, charged for each missing ticket: for example, price10 1000 with 4
 * tickets costs 100 × 6 = 600. Buying spends the diamonds, removes every ticket held, closes the
 * dialog and runs DrawCardDialog.TenDraw. A failed spend leaves the dialog open.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

namespace UI
{
    public class DrawCardTipsDialog : UIBehaviour
    {
        [SerializeField]
        private Image imgMask;
        [SerializeField]
        private Transform trContent;
        [SerializeField]
        private Text txtPrice;

        private int price;

        public static void Show(int price)
        {
            UIMod.Ins.OverlayHotFix("DrawCardTipsDialog", price);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            price = (int)args[0];
            var ticket = (int)Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).Amount;
            var singlePrice = price / 10;
            price = (10 - ticket) * singlePrice;
            txtPrice.text = price.ToString();
            FX.EffectManager.Ins.PopupDialogShow(trContent, imgMask);
        }

        public void Close()
        {
            FX.EffectManager.Ins.PopupDialogClose(trContent, imgMask, () =>
            {
                UIMod.Ins.Back(true);
            });
        }

        public void OnBtnBuy()
        {
            if (!Client.Ins.Player.SpendDiamond(price))
            {
                return;
            }
            var item = Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket);
            // Subtracts the full current amount, so the held tickets are consumed as part of the
            // ten draw.
            item.ChangeAmount(-(int)item.Amount);
            UIMod.Ins.Back(true);
            DrawCardDialog.Ins.TenDraw();
        }
    }
}
