/*
 * Mail popup that loads mail from the mail module, lists mail IDs in a scroller, and keeps the
 * detail panel and empty-state objects in step. OnUIShow starts the pop-in, requests mail data
 * asynchronously and subscribes to the module's count and info events; OnUIClose unsubscribes.
 * Count events rebuild the list and info events only redraw the rows. Both then re-sync the detail
 * panel.
 */
using System.Collections.Generic;
using FX;
using Game;
using GameClient;
using OSA;
using UnityEngine;
using XUI;

namespace UI
{
    public class MailDialog : UIBehaviour
    {
        public Transform Main;
        public UnityEngine.UI.Image Mask;
        public SimpleScroller MailScroll;
        public GameObject ObjOn;
        public GameObject ObjOff;
        public GameObject Unselete;
        public MailInfoUI MailUI;


        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/MailDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            // Starts in the empty state until the async request returns mail IDs.
            ObjOn.SetActive(false);
            ObjOff.SetActive(true);
            // Camera following is frozen in the tile scene while the dialog is open and released
            // in OnUIClose.
            if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            {
                SmoothFollow.Ins.IsCanMove = false;
            }
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            Client.Ins.Mail.GetMailInfo((ret) =>
            {
                if (ret)
                {
                    var mailIds = Client.Ins.Mail.GetMailIds();
                    ShowMailList(mailIds);
                }
            });
            RegisterEvent();
        }

        public override void OnUIClose()
        {
            RemoveEvent();
            if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            {
                SmoothFollow.Ins.IsCanMove = true;
            }
        }

        private void RegisterEvent()
        {
            MailModule.MailCountEvent.Register(OnEvent);
            MailModule.MailInfoEvent.Register(OnEvent);
        }

        private void RemoveEvent()
        {
            MailModule.MailCountEvent.Remove(OnEvent);
            MailModule.MailInfoEvent.Remove(OnEvent);
        }

        private void OnEvent(ClientEvent eve, params object[] args)
        {
            // A changed mail count needs a new ID list; an info change keeps the list and only
            // redraws its cells.
            if (eve == MailModule.MailCountEvent)
            {
                var mailIds = Client.Ins.Mail.GetMailIds();
                ShowMailList(mailIds);
            }
            else if (eve == MailModule.MailInfoEvent)
            {
                MailScroll.Refresh();
            }
            OnSelectMail();
        }

        private void ShowMailList(List<int> mailIds)
        {
            bool haveMail = mailIds.Count > 0;
            ObjOn.SetActive(haveMail);
            ObjOff.SetActive(!haveMail);
            if (haveMail)
            {
                MailScroll.SetDatas(mailIds);
            }
            OnSelectMail();
        }

        private void OnSelectMail()
        {
            // InitData runs first because Unselete is then shown from MailUI's active state.
            MailUI.InitData();
            Unselete.SetActive(!MailUI.gameObject.activeSelf);
        }

        public void OnClickClose()
        {
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                // Releases the client dialog queue so a queued dialog can follow.
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public void OnClickDeleteRead()
        {
            // Unlike OnClickReceive, nothing is refreshed here directly.
            Client.Ins.Mail.DeleteReadMail();
        }

        public void OnClickReceive()
        {
            Client.Ins.Mail.ReceiveAllMail((ret) =>
            {
                if (ret)
                {
                    MailScroll.Refresh();
                    OnSelectMail();
                }
            });
        }

    }
}
