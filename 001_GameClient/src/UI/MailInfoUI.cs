/*
 * Fills a detail panel for the mail selected in Client.Ins.Mail and drives its claim and delete
 * buttons. InitData looks up the selected id and hides the panel when nothing is found. Otherwise,
 * InitUI writes the texts, resizes the description area and switches the buttons. Links in the
 * content are forwarded to the native view while the component is enabled.
 */
using DG.Tweening;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{  
    public class MailInfoUI :MonoBehaviour
    {
        public Text TxtTitle;
        public Text TxtSource;
        public Text TxtTime;
        public HyperlinkText TxtDes;
        public SimpleScroller RewardScroll;
        public ScrollRect DesScroll;
        public GameObject BtnDelete;
        public GameObject BtnReceive;

        /// <summary>
        /// MinHeight is the description height used when a reward list is shown; MaxHeight is used
        /// when there is none.
        /// </summary>
        public float MinHeight;
        public float MaxHeight; 
    
        private MailInfo _data;
        private RectTransform _desRect;
    
        private void Awake()
        {
            _desRect = DesScroll.GetComponent<RectTransform>();
        }
    
        private void OnEnable()
        {
            // Paired with the removal in OnDisable, so each enable leaves exactly one listener
            // attached.
            TxtDes.onHrefClick.AddListener(OnHrefClick);
        }

        private void OnDisable()
        {
            TxtDes.onHrefClick.RemoveListener(OnHrefClick);;
        }

        private void OnHrefClick(string url)
        {
            Debug.Log("Panda go to url is "+url);
            Client.Ins.Native.OpenNativeView(url);
        }

        public void InitData()
        {
            int mid = Client.Ins.Mail.SelectedMid;
            _data = Client.Ins.Mail[mid];

            gameObject.SetActive(_data!=null);
            if (_data == null)
            {
                return;
            }
            InitUI();
        }

        private void InitUI()
        {
            TxtTitle.text = _data.Title;
            TxtDes.text = _data.Content;
            TxtSource.text = "Source:" + _data.Name;
            // An empty ValidTime shows only the send time; otherwise, both times are joined by "
            // -- ".
            TxtTime.text = _data.ValidTime == "" ? _data.SendTime : _data.SendTime + " -- " + _data.ValidTime;
            // A zero-duration tween snaps the description back to its origin for each mail.
            DesScroll.content.DOLocalMove(Vector3.zero, 0);
            RewardScroll.gameObject.SetActive(_data.HaveGift);
            if (_data.HaveGift)
            {
                _desRect.sizeDelta = new Vector2(_desRect.sizeDelta.x, MinHeight);
                RewardScroll.SetDatas(_data.RewardInfos);
            }
            else
            {
                _desRect.sizeDelta = new Vector2(_desRect.sizeDelta.x, MaxHeight);
            }
            // Receive is shown until the reward is claimed, and Delete after that, so exactly one
            // of the two is active.
            BtnReceive.SetActive(!_data.IsReward);
            BtnDelete.SetActive(_data.IsReward);
        }

        public void OnBtnDelete()
        { 
            if (_data != null)
                Client.Ins.Mail.DeleteOneMail(_data.ID);
        }

        public void OnBtnReceive()
        {
            // Only a mail that has a gift not yet taken can be claimed. On success, the flag is
            // set locally, the reward list is redrawn and the buttons are swapped.
            if (_data != null && _data.HaveGift && !_data.IsReward)
            {
                Client.Ins.Mail.ReceiveOneMail(_data.ID, (ret =>
                {
                    // A refused claim leaves the mail unclaimed.
                    if (!ret)
                    {
                        return;
                    }
                    _data.IsReward = true;
               
                    RewardScroll.Refresh(false);
                    BtnReceive.SetActive(!_data.IsReward);
                    BtnDelete.SetActive(_data.IsReward);
                }));
            }
        }
    }
}
