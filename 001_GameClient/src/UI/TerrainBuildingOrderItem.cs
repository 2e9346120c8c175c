/*
 * Shows one order slot: stars lit up to the order's star level, a type sprite chosen by the
 * order's reward index, and a marker that is shown when the order can be committed.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingOrderItem : MonoBehaviour
    {
        public Image ImgBg;
        public Sprite[] typeSprites;
        public Sprite lightStar;
        public Sprite star;
        public Transform trStar;
        public Image ImgType;
        public GameObject GoSelect;

        public void SetData(TerrainBuildingOrderInfo info,bool isOk)
        {
            var data = info.data;
            //设置星级
            for (int i = 0; i < trStar.childCount; i++)
            {
                // Star image i is lit when i+1 is at most Star. For example, Star 2 lights
                // children 0 and 1 and dims the rest.
                trStar.GetChild(i).GetComponent<Image>().sprite = i + 1 <= data.Star ? lightStar : star;
            }
            // RewardIndex must be within typeSprites' length.
            ImgType.sprite = typeSprites[info.RewardIndex];
            GoSelect.SetActive(isOk);
        }
    }
}
