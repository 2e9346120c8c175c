/*
 * Shows the sub-player's stamina as "current/max", with the current value coloured green once it
 * reaches the maximum, and shows a countdown to the next restore tick while stamina is below the
 * maximum and restoring. The text is redrawn on enable and whenever the stamina refresh event
 * fires, which is registered only while the component is enabled. Update polls the countdown each
 * frame and closes both info bubbles on any mouse release, except in the frame where the tip
 * button opened one.
 */
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class EnergySub : MonoBehaviour
{
    [Header("体力")]
    public Transform energy;
    public Text text_Energy;
    public Transform TimeTip;
    public Text text_TimeTip;
    public Transform EnergyEndPos;
    public GameObject Energy_add;
    public GameObject Energy_Tip;

    [Header("气泡")]
    public EnergySubBubbleFull BubbleFull;
    public EnergySubBubbleNotFull BubbleNotFull;

    /// <summary>
    /// Set by the tip click so that the same frame's mouse-up in Update does not despawn the bubble
    /// that was just opened; DelayHideBubble clears it one frame later.
    /// </summary>
    private bool isClickFrame;

    public void OnEnable()
    {
        EventRegister();
        RefreshEnergy();
        isClickFrame = false;
    }

    public void OnDisable() { EventRemove(); }

    private void Update()
    {
        RefreshEnergyTimer();

        if (Input.GetMouseButtonUp(0) && !isClickFrame)
        {
            BubbleFull.Despawn();
            BubbleNotFull.Despawn();
        }
    }

    private void EventRegister()
    {
        SubPlayerModule.EventOnRefreshStamina?.Register(EventRefreshEnergy);
    }

    private void EventRemove()
    {
        SubPlayerModule.EventOnRefreshStamina?.Remove(EventRefreshEnergy);
    }
    void EventRefreshEnergy(ClientEvent clientEvent, object[] arguments)
    {
        RefreshEnergy();
    }

    private void RefreshPowerTimeLeft()
    {
        // The countdown is shown only while both conditions hold, so a full bar hides it even if
        // the restoring flag is still set.
        if (Client.Ins.SubPlayer.GetStamina() < Client.Ins.SubPlayer.GetMaxStamina() && Client.Ins.SubPlayer.Me.Stamina.IsRestoring)
        {
            // The tip is hidden and shown by scaling it between zero and one rather than
            // deactivating it; the scale is written only when it is exactly at the other value.
            if (TimeTip.localScale == Vector3.zero)
            {
                TimeTip.localScale = Vector3.one;
            }
            text_TimeTip.text = SUtility.Kit_NumToTime(Client.Ins.SubPlayer.Me.Stamina.RestoreNextTime);
        }
        else
        {
            if (TimeTip.localScale == Vector3.one)
            {
                TimeTip.localScale = Vector3.zero;
            }
        }
    }

    private void RefreshEnergy()
    {
        if (Client.Ins.SubPlayer.GetStamina() >= Client.Ins.SubPlayer.GetMaxStamina())
        {
            text_Energy.text = $"<color=\"#69FF2A\">{Client.Ins.SubPlayer.GetStamina()}</color>/{Client.Ins.SubPlayer.GetMaxStamina()}";
        }
        else
        {
            text_Energy.text = Client.Ins.SubPlayer.GetStamina() + "/" + Client.Ins.SubPlayer.GetMaxStamina();
        }
        RefreshPowerTimeLeft();
    }

    private void RefreshEnergyTimer()
    {
        // Called every frame, but it only updates while restoring, so the tip's last state stays
        // put once restoring stops until the next stamina event.
        if (Client.Ins.SubPlayer.Me.Stamina.IsRestoring)
        {
            RefreshPowerTimeLeft();
        }
    }

    public void OnBtnPhysicalTipClick()
    {
        if (Client.Ins.SubPlayer.GetStamina() >= Client.Ins.SubPlayer.GetMaxStamina())
        {
            BubbleFull.Init();
        }
        else
        {
            BubbleNotFull.Init();
        }
        isClickFrame = true;
        StartCoroutine(DelayHideBubble());
    }

    public void OnBtnPhysicalShopClick()
    {
        SubPhysicalShopDialog.Show();
    }

    IEnumerator DelayHideBubble()
    {
        yield return 0;
        isClickFrame = false;
    }
}
