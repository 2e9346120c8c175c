/*
 * Shows an explanation dialog with the same bounce-in and shrink-out tweens as the upgrade dialog.
 * It keeps the Action passed to Show and runs it after the dialog has been popped on close. One
 * frame after showing, each text tab's scroll view is enabled only if its text is taller than
 * NotScrollMaxSize.
 */
using DG.Tweening; using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeUpgradeExplainDialog : UIBehaviour
    {
        /// <summary>
        /// Height limit for a text tab: 200 or less disables its scroll view, and anything above
        /// enables it.
        /// </summary>
        public static readonly float NotScrollMaxSize = 200;
        public Image BlackBG;
        public CanvasGroup content;
        private bool isClosed;
        private Sequence anim_Fade;

        /// <summary> 文字页签 </summary>
        public RectTransform[] txtRectTransforms;
        /// <summary> 文字区域滚动视频 </summary>
        public ScrollRect[] scrolls;

        /// <summary>
        /// Taken from args[0] in OnUIShow and invoked after cb when the close animation completes.
        /// </summary>
        private Action action;
        public static void Show(Action action = null)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeUpgradeExplainDialog" }, new object[] { action });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            action = (Action)args[0];
            ShowAnim();

            StartCoroutine(SetTextScroll());
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        private IEnumerator SetTextScroll()
        {
            // Waits one frame so the text heights are read after that frame's layout.
            yield return 0;
            //文字区域滚动视频控制
            for (int i = 0; i < txtRectTransforms.Length; i++)
            {
                // scrolls is indexed in parallel with txtRectTransforms, so it needs at least as
                // many entries.
                if (txtRectTransforms[i].rect.height <= NotScrollMaxSize)
                {
                    scrolls[i].enabled = (false);
                }
                else
                {
                    scrolls[i].enabled = (true);
                }
            }
        }

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;
            // Unlike the upgrade dialog, this open sequence has no completion callback.
            anim_Fade = DOTween.Sequence()
                .Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0f, content.DOFade(1, 0.4f))
                .Insert(0f, BlackBG.DOFade(0.6f, 0.4f));
        }
        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            isClosed = true;
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence()
                .Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    // On completion the order is: pop the dialog, run cb, run the action stored
                    // from Show, then play the close sound.
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                    action?.Invoke();
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                });
        }
        public void OnBtnCloseClick()
        {
            CloseAnim();
        }
    }
}
