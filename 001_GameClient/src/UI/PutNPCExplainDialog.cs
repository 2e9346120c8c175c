/*
 * Shows a modal explanation overlay over a dimmed background. Show passes the optional callback
 * through ModMenu.Overlay, and OnUIShow reads it back from args[0], stops SmoothFollow movement,
 * plays the open animation and the dialog sound. Both buttons call CloseAnim, which animates out,
 * goes back in the menu and then runs the callbacks; OnUIClose lets SmoothFollow move again.
 */
using DG.Tweening;
using GameClient;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PutNPCExplainDialog : XUI.UIBehaviour
    {
        public static void Show(System.Action action =null)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/PutNPCExplainDialog" }, new object[] { action });
        }
        public Image BlackBG;
        public CanvasGroup content;

        /// <summary>
        /// Set by the first CloseAnim so later clicks are ignored until ShowAnim clears it.
        /// </summary>
        private bool isClosed = false;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            action = (System.Action)args[0];
            ShowAnim();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }

        #region 动画

        private Sequence anim_Fade;

        public void ShowAnim()
        {
            isClosed = false;
            // Starts fully hidden; the scale steps 1.14, 0.92, 1.04 and 1 overshoot and settle
            // over 0.6 seconds while the content fades in and the background dims to 0.6 alpha
            // over 0.4 seconds.
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f));
            anim_Fade.Append(content.transform.DOScale(0.92f, 0.12f));
            anim_Fade.Append(content.transform.DOScale(1.04f, 0.1f));
            anim_Fade.Append(content.transform.DOScale(1f, 0.08f));

            anim_Fade.Insert(0, content.DOFade(1, 0.4f));
            anim_Fade.Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }

        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Stops the open animation first so a close during the pop-in does not fight it.
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f));
            anim_Fade.Append(content.transform.DOScale(0f, 0.4f));
            anim_Fade.Insert(0.15f, content.DOFade(0, 0.4f));
            anim_Fade.Insert(0.15f, BlackBG.DOFade(0, 0.4f));

            // Runs only after the 0.55-second close: menu back, then cb, then the callback given
            // to Show, then the close sound.
            anim_Fade.OnComplete(() =>
            {
                XUI.UIMod<ModMenu>.Ins.Back(true);
                cb?.Invoke();
                action?.Invoke();
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            });

        }

        #endregion

        #region 按钮

        private System.Action action;

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        public void OnBtnOKClick()
        {
            CloseAnim();
        }

        #endregion
    }
}
