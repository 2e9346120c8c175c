/*
 * Thin wrapper that sets a Slider's value and a Text label; its change handler does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CommonRoundedCornerSlider : MonoBehaviour
{
    public Slider slider;
    public Text text;

    public void SetValue(float value)
    {
        slider.value = value;
    }

    public void SetText(string value)
    {
        text.text = value;
    }

    public void OnValueChanged(float s)
    {

    }
}
