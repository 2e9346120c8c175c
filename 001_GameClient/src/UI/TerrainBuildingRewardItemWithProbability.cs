/*
 * Like the plain reward item, it sets the icon by ID at native size, and it also writes the
 * probability integer as plain text.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class TerrainBuildingRewardItemWithProbability : MonoBehaviour
    {
        public Image img_Icon;

        public Text txt_Probability;

        public void InitItem(int rewardID,int probability)
        {
            img_Icon.sprite = Singleton<Utility>.Ins.GetSpriteByID(rewardID);
            img_Icon.SetNativeSize();
            txt_Probability.text = probability.ToString();
        }
    }
}
