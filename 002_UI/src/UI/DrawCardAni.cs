/*
 * Chooses the startup Spine animations of the closed and the opened box: IsSingle true selects the
 * names ending in 1, false those ending in 2. The property is write-only and keeps no value of its
 * own.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

namespace UI
{
    public class DrawCardAni : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic CloseBox;
        [SerializeField] private SkeletonGraphic OpenBox;
        public bool IsSingle
        {
            set
            {
                if (value)
                {
                    CloseBox.startingAnimation = "closeStandby1";
                    OpenBox.startingAnimation = "open1";
                }
                else
                {
                    CloseBox.startingAnimation = "closeStandby2";
                    OpenBox.startingAnimation = "open2";
                }
            }
        }
    }
}
