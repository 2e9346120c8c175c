/*
 * Presents an ad-reward chest popup showing the first reward's amount. Watching a video marks
 * success and closes the popup, and closing always reports the outcome to the callback passed to
 * Show.
 */
using System;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using FX;
using XUI;

namespace UI
{
    public class SubAdTreasureDialog : SingleUiBehaviour<SubAdTreasureDialog>
    {
        public Transform main;
        public Image mask;
        public Text amountText;
        private Action<bool> onDone;
        private bool watchAdSuccess;
        private AdTreasureInfo info;

        /// <summary>
        /// adTreasureInfo: 广告宝箱信息
        /// action(bool isSuccess):广告观看后回调
        /// </summary>
        public static void Show(AdTreasureInfo info,Action<bool> action)
        {

            // Returns without opening if an instance is already up, so the callback from the
            // second call is never invoked.
            if(SingleUiBehaviour<SubAdTreasureDialog>.Ins)
                return;
            UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/SubAdTreasureDialog",info,action);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // The args order from Show is fixed: info first, callback second.
            info = (AdTreasureInfo)args[0];
            Singleton<EffectManager>.Ins.PopupDialogShow(main, mask);
            onDone = (Action<bool>)args[1];
            
            SetData();
        }

        void SetData()
        {
            amountText.text = info.reward[0].Item2.ToString();
        }
        
        public void OnClickWatch()
        {
            Utility.Ads_ShowVideo(() =>
            {
                watchAdSuccess = true;
                Close();
            });
        }

        public void Close()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                // watchAdSuccess is true only if the video completion callback ran; a close
                // without it reports false.
                onDone.Invoke(watchAdSuccess);
            });
        }

    }
}
