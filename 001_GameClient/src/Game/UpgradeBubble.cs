/*
 * Extends CommonBubble with rebuild and upgrade button objects and a sprite for the next building.
 */
using DG.Tweening;
using GameClient;
using TMPro;
using UI;
using UnityEngine;

namespace Game
{
    public class UpgradeBubble : CommonBubble
    {

        public GameObject obj_BubbleBtnRebuild;
        public GameObject obj_BubbleBtnUpgrade;

        public SpriteRenderer imgNextBuilding;
    }

}
