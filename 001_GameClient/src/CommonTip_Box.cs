/*
 * Same two-second toast as the plain tip, but with one icon from Obj_Boxs shown above the text.
 * Showing it hides the plain tip so the two never overlap.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UI;
/// <summary>
/// 上有图标的黑条框提示
/// </summary>
public class CommonTip_Box : Singleton<CommonTip_Box>
{
    public CanvasGroup CanvasGroup;
    public Text Content;
    public GameObject[] Obj_Boxs;

    Sequence se;
    public static void Show(string text, int imageIndex)
    {
        if (Ins == null)
        {
            XUI.UIMod<ModTip>.Ins.Spawn("UI/CommonTip_Box");
        }
        Ins.OnShow(text, imageIndex);
        CommonTip.Hide();
    }

    public static void Hide()
    {
        if (Ins != null)
        {
            Ins.OnHide();
        }
    }

    private void OnShow(string text, int imageIndex)
    {
        gameObject.SetActive(true);
        Content.text = "   " + text + "   ";
        CanvasGroup.alpha = 0;
        // Only the box whose index equals imageIndex is enabled. An index outside the array leaves
        // every icon hidden.
        for (int i = 0; i < Obj_Boxs.Length; i++)
        {
            Obj_Boxs[i].SetActive(i == imageIndex);
        }
        se?.Kill();
        // 0.2 s fade in, 1.2 s hold and 0.6 s fade out. A new Show kills the running sequence and
        // restarts this timing.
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
