/*
 * Runs the drop-down menu that opens from the home screen's menu button. OnEnable hides the menu,
 * subscribes to the hide-tips and red-point events, and picks what the button does by player
 * level. OnDisable undoes those subscriptions and clears the button's listeners. Each menu entry
 * closes the menu before it opens its own dialog.
 */
namespace UI
{
    using System;
    using UnityEngine;
    using GameClient;
    using Game;
    using NaughtyAttributes;
    using UnityEngine.UI;
    public class HomeMenuPanel : MonoBehaviour
    {
        public GameObject MenuPanel;
        public Button MenuBtn;
        [ReorderableList]
        public GameObject[] AnnounceRed;
        /// <summary>
        /// Time of the last menu toggle. OnHideTips leaves the menu open when a hide event comes
        /// within 0.1 s of it.
        /// </summary>
        DateTime lastClickTime;

        void OnEnable()
        {
            MenuPanel.SetActive(false);
            HomeModel.EventHideTips.Register(OnHideTips);
            FeatureManualModule.EventOnRefreshRedPoint.Register(OnRefreshAnnounceRedPoint);
            lastClickTime = DateTime.Now;
            // At level 5 or higher the button toggles the menu; below that it goes straight to the
            // settings handler. A listener is added on every enable, and OnDisable removes them
            // all so they do not pile up.
            if (Client.Ins.Experience.NowLevel >=5)
            { 
                MenuBtn.onClick.AddListener(OnClieckMenu);
            }
            else
            {
                MenuBtn.onClick.AddListener( HomeMainBoard.Ins.OnBtnSettingClick);
            }
        }
        void OnDisable()
        {
            HomeModel.EventHideTips.Remove(OnHideTips);
            FeatureManualModule.EventOnRefreshRedPoint.Remove(OnRefreshAnnounceRedPoint);
            MenuBtn.onClick.RemoveAllListeners();
        }
        void OnHideTips(ClientEvent eve = null, params object[] args)
        {
            if (MenuPanel.activeSelf)
            {
                // For example, a hide event 0.05 s after a click is ignored, while one 0.2 s after
                // closes the menu.
                if ((DateTime.Now - lastClickTime).TotalSeconds > 0.1)
                {
                    MenuPanel.SetActive(false);
                }
            }
        }

        void OnRefreshAnnounceRedPoint(ClientEvent clientEvent = null, object[] args = null)
        {
            // Any positive count turns on every red mark, and zero turns them all off. The marks
            // only change when the event fires.
            bool enable = Client.Ins.FeatureManual.TotalRedPointCount > 0;
            foreach (var red in AnnounceRed)
            {
                red.SetActive(enable);
            }
        }

        public void OnClieckMenu()
        {
            MenuPanel.SetActive(!MenuPanel.activeSelf);
            lastClickTime = DateTime.Now;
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
            HotUpdateUIManager.ShowUIDialog("AnnounceDialog", 0, false);
        }
        
    }
}
