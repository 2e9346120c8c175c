/*
 * Shows a reward icon found through Utility by reward ID, sized to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class TerrainBuildingRewardItem : MonoBehaviour
    {
        public Image img_Icon;

        public void InitItem(int rewardID)
        {
            img_Icon.sprite = Singleton<Utility>.Ins.GetSpriteByID(rewardID);
            img_Icon.SetNativeSize();
        }
    }
}
