/*
 * Icon for a flying material effect; it copies another Image's sprite and rect size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EffOrderMaterialFly : MonoBehaviour
    {
        public Image icon;

        public void CopyImage(Image image)
        {
            icon.sprite = image.sprite;
            icon.GetComponent<RectTransform>().sizeDelta = image.GetComponent<RectTransform>().sizeDelta;
        }
    }
}
