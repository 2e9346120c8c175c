/*
 * Shows the current PellatiaAdInfo from Client.Ins.Ads in an overlay with its image and QR code,
 * lets the player claim its reward once, and reports the outcome through onReward. Show does
 * nothing when no ad info is set. The back button appears three seconds after opening, and closing
 * the overlay tells Ads to close the ad.
 */
using System;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using XTable;

namespace UI
{
    public class PellatiaAdDialog : UIBehaviour
    {
        public RawImage img;
        public RawImage QRCode;
        public Button btnBack;
        public GameObject goInstall;
        public GameObject goView;


        PellatiaAdInfo info;
        Action<bool> onReward;

        public static void Show(Action<bool> onReward)
        {
            if (Client.Ins.Ads.PellatiaAdInfo != null)
            {
                XUI.UIMod<ModMenu>.Ins.Overlay(new[] { "UI/AlphaBGBlock", "UI/PellatiaAdDialog" }, onReward);
            }
        }

        public void OnUIShowArgs(Action<bool> _reward)
        {
            onReward = _reward;

            info = Client.Ins.Ads.PellatiaAdInfo;
            // The textures are assigned only when the async load completes. Until then both images
            // keep whatever they showed before.
            info.LoadADTextureAysnc(()=> {
                img.texture = info.ADTexture;
                QRCode.texture = info.QRCodeTexture;
            });
            goInstall.SetActive(info.ADType == PellatiaAdType.Install);
            goView.SetActive(info.ADType == PellatiaAdType.View);


            btnBack.gameObject.SetActive(false);
            // Invoke looks the method up by name, so renaming ShowBackBtn leaves the button
            // hidden.
            Invoke("ShowBackBtn", 3f);
        }


        public override void OnUIClose()
        {
            base.OnUIClose();
            Client.Ins.Ads.ClosePellatiaAd();
        }

        public void GetReward()
        {
            // A reward already taken only shows a message. A successful claim closes the overlay
            // before onReward runs, while a failed claim still reaches onReward but leaves the
            // dialog open.
            if (info.IsRewarded)
            {
                CommonTip.Show("奖励已经领取过啦", false);
                return;
            }
            info.GetReward((ret) => {
                if (ret)
                {
                    XUI.UIMod<ModMenu>.Ins.Back(true);
                }
                onReward?.Invoke(ret);
            });
        }

        void ShowBackBtn()
        {
            btnBack.gameObject.SetActive(true);
        }

        public void OnCloseClick()
        {
            XUI.UIMod<ModMenu>.Ins.Back(true);
        }
    }
}
