/*
 * Shows the world tree pre-heat countdown with a preview of its rewards. RefreshTime runs once
 * from InitialViewInfo and then every frame from Update. Each run writes the remaining time into
 * TxtLeftTime and closes the dialog by itself when the countdown leaves its window.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;

namespace UI
{
    public class TheTreeOfWorldPreviewDialog : SingleUiBehaviour<TheTreeOfWorldPreviewDialog>
    {
        public Transform Main;
        public Image Black;
        public GameObject PreviewRewardsItem;
        public Transform Content;
        public Text TxtLeftTime;
        /// <summary>
        /// Guards the automatic close in RefreshTime so that it is requested only once.
        /// </summary>
        bool isCloseing;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldPreviewDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            InitialViewInfo();
        }

        void Update()
        {
            RefreshTime();
        }

        void RefreshTime()
        {
            var timeLeft = Client.Ins.WorldTree.TimeLeftToPreHeatEnd;
            if (timeLeft < 0)
                timeLeft = 0;
            // The window is more than 0 and at most 86400 seconds, which is one day; a value of 0
            // or anything longer starts the close. The label is still written on that frame and on
            // the frames after it.
            if (timeLeft>86400||timeLeft<=0)
            {
                if (isCloseing) return;
                isCloseing = true;
                ClickOnClose();
            }
            var sLeft = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(timeLeft,true);
            TxtLeftTime.text = LocalizedUtil.T("DiamondShopDialog_TxtStartTimer", sLeft);
        }
        
        private void InitialViewInfo()
        {
            RefreshTime();
            var rewards = Client.Ins.WorldTree.GetWorldTreeReward();
            for (int i = 0; i < rewards.Count; i++)
            {
                var itemID = rewards[i];
                var itemObj = Instantiate(PreviewRewardsItem, Content).GetComponent<PreviewRewardsItem>();
                itemObj.RefreshViewInfo(itemID);
            }
        }

        public void ClickOnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                // Guide22 is advanced only while guiding at big step 21, and this happens before
                // the dialog queue moves on.
                if (Client.Ins.Guide.IsGuiding&&Client.Ins.Guide.NowGuidingBigStep == 21)
                {
                    Client.Ins.Guide.Guide22.UpStep();
                    Client.Ins.Guide.Guide22.CheckGuide();
                }
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
