/*
 * Shows a collect prompt with a currency icon and an "x" amount; confirming closes it, then runs
 * the stored action once and clears it.
 */
using System;
using GameClient;
using TMPro;
using UnityEngine;

namespace Game
{
    public class CollectCurrencyTips : SingletonTips
    {
        public SpriteRenderer Icon;
        public TextMeshPro Text_CoinCount;
        public Sprite Sprite_Coin;
        public Sprite Sprite_Diamond;
        public Sprite Sprite_Key;
        public Sprite Sprite_Wood;
        public Sprite Sprite_Stone;
        private Action Action;
        private int CoinCount;

        /// <summary>
        /// The sprite comes from the item type; types with no case leave Icon.sprite null.
        /// </summary>
        public void RefreshInfo(ItemType itemType, int Amount, Action action)
        {
            Show();

            Action = action;
            CoinCount = Amount;
            RenovateCoinText(Amount);

            Sprite s = null;
            switch (itemType)
            {
                case ItemType.Gold:
                    s = Sprite_Coin;
                    break;
                case ItemType.Diamond:
                    s = Sprite_Diamond;
                    break;
                case ItemType.CurrencyKey:
                    s = Sprite_Key;
                    break;
                case ItemType.Wood:
                    s = Sprite_Wood;
                    break;
                case ItemType.Stone:
                    s = Sprite_Stone;
                    break;
                default:
                    break;
            }
            RenovateIcon(s);
        }

        private void RenovateCoinText(int Amount)
        {
            // For example, an amount of 25 displays as "x25".
            Text_CoinCount.text = string.Format("x{0}", Amount);
        }

        private void RenovateIcon(Sprite sprite)
        {
            Icon.sprite = sprite;
        }

        public override void ClickOnConfirm()
        {
            // Despawn runs before the action, and Action is cleared afterwards, so a second
            // confirm does nothing until RefreshInfo supplies a new one.
            Despawn();
            Action?.Invoke();
            Action = null;
        }

        public override void Despawn()
        {
            base.Despawn();
        }
    }
}
