/*
 * An eat bubble whose PlayAnim fires the Eat trigger on its animator; MainCharacter plays it
 * during an eat.
 */
using UnityEngine;


namespace Game
{
    public class OrderEatBubble : CommonBubble
    {
        public Animator anim_OrderBubble;

        public void PlayAnim()
        {
            anim_OrderBubble.SetTrigger("Eat");
        }
    }
}
