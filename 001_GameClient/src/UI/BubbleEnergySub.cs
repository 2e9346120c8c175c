/*
 * Two stamina bubbles for the sub-island. One shows stamina against its maximum when full; the
 * other counts down to the next restore and sells a group of stamina for diamonds. The not-full
 * bubble re-checks every frame and despawns itself once stamina reaches the maximum.
 */
using DG.Tweening;
using GameClient;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EnergySubBubbleFull : Game.CommonBubble
    {
        public Text txt_Num;
        public override void Init()
        {
            base.Init();
            // Only the current stamina sits inside the rich-text color tag, so 30/30 shows the
            // first 30 colored and the maximum plain.
            txt_Num.text = "<color=\"#409408\">" + Client.Ins.SubPlayer.GetStamina() + "</color>" + "/" + Client.Ins.SubPlayer.GetMaxStamina();
        }
    }





    public class EnergySubBubbleNotFull : Game.CommonBubble
    {
        public Text txt_RecoverTime;
        public Text txt_Price;
        public Transform Group_EffFlyPos;

        /// <summary> 体力组的价格 </summary>
        int group_Price;

        public override void Init()
        {
            base.Init();
            RefreshRecoverTime();
            InitPrice();
        }

        /// <summary>
        /// Runs every frame, so the countdown and the full check stay current without any event.
        /// </summary>
        void Update()
        {
            RefreshRecoverTime();
        }
        
        
        public void RefreshRecoverTime()
        {
            if (Client.Ins.SubPlayer.GetStamina() < Client.Ins.SubPlayer.GetMaxStamina())
            {
                txt_RecoverTime.text = SUtility.Kit_NumToTimeNoZero(Client.Ins.SubPlayer.Me.Stamina.RestoreNextTime);
            }
            else
            {
                Despawn();
            }
        }

        public void InitPrice()
        {
            group_Price = Client.Ins.SubStamina.GetStaminaGroupPrice();
            txt_Price.text = group_Price.ToString();
        }

        public void OnBtnBuyClick()
        {
            // When SpendDiamond returns false, the buy count, price and stamina are all left
            // untouched.
            if (Client.Ins.Player.SpendDiamond(group_Price))
            {
                Client.Ins.SubStamina.TodayBuyGroupTime++;
                // The price is re-read after the daily count is raised, so the label shows what
                // the stamina module returns for the next purchase.
                InitPrice();
                Client.Ins.SubPlayer.AddEnergy(Client.Ins.SubStamina.StaminaNum_GROUP, Group_EffFlyPos.transform);
            }
        }
        
    }
}
