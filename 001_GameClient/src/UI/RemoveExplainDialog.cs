/*
 * Explanation popup with its own DOTween animations instead of the shared popup effect. OnUIShow
 * blocks camera movement, plays a bounce-in and the open sound. Both buttons call CloseAnim, which
 * ignores repeat calls and, once its shrink animation ends, goes back, runs the optional callback,
 * dequeues the next dialog and plays the close sound.
 */
using System;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class RemoveExplainDialog : UIBehaviour
    {
        public Image BlackBG;
        public CanvasGroup content;
        
        bool isClosed = false;
        /// <summary>
        /// Holds the running show or close sequence, so CloseAnim can kill the show sequence before
        /// starting its own.
        /// </summary>
        Sequence anim_Fade;
        
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay("UI/RemoveExplainDialog");
        }
        
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            SmoothFollow.Ins.IsCanMove = false;
            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();
        }
        
        public override void OnUIClose()
        {
            base.OnUIClose();
            SmoothFollow.Ins.IsCanMove = true;
        }
        
        public void ShowAnim()
        {
            // Cleared on each show so a reopened dialog can close again.
            isClosed = false;
            
            // Starting state is invisible and zero-sized with a clear backdrop.
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            
            anim_Fade = DOTween.Sequence();
            // Scale timeline: 1.14 at 0.3s, 0.92 at 0.42s, 1.04 at 0.52s and 1 at 0.6s. Meanwhile,
            // from time 0, the content fades in over 0.4s and the backdrop fades to 0.6 alpha.
            anim_Fade
                .Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                ;
        }

        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            
            isClosed = true;
            
            // Killing the show sequence stops both sequences tweening the same targets at once.
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            // The content swells to 1.1 by 0.15s, then shrinks to zero by 0.55s, while content and
            // backdrop fade out from 0.15s to 0.55s.
            anim_Fade
                .Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    UIMod<ModMenu>.Ins.Back();
                    cb?.Invoke();
                    Client.Ins.DialogQueue.TryDequeue();
                    AudioManager.Ins.CloseDialogAudioClip();
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        public void OnBtnOKClick()
        {
            CloseAnim();
        }
    }
}
