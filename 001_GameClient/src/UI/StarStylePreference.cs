/*
 * Draws a style preference: the style sprite plus a row of stars, where the first star entries use
 * the positive or negative sprite and the rest are gray. For example, star 3 with 5 stars gives
 * three colored and two gray.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StarStylePreference : MonoBehaviour
    {
        //风格偏好
        public Image ImgStyle;
        public Image[] Stars;

        public Sprite sprite_Positive;  //星星图片 好评
        public Sprite sprite_Negative;  //星星图片 差评
        public Sprite sprite_Gray;      //灰色星星图片

        public void Init(int styleIndex, int star, bool isPositive)
        {
            ImgStyle.sprite = HomeStarDecorateBoard.Ins.SpriteStyle[styleIndex];
            for(int i=0; i<Stars.Length; i++)
            {
                if (i < star)
                    Stars[i].sprite = isPositive ? sprite_Positive : sprite_Negative;
                else
                    Stars[i].sprite = sprite_Gray;
            }
        }
    }
}
