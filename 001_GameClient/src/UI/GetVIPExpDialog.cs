/*
 * Reward popup for VIP experience gained. It plays a sound and popup effect and may offer an extra
 * ad button instead of tap-to-continue. On closing it pops itself, runs the caller's callback,
 * passes the icon position and amount to the VIP module, and asks it to check for a level-up
 * dialog.
 */
using DG.Tweening;
using FX;
using GameClient;
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class GetVIPExpDialog : SingleUiBehaviour<GetVIPExpDialog>
    {
        public Action cb;

        public Image mask;
        public Transform main;
        public Text amountText;
        public Transform expIconTr;
        public Button clickMaskBtn;

        [Header("额外按钮")]
        public GameObject extraObj;
        public Text extraText;
        public GameObject continueText;

        private int amount;
        private bool touchEnable = false;
        VIPGetExpExtraData extraData;

        public static void Show(int amount, Action cb = null, VIPGetExpExtraData _extraData = null)
        {
            // While an instance is open, a second request is dropped rather than stacked.
            if (Ins)
            {
                return;
            }

            UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/VIP/GetVIPExpDialog" }, amount, cb, _extraData);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Land2BuildFinish);

            amount = (int)args[0];
            cb = (Action)args[1];
            extraData = (VIPGetExpExtraData)args[2];
            SetData();
            EffectManager.Ins.PopupDialogShow(main, mask);
        }

        private void SetData()
        {
            amountText.text = "X" + amount.ToString();
            extraObj.SetActive(extraData!=null);
            extraText.text = extraData?.btnString;
            continueText.SetActive(extraData==null);
            // With extra data, the mask button is disabled and the continue hint is hidden, so
            // only the extra button leads on. Without extra data, tapping the mask closes the
            // dialog.
            clickMaskBtn.interactable = extraData==null;
            // OnClick ignores taps until 0.2 s after the data is set.
            Utility.Ins.Delay(() =>
            {
                touchEnable = true;
            }, 0.2f);
        }

        public void OnClick()
        {
            if (!touchEnable) return;
            // Cleared before closing so that repeated taps trigger Close only once.
            touchEnable = false;
            Close();
        }

        public void OnClickAd()
        {
            // After the video, Close is handed to GetMoreDailyExp as its callback. onDone runs
            // right after that call returns.
            Utility.Ads_ShowVideo(() =>
            {
                Client.Ins.VIP.GetMoreDailyExp(Close);
                extraData?.onDone?.Invoke();
            });
        }

        /// <summary>
        /// Order: pop the overlay, run cb, send the icon position and amount to the VIP module,
        /// then check for the level-up dialog.
        /// </summary>
        private void Close()
        {
            UIMod<ModMenu>.Ins.Back(true);
            cb?.Invoke();
            Client.Ins.VIP.ExpDoBackForward(expIconTr.transform.position, amount);
            Client.Ins.VIP.CheckShowLvlUpDialog();
        }
    }
}
