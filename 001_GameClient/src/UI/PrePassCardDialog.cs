/*
 * Popup introducing a pass-card type with a live countdown. Show passes the GoldenTicketType, and
 * OnUIShow uses it to pick localized title and description keys. Update redraws MainDialog's
 * remaining time every frame and closes the dialog once that time reaches zero. Camera following
 * through SmoothFollow is disabled while open and re-enabled in OnUIClose.
 */
using System;
using GameClient;
using Game;
using FX;
using XUI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PrePassCardDialog : SingleUiBehaviour<PrePassCardDialog>
    {
        public Image Black; //背景图片
        public Transform Root; //弹窗根节点
        public Text Text_Time;
        public Text Text_Title;
        public Text Text_Specify;

        private GoldenTicketType PassCardType;

        /// <summary>
        /// Guards the timeout close so it runs once, even though Update keeps running during the
        /// close animation.
        /// </summary>
        private bool isClose = false;

        // ========== 界面流转方法 ========== //
        public static void Show(GoldenTicketType passCardType)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PrePassCardDialog", passCardType);
        }

        public override void OnUIShow(params object[] args)
        {
            // Camera movement is blocked here and restored in OnUIClose.
            Game.SmoothFollow.Ins.IsCanMove = false;
            base.OnUIShow(args);

            EffectManager.Ins.PopupDialogShow(Root, Black);
            PassCardType = (GoldenTicketType)args[0];
            RenovateViewInfo();
        }

        private void RenovateViewInfo()
        {
            // Types other than Box, Merge and Order leave both texts as they were.
            if (PassCardType == GoldenTicketType.Box)
            {

                Text_Title.text = LocalizedUtil.T("Pass_Box_Title");
                Text_Specify.text =  LocalizedUtil.T("PassCard_Complete_Specify");
            }
            else if (PassCardType == GoldenTicketType.Merge)
            {
                Text_Title.text = LocalizedUtil.T("Pass_Merge_Title");
                Text_Specify.text =  LocalizedUtil.T("PassCard_Complete_Specify_Merge");
            }
            else if (PassCardType == GoldenTicketType.Order)
            {
                Text_Title.text = LocalizedUtil.T("Pass_Order_Title");
                Text_Specify.text =  LocalizedUtil.T("PassCard_Complete_Specify_Order");
            }
        }
        
        public void OnClickClose()
        {
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
            });
        }

        public void Update()
        {
            Text_Time.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(MainDialog.Ins.RemainTime);
            // Example: at RemainTime 0 the first frame sets isClose and starts closing; later
            // frames skip the call.
            if (MainDialog.Ins.RemainTime <= 0 && !isClose)
            {
                isClose = true;
                OnClickClose();
            }
        }

        public override void OnUIClose()
        {
            Game.SmoothFollow.Ins.IsCanMove = true;
            base.OnUIClose();
        }
    }
}
