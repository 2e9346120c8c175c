/*
 * Shows a text toast that fades in, holds and fades out over two seconds. Its prefab is spawned on
 * first use, and showing it hides the boxed tip so the two kinds never overlap.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// 黑条框提示
/// </summary>
public class CommonTip : Singleton<CommonTip>
{
    public CanvasGroup CanvasGroup;
    public Text Content;

    public Font defaultFont;
    public Font font;

    Sequence se;
    public static void Show(string text, bool isDefaultFont = false)
    {
        // With no instance yet, the prefab is spawned so that Ins can be used on the next line.
        if (Ins == null)
        {
            XUI.UIMod<ModTip>.Ins.Spawn("UI/CommonTip");
        }
        Ins.OnShow(text, isDefaultFont);
        CommonTip_Box.Hide();
    }

    public static void Hide()
    {
        if (Ins != null)
        {
            Ins.OnHide();
        }
    }

    private void OnShow(string text, bool isDefaultFont)
    {
        gameObject.SetActive(true);
        Content.text = "   " + text + "   ";
        CanvasGroup.alpha = 0;
        Content.font = isDefaultFont ? defaultFont : font;
        // Killing the previous sequence restarts the timing when a new tip arrives while one is
        // still visible.
        se?.Kill();
        // From the 2 s total: 0.2 s fade in, 1.2 s hold, 0.6 s fade out.
        float duration = 2f;
        se = DOTween.Sequence();
        se.Append(CanvasGroup.DOFade(1, duration * 0.1f))
            .AppendInterval(duration * 0.6f)
            .Append(CanvasGroup.DOFade(0, duration * 0.3f))
            .AppendCallback(() =>
            {
                gameObject.SetActive(false);
            });
    }

    public void OnHide()
    {
        se?.Kill();
        gameObject.SetActive(false);
    }
}
