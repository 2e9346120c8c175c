/*
 * Drives the top menu button: its red badges and a drop-down panel whose size depends on player
 * level. On enable it hides the panel, refreshes the badges and subscribes to mail, feature manual
 * and hide-tips events, and on disable it removes those same handlers. Every menu action closes
 * the panel before opening its dialog. The hide-tips event ignores hides that arrive within 0.1
 * seconds of a menu toggle.
 */
using GameClient;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class TopPanel : MonoBehaviour
    {
        public GameObject MenuRed;
        public GameObject MenuPanel;
        public GameObject ManualBtn;
        public GameObject MailRed;
        public GameObject AnnounceRed;
        void OnEnable()
        {
            MenuPanel.SetActive(false);
            OnEvent();
            // Each Register here has a matching Remove in OnDisable, so a disabled panel gets no
            // events.
            MailModule.MailRedEvent.Register(OnEvent);
            MergeForestGameModule.EventHideTips.Register(OnHideTips);
            FeatureManualModule.EventOnRefreshRedPoint.Register(OnRefreshAnnounceRedPoint);
            // Starting the timer at enable time means a hide event right after enabling is also
            // ignored.
            lastClickTime = System.DateTime.Now;
        }

        void OnDisable()
        {
            MailModule.MailRedEvent.Remove(OnEvent);
            MergeForestGameModule.EventHideTips.Remove(OnHideTips);
            FeatureManualModule.EventOnRefreshRedPoint.Remove(OnRefreshAnnounceRedPoint);
        }

        void OnEvent(GameClient.ClientEvent eve = null, params object[] args)
        {
            var isMenuPointOpen = GameClient.Client.Ins.Mail.IsPoint;
            // The feature manual only lights the menu badge once it is unlocked and has at least
            // one red point.
            var openFeatureOverview = GameClient.Client.Ins.FeatureManual.TotalRedPointCount > 0 && GameClient.Client.Ins.FeatureManual.iSUnlock;
            MenuRed.SetActive(isMenuPointOpen || openFeatureOverview); 
            // AnnounceRed is not changed here; OnRefreshAnnounceRedPoint handles it.
            MailRed.SetActive(isMenuPointOpen);
        }
        System.DateTime lastClickTime;
        void OnHideTips(GameClient.ClientEvent eve = null, params object[] args)
        {
            if (this.MenuPanel.activeSelf)
            {
                double sec = (System.DateTime.Now - lastClickTime).TotalSeconds;
                // Hides only if more than 0.1 s have passed since the last toggle, so a hide event
                // caused by the same tap does not close a menu it has just opened.
                if (sec > 0.1)
                {
                    this.MenuPanel.SetActive(false);
                }
            }
        }

        void OnRefreshAnnounceRedPoint(GameClient.ClientEvent clientEvent = null, object[] args = null)
        {
            var openFeatureOverview = GameClient.Client.Ins.FeatureManual.TotalRedPointCount > 0 && GameClient.Client.Ins.FeatureManual.iSUnlock;
            var isMenuPointOpen = GameClient.Client.Ins.Mail.IsPoint;
            MenuRed.SetActive(isMenuPointOpen || openFeatureOverview);
            AnnounceRed.SetActive(openFeatureOverview);
        }

        public void OnClieckMenu()
        {
            MenuPanel.SetActive(!MenuPanel.activeSelf);
            lastClickTime = System.DateTime.Now;
            // Layout is only set when the panel opens, never when it closes.
            if (MenuPanel.activeSelf)
            {
                var rectTransform = MenuPanel.GetComponent<RectTransform>();
                // From level 5 up the panel is 413 high at y -210 so the manual button fits; below
                // that it is 280 high at -140 with the button hidden.
                if (GameClient.Client.Ins.Experience.NowLevel >= 5)
                {
                    rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, -210);
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 413);

                    ManualBtn.SetActive(true);
                }
                else
                {
                    ManualBtn.SetActive(false);
                    rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, -140);
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 280);
                }
            }
           
        }

        public void OnClickSetting()
        {
            MenuPanel.SetActive(false);
            SettingDialog.Show();
        }

        public void OnClickMail()
        {
            MenuPanel.SetActive(false);
            MailDialog.Show();
        }

       

        

        public void OnClickIntroduction()
        {
            MenuPanel.SetActive(false);
            // Opens AnnounceDialog with 1 only when there are no announce red points but there are
            // preview red points; every other case, including both at zero, passes 0.
            if(GameClient.Client.Ins.FeatureManual.AnnounceRedPointCount <= 0 && GameClient.Client.Ins.FeatureManual.PreviewRedPointCount > 0)
            {
                HotUpdateUIManager.ShowUIDialog("AnnounceDialog",new object[] { 1,false});
            }
            else
            {
                HotUpdateUIManager.ShowUIDialog("AnnounceDialog", new object[] { 0, false });
            }
        }

        
    }
}
