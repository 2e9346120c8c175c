/*
 * Shows one task reward and later grants it. InitUI picks the icon by reward type: type 1 from the
 * item and icon tables, type 2 from the sub-island item table, and any other type hides the slot.
 * Recived then grants from a visible slot. Gold, diamonds or stamina fly from the slot icon, and
 * sub items are added to the bag.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using System;
using NaughtyAttributes;

namespace UI
{
    public class ItemSubTaskReward : MonoBehaviour
    {
        public Image icon;
        public Text textNum;

        [NonReorderable]
        SubTaskReward _reward;
        public void InitUI(SubTaskReward reward)
        {
            _reward = reward;
            switch (reward.Type)
            {
                case 1:
                    var item = Client.Ins.Item[reward.ID];
                    icon.sprite = Client.Ins.Icon[item.ID]?.GetIcon();
                    break;
                case 2:
                    var subItem = Client.Ins.SubItem[reward.ID];
                    icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(subItem.Img);
                    break;
                // An unknown type hides the slot and returns before the amount is set; Recived
                // later skips the slot because it is inactive.
                default:
                    gameObject.SetActive(false);
                    Debug.LogError("SubTaskReward is error");
                    return;
            }
            textNum.text = reward.Amount.ToString();
        }

        public bool Recived()
        {
            // Returns false for a hidden slot or one never passed to InitUI, so those grant
            // nothing.
            if (!gameObject.activeSelf || _reward == null)
            {
                return false;
            }

            switch (_reward.Type)
            {
                case 1:
                    var item = Client.Ins.Item[_reward.ID];
                    if (item != null)
                    {
                        // Item types other than gold, diamond and sub-island stamina reach the
                        // return below without any grant.
                        switch (item.ItemType)
                        {
                            case ItemType.Gold:
                                Client.Ins.Player.AddCoinFly(_reward.Amount, true, icon.transform);
                                break;
                            case ItemType.Diamond:
                                Client.Ins.Player.AddDiamondFly(_reward.Amount, true, icon.transform);
                                break;
                            case ItemType.SubStamina:
                                Client.Ins.SubPlayer.AddEnergy(_reward.Amount, icon.transform);
                                break;
                        }
                    }

                    return true;
                case 2:
                    Client.Ins.SubBag.AddItem(_reward.ID, _reward.Amount);
                    break;
            }
            return false;
        }

    }
}
