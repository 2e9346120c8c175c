/*
 * Shows a fast-mode progress bar: RefreshInfo shows the tip and writes the value into the bar's
 * "_Progress" shader property.
 */
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class FastHPTips : SingletonTips
    {
        public SpriteRenderer HPBar;

        public void RefreshInfo(float value)
        {
            Show();
            SetMatInfo(value);
        }

        private void SetMatInfo(float value)
        {
            // A property block sets the value on this renderer without a material instance.
            // Reading the current block first keeps any other overrides.
            MaterialPropertyBlock matBlock = new MaterialPropertyBlock();
            HPBar.GetPropertyBlock(matBlock);
            matBlock.SetFloat("_Progress", value);
            HPBar.SetPropertyBlock(matBlock);
        }

        public override void Despawn()
        {
            base.Despawn();
        }
    }
}
