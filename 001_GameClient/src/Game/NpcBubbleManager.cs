/*
 * Drives the bubbles above one NPC. Bubbles and Icons are both indexed by the integer value of
 * SubNpcBubbleType, so their order must match the enum. ShowBubble hides every bubble, sets the
 * icon and then activates the one for the type, so calls to it leave only one bubble visible. A
 * click on the satisfy bubble opens the satisfaction dialog for the NPC passed to Init.
 */
using UnityEngine;
using NaughtyAttributes;
using GameClient;
using Util;
using UI;

namespace Game
{
    public class NpcBubbleManager : MonoBehaviour
    {
        [Header("气泡")]
        [ReorderableList]
        public GameObject[] Bubbles;
        public SpriteRenderer[] Icons;

        private SubNpc subNpc;

        public void Init(SubNpc npc)
        {
            subNpc = npc;
        }

        /// <summary> 清除气泡 </summary>
        public void ClearBubble(SubNpcBubbleType type)
        {
            Bubbles[(int)type].SetActive(false);
        }

        /// <summary> 显示气泡 </summary>
        public void ShowBubble(SubNpcBubbleType type, int itemId = 0)
        {
            HideAllBubbles();
            RefreshItem(type, itemId);
            Bubbles[(int)type].SetActive(true);
        }

        /// <summary> 隐藏所有气泡 </summary>
        public void HideAllBubbles()
        {
            foreach (var bubble in Bubbles)
            {
                bubble.SetActive(false);
            }
        }

        /// <summary> 刷新道具图 </summary>
        public void RefreshItem(SubNpcBubbleType type, int itemId)
        {
            // Item id 0 means no icon, so the sprite set earlier stays in place.
            if (itemId == 0)
            {
                return;
            }

            // An item found in the sub-item table loads an island sprite from its Img field; any
            // other id is looked up directly as a general sprite.
            var itemSprite = GameClient.Client.Ins.SubItem[itemId] != null ?
                Utility.Ins.GetSpriteSubIsLandByID(Client.Ins.SubItem[itemId].Img) : Utility.Ins.GetSpriteFromID(itemId);
            Icons[(int)type].sprite = itemSprite;
        }

        /// <summary> 点击气泡 </summary>
        public void OnClickBubble(int index)
        {
            var type = (SubNpcBubbleType)index;
            if (type == SubNpcBubbleType.satisfy)
            {
                // Depends on Init having run, because subNpc is only set there.
                BuildSatisfyDialog.Show(subNpc.NpcId);
            }
        }
    }
}
