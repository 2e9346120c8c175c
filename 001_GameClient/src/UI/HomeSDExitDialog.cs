/*
 * Overlay dialog about leaving star design. On show it records whether a call-for-ideas manager
 * exists, plays a bounce-in animation and the dialog sound. Close and cancel play a shrink-out
 * animation and then pop the menu. Confirm instead returns through the menu stack and loads the
 * home scene. If the load succeeds, it reopens either the star design main dialog or the
 * call-for-ideas map, depending on the recorded flag.
 */
using UnityEngine;
using XUI;
using DG.Tweening;
using GameClient;
using Game;

namespace UI
{
    public class HomeSDExitDialog : UIBehaviour
    {
        public UnityEngine.UI.Image BlackBG;
        public CanvasGroup content;

        private bool isClosed;
        private bool isStarDesign = true;

        private Sequence anim_Fade;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/HomeStarDesign/HomeSDExitDialog"});
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // True only when no HomeCallForIdeasManager instance exists; the confirm callback
            // reads it to choose which board to reopen.
            isStarDesign = HomeCallForIdeasManager.Ins == null;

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
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            // Scale goes 0, 1.14, 0.92, 1.04, 1 over 0.3+0.12+0.1+0.08 = 0.6 s. The panel fades in
            // and the backdrop fades to 0.6 alpha, both from time 0 over 0.4 s.
            anim_Fade = DOTween.Sequence(); //弹性
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                    .Append(content.transform.DOScale(0.92f, 0.12f))
                    .Append(content.transform.DOScale(1.04f, 0.1f))
                    .Append(content.transform.DOScale(1f, 0.08f))
                    .Insert(0, content.DOFade(1f, 0.4f)).Insert(0, BlackBG.DOFade(0.6f, 0.40f));
        }

        public void CloseAnim(System.Action cb = null)
        {
            // isClosed stops repeated clicks from starting a second close, which would pop the
            // menu twice.
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            // Stops the show tween in place without jumping to its end, so the close tween starts
            // from the current scale.
            anim_Fade.Kill(false);

            anim_Fade = DOTween.Sequence(); //弹性
            // The panel swells to 1.1 in 0.15 s, then shrinks to 0 in 0.4 s. Both fades start at
            // 0.15 s and last 0.4 s, so everything ends at 0.55 s.
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                     .Append(content.transform.DOScale(0f, 0.4f))
                     .Insert(0.15f, content.DOFade(0f, 0.4f)).Insert(0.15f, BlackBG.DOFade(0f, 0.40f))
                .OnComplete(() => {
                    // The menu is popped before the optional callback runs.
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
            // Confirm skips the close animation and leaves through the menu stack before the
            // loading dialog appears.
            UIMod<ModMenu>.Ins.BackTo();
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, (isSuccess) =>
            {
                // Nothing reopens if the load failed or the home board instance is missing.
                if (isSuccess && HomeMainBoard.Ins)
                {
                    if (isStarDesign)
                    {
                        HomeMainBoard.Ins.OpenHomeStarDesignMainDialog(false);
                    }
                    else
                    {
                        HomeCallForIdeasMapBoard.Show();
                    }
                }
            });
        }
    }
}
