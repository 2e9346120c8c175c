/*
 * Renders one required material as an icon and an owned/needed count, colored by whether the bag
 * holds enough. When the player is short, a search button appears that jumps to a building holding
 * the material.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SubBuildItemIcon : MonoBehaviour
    {
        public Image Icon;
        public Text AmountText;
        public Button SearchButton;

        private const string GreenTextBegin = "<color=#57e343>";
        private const string RedTextBegin = "<color=red>";
        private const string TextEnd = "</color>";

        private SubItemData itemData;

        public void SetData(int id,int amount)
        {
            var data = Client.Ins.SubItem[id];
            itemData = data;
            // When no item matches id, itemData is still set to null and the visuals keep their
            // previous content.
            if (data is not null)
            {
                Icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(data.Img);
                var count = Client.Ins.SubBag.GetSubitemCount(data.Id);
                bool enough = count >= amount;
                SearchButton.gameObject.SetActive(!enough);
                var countText = enough
                    ? MakeGreenText(count.ToString())
                    : MakeRedText(count.ToString());
                // Example: owning 3 of 5 needed wraps 3 in the red tag, then appends /5, and the
                // search button is shown.
                AmountText.text = countText.Append("/").Append(amount).ToString();
            }
        }

        private System.Text.StringBuilder MakeGreenText(string s)
        {
            return new System.Text.StringBuilder(GreenTextBegin).Append(s).Append(TextEnd);
        }

        private System.Text.StringBuilder MakeRedText(string s)
        {
            return new System.Text.StringBuilder(RedTextBegin).Append(s).Append(TextEnd);
        }

        public void SearchMaterial()
        {
            var temp = Client.Ins.SubIsland.GetCellWithMaterial(itemData);
            // If a cell with the material is found, the UI closes one level and FindBuild focuses
            // it; otherwise a tip appears.
            if (temp != null)
            {
                UIMod<ModMenu>.Ins.Back(true);
                Client.Ins.SubIsland.FindBuild(itemData.Id);
            }
            else
            {
                CommonTip.Show("UI_SUBBUILDITEMICON_SEARCHMATERIAL".T());
            }
        }
    }
}
