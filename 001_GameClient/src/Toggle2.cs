/*
 * A Toggle whose checkMark object mirrors isOn. Without a ToggleGroup2, a click flips the state.
 * Inside a group, only clicking a toggle that is off does anything: it turns on, the group
 * switches off the others, and onClickEvents fires with true.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class Toggle2 : Toggle
{
    public GameObject checkMark;

    public ToggleGroup2 group2;

    public ToggleEvent onClickEvents;

    public void Awake() {
        if (group2)
        {
            group2.RegisterToggle2(this);
        }
    }

    /// <summary>
    /// Refreshes the check mark on enable, so it matches any isOn change made while the object was
    /// inactive.
    /// </summary>
    public new void OnEnable() {
        base.OnEnable();
        this.ToggleChange();
    }

    public void ToggleChange()
    {
        if (checkMark) {
            checkMark.SetActive(isOn);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!group2)
        {
            isOn = !isOn;
            ToggleChange();
        }
        if (group2 && !isOn)
        {
            isOn = !isOn;
            ToggleChange();
            group2.NotifyToggleOn2(this);
            onClickEvents?.Invoke(true);
        }
    }
}
