/*
 * Draws one reward icon, with its amount where one is given.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RankRewardsItem : MonoBehaviour
    {
        public Image Icon;// 奖励图片
        public Text Text_Amount;// 奖励数量文本

        public void RefreshRewardIcon(int IconID, int Amount = 0)
        {
            // An IconID of -1 uses the task sprite named "1" and sets the amount. Any other ID
            // sets only the icon and leaves the amount text as it was.
            if (IconID == -1)
            {
                Icon.sprite = Utility.Ins.GetTaskSpriteByName("1");
                Text_Amount.text = $"X{Amount}";
            }
            else
            {
                Icon.sprite = Utility.Ins.GetSpriteByID(IconID);
            }
            Icon.SetNativeSize();
        }

        /// <summary>
        /// Unlike RefreshRewardIcon, this always sets both the icon and the amount.
        /// </summary>
        public void RefreshRewardEndIcon(int IconID, int Amount)
        {
            Icon.sprite = Utility.Ins.GetSpriteByID(IconID);
            Text_Amount.text = $"X{Amount}";
            Icon.SetNativeSize();
        }
    }
}
