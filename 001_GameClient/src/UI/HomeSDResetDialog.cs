/*
 * Overlay dialog confirming a room reset. It uses the same bounce-in and shrink-out animations and
 * dialog sounds as the exit dialog. Close and cancel just animate out and pop the menu. Confirm
 * first resets the room through HomeStarDesignManager, then refreshes HomeStarDecorateBoard, then
 * animates out.
 */
using UnityEngine;
using XUI;
using DG.Tweening;
using GameClient;
using Game;

namespace UI
{
    public class HomeSDResetDialog : UIBehaviour
    {
        public UnityEngine.UI.Image BlackBG;
        public CanvasGroup content;

        private bool isClosed;

        private Sequence anim_Fade;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/HomeStarDesign/HomeSDResetDialog"});
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            ShowAnim();

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        public void ShowAnim()
        {
            // Cleared on every show so the guard in CloseAnim only blocks repeat closes within one
            // showing.
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            anim_Fade = DOTween.Sequence(); //弹性
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                    .Append(content.transform.DOScale(0.92f, 0.12f))
                    .Append(content.transform.DOScale(1.04f, 0.1f))
                    .Append(content.transform.DOScale(1f, 0.08f))
                    .Insert(0, content.DOFade(1f, 0.4f)).Insert(0, BlackBG.DOFade(0.6f, 0.40f));
        }

        public void CloseAnim(System.Action cb = null)
        {
            // Prevents a double click from running a second close tween and a second menu pop.
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            // Kills the possibly still running show tween without completing it, so the two
            // sequences never fight over scale and alpha.
            anim_Fade.Kill(false);

            anim_Fade = DOTween.Sequence(); //弹性
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                     .Append(content.transform.DOScale(0f, 0.4f))
                     .Insert(0.15f, content.DOFade(0f, 0.4f)).Insert(0.15f, BlackBG.DOFade(0f, 0.40f))
                .OnComplete(() => {
                    UIMod<ModMenu>.Ins.Back();
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }
        public void OnBtnCancelClick()
        {
            CloseAnim();
        }
        public void OnBtnConfirmClick()
        {
            // The room data is reset before the board UI is refreshed, and only then does the
            // dialog close.
            HomeStarDesignManager.Ins.ResetRoom();
            HomeStarDecorateBoard.Ins.ResetUI();
            CloseAnim();
        }
    }
}
