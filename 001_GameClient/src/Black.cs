/*
 * Full-screen fade overlay built on one canvas group. It fades to opaque and back again, running
 * callbacks at the dark midpoint and at the end, and keeps only one fade sequence alive at a time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Black : Singleton<Black>
{
    public CanvasGroup CanvasGroup;

    /// <summary>
    /// The running fade sequence. Each static call kills it first, so a fade interrupted by a newer
    /// call never runs its remaining callbacks.
    /// </summary>
    Sequence s;

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each half takes duration / 2. For example, 1 s gives 0.5 s to black, then onFadeOut, then
    /// 0.5 s back to clear, then deactivation and onFadeIn.
    /// </summary>
    public static void FadeOutIn(float duration, System.Action onFadeOut, System.Action onFadeIn = null)
    {
        Sequence s = Ins.s;
        s?.Kill();

        Ins.gameObject.SetActive(true);
        Ins.CanvasGroup.alpha = 0;
        Ins.s = DOTween.Sequence();
        Ins.s.Append(Ins.CanvasGroup.DOFade(1, duration / 2))
            .AppendCallback(() =>
            {
                onFadeOut?.Invoke();
            })
            .Append(Ins.CanvasGroup.DOFade(0, duration / 2))
            .AppendCallback(() =>
            {
                Ins.gameObject.SetActive(false);
                onFadeIn?.Invoke();
            });
    }

    public static void FadeIn(float duration = 0.5f, System.Action onFadeIn = null)
    {
        Sequence s = Ins.s;
        s?.Kill();

        Ins.gameObject.SetActive(true);
        Ins.CanvasGroup.alpha = 1;
        Ins.s = DOTween.Sequence();
        Ins.s.Append(Ins.CanvasGroup.DOFade(0, duration))
             .AppendCallback(() =>
             {
                 Ins.gameObject.SetActive(false);
                 onFadeIn?.Invoke();
             });
    }
}
