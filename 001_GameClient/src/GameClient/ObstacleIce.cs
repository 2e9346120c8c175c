/*
 * Ice obstacle that shows bubble tip 20 after the base click handling.
 */
using UnityEngine;
using Spine;

namespace GameClient
{
    public class ObstacleIce : ObstacleBase
    {
        public override void OnClick()
        {
            base.OnClick();
            BubbleTipDialog.Show(20);
        }
    }
}
