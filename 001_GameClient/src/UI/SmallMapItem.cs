/*
 * One cell of the small collection map. Init sets the icon at native size, shows the hammer or
 * hand corner mark, grays a locked icon and toggles the left arrow. SetArrowAndQuestionState then
 * picks the lit or gray arrow and shows or hides the question mark.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
namespace UI
{
    public class SmallMapItem : MonoBehaviour
    {
        public GameObject BG;

        public GameObject BGYellow;

        public Image imgItem;

        public GameObject objLeftArrow;

        public GameObject objArrowLight;

        public GameObject objArrowGray;

        public GameObject obj_Question;

        public GameObject obj_Hammer;

        public GameObject obj_Hand;

        public Material grayMaterial;

        /// <summary>
        /// Kept after Init so the board can light the next cell's arrow from this cell's unlock
        /// state.
        /// </summary>
        public bool isUnlock;

        public void Init(Sprite ItemSprite, bool isUnlock, SpriteMapMarkType conner, bool haveArrow)
        {
            imgItem.sprite = ItemSprite;
            imgItem.SetNativeSize();
            // At most one corner mark shows, and any other SpriteMapMarkType hides both.
            obj_Hammer.SetActive(conner == SpriteMapMarkType.Hammer);
            obj_Hand.SetActive(conner == SpriteMapMarkType.Hand);

            this.isUnlock = isUnlock;
            // Only a locked item has its material swapped; an unlocked one keeps whatever material
            // the image already has.
            if(!isUnlock)
            {
                imgItem.material = grayMaterial;
            }
            objLeftArrow.SetActive(haveArrow);
        }

        public void SetArrowAndQuestionState(bool isArrowLight, bool hasQuestion)
        {
            objArrowLight.SetActive(isArrowLight);
            objArrowGray.SetActive(!isArrowLight);
            obj_Question.SetActive(hasQuestion);
        }
    }
}
