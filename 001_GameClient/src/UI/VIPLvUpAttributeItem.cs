/*
 * Attribute cell for the level-up list. It adds an up icon for raised attributes on top of what
 * the base cell displays.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VIPLvUpAttributeItem : VIPAttributeItem
    {
        public GameObject upIcon;


        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            VipAttributeStruct vipAttributeStruct = (VipAttributeStruct)data;
            upIcon.SetActive(vipAttributeStruct.isUp);
            // Plain entries get a white value with outline and shadow disabled. New or raised
            // entries keep whatever styling the base cell set.
            if (!vipAttributeStruct.isNew && !vipAttributeStruct.isUp)//只有用于显示当前等级时生效
            {
                valueLabel.color = Color.white;
                valueLabel.GetComponent<BetterOutline>().enabled = false;
                valueLabel.GetComponent<Shadow>().enabled = false;
            }
        }
    }
}
