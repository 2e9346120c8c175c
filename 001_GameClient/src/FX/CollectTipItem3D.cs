using System;
using DG.Tweening;
using GameClient;
using TMPro;
using UnityEngine;

namespace FX
{
    /// <summary>
    /// World-space "+amount" tip with the icon of what was collected; EffectManager fades it in
    /// and out while it rises.
    /// </summary>
    public class CollectTipItem3D : MonoBehaviour
    {
        public SpriteRenderer icon;
        public TextMeshPro txtAmount;

        /// <summary>
        /// What the tip shows: the kind collected, and for coins whether they were collected
        /// (rather than gained).
        /// </summary>
        public CollectType collectType;
        public bool isCollectCoin;

        private float _alpha = 1f;
        private Tween _fade;

        /// <summary>
        /// A null sprite hides the icon (the world tree's growth tips have none).
        /// </summary>
        public void BindData(CollectType collectType, Sprite sprite, string amount, bool isCollectCoin)
        {
            this.collectType = collectType;
            this.isCollectCoin = isCollectCoin;
            if (icon != null)
            {
                icon.sprite = sprite;
                icon.gameObject.SetActive(sprite != null);
            }
            if (txtAmount != null)
            {
                txtAmount.text = "+" + amount;
            }
        }

        /// <summary>
        /// Fades icon and text to alpha over duration, then calls onComplete. A new fade replaces
        /// the running one; a duration of 0 or less applies at once.
        /// </summary>
        public void DOFade(float alpha, float duration, Action onComplete)
        {
            _fade?.Kill();
            _fade = null;
            if (duration <= 0f)
            {
                SetAlpha(alpha);
                onComplete?.Invoke();
                return;
            }
            _fade = DOTween.To(() => _alpha, SetAlpha, alpha, duration).OnComplete(() =>
            {
                _fade = null;
                onComplete?.Invoke();
            });
        }

        private void SetAlpha(float alpha)
        {
            _alpha = alpha;
            if (icon != null)
            {
                var c = icon.color;
                c.a = alpha;
                icon.color = c;
            }
            if (txtAmount != null)
            {
                var c = txtAmount.color;
                c.a = alpha;
                txtAmount.color = c;
            }
        }
    }
}
