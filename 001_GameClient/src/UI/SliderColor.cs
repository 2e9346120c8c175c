/*
 * Serializable set of fill sprites and an outline color for a slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [System.Serializable]
    public struct SliderColor
    {
        public Sprite[]     SliderFillColor;
        public Color        OutlineColor;
    }
}
