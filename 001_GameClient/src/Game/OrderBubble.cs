/*
 * A character's order bubble that exposes its animator, icon, red tip and arrow, and toggles the
 * hourglass through the HaveHourglass animator bool.
 */
using UnityEngine;


namespace Game
{
    public class OrderBubble : CommonBubble
    {
        public Animator anim_OrderBubble;
        public SpriteRenderer img_OrderIcon;
        public GameObject obj_RedTip;

        public GameObject arrowDown;//箭头

        public void SetHourglassState(bool isOpen)
        {
            anim_OrderBubble.SetBool("HaveHourglass", isOpen);
        }

    }
}
