/*
 * Keeps the Toggle2 controls that registered in Awake and enforces one selection. NotifyToggleOn2
 * turns every toggle off, then turns the given one back on.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class ToggleGroup2 : ToggleGroup
{
    private readonly List<Toggle2> toggles = new List<Toggle2>();

    public void RegisterToggle2(Toggle2 toggle) {
        toggles.Add(toggle);
    }

    public void NotifyToggleOn2(Toggle2 toggle)
    {
        foreach (Toggle2 t in toggles) {
            t.isOn = false;
            t.ToggleChange();
        }
        toggle.isOn = true;
        toggle.ToggleChange();
    }
}
