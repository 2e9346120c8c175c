/*
 * Renders one row of the mail list from a mail index. It sets the selected background and the
 * gift, red-dot, new and read markers from that mail's state, and tapping the row asks the mail
 * module to read it.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Layout = Com.TheFallenGames.OSA.Core.Layout;
using BaseItemViewsHolder = Com.TheFallenGames.OSA.Core.BaseItemViewsHolder;

namespace UI
{
    public class ItemMail : SimpleCellView
    {
        public GameObject BgOn;
        public GameObject BgOff;
        public GameObject ObjLift;
        public GameObject Red;
        public GameObject ObjTxtRead;
        public GameObject ObjImgRead;
        public GameObject ObjNew;     //未读图片
        public Text TextTitle;
        public Text TextSource;
        public Text TextTime;

        private MailInfo _data;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            // The scroller passes an int index into Client.Ins.Mail, not a MailInfo.
            _data = Client.Ins.Mail[(int) data];
            InitUI();
        }

        private void InitUI()
        {
            var OpenMid = Client.Ins.Mail.SelectedMid;
            // Exactly one of BgOn and BgOff shows, depending on whether this mail is the module's
            // SelectedMid.
            BgOn.SetActive(_data.ID == OpenMid);
            BgOff.SetActive(_data.ID != OpenMid);
            ObjLift.SetActive(_data.HaveGift && !_data.IsReward);
            Red.SetActive(_data.IsRed);
            ObjNew.SetActive(_data.State == EMailState.Unread);
            // Read mails show the text marker until rewarded and the image marker after; unread
            // mails show ObjNew instead.
            ObjTxtRead.SetActive(_data.State == EMailState.Readed && !_data.IsReward);
            ObjImgRead.SetActive(_data.State == EMailState.Readed && _data.IsReward);
            TextTitle.text = _data.Title;
            TextSource.text = "Source:" + _data.Name;
            TextTime.text = _data.SendTime;
        }

        public void OnClickSelf()
        {
            if (_data != null)
            {
                Client.Ins.Mail.ReadMail(_data.ID);
            }
        }
    }
}
