/*
 * Shows one reward item's icon by looking up the sprite for the given item ID and resizing the
 * image to that sprite's native size.
 */
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PreviewRewardsItem : MonoBehaviour
    {
        public Image Icon;

        public void RefreshViewInfo(int itemID)
        {
            Icon.sprite = Utility.Ins.GetSpriteByID(itemID);
            Icon.SetNativeSize();
        }
    }
}
