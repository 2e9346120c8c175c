/*
 * Plays a looping arrow animation with DOTween and stops it on request. PlayAni shows the arrow,
 * moves it from one anchored position to another while squashing it, and repeats. StopAni hides
 * the arrow and kills the sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{
    public RectTransform trans;

    private Sequence sequence;

    public void PlayAni(Vector2 from, Vector2 to)
    {
        gameObject.SetActive(true);
        trans.anchoredPosition = from;
        // Kills the previous sequence before a new one is built, so two looping sequences never
        // drive the same RectTransform at once.
        sequence.Kill();


        sequence = DOTween.Sequence();
        // Each pass is a 0.5 s linear move with a squash to Y 0.8, then 0.2 s more to X 1.1 and Y
        // 0.7. Yoyo with -1 loops plays forward and back forever, so only Kill ends it.
        sequence.Append(trans
                .DOAnchorPos(to, 0.5f)
                .SetEase(Ease.Linear))
            .Join(trans.DOScale(new Vector3(1, 0.8f, 1), 0.5f))
            .SetEase(Ease.Linear)
            .Append(trans.DOScale(new Vector3(1.1f, 0.7f, 1), 0.2f).SetEase(Ease.Linear))
            .SetLoops(-1, LoopType.Yoyo)
            .SetAutoKill(true);
    }

    public void StopAni()
    {
        gameObject.SetActive(false);
        sequence.Kill();
    }
}
