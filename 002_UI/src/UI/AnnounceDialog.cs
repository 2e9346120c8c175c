/*
 * Runs the announcement and feature manual dialog: five tabs, each paired by index with a content
 * object. It also keeps red points on the announce and preview tabs. Show passes a default tab
 * index and a preview flag, which OnUIShow reads from its args. OnUIShow registers for red point
 * refresh events and OnUIClose removes that handler, so the two must stay paired. Update keeps a
 * stray reward tip in bounds and shows the hide reward object only while that tip is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XUI;
using UnityEngine.UI;
using GameClient;
using System.Linq;
using TMPro;
using FX;
using DG.Tweening;

namespace UI
{
    public class AnnounceDialog : SingleUiBehaviour<AnnounceDialog>
    {
        public static void Show(int defaultIndex = 0, bool isPreview = false)
        {
            // The index and flag given here arrive in OnUIShow as args[0] and args[1], in that
            // order.
            UIMod<ModMenu>.Ins.OverlayHotFix(new string[] { "AnnounceDialog" }, (int) eLayer.Menu, defaultIndex, isPreview);
        }

        /// <summary>
        /// 主窗口的渐变显隐
        /// </summary>
        public Transform Main;
        public Image Mask;

        public IntroTabBtn[] AllTabBtn;
        public GameObject[] AllContent;

        public GameObject ObjAnnounceRedPoint;
        public GameObject ObjPreviewRedPoint;

        /// <summary>
        /// Static, so the last opened dialog's preview flag stays readable from anywhere after it
        /// closes.
        /// </summary>
        public static bool IsPreview;

        public GameObject objRewardTip;

        [SerializeField] private GameObject goHideReward;
        public bool ShowHideReward { set { goHideReward.SetActive(value); } }
        public event Action OnHideReward;

        private bool isClosing;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            int defaultIndex = (int)args[0];
            IsPreview = (bool) args[1];
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask, null);

            InitUI();
            // Tabs are cleared first, then the default tab button's onClick listeners run, so the
            // start tab opens just as if it were tapped.
            AllTabBtn[defaultIndex].BtnCtrl.onClick.Invoke();

            Client.Ins.FeatureManual.CheckPreviewUnlockState();
            OnRefreshRedPoint();
            FeatureManualModule.EventOnRefreshRedPoint.Register(OnRefreshRedPoint);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            FeatureManualModule.EventOnRefreshRedPoint.Remove(OnRefreshRedPoint);
        }

        private void InitUI()
        {
            CancelSelectAllTabBtn();
        }

        public void OnClickBtnClose()
        {
            // Guards against starting the close animation twice. The menu goes back only when that
            // animation completes.
            if(isClosing)
                return;

            isClosing = true;
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
            });
        }

        /// <summary>
        /// Each tab handler clears every tab, selects its own button, hides all content and shows
        /// the content at the same index (0 to 4), so both arrays need at least five entries.
        /// </summary>
        public void OnClickTabAnnounce()
        {
            CancelSelectAllTabBtn();
            AllTabBtn[0].Select();
            HideAllContent();
            AllContent[0].SetActive(true);
        }

        public void OnClickTabPreview()
        {
            CancelSelectAllTabBtn();
            AllTabBtn[1].Select();
            HideAllContent();
            AllContent[1].SetActive(true);
        }

        public void OnClickTabMain()
        {
            CancelSelectAllTabBtn();
            AllTabBtn[2].Select();
            HideAllContent();
            AllContent[2].SetActive(true);
        }

        public void OnClickTabHome()
        {
            CancelSelectAllTabBtn();
            AllTabBtn[3].Select();
            HideAllContent();
            AllContent[3].SetActive(true);
        }

        public void OnClickTabAdventure()
        {
            CancelSelectAllTabBtn();
            AllTabBtn[4].Select();
            HideAllContent();
            AllContent[4].SetActive(true);
        }

        private void OnRefreshRedPoint(ClientEvent clientEvent = null, object[] args = null)
        {
            // A red point shows only when its count in FeatureManual is above zero.
            ObjAnnounceRedPoint.SetActive(Client.Ins.FeatureManual.AnnounceRedPointCount > 0);
            ObjPreviewRedPoint.SetActive(Client.Ins.FeatureManual.PreviewRedPointCount > 0);
        }

        public void CancelSelectAllTabBtn()
        {
            foreach (var btn in AllTabBtn)
            {
                btn.CanCelSelect();
            }
        }

        void HideAllContent()
        {
            foreach (var content in AllContent)
            {
                content.SetActive(false);
            }
        }

        public void OnBtnHideReward()
        {
            OnHideReward?.Invoke();
        }

        private void Update()
        {
            // 领取奖励动画有可能没有销毁
            if(objRewardTip != null)
            {
                // The tip is hidden once it leaves the y range 74 to 81.
                if(objRewardTip.transform.position.y > 81 || objRewardTip.transform.position.y < 74)
                {
                    objRewardTip.SetActive(false);
                }
            }

            // The hide reward control follows the tip: active only while the tip exists and is
            // itself active.
            goHideReward.SetActive(objRewardTip != null && objRewardTip.activeSelf);
        }
    }
}
