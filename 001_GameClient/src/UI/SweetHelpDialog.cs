/*
 * Hosts the sweet-activity help dialog. A toggle group switches it between the gift, friend and
 * record panels, and the dialog forwards gift and refresh calls to those panels. On show it
 * records how many whole days remain in the activity. Update then polls the remaining time every
 * frame and, once the day count drops or the time runs out, clears the gifts and goes back. The
 * tab with argument "3" also advances the Guide26 tutorial before it opens the gift panel.
 */
using System;
using DG.Tweening.Core.Easing;
using GameClient;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SweetHelpDialog : SingleUiBehaviour<SweetHelpDialog>
    {
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay("UI/Activity/InventionActivity/SweetHelpDialog");
        }


        public Toggle TogHelp;
        public SweetGiftPanel GiftPanel;
        public SweetFriendPanel FriendPanel;
        public SweetRecordPanel RecordPanel;
        public GameObject ObjGiftTag;
        public GameObject ObjContent;
        public GameObject ObjSave;

        private int startDay;
        private float t;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            TogHelp.isOn = true;
            // Whole days left when the dialog opens; for example, 183600 s remaining is 2 days 3
            // hours, so startDay is 2.
            TimeSpan date  = new TimeSpan(0,0, (int)Client.Ins.SweetInvention.RemainTime);
            startDay = date.Days;
            
            // Guide 25 is checked and the friend panel is built here only while Guide26 is neither
            // waiting nor finished; otherwise the panel is built by the tab callback.
            if (!Client.Ins.Guide.Guide26.IsStayGuide() && !Client.Ins.Guide.Guide26.IsGuideEnd())
            {
                Client.Ins.Guide.JudgeIsGuiding(25);
                FriendPanel.InitUI();
            }
            
            
        }

        private void Update()
        {
            CheckServerTomorrow();
        }
        
        /// <summary>
        /// 轮询判断是否跨天
        /// </summary>
        private void CheckServerTomorrow()   
        {
            long time = Client.Ins.SweetInvention.RemainTime;
            TimeSpan date  = new TimeSpan(0,0,(int)time);
            // With startDay 2, this fires once the remaining time drops below 172800 s (Days
            // becomes 1) or reaches zero. It is checked every frame, since Update calls it.
            if (date.Days < startDay || time <= 0)    
            {
                OnTomorrow();
            }
        }
        
        /// <summary>
        /// 跨天后清除数据并关闭界面
        /// </summary>
        private void OnTomorrow()
        {
            GiftPanel.ClearGift();
            
            //回到初始界面或者关闭
            UIMod<ModMenu>.Ins.Back();
        }
        


        /// <summary>
        /// 切换界面转至特定的子界面
        /// </summary>
        public void OnTabBtnClick(bool isOn, string arg)
        {
            // Toggles also report the tab being switched off; only the tab turning on opens a
            // panel.
            if (!isOn)
                return;

            switch (arg)
            {
                case "1":
                    FriendPanel.InitUI();
                    break;
                case "2":
                    RecordPanel.InitUI();
                    break;


                case "3":
                    Client.Ins.Guide.Guide26.NextGuide();
                    GiftPanel.InitUI();
                    break;
            }
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back();
            // Unlike CloseDialog, the close button also fires the friend send-state refresh event
            // after going back.
            InventionModule.RefreshFriendSendStateEvent?.Trigger();
        }

        public void CloseDialog()
        {
            UIMod<ModMenu>.Ins.Back();
        }

        public void RemoveGiftAtIndex(int index, SweetGiftInfo info)
        {
            GiftPanel.RemoveGiftAtIndex(index, info);
        }

        public void AddGiftItem(SweetItemData data)
        {
            GiftPanel.AddGiftItem(data);
        }
        public void RefreshRecordUI()
        {
            RecordPanel.RefreshUI();
        }

        public void RefreshHelpUI()
        {
            FriendPanel.OnRefreshBagUI();
        }
    }
}
