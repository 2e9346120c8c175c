/*
 * A confirmation popup that spends energy to unlock one home decoration position. Show takes the
 * position id and a callback that runs when the open animation finishes. OK spends the position's
 * UnlockStrength, asks the home model to unlock it, refreshes the scene object, and closes the
 * popup. On close it pops the UI stack, takes the next queued dialog and, during the first guide
 * step, advances the guide. isClosed and isUnlocking together keep repeat taps from spending or
 * closing twice.
 */
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeDecoratePosUnlockDialog : SingleUiBehaviour<HomeDecoratePosUnlockDialog>
    {
        /// <summary>
        /// Public so other code can change it; while false, all three button handlers return at
        /// once.
        /// </summary>
        public bool CanClickBtns = true;
        public GameObject btnSure;
        public Image BlackBG;
        public CanvasGroup content;
        bool isClosed;
        bool isUnlocking;
        Sequence anim_Fade;

        int DecoratePosID = 0;

        public Text txtExplain;

        static UIGroup uiGroup;
        public static void Show(int DecorateID, System.Action callBack)
        {
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeDecoratePosUnlockDialog" }, DecorateID, callBack);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            DecoratePosID = (int)args[0];

            // During the first guide step the popup starts with its buttons locked.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                CanClickBtns = false;
            }

            ShowAnim((System.Action)args[1]);

            var data = Client.Ins.Home.GetDecoratePosData(DecoratePosID);
            txtExplain.text = string.Format(LocalizedUtil.T("UI_HOMEDECORATEPOSUNLOCKDIALOG_ONUISHOW"), data.UnlockStrength);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        /// <summary>
        /// callBack runs when the open animation completes, not when the popup is created.
        /// </summary>
        public void ShowAnim(System.Action callBack)
        {
            isClosed = false;
            isUnlocking = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;

            anim_Fade = DOTween.Sequence();
            anim_Fade
                .Append(content.transform.DOScale(1.14f, 0.30f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.10f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                .OnComplete(() =>
                {
                    callBack?.Invoke();
                });
        }

        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            // Stops the opening tween without completing it, so its completion callback is not
            // fired by the kill.
            anim_Fade.Kill(false);
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(()=> 
                {
                    // Order matters: pop this popup, start the next queued dialog, advance the
                    // guide, then run the caller's callback.
                    UIMod<ModMenu>.Ins.Back(true);
                    Client.Ins.DialogQueue.TryDequeue();

                    NextGuiding();

                    cb?.Invoke(); 
                });
        }

        #region 按钮回调函数
        public void OnBtnCloseClick()
        {
            if (!CanClickBtns)
            {
                return;
            }
            CloseAnim();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        public void OnBtnCancelClick()
        {
            if (!CanClickBtns)
            {
                return;
            }
            CloseAnim();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        public void OnBtnOKClick()
        {
            if (!CanClickBtns)
            {
                return;
            }
            // Once closing or unlocking has started, OK does nothing.
            if (isClosed || isUnlocking)
            {
                Debug.Log("重复点击确定");
                return;
            }

            var data = Client.Ins.Home.GetDecoratePosData(DecoratePosID);
            var DecorateObject = Singleton<HomeManager>.Ins.GetDecoratePos(DecoratePosID);
            // SpendEnergy returns false when the energy is not spent; nothing happens here in that
            // case, and the popup stays open.
            if (Client.Ins.Player.SpendEnergy(data.UnlockStrength))
            {
                // Set before the request, so taps while the unlock is pending are ignored.
                isUnlocking = true;
                Client.Ins.Home.UnlockDecoratePos(DecoratePosID, () =>
                {
                    DecorateObject.RefreshImage();
                    DecorateObject.RefreshBtn();
                    Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Clean);

                    //处理蛋糕及cake按钮的显示与隐藏
                    if (DecoratePosID == 1801004)
                    {
                        // For this position the cake count is reset to its maximum and the cake
                        // and friend entry are rebuilt.
                        Client.Ins.Home.Vo.curCakeNum = Client.Ins.Home.GetMaxCakeNum();
                        Singleton<HomeManager>.Ins.cake.Init(false);
                        XUI.SingleUiBehaviour<HomeMainBoard>.Ins.RefreshFriendActive();
                    }

                    HideGuideDialogs();

                    CloseAnim(() =>
                    {
                        // The level/exp refresh event fires only after the close has finished and
                        // the guide has advanced.
                        HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                    });
                });
            }            
        }

        void HideGuideDialogs()
        {
            // Guide tips are only cleared during the first guide step, and each is checked for
            // existence first.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }
                if (Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
            }
        }

        void NextGuiding()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                // Moves the first guide one step on, then re-evaluates it.
                Client.Ins.Guide.Guide1.UpStep(1);
                Client.Ins.Guide.Guide1.CheckGuide();
            }
        }
        #endregion
    }
}
