/*
 * Overlay that shows a URL as a black-on-white QR code. Show passes the URL as an overlay argument
 * to OnUIShowArgs, which renders it into imgQRCode.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using XPlugin.QR;

namespace UI
{
    public class QRCodeDialog : UIBehaviour
    {
        public const string ITEM_NAME = "UI/QRCodeDialog";

        public RawImage imgQRCode;

        public static void Show(string URL)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay(new[] { "UI/AlphaBg", ITEM_NAME }, URL);
        }

        public void OnUIShowArgs(string url)
        {
            SetData(url);
        }

        public void SetData(string URL)
        {
            imgQRCode.texture = QRGenerator.EncodeString(URL, Color.black, Color.white);
        }
    }
}
