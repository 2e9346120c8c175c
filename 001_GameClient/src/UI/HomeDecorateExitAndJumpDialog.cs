/*
 * A popup for leaving home-decoration mode, shown with a flag for unsaved changes and a target
 * decoration position. The flag decides which of two content blocks is visible. Discarding, saving
 * or jumping each return to the home main board, leave decorate state, pan the camera to the
 * target position's unlock button, play its arrow animation and recheck the board's dialog queue.
 * Discard and save run that step only inside HomeManager's completion callback. Jump runs it at
 * once, without touching the changes.
 */
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeDecorateExitAndJumpDialog : UIBehaviour
    {
        public Image BlackBG;
        public CanvasGroup content;
        bool isClosed;
        /// <summary>
        /// Holds the running show or close sequence, so CloseAnim can kill the one still playing.
        /// </summary>
        Sequence anim_Fade;

        public GameObject Obj_NoChange;
        public GameObject Obj_HaveChange;

        bool haveChange;
        DecoratePos curDecoratePos;

        public static void Show(bool haveChange, DecoratePos curDecoratePos)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeDecorateExitAndJumpDialog" }, haveChange, curDecoratePos);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            haveChange = (bool)args[0];
            curDecoratePos = (DecoratePos)args[1];

            Obj_NoChange.SetActive(!haveChange);
            Obj_HaveChange.SetActive(haveChange);

            ShowAnim();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        /// <summary>
        /// Pops the panel from zero with an overshoot, 1.14 then 0.92, 1.04 and 1 over 0.6s in all.
        /// Over the first 0.4s the content fades in and the backdrop darkens to 0.6 alpha.
        /// </summary>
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
        /// isClosed makes repeat taps do nothing while the close is playing.
        /// </summary>
        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            // Kill(false) stops the show tween where it is, so the close starts from the current
            // scale instead of jumping to the end.
            anim_Fade.Kill(false);
            anim_Fade = DOTween.Sequence();
            // Grows to 1.1 in 0.15s, then shrinks to 0 over 0.4s while both fades start at 0.15s.
            // Back(true) runs only when the sequence completes.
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
            Singleton<HomeManager>.Ins.GiveUpChange(() =>
            {
                // Dropping the temporary home data comes after HomeManager has reverted the scene.
                Client.Ins.Home.GiveUpTemp();
                UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
                Singleton<HomeManager>.Ins.ExitDecorateState();
                Singleton<CameraManager>.Ins.MoveToTargetPos(curDecoratePos.obj_BtnUnlock.transform.position, 0.5f, 0.5f);
                curDecoratePos.ArrowAnim();
                XUI.SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
            });
        }

        public void OnBtnSaveClick()
        {
            Singleton<HomeManager>.Ins.SaveRoomsChange(() =>
            {
                // The save task is checked before navigating away, while the decorate board still
                // exists.
                XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.CheckSaveTask();

                UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
                Singleton<HomeManager>.Ins.ExitDecorateState();
                Singleton<CameraManager>.Ins.MoveToTargetPos(curDecoratePos.obj_BtnUnlock.transform.position, 0.5f, 0.5f);
                curDecoratePos.ArrowAnim();
                XUI.SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
            });
        }

        /// <summary>
        /// Leaves without saving or discarding, and does not play the close animation.
        /// </summary>
        public void OnBtnJumpClick()
        {
            UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
            Singleton<HomeManager>.Ins.ExitDecorateState();
            Singleton<CameraManager>.Ins.MoveToTargetPos(curDecoratePos.obj_BtnUnlock.transform.position, 0.5f, 0.5f);
            curDecoratePos.ArrowAnim();
            XUI.SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
        }
        #endregion
    }
}
