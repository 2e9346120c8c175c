/*
 * Shows one target preference: an icon, a row of positive or negative stars and a corner tag. Init
 * sets the data and clears the use count. ChangeUseNum and ResetUseNum then drive
 * RefreshCornerTag, which shows a tag only while the count is nonzero.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StarTargetPreference : MonoBehaviour
    {
        //目标偏向对应的信息
        public Image Icon;
        public GameObject ObjPositive;
        public GameObject ObjNegative;
        public Image[] Stars;

        public Sprite sprite_Positive;  //星星图片 好评
        public Sprite sprite_Negative;  //星星图片 差评

        public Vector2 IconMaxSize = new Vector2(73f, 64f);

        /********************************偏向指标数据*************************/
        public int ID;                  //偏向内容对应的表格ID
        private bool isPositive;        //是否为正面评价  

        private int useNum; //偏向表被使用的数量

        /********************************数据*************************/
        public void Init(int targetID, int star, bool isPositive)
        {
            ID = targetID;
            Icon.sprite = Client.Ins.Home.GetImageByUnknownID(targetID);
            Icon.GetComponent<RectTransform>().sizeDelta =
                ImageScaleHelper.GetImageSizeWithLimit(Icon.sprite, IconMaxSize);

            this.isPositive = isPositive;
            // Unlike StarStylePreference, stars beyond star are hidden rather than grayed.
            for (int i = 0; i < Stars.Length; i++)
            {
                if (i < star)
                {
                    Stars[i].gameObject.SetActive(true);
                    Stars[i].sprite = isPositive ? sprite_Positive : sprite_Negative;
                }
                else
                    Stars[i].gameObject.SetActive(false);
            }

            // Each Init starts the count at 0, so the corner tags are hidden after a re-init.
            ResetUseNum();
        }

        /********************************右下角角标*************************/
        public void RefreshCornerTag()
        {
            // Any nonzero count, including a negative one, shows the tag matching isPositive.
            if (useNum == 0)
            {
                ObjPositive.SetActive(false);
                ObjNegative.SetActive(false);
                return;
            }
            ObjPositive.SetActive(isPositive);
            ObjNegative.SetActive(!isPositive);
        }

        public void ChangeUseNum(int delta)
        {
            // delta may be positive or negative, e.g. 1 then -1 returns to 0 and hides the tag.
            useNum += delta;
            RefreshCornerTag();
        }

        public void ResetUseNum()
        {
            useNum = 0;
            RefreshCornerTag();
        }
    }
}
