/*
 * A confirmation popup for leaving home-decoration mode, offering to discard or save the room
 * changes. Its show and close animations match the other decoration popups: a bouncy scale-in with
 * a fade, and a guarded scale-out that pops the UI stack on completion. Discard and save both end
 * by returning to the home main board, leaving decorate state and rechecking the board's dialog
 * queue.
 */
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeDecorateExitDialog : UIBehaviour
    {
        public Image BlackBG;
        public CanvasGroup content;
        bool isClosed;
        Sequence anim_Fade;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeDecorateExitDialog" });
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
            isClosed = false;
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
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }

        /// <summary>
        /// isClosed blocks a second close. Kill(false) drops the running show tween before the
        /// close sequence starts, and Back(true) waits for the sequence to finish.
        /// </summary>
        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            anim_Fade.Kill(false);
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
             .Append(content.transform.DOScale(0f, 0.4f))
             .Insert(0.15f, content.DOFade(0, 0.4f))
             .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
             .OnComplete(() =>
             {
                 UIMod<ModMenu>.Ins.Back(true);
                 cb?.Invoke();
             });
        }

        #region BtnClick
        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        public void OnBtnGiveUpClick()
        {
            // The navigation runs only in HomeManager's completion callback, after the scene has
            // been reverted. The temporary data is then discarded.
            Singleton<HomeManager>.Ins.GiveUpChange(() =>
            {
                Client.Ins.Home.GiveUpTemp();
                UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
                Singleton<HomeManager>.Ins.ExitDecorateState();
                XUI.SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
            });
        }

        public void OnBtnSaveClick()
        {
            Singleton<HomeManager>.Ins.SaveRoomsChange(() =>
            {
                // Runs before BackTo so the save task is evaluated while the decoration board is
                // still around.
                XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.CheckSaveTask();

                UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
                Singleton<HomeManager>.Ins.ExitDecorateState();
                XUI.SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
            });
        }
        #endregion
    }
}
