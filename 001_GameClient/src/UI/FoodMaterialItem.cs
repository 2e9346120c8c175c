/*
 * Row showing one bag item's icon and held amount; FoodMaterialDialog sets the icon size
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class FoodMaterialItem : MonoBehaviour
    {
        public Image imgFoodMaterial;
        public Text txtNum;

        public void Init(Sprite icon, int num)
        {
            imgFoodMaterial.sprite = icon;
            txtNum.text = num.ToString();
        }
    }
}
