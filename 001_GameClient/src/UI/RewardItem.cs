/*
 * Sets a reward icon's sprite from an item id, either through the general sprite lookup or through
 * the home module's image lookup.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RewardItem : MonoBehaviour
    {
        public Image Icon;
        public void RefreshInfo(int id)
        {
            Icon.sprite = GameClient.Utility.Ins.GetSpriteByID(id);
        }

        public void RenovateDecorateInfo(int id)
        {
            Icon.sprite = GameClient.Client.Ins.Home.GetImageByUnknownID(id);
        }
    }
}
