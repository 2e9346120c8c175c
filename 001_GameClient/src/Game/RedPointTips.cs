/*
 * Shows a red-dot tip at a given sorting order. If the tip is already active, the running tween is
 * killed and the scale is reset to one instead of calling Show again.
 */
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class RedPointTips : SingletonTips
    {
        public void RefreshInfo(int order)
        {
            RefreshSortOrder(order);
            if(transform.gameObject.activeSelf)
            {
                tween?.Kill();
                transform.localScale = Vector3.one;
            }
            else
            {
                Show();
            }
        }

        public override void Despawn()
        {
            base.Despawn();
        }
    }
}
