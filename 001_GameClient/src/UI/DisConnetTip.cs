/*
 * Shows the disconnect tip if it is hidden and draws its icon one sorting order above the given
 * value.
 */
using DG.Tweening;
using UnityEngine;

namespace UI
{
    public class DisConnetTip : SingletonTips
    {
        public SpriteRenderer Icon;

        public void RenovateViewInfo(int sortOrder)
        {
            if(gameObject.activeSelf == false)
                Show();
            Icon.sortingOrder = sortOrder + 1;
        }
    }
}
