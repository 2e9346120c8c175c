/*
 * Fills one speed-up entry with an item sprite and its speed-up time, which SUtility formats as
 * hours, minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;

namespace UI
{
    public class HowToSpeedUpByBuildingItem : MonoBehaviour
    {
        public GameObject LeftArrow;
        public Image imgItem;
        public Text txt_Time;

        public void Init(Sprite spriteItem, float speedUpTime)
        {
            imgItem.sprite = spriteItem;
            txt_Time.text = SUtility.Kit_NumToTimehms(speedUpTime);
        }
    }
}
