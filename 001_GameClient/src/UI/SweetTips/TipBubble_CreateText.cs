/*
 * Timed tip bubble showing the first two rewards of an item as icon plus amount, then invoking a
 * callback once after the given seconds; Update counts from when BindData runs.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using System;

namespace UI.SweetTips
{
    public class TipBUbble_CreateText : MonoBehaviour
    {
        public Vector2 IconMaxSize = new Vector2(120, 120);
        public GameObject Reward1;
        public Text Reward1Text;
        public GameObject Reward2;
        public Text Reward2Text;
        public GameObject Reward3;
        public Text Reward3Text;
        public Sprite type1Image;
        public Sprite type2Image;
        private bool isCanCalc = false;
        private float totalTimer = 0;
        private int ShowTime;
        private Action CallBack;
        public void BindData(SweetItemData data, int showTime, Action callBack)
        {
            ShowTime = showTime;
            CallBack = callBack;
            // Rewards must hold at least two entries; only indices 0 and 1 are displayed.
            var list = data.Rewards;
            CreateItem(list[0].Type, list[0].ID, list[0].Amount, Reward1, Reward1Text);
            CreateItem(list[1].Type, list[1].ID, list[1].Amount, Reward2, Reward2Text);
            isCanCalc = true;
        }

        /// <summary>
        /// Type 1 takes the sprite by item id; type 2 picks type1Image for id 1 or type2Image for
        /// id 2; any other combination leaves the current sprite, though the amount is still
        /// written.
        /// </summary>
        private void CreateItem(int type, int id, int amount, GameObject ItemIcon, Text textCount)
        {
            switch (type)
            {
                case 1:
                    ItemIcon.GetComponent<Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(id);
                    break;
                case 2:
                    switch (id)
                    {
                        case 1:
                            ItemIcon.GetComponent<Image>().sprite = type1Image;
                            break;
                        case 2:
                            ItemIcon.GetComponent<Image>().sprite = type2Image;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            textCount.text = amount.ToString();
        }

        private void Update()
        {
            if (isCanCalc)
            {
                totalTimer += Time.deltaTime;

                // Fires once: the flag and timer are cleared before the callback, so a BindData
                // call from inside it starts a fresh countdown.
                if (totalTimer >= ShowTime)
                {
                    //时间到了， 关闭
                    isCanCalc = false;
                    totalTimer = 0;
                    CallBack?.Invoke();
                }
            }
        }

        private void OnDestroy()
        {
            isCanCalc = false;
        }
    }
}
