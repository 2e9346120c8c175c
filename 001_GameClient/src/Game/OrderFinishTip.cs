/*
 * A clickable tip for one finished order. Init stores the owning MainCharacter and slot index, and
 * a click forwards that index to EatOrder.
 */
using UnityEngine;


namespace Game
{
    public class OrderFinishTip : MonoBehaviour
    {
        public int index;
        public MainCharacter mainCharacter;
        public Animator anim_OrderFinish;

        public SpriteRenderer img_OrderIcon;

        public void Init(MainCharacter character, int Index)
        {
            mainCharacter = character;
            index = Index;
        }

        public void OnBtnEatOrderClick()
        {
            mainCharacter.EatOrder(index);
        }
    }
}
