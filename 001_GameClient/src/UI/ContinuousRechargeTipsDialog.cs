/*
 * Explains why a recharge step can't be claimed yet and links to the offer that unlocks it: the
 * month card when Show gets true, the first charge otherwise. The flag travels as the first
 * overlay argument and chooses the sprites, the text and which jump button is visible. Jumping
 * returns to the main dialog group and opens the chosen offer; closing only goes back.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class ContinuousRechargeTipsDialog : UIBehaviour
    {
        public Transform Root;
        public Image Black;
        
        public Sprite[] spFront;
        public Sprite[] spBack;
        public Image imgFront;
        public Image imgBack;
        public Text txtDes;
        public GameObject goBtnFirst;
        public GameObject goBtnMonth;

        private bool isShowMonthCard = false;
        
        public static void Show(bool isShowMonthCard)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/ContinuousRecharge/ContinuousRechargeTipsDialog",isShowMonthCard);

        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Root, Black);
            // args[0] must be a bool. Index 0 of the sprite arrays is used for the month card and
            // index 1 for the first charge.
            isShowMonthCard = (bool)args[0];
            goBtnFirst.SetActive(!isShowMonthCard);
            goBtnMonth.SetActive(isShowMonthCard);
            if (isShowMonthCard)
            {
                imgFront.sprite = spFront[0];
                imgBack.sprite = spBack[0];
                txtDes.text = LocalizedUtil.T("ContinuousRechargeDialog_MonthlyCard");
            }
            else
            {
                imgFront.sprite = spFront[1];
                imgBack.sprite = spBack[1];
                txtDes.text = LocalizedUtil.T("ContinuousRechargeDialog_FirstCharge");
            }
        }

        public void OnBtnJump()
        {
            UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
            if (isShowMonthCard)
            {
                MonthCardDialog.Show(true);
            }
            else
            {
                HotUpdateUIManager.ShowUIDialog("FirstChargeDialog");
            }

            // Releases the dialog queue, as ContinuousRechargeDialog.OnBtnClose does, because this
            // path leaves without going through that method.
            GameClient.Client.Ins.DialogQueue.TryDequeue();
        }

        public void ClickOnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
            });
        }
    }
}
