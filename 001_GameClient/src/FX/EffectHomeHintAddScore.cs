/*
 * Two components fill in floating number labels: one writes a plain count, and the other writes a
 * signed score and picks matching text and outline colours. The score label takes its colour pair
 * from the ShineType for values of zero or more, and uses the red pair for negative values
 * whatever the type.
 */
using DG.Tweening;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

namespace FX
{
    public class EffectAddHomeExp : MonoBehaviour
    {
        public Text txtNum;
        public CanvasGroup content;

        public void Init(int num)
        {
            txtNum.text = num.ToString();

        }
    }

    public class EffectHomeSDAddScore : MonoBehaviour
    {
        public Text txtNum;
        public CanvasGroup content;

        public Color colorBase;
        public Color colorStyle;
        public Color colorSpeical;
        public Color colorProsperity;
        public Color colorRed;

        public Color outlineBase;
        public Color outlineStyle;
        public Color outlineSpeical;
        public Color outlineProsperity;
        public Color outlineRed;

        public void Init(int num , ShineType shineType)
        {
            // The custom format has positive, negative and zero sections, so 5 gives "+5", -3
            // gives "-3" and 0 gives "+0".
            txtNum.text = num.ToString("+#;-#;+0");
            // Zero counts as non-negative and takes its ShineType colour. A ShineType value
            // outside the four cases below leaves the text and outline colours as they were.
            if (num >= 0)
            {
                switch (shineType)
                {
                    case ShineType.Base:
                        txtNum.color = colorBase;
                        // The label's GameObject must carry a BetterOutline, or GetComponent
                        // returns null and setting effectColor throws.
                        txtNum.GetComponent<BetterOutline>().effectColor = outlineBase;

                        break;
                    case ShineType.Style:
                        txtNum.color = colorStyle;
                        txtNum.GetComponent<BetterOutline>().effectColor = outlineStyle;

                        break;
                    case ShineType.Special:
                        txtNum.color = colorSpeical;
                        txtNum.GetComponent<BetterOutline>().effectColor = outlineSpeical;

                        break;
                    case ShineType.Prosperity:
                        txtNum.color = colorProsperity;
                        txtNum.GetComponent<BetterOutline>().effectColor = outlineProsperity;

                        break;

                }
            }
            else
            {
                // The shineType argument is ignored here.
                txtNum.color = colorRed;
                txtNum.GetComponent<BetterOutline>().effectColor = outlineRed;
            }


        }
    }
}
