/*
 * Shows one reward icon with its count, choosing the sprite by reward ID.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class RankItemSmall : MonoBehaviour
    {
        public Image itemImage;
        public Sprite type1Image;
        public Sprite type2Image;
        public Text count;

        public Vector2 IconMaxSize = new Vector2(50f, 50f);

        public void BindData(int rewardID, int rewardCount)
        {
            // IDs 1 and 2 use the preset sprites and keep their current size. Any other ID loads
            // its sprite by ID and resizes the image to fit within IconMaxSize.
            switch (rewardID)
            {
                case 1:
                    itemImage.sprite = type1Image;
                    break;
                case 2:
                    itemImage.sprite = type2Image;
                    break;
                default:
                    itemImage.sprite = Singleton<Utility>.Ins.GetSpriteByID(rewardID);
                    itemImage.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(itemImage.sprite, IconMaxSize);
                    break;
            }
            // The count is prefixed with X; for example, 5 becomes "X5".
            count.text = "X" + rewardCount.ToString();
        }
    }
}
