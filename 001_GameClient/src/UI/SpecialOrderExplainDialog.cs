/*
 * Explanation popup for special orders. It uses the same pop-in and shrink-out animation as the
 * order handbook but sets up no content. It derives from UIBehaviour, not SingleUiBehaviour, so it
 * has no static Ins. Map movement is frozen while it is shown, and both the OK and close buttons
 * run the guarded CloseAnim.
 */
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SpecialOrderExplainDialog : UIBehaviour
    {
        /// <summary>
        /// 现有黑色遮蔽图
        /// </summary>
        public Image BlackBG;
        /// <summary>
        /// 内容显示部分
        /// </summary>
        public CanvasGroup content;
        private bool isClosed;//是否被关闭
        /// <summary>
        /// 动画
        /// </summary>
        private Sequence anim_Fade;//淡出动画

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SpecialOrderExplainDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;//禁止地图移动

            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();//弹窗音效
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;//允许地图移动
        }

        //显示动画
        public void ShowAnim()
        {
            // Resets the close guard and starts from zero scale and alpha, so every opening plays
            // the full bounce.
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f,0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1 ,0.08f)).Insert(0, content.DOFade(1, 0.4f)).Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }

        //关闭动画
        public void CloseAnim(System.Action cb = null)
        {
            // A second tap while closing is only logged, so Back and the callback run once.
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Stops the open sequence where it is, so a close during the pop-in shrinks from the
            // current scale.
            anim_Fade.Kill(false);
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() => {
                    // Back runs first, then the optional callback, then the close sound.
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                    AudioManager.Ins.CloseDialogAudioClip();//弹窗音效
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        /// <summary>
        /// Does the same as the close button; no extra action is tied to OK.
        /// </summary>
        public void OnBtnOKClick()
        {
            CloseAnim();

        }
    }
}
