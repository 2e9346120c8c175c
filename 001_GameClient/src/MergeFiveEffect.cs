/*
 * On each enable, resets to zero scale and opaque white, then plays a sequence: grow to 0.6 over
 * 0.3s, settle to 0.5 over 0.2s, fade over 1s.
 */
using DG.Tweening;
using UnityEngine;

public class MergeFiveEffect : MonoBehaviour
{
    Sequence animQuence;

    void Start()
    {

    }

    private void OnEnable()
    {
        transform.localScale = Vector3.zero;
        transform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

        animQuence = DOTween.Sequence();

        animQuence.Append(transform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.3f)).
                Append(transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.2f)).
                 Append(transform.GetComponent<SpriteRenderer>().DOFade(0, 1));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
