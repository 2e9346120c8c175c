/*
 * Bubble whose background and arrow can switch between a normal sprite pair and a red one.
 * SetTipColor chooses the pair. Disabling the object resets it to normal, so a red tip does not
 * carry over to the next showing.
 */
using UnityEngine;
using NaughtyAttributes;

namespace Game
{
    public class RewardBubble : CommonBubble
    {
        [Header("红色背景")]
        public SpriteRenderer ImgBG;
        public SpriteRenderer ImgArrow;
        public Sprite spriteBG;
        public Sprite spriteArrow;
        public Sprite spriteBGRed;
        public Sprite spriteArrowRed;

        public void SetTipColor(bool isRed)
        {
            if(isRed)
            {
                ImgBG.sprite = spriteBGRed;
                ImgArrow.sprite = spriteArrowRed;
            }
            else
            {
                ImgBG.sprite = spriteBG;
                ImgArrow.sprite = spriteArrow;
            }
        }

        void OnDisable()
        {
            SetTipColor(false);
        }
    }
}
