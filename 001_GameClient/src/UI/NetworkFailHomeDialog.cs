/*
 * Network-failure dialog shown during the guide that offers to retry or to return to the main
 * island. Show opens it only while guiding at big step 20 and when no instance exists, passing a
 * retry callback that OnUIShow stores. Try again plays the close animation and runs the callback
 * after UIMod.Back. The other button loads the tile scene and, on success, ends Guide21.
 */
using System;
using DG.Tweening;
using Game;
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class NetworkFailHomeDialog : SingleUiBehaviour<NetworkFailHomeDialog>
    {
        public Image BlackBG;

        public CanvasGroup content;

        private bool isClosed;

        private Sequence anim_Fade;

        private Action retryFuction;

        public static void Show(Action tryFun)
        {
            // !Ins keeps a second copy from opening while one is already up.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20 && !Ins)
            {
                UIMod.Ins.Overlay("UI/NetworkFailHomeDialog", tryFun);
            }
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            retryFuction = (Action)args[0];
            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f));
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
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    UIMod.Ins.Back();
                    cb?.Invoke();
                    AudioManager.Ins.CloseDialogAudioClip();
                });
        }

        public void OnBtnBackToMainIslandClick()
        {
            UIMod.Ins.BackTo(null);
            LoadingDialog.OnShow();
            // On failure nothing inside the callback runs, so the guide flags and camera movement
            // are not changed here.
            LoadingDialog.Ins.StartLoad("TileScene", LoadingScene.TileScene, success =>
            {
                if (success)
                {
                    // Marks Guide21 ended, resumes the dialog queue, clears the guided item-move
                    // state and re-enables camera movement.
                    Client.Ins.Guide.Guide21.IsActive = false;
                    Client.Ins.Guide.Guide21.IsEnd = true;
                    Client.Ins.DialogQueue.TryDequeue();
                    GameManager.Ins.ClearItemMoveStateInGuide(true);
                    CameraManager.Ins.canMove = true;
                }
            }, 1, true);
        }

        public void OnBtnTryAgainClick()
        {
            // The stored retry callback runs only after the dialog has been popped.
            CloseAnim(retryFuction);
        }
    }
}
