/*
 * Base bubble that scales in and out with DOTween: Init pops from zero to 1.3 over 0.3s and
 * settles at 1 over 0.1s, while Despawn shrinks to zero over 0.3s and then deactivates. isOpen
 * stops either animation from replaying, and isAnimMoving stops a second Despawn from cutting the
 * shrink short.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

namespace Game
{
    public class CommonBubble : MonoBehaviour
    {
        Sequence tween;
        bool isOpen;
        bool isAnimMoving;

        public virtual void Init()
        {
            gameObject.SetActive(true);
            if (isOpen)
            {
                return;
            }
            isOpen = true;
            // Killing the running sequence stops a pending shrink, so its OnComplete does not
            // deactivate the reopened bubble.
            tween?.Kill();
            transform.localScale = Vector3.zero;
            tween = DOTween.Sequence();
            tween.Append(transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f))
                .Append(transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f));
        }

        public virtual void Despawn()
        {
            if (!isOpen)
            {
                if(!isAnimMoving)
                {
                    gameObject.SetActive(false);
                }                
                return;
            }
            isOpen = false;
            tween?.Kill();
            tween = DOTween.Sequence();
            isAnimMoving = true;
            
            tween.Append(transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f)).OnComplete(() =>
            {                
                gameObject.SetActive(false);
                isAnimMoving = false;
            });
        }
    }
}
