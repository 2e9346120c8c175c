/*
 * Drives the stamina counter and the refill countdown in the HUD. On enable it registers its
 * effect targets with EffectManager and hands itself and the gray material to the player. Every
 * frame it updates the countdown while stamina is restoring. Once the guide counter reaches 2, it
 * also shows the red-dot tip. Both click handlers first advance two guides and then open the
 * stamina shop, but only once the guide counter is above zero.
 */
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class Energy : MonoBehaviour
{
    //体力
    [Header("体力")]
    public Transform energy;
    public Text text_Energy;
    public Transform TimeTip;
    public Text text_TimeTip;
    public Transform EnergyEndPos;
    public GameObject Energy_add;
    public GameObject Energy_Tip;
    public Material GrayUI;

    public void OnEnable()
    {
        EffectManager.Ins.Energy = energy;
        EffectManager.Ins.EnergyEndPos = EnergyEndPos;
        EffectManager.Ins.Energy_Add = Energy_add;
        Client.Ins.Player.energy = this;
        Client.Ins.Player.GrayUI = GrayUI;
        Client.Ins.Player.RefreshEnergy();
    }

    void Update()
    {
        RefreshEnergyTimer();
    }

    public void RefreshPowerTimeLeft()
    {
        if (Client.Ins.Player.GetStamina() < Client.Ins.Player.GetMaxStamina())
        {
            // The tip is hidden and shown by switching its scale between zero and one. Each check
            // only changes the scale when it holds the opposite value.
            if (TimeTip.localScale == Vector3.zero) TimeTip.localScale = Vector3.one;
            // Shows the time left until the next stamina point, formatted by
            // SUtility.Kit_NumToTime.
            text_TimeTip.text = SUtility.Kit_NumToTime(Client.Ins.Player.GetStaminaRestoreNextTime());
        }
        else
        {
            if (TimeTip.localScale == Vector3.one) TimeTip.localScale = Vector3.zero;
        }
    }

    public void RefreshEnergyTimer()
    {
        // The countdown is only touched while stamina is restoring, so it keeps its last state
        // otherwise.
        if (Client.Ins.Player._strength.IsRestoring)
        {
            RefreshPowerTimeLeft();
        }

        if (Client.Ins.Physical.GuideNoEnoughPhysical >= 2)
        {
            // The red dot follows RrefreshMainRedDot each frame once the counter is 2 or more;
            // below that it is left as it is.
            Energy_Tip.SetActive(Client.Ins.Physical.RrefreshMainRedDot());
        }
    }

    public void OnBtnPhysicalTipClick()
    {
        Client.Ins.Guide.Guide4.CheckGuideUpStep();
        Client.Ins.Guide.Guide5.CheckGuideUpStep();
        if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
        {
            if (SingleUiBehaviour<ActivityDialog>.Ins)
            {
                ModMenu.Ins.Back();
                PhysicalShopDialog.Show();
            }
            else
            {
                PhysicalShopDialog.Show();
            }
        }
        else
        {
            // When the counter is zero the tip button shows a localized message instead of the
            // shop.
            CommonTip.Show(LocalizedUtil.T("PowerNoGuideTip"));
        }
        
    }
    
    public void OnBtnPhysicalShopClick()
    {
        Client.Ins.Guide.Guide4.CheckGuideUpStep();
        Client.Ins.Guide.Guide5.CheckGuideUpStep();
        // Unlike the tip button, the shop button does nothing when the counter is zero.
        if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
        {
            if (SingleUiBehaviour<ActivityDialog>.Ins)
            {
                ModMenu.Ins.Back();
                PhysicalShopDialog.Show();
            }
            else
            {
                PhysicalShopDialog.Show();
            }
        }
    }

}
